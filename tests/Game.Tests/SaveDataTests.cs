/*
 * Checks that JSONPlayerPrefs returns defaults for missing keys and keeps the last value written.
 * It also checks that a deleted key is not saved, and that strings with quotes come back unchanged
 * after Save and a fresh Load.
 */
using UnityEngine;
using Xunit;

public class SaveDataTests : SceneTest
{
	[Fact]
	public void KeysSavedAreReadBackFromTheDataFolder()
	{
		JSONPlayerPrefs.Load();
		// Missing keys give an empty string, 0 or 0f.
		Assert.Equal(string.Empty, JSONPlayerPrefs.GetString("name"));
		Assert.Equal(0, JSONPlayerPrefs.GetInt("count"));
		Assert.Equal(0f, JSONPlayerPrefs.GetFloat("ratio"));
		Assert.False(JSONPlayerPrefs.HasKey("count"));

		JSONPlayerPrefs.SetString("name", "Zeta \"B\"");
		JSONPlayerPrefs.SetInt("count", 7);
		JSONPlayerPrefs.SetInt("count", 8);
		JSONPlayerPrefs.SetFloat("ratio", 0.25f);
		JSONPlayerPrefs.SetInt("gone", 1);
		JSONPlayerPrefs.DeleteKey("gone");
		JSONPlayerPrefs.Save();
		// Clearing saveData makes Load read the saved file instead of the values held in memory.
		JSONPlayerPrefs.saveData = null;
		JSONPlayerPrefs.Load();

		Assert.Equal("Zeta \"B\"", JSONPlayerPrefs.GetString("name"));
		Assert.Equal(8, JSONPlayerPrefs.GetInt("count"));
		Assert.Equal(0.25f, JSONPlayerPrefs.GetFloat("ratio"));
		Assert.False(JSONPlayerPrefs.HasKey("gone"));
	}
}
