/*
 * Keeps a static list of named video options, each holding a current index into its values and
 * titles arrays, and turns that list into Unity quality, camera and screen settings. Awake builds
 * the list once per process. LoadVideoSettings then reads the indices from PlayerPrefs and
 * reapplies the stored or default preset, and ApplyVideoSettings pushes the chosen values to
 * QualitySettings, Camera.main and the shadow light. Other code reads options through GetValue,
 * GetIndex and GetDescriptiveValue, changes them with SetOption or graphicsPreset plus
 * ApplyPreset, and persists them with SaveVideoSettings. Because the list and flags are static,
 * they outlive scene loads and are shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VideoOptionsControl : MonoBehaviour
{
	public static List<VideoOption> allVideoOptions; //vsync, antialiasing, lighting, shadows, anisotropic filtering, ambient occlusion, resolution
	public static bool SSAO = false;

	/// <summary>
	/// Found by the ShadowLight tag in Awake, and only when the game level loads; while it is null,
	/// ApplyVideoSettings skips every shadow setting.
	/// </summary>
	public static Light shadowLight;
	public static int shadowSetting = 0;
	public static bool maxLighting = false;

	/// <summary>
	/// Values 0 to 3 select a preset in ApplyPreset; any other value leaves the options untouched.
	/// It is saved under video_preset.
	/// </summary>
	public static int graphicsPreset = 3;

	public static bool initialized = false; //whether the video settings have been applied once already

	/// <summary>
	/// Writes an index into the option's values and titles arrays, not a final value; every option
	/// with a matching name is changed, and an unknown name does nothing.
	/// </summary>
	public static void SetOption(string name, int value)
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			if (allVideoOptions[i].name == name)
				allVideoOptions[i].currentValue = value;
		}
	}

	/// <summary>
	/// Sets option indices for presets 0 to 3 and never touches resolution. For example, preset 2
	/// picks shadows index 1, which GetValue turns into shadow setting 1, and antialiasing index 1,
	/// which becomes 2x.
	/// </summary>
	public static void ApplyPreset()
	{
		if (graphicsPreset == 0)
		{
			SetOption("lighting", 0);
			SetOption("shadows", 0);
			SetOption("antialiasing", 0);
			SetOption("ssao", 0);
			SetOption("vsync", 0);
			SetOption("anisotropic", 0);
		}
		else if (graphicsPreset == 1)
		{
			SetOption("lighting", 1);
			SetOption("shadows", 0);
			SetOption("antialiasing", 0);
			SetOption("ssao", 0);
			SetOption("vsync", 0);
			SetOption("anisotropic", 1);
		}
		else if (graphicsPreset == 2)
		{
			SetOption("lighting", 2);
			SetOption("shadows", 1);
			SetOption("antialiasing", 1);
			SetOption("ssao", 0);
			SetOption("vsync", 1);
			SetOption("anisotropic", 1);
		}
		
		else if (graphicsPreset == 3)
		{
			SetOption("lighting", 3);
			SetOption("shadows", 2);
			SetOption("antialiasing", 2);
			SetOption("ssao", 1);
			SetOption("vsync", 1);
			SetOption("anisotropic", 2);
		}
	}

	//this function will apply the video settings the player has set in the options menu
	//   - if forceResolution, the resolution is set even if it already matches the current one
	public static void ApplyVideoSettings (bool forceResolution)
	{
		// Resolution is set in every level, the splash screen included, but never in the demo
		// version. GetValue returns the stored index itself here, because the resolution option's
		// values are 0 to n-1.
		if (!AlphaVersionControl.demoVersion)
		{
			if (Screen.resolutions[GetValue("resolution")].width != Screen.width || Screen.resolutions[GetValue("resolution")].height != Screen.height || forceResolution)
				Screen.SetResolution(Screen.resolutions[GetValue("resolution")].width, Screen.resolutions[GetValue("resolution")].height, Screen.fullScreen);
		}

		// Everything below needs Camera.main, so it is skipped on the splash screen.
		if (Application.loadedLevelName != "splash screen")
		{
			int newLighting = GetValue("lighting");
			int pixelLights;
			// The lighting value maps to pixel lights and a rendering path: 0 gives no pixel
			// lights and VertexLit, 1 gives one light and Forward, 2 gives three lights and
			// Forward, and 3 or 4 give three lights and DeferredLighting; 4 also sets maxLighting.
			if (newLighting == 0)
				pixelLights = 0;
			else if (newLighting == 1)
				pixelLights = 1;
			else
				pixelLights = 3;
			if (newLighting == 4)
				maxLighting = true;
			else
				maxLighting = false;
			
			if (QualitySettings.pixelLightCount != pixelLights)
				QualitySettings.pixelLightCount = pixelLights;
			if (pixelLights != 0)
			{
				if (newLighting >= 3)
				{
					if (Camera.main.renderingPath != RenderingPath.DeferredLighting)
						Camera.main.renderingPath = RenderingPath.DeferredLighting;
				}
				else
				{
					if (Camera.main.renderingPath != RenderingPath.Forward)
						Camera.main.renderingPath = RenderingPath.Forward;
				}
			}
			else
			{
				if (Camera.main.renderingPath != RenderingPath.VertexLit)
					Camera.main.renderingPath = RenderingPath.VertexLit;
			}
		
			// Shadow values 0 to 3 pick no shadows, hard shadows at 20 units with one cascade, or
			// soft shadows at 40 or 60 units with two or four cascades.
			shadowSetting = GetValue("shadows");
			
			if (shadowLight != null)
			{
				if (shadowSetting == 0)
					shadowLight.shadows = LightShadows.None;
				else if (shadowSetting == 1)
				{
					shadowLight.shadows = LightShadows.Hard;
					QualitySettings.shadowCascades = 1;
					QualitySettings.shadowProjection = ShadowProjection.CloseFit;
					QualitySettings.shadowDistance = 20f;
				}
				else if (shadowSetting == 2)
				{
					shadowLight.shadows = LightShadows.Soft;
					shadowLight.shadowSoftness = 2f;
					QualitySettings.shadowCascades = 2;
					QualitySettings.shadowProjection = ShadowProjection.CloseFit;
					QualitySettings.shadowDistance = 40f;
				}
				else if (shadowSetting == 3)
				{
					shadowLight.shadows = LightShadows.Soft;
					shadowLight.shadowSoftness = 4f;
					QualitySettings.shadowCascades = 4;
					QualitySettings.shadowProjection = ShadowProjection.StableFit;
					QualitySettings.shadowDistance = 60f;
				}
			}
			
			// The option's values are the sample counts 0, 2, 4 or 8, so they go straight into
			// QualitySettings.antiAliasing.
			if (QualitySettings.antiAliasing != GetValue("antialiasing"))
				QualitySettings.antiAliasing = GetValue("antialiasing");
			
			// SSAO is only stored as a flag here; this class turns no effect on or off.
			if (GetValue("ssao") == 1)
				SSAO = true;
			else
				SSAO = false;
			
			if (QualitySettings.vSyncCount != GetValue("vsync"))
				QualitySettings.vSyncCount = GetValue("vsync");

			// Values 0, 1 and 2 are cast to the AnisotropicFiltering enum by their integer value.
			if ((int)QualitySettings.anisotropicFiltering != GetValue("anisotropic"))
				QualitySettings.anisotropicFiltering = (AnisotropicFiltering)GetValue("anisotropic");
		}
	}
	
	/// <summary>
	/// Loads the stored indices; a missing key falls back to 0, or for resolution to the last entry
	/// of Screen.resolutions.
	/// </summary>
	public void LoadVideoSettings ()
	{
		//for each option, set it based on PlayerPrefs
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			if (PlayerPrefs.HasKey("video_" + allVideoOptions[i].name))
				allVideoOptions[i].currentValue = PlayerPrefs.GetInt("video_" + allVideoOptions[i].name);
			else if (allVideoOptions[i].name == "resolution")
			{
				print ("no resolution setting");
				allVideoOptions[i].currentValue = Screen.resolutions.Length - 1;
			}
			else
				allVideoOptions[i].currentValue = 0;
		}

		// A stored preset 0 to 3 is reapplied after the per-option load; a stored preset above 3
		// marks options chosen one by one, which ApplyPreset leaves as loaded. With no stored
		// preset, preset 2 is used.
		if (PlayerPrefs.HasKey("video_preset"))
		{
			graphicsPreset = PlayerPrefs.GetInt("video_preset");
			ApplyPreset();
		}
		else
		{
			graphicsPreset = 2;
			ApplyPreset();
		}
	}

	/// <summary>
	/// Stores raw indices, not mapped values, so LoadVideoSettings can put them back into
	/// currentValue unchanged.
	/// </summary>
	public static void SaveVideoSettings ()
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			bool isApplicable = true;
		
			if (isApplicable)
				PlayerPrefs.SetInt("video_" + allVideoOptions[i].name, allVideoOptions[i].currentValue);
		}
		PlayerPrefs.SetInt("video_preset", graphicsPreset);
	
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Only the per-option keys are removed; video_preset stays, so a later load still reapplies
	/// the saved preset over the zero defaults.
	/// </summary>
	public void ClearVideoSettings ()
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
			PlayerPrefs.DeleteKey("video_" + allVideoOptions[i].name);
	}

	/// <summary>
	/// Maps the current index to its value, clamping an index past the end to the last value; for
	/// example, antialiasing index 7 yields 8. An unknown name returns -1.
	/// </summary>
	public static int GetValue (string optionName)
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			if (allVideoOptions[i].name == optionName)
			{
				if (allVideoOptions[i].currentValue < allVideoOptions[i].values.Length)
					return allVideoOptions[i].values[allVideoOptions[i].currentValue];
				else
					return allVideoOptions[i].values[allVideoOptions[i].values.Length - 1];
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the raw index without clamping, or -1 for an unknown name.
	/// </summary>
	public static int GetIndex (string optionName)
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			if (allVideoOptions[i].name == optionName)
			{
				return allVideoOptions[i].currentValue;
			}
		}
		return -1;
	}

	/// <summary>
	/// Unlike GetValue, this clamps by writing the last title index back into currentValue, so
	/// reading a label can change the stored option. An unknown name returns an empty string.
	/// </summary>
	public static string GetDescriptiveValue (string optionName)
	{
		for (int i = 0; i < allVideoOptions.Count; i ++)
		{
			if (allVideoOptions[i].name == optionName)
			{
				if (allVideoOptions[i].currentValue >= allVideoOptions[i].titles.Length)
					allVideoOptions[i].currentValue = allVideoOptions[i].titles.Length - 1;
				return allVideoOptions[i].titles[allVideoOptions[i].currentValue];
			}
		}
		return "";
	}

	public void Awake ()
	{
		// The tag lookup runs only in the game level, and only while no light is cached from an
		// earlier load.
		if (shadowLight == null && Application.loadedLevelName == "game")
			shadowLight = GameObject.FindWithTag("ShadowLight").light;
			
		// Built once; later Awake calls reuse the list and its current indices before reloading
		// them from PlayerPrefs.
		if (allVideoOptions == null)
		{
			allVideoOptions = new List<VideoOption>();
			allVideoOptions.Add(new VideoOption ("lighting", new int[]{0,1,2,3,4}, new string[]{"Minimum", "Low", "Medium", "High", "Irresponsible"}));
			allVideoOptions.Add(new VideoOption ("shadows", new int[]{0,1,2,3}, new string[]{"Off", "Basic", "Advanced", "Immaculate"}));
			allVideoOptions.Add(new VideoOption ("antialiasing", new int[]{0,2,4,8}, new string[]{"Off", "Low (2x)", "High (4x)", "Absurd (8x)"}));
			allVideoOptions.Add(new VideoOption ("ssao", new int[]{0,1}, new string[]{"Disabled", "Enabled"}));
			allVideoOptions.Add(new VideoOption ("vsync", new int[]{0,1}, new string[]{"Disabled", "Enabled"}));
			allVideoOptions.Add(new VideoOption ("anisotropic", new int[]{0,1,2}, new string[]{"Off", "Moderate", "Maximum"}));

			// Resolution values are plain indices into Screen.resolutions, labelled width x
			// height.
			int[] resValues = new int[Screen.resolutions.Length];
			string[] resNames = new string[Screen.resolutions.Length];
			for (int i = 0; i < Screen.resolutions.Length; i ++)
			{
				resValues[i] = i;
				resNames[i] = Screen.resolutions[i].width + "x" + Screen.resolutions[i].height;
			}
			allVideoOptions.Add(new VideoOption ("resolution", resValues, resNames));
		}

		LoadVideoSettings();

		// The first Awake forces the resolution even if it already matches; later ones change it
		// only when it differs.
		if (!initialized)
		{
			ApplyVideoSettings(true);
			initialized = true;
		}
		else
			ApplyVideoSettings(false);
	}

	public void LateUpdate ()
	{
		// Copies cam's rendering path to the boss and first-person cameras every frame, so the
		// path chosen in ApplyVideoSettings reaches them too.
		if (CameraControl.cameraScript != null)
		{
			if (CameraControl.cameraScript.bossCam.renderingPath != CameraControl.cameraScript.cam.renderingPath)
				CameraControl.cameraScript.bossCam.renderingPath = CameraControl.cameraScript.cam.renderingPath;
			if (CameraControl.cameraScript.fpsCam.renderingPath != CameraControl.cameraScript.cam.renderingPath)
				CameraControl.cameraScript.fpsCam.renderingPath = CameraControl.cameraScript.cam.renderingPath;
		}

		// Toggles fullscreen at the current size; the key is ignored while cInput.scanning is set.
		if (cInput.GetKeyDown("Fullscreen") && !cInput.scanning)
			Screen.SetResolution (Screen.width, Screen.height, !Screen.fullScreen);
	}
}
