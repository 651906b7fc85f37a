/*
 * Level-generation helpers on GodControl that work on the shared string grid map, the integer grid
 * roomMap and the openTiles floor list. FloodFill carves a connected region of roomless tiles into
 * air and tags it with a room number. makePermawalls and makeMirroredPermawalls grow straight
 * permanent wall lines through open floor over ten trial copies of the grid, then write the best
 * copy back into map and openTiles. OrientPositionToWalls measures or classifies the nearest
 * permanent wall or map edge around a tile. PickObstacles and TintPalette draw an obstacle set and
 * a three-colour palette (built with HSVToRGB) while Unity's global Random is seeded from the
 * building's colorSeed, which makes those draws repeat for a given seed, and then reseed it from
 * the clock.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GodControl : MonoBehaviour
{
    /// <summary>
    /// Scanline flood fill from startTile. Each dequeued seed that checkRoomlessTile accepts is
    /// widened left and right to the full run of accepted tiles in its row, and every tile of that
    /// run is set to "air", tagged with room in roomMap and returned. Accepted tiles directly above
    /// and below the run are queued as new seeds. Seeds that are rejected but pass checkDoorTile
    /// get the room number only, so doors are tagged but neither carved nor returned. If startTile
    /// is neither accepted nor a door, the result is empty.
    /// </summary>
    public virtual List<Vector2> FloodFill(Vector2 startTile, int room)
    {
        int i;
        var floodTiles = new List<Vector2>();
        Vector2 currentTile;
        Vector2 leftEdge;
        Vector2 rightEdge;
        var returnTiles = new List<Vector2>();
        // floodTiles acts as a FIFO queue: the head is read at index 0 and removed only after it
        // has been processed, so a tile can be queued more than once and is simply re-tested when
        // it reaches the head.
        floodTiles.Add(startTile);
        while (floodTiles.Count > 0)
        {
            currentTile = floodTiles[0];
            if (checkRoomlessTile(currentTile, map))
            {
                leftEdge = currentTile;
                rightEdge = currentTile;
                // Walk outward while the neighbour is still accepted; both edges are inclusive, so
                // a lone accepted tile gives leftEdge == rightEdge and a span of one.
                while (checkRoomlessTile(leftEdge - Vector2.right, map))
                {
                    leftEdge = leftEdge - Vector2.right;
                }
                while (checkRoomlessTile(rightEdge + Vector2.right, map))
                {
                    rightEdge = rightEdge + Vector2.right;
                }
                i = (int) leftEdge.x;
                while (i <= rightEdge.x)
                {
                    // Each span tile is written to map and roomMap immediately, so seeds processed
                    // later in this fill are tested against the updated grids.
                    map[i, (int) currentTile.y] = "air";
                    returnTiles.Add(new Vector2(i, currentTile.y));
                    roomMap[i, (int) currentTile.y] = room;
                    // A seed is queued for every accepted tile above and below the span, not one
                    // per run; for example, a span of five under an open row queues five seeds for
                    // that row, and the extra ones are re-tested by checkRoomlessTile when they
                    // reach the head of the queue.
                    if (checkRoomlessTile(new Vector2(i, currentTile.y + 1), map))
                    {
                        floodTiles.Add(new Vector2(i, currentTile.y + 1));
                    }
                    if (checkRoomlessTile(new Vector2(i, currentTile.y - 1), map))
                    {
                        floodTiles.Add(new Vector2(i, currentTile.y - 1));
                    }
                    i++;
                }
            }
            else
            {
                // Rejected tiles that are doors join the room in roomMap but keep their map value
                // and are not expanded, so the fill does not spread through them.
                if (checkDoorTile(currentTile, map))
                {
                    roomMap[(int) currentTile.x, (int) currentTile.y] = room;
                }
            }
            floodTiles.RemoveAt(0);
        }
        return returnTiles;
    }
    /// <summary>
    /// Converts hue in degrees plus saturation and value (both expected in 0..1) to an RGB Color
    /// using the hexcone formula: chroma = v*s, the hue's 60-degree sector decides which channel
    /// gets chroma and which gets the secondary component, and v - chroma is then added to every
    /// channel. Example: h = 120, s = 1, v = 1 gives chroma 1, piece 2 and xComponent 0, which is
    /// the sector 2..3 case, so the result is (0, 1, 0).
    /// </summary>
    public virtual Color HSVToRGB(float h, float s, float v)
    {
        // Hue is wrapped into [0, 360) so piece always falls in [0, 6) and one of the six branches
        // sets the colour; for example, h = -30 becomes 330 and h = 725 becomes 5.
        while (h < 0)
        {
            h += 360;
        }
        while (h >= 360)
        {
            h -= 360;
        }
        var returnColor = new Color();
        float chroma = v*s;
        float piece = h/60;
        // xComponent rises and falls linearly inside each sector: hue 330 gives piece 5.5 and
        // piece % 2 = 1.5, so xComponent = chroma * (1 - 0.5), half the chroma.
        float xComponent = chroma*(1 - Mathf.Abs((piece%2) - 1));
        if (piece < 1)
        {
            // The three-argument Color constructor sets alpha to 1, so the returned colour is
            // opaque.
            returnColor = new Color(chroma, xComponent, 0);
        }
        else
        {
            if (piece < 2)
            {
                returnColor = new Color(xComponent, chroma, 0);
            }
            else
            {
                if (piece < 3)
                {
                    returnColor = new Color(0, chroma, xComponent);
                }
                else
                {
                    if (piece < 4)
                    {
                        returnColor = new Color(0, xComponent, chroma);
                    }
                    else
                    {
                        if (piece < 5)
                        {
                            returnColor = new Color(xComponent, 0, chroma);
                        }
                        else
                        {
                            if (piece < 6)
                            {
                                returnColor = new Color(chroma, 0, xComponent);
                            }
                        }
                    }
                }
            }
        }
        // Adding v - chroma lifts all channels equally so the largest channel equals v; with s = 0
        // the chroma is 0 and the result is the grey (v, v, v).
        float gap = v - chroma;
        returnColor.r = returnColor.r + gap;
        returnColor.g = returnColor.g + gap;
        returnColor.b = returnColor.b + gap;
        return returnColor;
    }
    /// <summary>
    /// Searches rings of increasing Manhattan distance j around tile until it reaches a cell that
    /// is outside the level bounds or holds "permawall" or "outside". With getDistance it returns
    /// that j. Otherwise it returns a side code for the offset to the found cell: 1 when it lies
    /// mainly toward negative x, 3 toward positive x, 2 toward negative y and 0 toward positive y,
    /// with exact diagonals counted as horizontal.
    /// </summary>
    public virtual int OrientPositionToWalls(Vector2 tile, bool getDistance)
    {
        int i;
        int k;
        int j = 1;
        var shouldEscape = true;
        Vector2 wallPosition = new Vector2();
        // The search always ends, because ring j eventually reaches past the level bounds, and
        // that counts as a hit.
        while (shouldEscape)
        {
            i = -j;
            while (i <= j)
            {
                k = -j;
                while (k <= j)
                {
                    // Only cells exactly j steps away (a diamond) are tested. They are visited
                    // with i from -j upward and then k from -j upward, so when several cells at
                    // the same distance qualify, the one with the smallest x offset wins, then the
                    // smallest y offset. Example: for tile (5,5) with walls at (3,5) and (7,5) and
                    // nothing at distance 1, j = 2 finds (3,5) first, giving offset (-2,0) and
                    // code 1.
                    if (Mathf.Abs(i) + Mathf.Abs(k) == j)
                    {
                        wallPosition = tile + new Vector2(i, k);
                        // Bounds are tested before the map lookup, so the lookup below never
                        // indexes outside the grid.
                        if ((((wallPosition.x < 0) || (wallPosition.x >= levelWidth)) || (wallPosition.y < 0)) || (wallPosition.y >= levelHeight))
                        {
                            shouldEscape = false;
                            break;
                        }
                        if ((map[(int) wallPosition.x, (int) wallPosition.y] == "permawall") || (map[(int) wallPosition.x, (int) wallPosition.y] == "outside"))
                        {
                            shouldEscape = false;
                            break;
                        }
                    }
                    // These checks carry the found state out of the nested loops, so j and
                    // wallPosition are left at the hit.
                    if (!shouldEscape)
                    {
                        break;
                    }
                    k++;
                }
                if (!shouldEscape)
                {
                    break;
                }
                i++;
            }
            if (!shouldEscape)
            {
                break;
            }
            j++;
        }
        int finalOrientation;
        if (getDistance)
        {
            finalOrientation = j;
        }
        else
        {
            i = (int) (wallPosition.x - tile.x);
            k = (int) (wallPosition.y - tile.y);
            // Comparing absolute offsets picks the dominant axis; a tie such as (-1,1) counts as
            // horizontal and gives 1.
            if (Mathf.Abs(k) <= Mathf.Abs(i))
            {
                if (i <= 0)
                {
                    finalOrientation = 1;
                }
                else
                {
                    finalOrientation = 3;
                }
            }
            else
            {
                if (k <= 0)
                {
                    finalOrientation = 2;
                }
                else
                {
                    finalOrientation = 0;
                }
            }
        }
        return finalOrientation;
    }
    /// <summary>
    /// Fills availableObstacles with numberOfObstacles distinct entries of allObstacles, drawn at
    /// random without replacement after the count is clamped to 1..allObstacles.Length. If none of
    /// the picks has maxInstances 0, maxInstances is set to 0 on randomly chosen picks.
    /// </summary>
    public virtual void PickObstacles(int numberOfObstacles)
    {
        if (numberOfObstacles < 1)
        {
            numberOfObstacles = 1;
        }
        if (numberOfObstacles > allObstacles.Length)
        {
            numberOfObstacles = allObstacles.Length;
        }
        // For these game types, unless endingLevel is 1 or 3, Unity's global Random is seeded from
        // the building's colorSeed, so the same seed yields the same obstacle set; the seed is
        // replaced from the clock at the end of the method.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "tutorial" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
        {
            if (endingLevel != 3 && endingLevel != 1)
            {
                Random.seed = LevelControl.cBuilding.colorSeed;
            }
        }
        int i;
        int newIndex;
        var unusedObstacles = new List<Obstacle>();
        var gotStationary = false;
        availableObstacles = new List<Obstacle>();
        i = 0;
        while (i < allObstacles.Length)
        {
            unusedObstacles.Add(allObstacles[i]);
            i++;
        }
        i = 0;
        while (i < numberOfObstacles)
        {
            // Random.Range with integer arguments excludes the upper bound, so newIndex is always
            // a valid index into the shrinking list, and removing the picked entry keeps the picks
            // distinct. Example: with 5 obstacles and 3 requested, the picks come from lists of 5,
            // 4 and 3 entries.
            newIndex = Random.Range(0, unusedObstacles.Count);
            availableObstacles.Add(unusedObstacles[newIndex]);
            if (unusedObstacles[newIndex].maxInstances == 0)
            {
                gotStationary = true;
            }
            unusedObstacles.RemoveAt(newIndex);
            i++;
        }
        i = 0;
        // gotStationary is not updated inside this loop, so when no pick was stationary it makes
        // three forced picks that may land on the same obstacle, leaving one to three obstacles
        // with maxInstances 0.
        while (i < 3)
        {
            if (!gotStationary)
            {
                // Assigning a field through the list indexer only compiles for a reference type,
                // so this changes the same Obstacle object that allObstacles holds, and the change
                // lasts beyond this call.
                availableObstacles[Random.Range(0, availableObstacles.Count)].maxInstances = 0;
            }
            i++;
        }
        // Reseeding from frame count and real time makes later draws vary again. "tutorial" is in
        // the seeding list above but not here, so in tutorials the sequence continues from the
        // colour seed.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
        {
            if (endingLevel != 1 && endingLevel != 3)
            {
                Random.seed = ((int) ((Time.frameCount*7.5f) + (Mathf.Floor(Time.realtimeSinceStartup*6241))))%1053243;
            }
        }
    }
    /// <summary>
    /// Rebuilds the level's colour palette. It restores paletteTexture and every floor texture from
    /// their originals, derives three related colours with HSVToRGB from one random hue, multiplies
    /// fixed blocks of the palette texture and randomly chosen floor textures by those colours,
    /// tints two more blocks with a ramp where red is at least green and green at least blue, and
    /// uploads everything with Apply. The three colours are also stored in paletteColors and
    /// WallpaperControl.wallpaperColors.
    /// </summary>
    public virtual void TintPalette()
    {
        // Seeded as in PickObstacles, so with the same colorSeed the carpet weights and colour
        // draws repeat.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "tutorial" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
        {
            if (endingLevel != 1 && endingLevel != 3)
            {
                Random.seed = LevelControl.cBuilding.colorSeed;
            }
        }
        var pix = new Color[0];
        Vector3 tintVector;
        int i;
        int j;
        // carpetWeights chooses, for each floor texture, which of the three colours will tint it:
        // 0, 1 or 2, because the integer Random.Range excludes 3.
        var carpetWeights = new int[originalFloors.Length];
        i = 0;
        while (i < originalFloors.Length)
        {
            carpetWeights[i] = Random.Range(0, 3);
            i++;
        }
        float randomHue;
        float maxChroma;
        float value;
        float lightnessDeviation;
        float valueDeviation;
        var color = new Color();
        i = 0;
        // Each pass restores paletteTexture from originalPalette and one floor texture from its
        // original, so repeated calls tint fresh pixels instead of compounding earlier tints;
        // paletteColors is reallocated here as well.
        while (i < originalFloors.Length)
        {
            originalFloor = originalFloors[i];
            paletteColors = new Color[3];
            pix = originalPalette.GetPixels();
            paletteTexture.SetPixels(pix);
            pix = originalFloor.GetPixels();
            floorTextures[i].SetPixels(pix);
            i++;
        }
        // Raising Random.value to the power 0.4 pushes it toward 1, so the hue offset between the
        // outer colours and the middle one lies in 0..180 degrees and is usually large; for
        // example, a draw of 0.5 gives about 0.758 * 180 = 136 degrees.
        lightnessDeviation = Mathf.Pow(Random.value, 0.4f)*180;
        // The square roots map these ranges to roughly 0.67..1 for valueDeviation and 0.45..0.77
        // for value, while maxChroma lies in 0..about 0.66.
        valueDeviation = Mathf.Pow(Random.Range(0.45f, 1), 0.5f);
        randomHue = Random.Range(0, 360f);
        maxChroma = Mathf.Pow(Random.Range(0, 0.6f), 0.8f);
        value = Mathf.Pow(Random.Range(0.2f, 0.6f), 0.5f);
        // A challenge whose forceHue is not -1 fixes the hue and narrows the spread: the hue
        // offset drops to at most 15 degrees, and chroma and value are drawn from higher ranges.
        // The earlier draws are still made, so the same number of random values is used either
        // way.
        if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.forceHue != -1)
        {
            randomHue = ChallengeControl.selectedChallenge.forceHue;
            maxChroma = Mathf.Pow(Random.Range(0.5f, 0.7f), 0.8f);
            value = Mathf.Pow(Random.Range(0.5f, 0.8f), 0.5f);
            lightnessDeviation = Mathf.Pow(Random.value, 0.4f)*15;
            valueDeviation = Mathf.Pow(Random.Range(0.35f, 1), 0.5f);
        }
        // Block coordinates are written for a palette 1024 pixels high and scaled by the real
        // height on both axes; for a 512-high texture, the first block is read at (0, 462) with
        // size 50x50.
        float textureScaleConversion = paletteTexture.height / 1024.0f;
        pix = paletteTexture.GetPixels((int)(0 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion));
        tintVector = new Vector3();
        // First colour: the hue is shifted forward by lightnessDeviation and the value is scaled
        // once by valueDeviation; HSVToRGB wraps hues above 360.
        color = HSVToRGB(randomHue + lightnessDeviation, maxChroma, value * valueDeviation);
        WallpaperControl.wallpaperColors[0] = color;
        tintVector.x = color.r;
        tintVector.y = color.g;
        tintVector.z = color.b;
        paletteColors[0] = color;
        i = 0;
        while (i < pix.Length)
        {
            // Every colour channel is at most value, which is below 1, so multiplying darkens and
            // tints the block while leaving alpha unchanged.
            pix[i].r = pix[i].r*tintVector.x;
            pix[i].g = pix[i].g*tintVector.y;
            pix[i].b = pix[i].b*tintVector.z;
            i++;
        }
        paletteTexture.SetPixels((int)(0 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        i = 0;
        while (i < pix.Length)
        {
            // pix still holds the tinted block, so the copy written at x = 300 has the same tint
            // at alpha 0.5.
            pix[i].a = 0.5f;
            i++;
        }
        paletteTexture.SetPixels((int)(300 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        j = 0;
        while (j < originalFloors.Length)
        {
            // Only floors with weight 0 take the first colour; the matching loops after the second
            // and third colours handle weights 1 and 2, so each floor is tinted exactly once.
            // carpetColor ends as the last of the three colours that at least one floor received.
            if (carpetWeights[j] == 0)
            {
                carpetColor = color;
                pix = floorTextures[j].GetPixels();
                i = 0;
                while (i < pix.Length)
                {
                    pix[i].r = pix[i].r*tintVector.x;
                    pix[i].g = pix[i].g*tintVector.y;
                    pix[i].b = pix[i].b*tintVector.z;
                    i++;
                }
                floorTextures[j].SetPixels(pix);
            }
            j++;
        }
        pix = paletteTexture.GetPixels((int)(100 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion));
        tintVector = new Vector3();
        // Second colour: the unshifted hue at the base value.
        color = HSVToRGB(randomHue, maxChroma, value);
        WallpaperControl.wallpaperColors[1] = color;
        tintVector.x = color.r;
        tintVector.y = color.g;
        tintVector.z = color.b;
        paletteColors[1] = color;
        i = 0;
        while (i < pix.Length)
        {
            pix[i].r = pix[i].r*tintVector.x;
            pix[i].g = pix[i].g*tintVector.y;
            pix[i].b = pix[i].b*tintVector.z;
            i++;
        }
        paletteTexture.SetPixels((int)(100 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        i = 0;
        while (i < pix.Length)
        {
            pix[i].a = 0.5f;
            i++;
        }
        // As with the first colour, the tinted block is copied at alpha 0.5, here to x = 400.
        paletteTexture.SetPixels((int)(400 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        j = 0;
        while (j < originalFloors.Length)
        {
            if (carpetWeights[j] == 1)
            {
                carpetColor = color;
                pix = floorTextures[j].GetPixels();
                i = 0;
                while (i < pix.Length)
                {
                    pix[i].r = pix[i].r*tintVector.x;
                    pix[i].g = pix[i].g*tintVector.y;
                    pix[i].b = pix[i].b*tintVector.z;
                    i++;
                }
                floorTextures[j].SetPixels(pix);
            }
            j++;
        }
        pix = paletteTexture.GetPixels((int)(200 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion));
        tintVector = new Vector3();
        // Third colour: the hue is shifted back by the same offset and the value is scaled by
        // valueDeviation twice, giving it the lowest value of the three.
        color = HSVToRGB(randomHue - lightnessDeviation, maxChroma, value*valueDeviation*valueDeviation);
        WallpaperControl.wallpaperColors[2] = color;
        tintVector.x = color.r;
        tintVector.y = color.g;
        tintVector.z = color.b;
        paletteColors[2] = color;
        i = 0;
        while (i < pix.Length)
        {
            pix[i].r = pix[i].r*tintVector.x;
            pix[i].g = pix[i].g*tintVector.y;
            pix[i].b = pix[i].b*tintVector.z;
            i++;
        }
        paletteTexture.SetPixels((int)(200 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        i = 0;
        while (i < pix.Length)
        {
            pix[i].a = 0.5f;
            i++;
        }
        paletteTexture.SetPixels((int)(500 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        j = 0;
        while (j < originalFloors.Length)
        {
            if (carpetWeights[j] == 2)
            {
                carpetColor = color;
                pix = floorTextures[j].GetPixels();
                i = 0;
                while (i < pix.Length)
                {
                    pix[i].r = pix[i].r*tintVector.x;
                    pix[i].g = pix[i].g*tintVector.y;
                    pix[i].b = pix[i].b*tintVector.z;
                    i++;
                }
                floorTextures[j].SetPixels(pix);
            }
            j++;
        }
        // Blocks at x = 800 and 900 get a ramp whose red channel is the value of the colour given
        // to the first floor (carpetWeights[0]), clamped to 0.4..0.8. Green and blue are each a
        // random 30 to 75 percent of the channel before. Example: value 0.7 with weight 1 gives
        // red 0.7, and draws of 0.5 give green 0.35 and blue 0.175.
        pix = paletteTexture.GetPixels((int)(800 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion));
        tintVector = new Vector3();
        if (carpetWeights[0] == 0)
        {
            tintVector.x = value*valueDeviation;
        }
        else
        {
            if (carpetWeights[0] == 1)
            {
                tintVector.x = value;
            }
            else
            {
                if (carpetWeights[0] == 2)
                {
                    tintVector.x = value*valueDeviation*valueDeviation;
                }
            }
        }
        if (tintVector.x < 0.4f)
        {
            tintVector.x = 0.4f;
        }
        if (tintVector.x > 0.8f)
        {
            tintVector.x = 0.8f;
        }
        tintVector.y = tintVector.x*Random.Range(0.3f, 0.75f);
        tintVector.z = tintVector.y*Random.Range(0.3f, 0.75f);
        i = 0;
        while (i < pix.Length)
        {
            pix[i].r = pix[i].r*tintVector.x;
            pix[i].g = pix[i].g*tintVector.y;
            pix[i].b = pix[i].b*tintVector.z;
            i++;
        }
        paletteTexture.SetPixels((int)(800 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        // The x = 900 block is multiplied by the same tintVector as the x = 800 block.
        pix = paletteTexture.GetPixels((int)(900 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion));
        i = 0;
        while (i < pix.Length)
        {
            pix[i].r = pix[i].r*tintVector.x;
            pix[i].g = pix[i].g*tintVector.y;
            pix[i].b = pix[i].b*tintVector.z;
            i++;
        }
        paletteTexture.SetPixels((int)(900 * textureScaleConversion), (int)(924 * textureScaleConversion), (int)(100 * textureScaleConversion), (int)(100 * textureScaleConversion), pix);
        // SetPixels only edits the CPU-side copy; Apply uploads the floor textures and the palette
        // so the tints take effect in rendering.
        i = 0;
        while (i < originalFloors.Length)
        {
            floorTextures[i].Apply();
            i++;
        }
        paletteTexture.Apply();
        // Reseeded from the clock for the same game types as in PickObstacles, again leaving
        // tutorials on the colour-seeded sequence.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
        {
            if (endingLevel != 1 && endingLevel != 3)
            {
                Random.seed = ((int) (Time.frameCount + (Mathf.Floor(Time.realtimeSinceStartup*1000))))%1412309;
            }
        }
    }
    /// <summary>
    /// Grows random permanent walls through open floor. Ten independent attempts each copy map and
    /// openTiles, place a seed wall on a floor tile with no wall in its 3x3 neighbourhood, and then
    /// repeatedly extend straight wall lines from existing wall tiles until walls lines succeed or
    /// the try budget runs out. The attempt that placed the most wall tiles is copied back into map
    /// and openTiles. When endingLevel is 1, a fixed barrier is drawn instead.
    /// </summary>
    public virtual void makePermawalls(int walls)
    {
        var attempts = 10;
        var j = 0;
        var mapLists = new List<string[,]>();
        var floorLists = new List<List<Vector2>>();
        var floorSpaces = new float[attempts];
        allPermawallTiles = new List<Vector2>();
        int i;
        int n;
        int k;
        int l;
        int m;
        int shouldShortCircuit;
        Vector2 tile = new Vector2();
        Vector2 direction;
        Vector2 perpDirection;
        Vector2 potentialPosition;
        var wallPath = new List<Vector2>();
        int randomLength;
        float valueHolder;
        var valid = true;
        var prohibitedPerps = new List<Vector2>();
        List<Vector2> cornerCandidates;
        string[,] cMap;
        List<Vector2> cLevelFloors;
        // Tries are capped per attempt: once try number 2*walls + 1 has run, the attempt stops;
        // for example, walls = 3 allows up to 7 tries, failed ones included.
        maxWallIterations = walls*2;
        // endingLevel 1 gets a fixed layout: column x = 8 becomes permawall except rows 7 to 9,
        // which become a three-tile gate. openTiles is not updated and no attempts are run.
        if (endingLevel == 1)
        {
            i = 0;
            while (i < levelWidth)
            {
                n = 0;
                while (n < levelHeight)
                {
                    if (i == 8)
                    {
                        if ((n < 7) || (n > 9))
                        {
                            map[i, n] = "permawall";
                        }
                        else
                        {
                            map[i, n] = "gate";
                        }
                    }
                    n++;
                }
                i++;
            }
            return;
        }
        // With no walls requested, map and openTiles stay as they are, but allPermawallTiles has
        // already been emptied.
        if (walls <= 0)
        {
            return;
        }
        m = 0;
        while (m < attempts)
        {
            cornerCandidates = new List<Vector2>();
            // Each attempt works on its own copy of the grid and floor list, kept in mapLists and
            // floorLists so the best one can be restored after all attempts.
            mapLists.Add(new string[levelWidth, levelHeight]);
            floorLists.Add(new List<Vector2>());
            cLevelFloors = floorLists[floorLists.Count - 1];
            cMap = mapLists[mapLists.Count - 1];
            i = 0;
            while (i < openTiles.Count)
            {
                cLevelFloors.Add(openTiles[i]);
                i++;
            }
            i = 0;
            while (i < levelWidth)
            {
                k = 0;
                while (k < levelHeight)
                {
                    cMap[i, k] = map[i, k];
                    k++;
                }
                i++;
            }
            l = 0;
            // Seed search: random floor tiles are picked until one has no wall tile in the 3x3
            // block around it. From the 40th try the check is skipped, a message is printed, and
            // the tile picked on that try is used regardless.
            while (true)
            {
                l++;
                shouldShortCircuit = 0;
                n = Random.Range(0, cLevelFloors.Count);
                tile = cLevelFloors[n];
                if (l < 40)
                {
                    i = (int) (tile.x - 1);
                    while (i <= (tile.x + 1))
                    {
                        k = (int) (tile.y - 1);
                        while (k <= (tile.y + 1))
                        {
                            if (checkWallTile(new Vector2(i, k), cMap))
                            {
                                shouldShortCircuit = 1;
                            }
                            k++;
                        }
                        i++;
                    }
                }
                else
                {
                    print("max iterations");
                }
                if (shouldShortCircuit == 0)
                {
                    break;
                }
            }
            // The seed becomes permawall, leaves the floor list and starts cornerCandidates, the
            // pool of wall tiles that new lines start from.
            cLevelFloors.RemoveAt(n);
            allPermawallTiles.Add(tile);
            cMap[(int) tile.x, (int) tile.y] = "permawall";
            cornerCandidates.Add(tile);
            l = 0;
            k = 0;
            // k counts successful lines and l counts all tries. A failed try takes back its
            // increment with k--, and going past maxWallIterations pushes k beyond walls so the
            // loop ends.
            while (k < walls)
            {
                l++;
                tile = cornerCandidates[Random.Range(0, cornerCandidates.Count)];
                valueHolder = Random.value;
                prohibitedPerps = new List<Vector2>();
                // prohibitedPerps collects the unit directions whose adjacent cell checkWallTile
                // rejects; one of them is chosen as the growth direction, with +x as the fallback
                // when all four neighbours are walls.
                if (!checkWallTile(new Vector2(tile.x + 1, tile.y), cMap))
                {
                    prohibitedPerps.Add(new Vector2(1, 0));
                }
                if (!checkWallTile(new Vector2(tile.x - 1, tile.y), cMap))
                {
                    prohibitedPerps.Add(new Vector2(-1, 0));
                }
                if (!checkWallTile(new Vector2(tile.x, tile.y + 1), cMap))
                {
                    prohibitedPerps.Add(new Vector2(0, 1));
                }
                if (!checkWallTile(new Vector2(tile.x, tile.y - 1), cMap))
                {
                    prohibitedPerps.Add(new Vector2(0, -1));
                }
                if (prohibitedPerps.Count > 0)
                {
                    direction = prohibitedPerps[Random.Range(0, prohibitedPerps.Count)];
                }
                else
                {
                    direction = new Vector2(1, 0);
                }
                // Swapping the components gives the perpendicular axis, for example direction
                // (0,-1) gives perpDirection (-1,0); the side checks test both signs, so which
                // perpendicular results does not matter.
                perpDirection = new Vector2(direction.y, direction.x);
                valid = true;
                wallPath = new List<Vector2>();
                shouldShortCircuit = 1;
                // The walk steps along direction while the new cell is not a wall and neither side
                // has a wall within two cells, so a line keeps at least two open cells from
                // parallel walls. It also stops before adding a cell when the next cell is open
                // but has a wall beside it. A line may still run straight up to a wall it meets
                // head-on, because the walk then stops on that wall without adding it.
                while (valid)
                {
                    tile = tile + direction;
                    if (!checkWallTile(tile, cMap))
                    {
                        potentialPosition = tile + perpDirection;
                        if (!checkWallTile(potentialPosition, cMap) && !checkWallTile(potentialPosition + perpDirection, cMap))
                        {
                            potentialPosition = tile - perpDirection;
                            if (!checkWallTile(potentialPosition, cMap) && !checkWallTile(potentialPosition - perpDirection, cMap))
                            {
                                if (!checkWallTile(tile + direction, cMap) && (checkWallTile(tile + direction + perpDirection, cMap) || checkWallTile(tile + direction - perpDirection, cMap)))
                                {
                                    valid = false;
                                    continue;
                                }
                                wallPath.Add(tile);
                            }
                            else
                            {
                                valid = false;
                            }
                        }
                        else
                        {
                            valid = false;
                        }
                    }
                    else
                    {
                        valid = false;
                    }
                }
                // Only lines of three or more cells are kept. The first line is solid; each later
                // line leaves a gap of 1 or 2 cells at a random offset. Example: 5 cells, gap 2
                // and randomLength 1 leave cells 1 and 2 open, while cells 0, 3 and 4 become
                // permawall and corner candidates.
                if (wallPath.Count > 2)
                {
                    if (k == 0)
                    {
                        j = 0;
                    }
                    else
                    {
                        j = Random.Range(1, 3);
                    }
                    randomLength = Random.Range(0, (wallPath.Count - j));
                    i = 0;
                    while (i < wallPath.Count)
                    {
                        valid = true;
                        if (((j > 0) && (i >= randomLength)) && (i < (randomLength + j)))
                        {
                            valid = false;
                        }
                        if (valid)
                        {
                            cornerCandidates.Add(wallPath[i]);
                            // shouldShortCircuit is reused here as the cell's index in the floor
                            // list; removing the cell means later seeds and lines cannot use it.
                            shouldShortCircuit = cLevelFloors.IndexOf(wallPath[i]);
                            cLevelFloors.RemoveAt(shouldShortCircuit);
                            cMap[(int) wallPath[i].x, (int) wallPath[i].y] = "permawall";
                        }
                        i++;
                    }
                }
                else
                {
                    // A line of two cells or fewer is discarded, and k-- keeps it from counting
                    // toward walls.
                    k--;
                }
                if (l > maxWallIterations)
                {
                    k = 10000000;
                }
                k++;
            }
            // The score is the number of wall tiles this attempt placed: the seed plus the line
            // cells it kept, gaps excluded.
            floorSpaces[m] = cornerCandidates.Count;
            m++;
        }
        valueHolder = 0;
        n = -1;
        i = 0;
        // Strict > keeps the earliest attempt among equal scores. Every score is at least 1
        // because the seed is counted, so attempt 0 always sets n and a winner exists.
        while (i < floorSpaces.Length)
        {
            if (floorSpaces[i] > valueHolder)
            {
                valueHolder = floorSpaces[i];
                n = i;
            }
            i++;
        }
        {
            // map is reallocated and filled cell by cell, and openTiles is rebuilt, from the
            // winning attempt's copies.
            openTiles = new List<Vector2>();
            map = new string[levelWidth,levelHeight];
            i = 0;
            while (i < floorLists[n].Count)
            {
                openTiles.Add(floorLists[n][i]);
                i++;
            }
            i = 0;
            while (i < levelWidth)
            {
                k = 0;
                while (k < levelHeight)
                {
                    map[i, k] = mapLists[n][i, k];
                    k++;
                }
                i++;
            }
        }
        return;
    }
    /// <summary>
    /// Reflects a tile coordinate across the level's centre line: x is mirrored when mirrorAxis is
    /// false and y when it is true. Adding 0.5 measures from cell centres, so the result is width -
    /// 1 - x (or height - 1 - y). Example: with levelWidth 20, x = 3 gives dist 3.5 - 10 = -6.5 and
    /// a result of 10 + 6.5 - 0.5 = 16.
    /// </summary>
    public virtual Vector2 mirrorVector(Vector2 vec, bool mirrorAxis)
    {
        float midPoint;
        float dist;
        var valueVector = new Vector2();
        valueVector = vec + new Vector2(0.5f, 0.5f);
        Vector2 returnVector;
        if (!mirrorAxis)
        {
            midPoint = levelWidth/2.0f;
            dist = valueVector.x - midPoint;
            returnVector = new Vector2(midPoint - dist - 0.5f, vec.y);
        }
        else
        {
            midPoint = levelHeight/2.0f;
            dist = valueVector.y - midPoint;
            returnVector = new Vector2(vec.x, midPoint - dist - 0.5f);
        }
        return returnVector;
    }
    /// <summary>
    /// Mirror-symmetric form of makePermawalls: each wall cell it places is also placed at its
    /// mirrorVector reflection, so the requested count is halved and rounded up (5 becomes 3), and
    /// the try budget is four times that. Ten attempts run on copies, and the one with the largest
    /// usedTiles list is written back to map and openTiles. Line cells and their mirrors are also
    /// added to allPermawallTiles.
    /// </summary>
    public virtual void makeMirroredPermawalls(int walls, bool mirrorAxis)
    {
        var attempts = 10;
        var mapLists = new List<string[,]>();
        var floorLists = new List<List<Vector2>>();
        var floorSpaces = new float[attempts];
        walls = (int) Mathf.Ceil(walls/2.0f);
        allPermawallTiles = new List<Vector2>();
        int i;
        int n = 0;
        int k;
        int l;
        int m;
        int shouldShortCircuit;
        Vector2 tile = new Vector2();
        Vector2 direction;
        Vector2 perpDirection;
        Vector2 potentialPosition;
        var wallPath = new List<Vector2>();
        int randomLength;
        int randomLength2;
        float valueHolder;
        var valid = true;
        var prohibitedPerps = new List<Vector2>();
        List<Vector2> usedTiles;
        var mirroredWallPath = new List<Vector2>();
        var permaWallPath = new List<Vector2>();
        string[,] cMap;
        List<Vector2> cLevelFloors;
        maxWallIterations = walls*4;
        // A count of 0 or less leaves map and openTiles untouched, although allPermawallTiles has
        // already been cleared.
        if (walls > 0)
        {
            m = 0;
            while (m < attempts)
            {
                usedTiles = new List<Vector2>();
                mapLists.Add(new string[levelWidth, levelHeight]);
                floorLists.Add(new List<Vector2>());
                cLevelFloors = floorLists[floorLists.Count - 1];
                cMap = mapLists[mapLists.Count - 1];
                i = 0;
                while (i < openTiles.Count)
                {
                    cLevelFloors.Add(openTiles[i]);
                    i++;
                }
                i = 0;
                while (i < levelWidth)
                {
                    k = 0;
                    while (k < levelHeight)
                    {
                        cMap[i, k] = map[i, k];
                        k++;
                    }
                    i++;
                }
                l = 0;
                // Seed search as in makePermawalls, except that the pick happens inside the l < 40
                // branch, so from the 40th try the tile from the 39th pick is used.
                while (true)
                {
                    l++;
                    shouldShortCircuit = 0;
                    if (l < 40)
                    {
                        n = Random.Range(0, cLevelFloors.Count);
                        tile = cLevelFloors[n];
                        i = (int) (tile.x - 1);
                        while (i <= (tile.x + 1))
                        {
                            k = (int) (tile.y - 1);
                            while (k <= (tile.y + 1))
                            {
                                if (checkWallTile(new Vector2(i, k), cMap))
                                {
                                    shouldShortCircuit = 1;
                                }
                                k++;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        print("max iterations");
                    }
                    if (shouldShortCircuit == 0)
                    {
                        break;
                    }
                }
                cLevelFloors.RemoveAt(n);
                allPermawallTiles.Add(tile);
                cMap[(int) tile.x, (int) tile.y] = "permawall";
                usedTiles.Add(tile);
                // The seed's mirror is made permawall too. It is removed from the floor list only
                // if present, because it can be the seed itself when the seed lies on the centre
                // line of an odd-sized level.
                tile = mirrorVector(tile, mirrorAxis);
                n = cLevelFloors.IndexOf(tile);
                if (n != -1)
                {
                    cLevelFloors.RemoveAt(cLevelFloors.IndexOf(tile));
                }
                allPermawallTiles.Add(tile);
                cMap[(int) tile.x, (int) tile.y] = "permawall";
                usedTiles.Add(tile);
                l = 0;
                k = 0;
                while (k < walls)
                {
                    l++;
                    tile = usedTiles[Random.Range(0, usedTiles.Count)];
                    valueHolder = Random.value;
                    prohibitedPerps = new List<Vector2>();
                    if (!checkWallTile(new Vector2(tile.x + 1, tile.y), cMap))
                    {
                        prohibitedPerps.Add(new Vector2(1, 0));
                    }
                    if (!checkWallTile(new Vector2(tile.x - 1, tile.y), cMap))
                    {
                        prohibitedPerps.Add(new Vector2(-1, 0));
                    }
                    if (!checkWallTile(new Vector2(tile.x, tile.y + 1), cMap))
                    {
                        prohibitedPerps.Add(new Vector2(0, 1));
                    }
                    if (!checkWallTile(new Vector2(tile.x, tile.y - 1), cMap))
                    {
                        prohibitedPerps.Add(new Vector2(0, -1));
                    }
                    if (prohibitedPerps.Count > 0)
                    {
                        direction = prohibitedPerps[Random.Range(0, prohibitedPerps.Count)];
                    }
                    else
                    {
                        direction = new Vector2(1, 0);
                    }
                    perpDirection = new Vector2(direction.y, direction.x);
                    valid = true;
                    wallPath = new List<Vector2>();
                    while (valid)
                    {
                        tile = tile + direction;
                        if (!checkWallTile(tile, cMap))
                        {
                            potentialPosition = tile + perpDirection;
                            // Side clearance is three cells on each side here instead of two, so
                            // parallel lines stay further apart before their mirrors are added.
                            if ((!checkWallTile(potentialPosition, cMap) && !checkWallTile(potentialPosition + perpDirection, cMap)) && !checkWallTile(potentialPosition + (perpDirection*2), cMap))
                            {
                                potentialPosition = tile - perpDirection;
                                if ((!checkWallTile(potentialPosition, cMap) && !checkWallTile(potentialPosition - perpDirection, cMap)) && !checkWallTile(potentialPosition - (perpDirection*2), cMap))
                                {
                                    if (!checkWallTile(tile + direction, cMap) && (checkWallTile(tile + direction + perpDirection, cMap) || checkWallTile(tile + direction - perpDirection, cMap)))
                                    {
                                        valid = false;
                                        continue;
                                    }
                                    wallPath.Add(tile);
                                }
                                else
                                {
                                    valid = false;
                                }
                            }
                            else
                            {
                                valid = false;
                            }
                        }
                        else
                        {
                            valid = false;
                        }
                    }
                    // Every kept line gets a gap of randomLength cells (1 or 2) starting at
                    // randomLength2. All path cells become permawall first, then their mirrors;
                    // finally the gap cells and their mirrors are reopened as air and returned to
                    // the floor list, which keeps the gap symmetric. Example: 4 cells with
                    // randomLength 1 and randomLength2 2 leave cell 2 and its mirror open.
                    if (wallPath.Count > 2)
                    {
                        randomLength = Random.Range(1, 3);
                        randomLength2 = Random.Range(0, (wallPath.Count - randomLength));
                        permaWallPath = new List<Vector2>();
                        mirroredWallPath = new List<Vector2>();
                        i = 0;
                        while (i < wallPath.Count)
                        {
                            valid = true;
                            if (((randomLength > 0) && (i >= randomLength2)) && (i < (randomLength2 + randomLength)))
                            {
                                permaWallPath.Add(wallPath[i]);
                                permaWallPath.Add(mirrorVector(wallPath[i], mirrorAxis));
                            }
                            usedTiles.Add(wallPath[i]);
                            cLevelFloors.RemoveAt(cLevelFloors.IndexOf(wallPath[i]));
                            mirroredWallPath.Add(mirrorVector(wallPath[i], mirrorAxis));
                            cMap[(int) wallPath[i].x, (int) wallPath[i].y] = "permawall";
                            allPermawallTiles.Add(new Vector2((int) wallPath[i].x, (int) wallPath[i].y));
                            i++;
                        }
                        i = 0;
                        while (i < mirroredWallPath.Count)
                        {
                            // A mirror that is already in usedTiles, such as a centre-line cell
                            // that is its own reflection, is not added or written twice.
                            if (usedTiles.IndexOf(mirroredWallPath[i]) == -1)
                            {
                                usedTiles.Add(mirroredWallPath[i]);
                                n = cLevelFloors.IndexOf(mirroredWallPath[i]);
                                if (n != -1)
                                {
                                    cLevelFloors.RemoveAt(n);
                                }
                                cMap[(int) mirroredWallPath[i].x, (int) mirroredWallPath[i].y] = "permawall";
                                allPermawallTiles.Add(new Vector2((int) mirroredWallPath[i].x, (int) mirroredWallPath[i].y));
                            }
                            i++;
                        }
                        i = 0;
                        while (i < permaWallPath.Count)
                        {
                            // Only gap cells still in usedTiles are reopened; removing them from
                            // usedTiles keeps them out of the score and out of the start pool for
                            // later lines.
                            n = usedTiles.IndexOf(permaWallPath[i]);
                            if (n != -1)
                            {
                                usedTiles.RemoveAt(n);
                                cLevelFloors.Add(permaWallPath[i]);
                                cMap[(int) permaWallPath[i].x, (int) permaWallPath[i].y] = "air";
                            }
                            i++;
                        }
                    }
                    else
                    {
                        // A line of two cells or fewer is discarded and does not count toward
                        // walls.
                        k--;
                    }
                    if (l > maxWallIterations)
                    {
                        k = 10000000;
                    }
                    k++;
                }
                // The score counts the seed, its mirror, and kept line cells with their mirrors,
                // minus reopened gap cells.
                floorSpaces[m] = usedTiles.Count;
                m++;
            }
            valueHolder = 0;
            n = -1;
            i = 0;
            // The winner rule is the same as in makePermawalls: the first attempt with the highest
            // score. usedTiles always holds the seed, so every score is positive and n is always
            // set.
            while (i < floorSpaces.Length)
            {
                if (floorSpaces[i] > valueHolder)
                {
                    valueHolder = floorSpaces[i];
                    n = i;
                }
                i++;
            }
            {
                // The winning attempt's grid and floor list replace map and openTiles.
                openTiles = new List<Vector2>();
                map = new string[levelWidth,levelHeight];
                i = 0;
                while (i < floorLists[n].Count)
                {
                    openTiles.Add(floorLists[n][i]);
                    i++;
                }
                i = 0;
                while (i < levelWidth)
                {
                    k = 0;
                    while (k < levelHeight)
                    {
                        map[i, k] = mapLists[n][i, k];
                        k++;
                    }
                    i++;
                }
            }
            return;
        }
        else
        {
            return;
        }
    }
}
