/*
 * Generates a procedural wallpaper texture and tints a wall texture to match. Start picks the
 * tinted target texture and two related colors, seeding the random generator from the current
 * building for some game types so the result repeats, then calls RenderPattern. RenderPattern
 * samples two fractal patterns through JuliaSet and keeps, for each, the candidate whose noisy
 * share is closest to 30%. It writes both into renderTexture, tiles the left quarter with mirrored
 * copies blended by height, and then tints two column bands of permawallOriginalTexture into
 * permawallTintedTexture. The static palette and iteration counter are shared by every instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityScript.Lang;

[Serializable]
public class WallpaperControl : MonoBehaviour {
	public List<Color> myColors;
	public Texture2D renderTexture;
	/// <summary>
	/// Size of one generated tile in pixels, with its origin at zero.
	/// </summary>
	public Rect patternSize;
	public Texture2D permawallOriginalTexture;
	public Texture2D permawallTintedTexture;
	public Texture2D permawallTintedTexture2;
	public Texture2D permawallTintedTexture3;
	public Material permawallMaterial;
	public Color trimMinColor;
	public Color trimMaxColor;
	/// <summary>
	/// Palette shared by all instances; Start takes one entry for the pattern colors and
	/// RenderPattern takes one for the wall tint.
	/// </summary>
	[NonSerialized]
	public static Color[] wallpaperColors = new Color[3];
	/// <summary>
	/// Horizontal tiling mode for RenderPattern: 0 repeats tiles unmirrored, 1 mirrors every odd
	/// tile column; Start sets 1.
	/// </summary>
	private int repeatMode;
	/// <summary>
	/// Counts every inner Julia step across all JuliaSet calls; RenderPattern resets it to zero
	/// first.
	/// </summary>
	[NonSerialized]
	public static int juliaIterations;
	
	// Texture2D	
	public virtual Texture2D TextureFromPixels( float[,] pixels,   int width,   int height ) {
		var adaptedTex = new Texture2D(width, height);
		for (var x = 0; x < width; x ++) {
			for (var y = 0; y < height; y++) {
				adaptedTex.SetPixel(x, y, new Color(pixels[x,y]/34, pixels[x,y]/34, pixels[x,y]/34));
			}
		}
		
		// Apply uploads the SetPixel changes; until then rendering does not see them.
		adaptedTex.Apply();
		return adaptedTex;
	}
	/// <summary>
	/// Copies a color grid into a new texture, with x as the first index; it has the same size
	/// precondition as TextureFromPixels.
	/// </summary>
	public virtual Texture2D TextureFromColorPixels( Color[,] pixels,   int width,   int height ) {
		var adaptedTex = new Texture2D(width, height);
		for (var x = 0; x < width; x ++) {
			for (var y = 0; y < height; y++) {
				adaptedTex.SetPixel(x, y, pixels[x,y]);
			}
		}
		
		adaptedTex.Apply();
		return adaptedTex;
	}
	
	/// <summary>
	/// Encodes as PNG and writes it under Application.dataPath with a .png suffix, replacing any
	/// file of that name.
	/// </summary>
	public virtual void SaveImage( Texture2D texture,   string filename ) {
		var bytes = texture.EncodeToPNG();
		var stream = File.Open(Application.dataPath + "/" + filename + ".png", FileMode.Create);
		var binary = new BinaryWriter(stream);
		binary.Write(bytes);
		stream.Close();
	}
	
	public virtual void Start() {
    	// Set 1 and any unlisted value keep the inspector-assigned tinted texture; 2 and 3 swap in
    	// their own.
    	if(GodControl.furnitureSet == 1){
    		
    	}else if(GodControl.furnitureSet == 2){
    		permawallTintedTexture = permawallTintedTexture2;
    	}else if(GodControl.furnitureSet == 3){
    		permawallTintedTexture = permawallTintedTexture3;
    	}
		
		permawallMaterial.mainTexture = permawallTintedTexture;
			// For these game types the building's colorSeed fixes the random sequence, so the same
			// building gets the same wallpaper.
			if(LevelControl.gameType == "building" || LevelControl.gameType == "tutorial" || LevelControl.gameType == "campaign"){
				UnityEngine.Random.seed = LevelControl.cBuilding.colorSeed;			
			}
			myColors = new List<Color>();
			// Int bounds exclude 3, so takeId is 0, 1 or 2 and one palette entry is kept, moved
			// halfway toward its own gray.
			var takeId = UnityEngine.Random.Range(0, 3);
			{
				var palette = wallpaperColors;
				for(var colorIndex=0; colorIndex < palette.Length; colorIndex++){
					var wallpaperColor = palette[colorIndex];
					if(colorIndex == takeId){
						myColors.Add(Color.Lerp(wallpaperColor, new Color(wallpaperColor.grayscale, wallpaperColor.grayscale, wallpaperColor.grayscale), 0.5f) * 1);
					}
				}
			}
			// The second color is the first scaled to 40–70%; the multiply also scales alpha,
			// hence both alphas are reset to 1 below.
			myColors.Add(myColors[0] * UnityEngine.Random.Range(0.4f, 0.7f));
			myColors[0] = new Color(myColors[0].r, myColors[0].g, myColors[0].b, 1);
			myColors[1] = new Color(myColors[1].r, myColors[1].g, myColors[1].b, 1);
			// Each side is 16 divided by 2^k with k from 0 to 3, giving 16, 8, 4 or 2 pixels; for
			// example k = 2 gives 4.
			patternSize = new Rect(0, 0, (16 / Mathf.Pow(2, UnityEngine.Random.Range(0, 4)))+0, (16 / Mathf.Pow(2, UnityEngine.Random.Range(0, 4)))+0);
			repeatMode = 1;
			RenderPattern(patternSize);
			// Reseeding from frame count and milliseconds makes later random calls vary again
			// after the fixed building sequence.
			if(LevelControl.gameType == "building" || LevelControl.gameType == "tutorial" || LevelControl.gameType == "campaign"){
				UnityEngine.Random.seed = (int)(Time.frameCount + Mathf.Floor(Time.realtimeSinceStartup * 1000));			
			}
	}
	
	/// <summary>
	/// Returns the average iteration count over a 3×3 grid of samples spaced AASizeX and AASizeY
	/// around the start point, so the result lies between 0 and 20 and edges are softened.
	/// </summary>
	public virtual float JuliaSet( float startX,   float startY,   float u,   float v,   float AASizeX,   float AASizeY ) {
    	var sizeInstLength = 1;
    	var iterations = 0;
    	var x = startX;
        var y = startY;
        var resultant = 0f;
        
        for (var sizeInstMult = -sizeInstLength; sizeInstMult <= sizeInstLength; sizeInstMult++) {
            for (var  sizeInstIter = -sizeInstLength; sizeInstIter <= sizeInstLength; sizeInstIter++) {
                iterations = 0;
                x = startX + (sizeInstMult * AASizeX);
                y = startY + (sizeInstIter * AASizeY);
                var result = new Vector2(x, y).magnitude;
	            // A sample starting at magnitude 3 or more contributes 0 iterations.
	            if(!(result >= 3)){
		            while(true){
		            	// One step maps (x, y) to (x² − y² + u, x·y + v).
		            	var xx = ((x * x) - (y * y)) + u;
		            	var yy = ((x * y) + v);
		            	// Escape is judged on the magnitude before this step, so a sample that
		            	// leaves radius 3 on its first step still counts 2 iterations; the cap is
		            	// 20.
		            	result = new Vector2(x, y).magnitude;
			            // redefine Z to be Zsquared + c where
			            // Ztemp = (x^2 - y^2) + a
		            	
			            x = xx;
			            y = yy;
			            
		            	iterations++;
		                juliaIterations++;
		            	if(!(iterations < 20 && result < 3)){
			                break;
			            }
		            }
				}
	            resultant = resultant + iterations;
            }
        }
        
        // Divides by the 9 samples; for example, eight samples at 20 and one at 2 give 162 / 9 =
        // 18.
        resultant = resultant / (((sizeInstLength * 2) + 1) * ((sizeInstLength * 2) + 1));
        return resultant;
    }
		
	/// <summary>
	/// For each of two patterns, tries up to 12 random windows and constants and keeps the map
	/// whose noisy share is closest to 0.3.
	/// </summary>
	public virtual void RenderPattern( Rect renderArea ) {
		juliaIterations = 0;
		var t_1 = Time.realtimeSinceStartup;
		var myWallpapers = new List<float[,]>();
		var minTValue = new int[2];
		var maxTValue = new int[2];
		var allPixels = 0f;
		var noisyPixels = 0f;
		for(var globalPrepIterator = 0; globalPrepIterator < 2; globalPrepIterator++){
			Wallpaper bestWall = null;
			for (var prepIterator = 0; prepIterator < 12; prepIterator++) {
				// The window corner lies between -2.1 and 1 on each axis, its size between 0.1 and
				// 1, and the constant (u, v) between -0.5 and 0.5.
				var startScreenArea = new Rect(UnityEngine.Random.Range(-2.1f, 1f), UnityEngine.Random.Range(-2.1f, 1f), UnityEngine.Random.Range(0.1f, 1f), UnityEngine.Random.Range(0.1f, 1f));
				var uModifier = UnityEngine.Random.Range(-0.5f, 0.5f);
				var vModifier = UnityEngine.Random.Range(-0.5f, 0.5f);
				
				var pixelMap = (float[,])Array.CreateInstance(typeof(float),(int)renderArea.width,(int)renderArea.height);
				// Reset for each attempt; min and max are stored as truncated ints, so 7.8 is kept
				// as 7.
				minTValue[globalPrepIterator] = 100;
				maxTValue[globalPrepIterator] = -1;
				for (var rPW = 0; rPW < renderArea.width; rPW++) {
					for (var rPH = 0; rPH < renderArea.height; rPH++) {
						// Each pixel maps linearly into the window, with sample offsets of half a
						// pixel's window span.
						var t = JuliaSet(startScreenArea.xMin + (startScreenArea.width * (rPW / renderArea.width)), startScreenArea.yMin + (startScreenArea.height * (rPH / renderArea.height)), uModifier, vModifier, startScreenArea.width * (0.5f / renderArea.width), startScreenArea.height * (0.5f / renderArea.height));
						pixelMap[rPW, rPH] = t;
						if(t < minTValue[globalPrepIterator]){
							minTValue[globalPrepIterator] = (int) t;
						}
						if(t > maxTValue[globalPrepIterator]){
							maxTValue[globalPrepIterator] = (int) t;
						}
					}
				}
				allPixels = 0f;
				noisyPixels = 0f;
				for (var rPW = 0; rPW < renderArea.width; rPW++) {
					for (var rPH = 0; rPH < renderArea.height; rPH++) {
						allPixels += 1;
						// A pixel counts as noisy when its value is 30 or more, or when the map is
						// flat or its maximum is 1 or less; such pixels are drawn as random noise
						// later.
						if (!(pixelMap[rPW, rPH] >= 30) && (minTValue[globalPrepIterator] != maxTValue[globalPrepIterator]) && (maxTValue[globalPrepIterator] > 1)) {
							
						} else {
							noisyPixels += 1;
						}
					}
				}
				
				if( !(bestWall == null) ){
					// A candidate replaces the stored one only when strictly closer to 0.3; 0.27
					// beats a stored 0.4, and a tie keeps the earlier map.
					if(!(Mathf.Abs(0.3f - (noisyPixels / allPixels)) >= Mathf.Abs(0.3f - bestWall.noisePercentage))){
						//best wall od this iteration becomes the real best wall
						var winner = prepIterator;
						bestWall = new Wallpaper();
						bestWall.noisePercentage = noisyPixels / allPixels;
						bestWall.pixels = pixelMap;
						bestWall.minT = minTValue[globalPrepIterator];
						bestWall.maxT = maxTValue[globalPrepIterator];
						
					}
				}else{
					//best wall od this iteration becomes the real best wall
					var winner = prepIterator;
					bestWall = new Wallpaper();
					bestWall.noisePercentage = noisyPixels / allPixels;
					bestWall.pixels = pixelMap;
					bestWall.minT = minTValue[globalPrepIterator];
					bestWall.maxT = maxTValue[globalPrepIterator];
				}
				// Stops early when the best is within 0.05 of 0.3, but only during the first nine
				// attempts; from the tenth on, the loop runs to 12.
				if(prepIterator < 9 && Mathf.Abs(0.3f - bestWall.noisePercentage) < 0.05f){
					break;
				}
			}	
			myWallpapers.Add(bestWall.pixels);
			// Restores the winner's range, since later attempts overwrote these entries.
			minTValue[globalPrepIterator] = bestWall.minT;
			maxTValue[globalPrepIterator] = bestWall.maxT;
		}
		var t_2 = Time.realtimeSinceStartup;
		// Normalizes the first map by its range; a flat map gives an infinite factor rather than
		// an exception, and its pixels take the random branch instead.
		var myDen = 1f / (maxTValue[0] - minTValue[0]);
		for (var rPW = 0; rPW < renderArea.width; rPW++) {
			for (var rPH = 0; rPH < renderArea.height; rPH++) {
				float thisPixelP;
				if (!(myWallpapers[0][rPW, rPH] >= 30) && (minTValue[0] != maxTValue[0]) && (maxTValue[0] > 1)) {
					thisPixelP = (myWallpapers[0][rPW, rPH] - minTValue[0]) * myDen;
				} else {
					noisyPixels += 1;
					thisPixelP = UnityEngine.Random.value;
				}
				// Smoothstep 3p² − 2p³ eases the gradient; p = 0.25 becomes 0.15625.
				thisPixelP = 3 * thisPixelP * thisPixelP - 2 * thisPixelP * thisPixelP * thisPixelP;
				// The first pattern fills the bottom rows upward from row 0.
				renderTexture.SetPixel(rPW, rPH, Color.Lerp(myColors[0], myColors[1], thisPixelP));
			}
		}
		
		myDen = 1f / (maxTValue[1] - minTValue[1]);
		for (var rPW = 0; rPW < renderArea.width; rPW++) {
			for (var rPH = 0; rPH < renderArea.height; rPH++) {
				allPixels += 1;
				float thisPixelP;
				if (!(myWallpapers[1][rPW, rPH] >= 30) && (minTValue[1] != maxTValue[1]) && (maxTValue[1] > 1)) {
					thisPixelP = (myWallpapers[1][rPW, rPH] - minTValue[1]) * myDen;
				} else {
					noisyPixels += 1;
					thisPixelP = UnityEngine.Random.value;
				}
				thisPixelP = 3 * thisPixelP * thisPixelP - 2 * thisPixelP * thisPixelP * thisPixelP;
				// The second pattern is written upside down into the top rows, so map row 0 lands
				// on the texture's last row.
				renderTexture.SetPixel(rPW, (renderTexture.height-1) - rPH, Color.Lerp(myColors[0], myColors[1], thisPixelP));
			}
		}
		
		// Fills the left quarter of the texture with tiles built from both patterns, skipping the
		// origin tile that already holds the first one.
		for(var rWidth = 0; rWidth < (renderTexture.width / 4); rWidth = (int)(rWidth + renderArea.width)){
			for(var rHeight = 0; rHeight < renderTexture.height; rHeight = (int)(rHeight + renderArea.height)){
				if(!(rWidth == 0 && rHeight == 0)){
					for (var rPW = 0; rPW < renderArea.width; rPW++) {
						for (var rPH = 0; rPH < renderArea.height; rPH++) {
							var newFixPos = new Vector2(rWidth, rHeight);
							if(repeatMode == 0){
								newFixPos.x = newFixPos.x + rPW;
							}else if(repeatMode == 1){
								// The tile column index is rWidth / width; with width 4, rWidth 8
								// gives 2 (unmirrored) and rWidth 4 gives 1 (mirrored).
								if((rWidth / renderArea.width) % 2 == 0){
									newFixPos.x = newFixPos.x + rPW;
								}else{
									newFixPos.x = newFixPos.x + ((renderArea.width - 1) - rPW);
								}
							}
							var texPointPW = Mathf.PingPong(rHeight, 112) / 112;
							
							// Odd tile rows are flipped vertically whatever repeatMode is.
							if((rHeight / renderArea.height) % 2 == 0){
								newFixPos.y = newFixPos.y + rPH;
							}else{
								newFixPos.y = newFixPos.y + ((renderArea.height - 1) - rPH );
							}
							// The blend weight ping-pongs over 112 rows: row 56 gives 0.5, row 112
							// gives 1, row 168 gives 0.5 again.
							var texPoint = newFixPos.y / 112;
							texPoint = Mathf.PingPong(texPoint, 1);
							// Each pixel fades from the half-brightness first pattern to the
							// matching pixel of the flipped second pattern as the weight rises.
							renderTexture.SetPixel((int)newFixPos.x, (int)newFixPos.y, Color.Lerp(renderTexture.GetPixel(rPW, rPH) * 0.5f, renderTexture.GetPixel(rPW, (renderTexture.height-1) - rPH), texPoint));
						}
					}
				}
					
			}
		}
		
		// Uploads all pattern writes before the wall tinting starts.
		renderTexture.Apply();
		var pixelCopy = new Color[224, 224];
		for (var rPW = 0; rPW < 224; rPW++) {
			for (var rPH = 0; rPH < 224; rPH++) {
				pixelCopy[rPW, rPH] = renderTexture.GetPixel(rPW, rPH);
			}
		}
		// The wall tint is a random palette entry moved 35% toward its gray brightened by 1.5; the
		// trim tint lies between trimMinColor and trimMaxColor.
		var tintingPatr = wallpaperColors[UnityEngine.Random.Range(0, wallpaperColors.Length)];
		tintingPatr = Color.Lerp(tintingPatr, new Color(tintingPatr.grayscale, tintingPatr.grayscale, tintingPatr.grayscale) * 1.5f, 0.35f);
		var tintingPatr2 = Color.Lerp(trimMinColor, trimMaxColor, UnityEngine.Random.value);
		var internalPixelCount = 0;
		// Multiplies the upper half of the first quarter of columns by the wall tint,
		// component-wise, writing into the texture chosen in Start.
		for (var rWidth = 0; rWidth < (permawallOriginalTexture.width / 4); rWidth++) {
			for (var rHeight = permawallOriginalTexture.height - 1; rHeight >= permawallOriginalTexture.height / 2; rHeight--) {
				internalPixelCount++;
				var tempColor = permawallOriginalTexture.GetPixel(rWidth, rHeight);
				tempColor = tempColor * tintingPatr;
				permawallTintedTexture.SetPixel(rWidth, rHeight, tempColor);
			}
		}
		// The second quarter of columns in the same upper half gets the trim tint; other pixels of
		// permawallTintedTexture are not written here.
		for (var rWidth = (permawallOriginalTexture.width / 4); rWidth < (permawallOriginalTexture.width / 2); rWidth++) {
			for (var rHeight = permawallOriginalTexture.height - 1; rHeight >= permawallOriginalTexture.height / 2; rHeight--) {
				internalPixelCount++;
				var tempColor = permawallOriginalTexture.GetPixel(rWidth, rHeight);
				tempColor = tempColor * tintingPatr2;
				permawallTintedTexture.SetPixel(rWidth, rHeight, tempColor);
			}
		}
		//actually apply tinting
		permawallTintedTexture.Apply();
	}
	
	public virtual void Main() {
	}
}
