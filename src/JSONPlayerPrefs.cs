/*
 * Keeps game settings and progress in one JSON object held in memory and mirrored to a save file
 * beside the game data. The first instance to wake becomes the persistent singleton and loads the
 * file; the static Set and Get methods then read and change only the in-memory object, and nothing
 * reaches disk until Save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Boo.Lang.Runtime;
using Boomlagoon.JSON;
using UnityEngine;

[System.Serializable]
public class JSONPlayerPrefs : MonoBehaviour
{
	[NonSerialized]
	public static JSONObject saveData;
	[NonSerialized]
	public static FileStream fileStream;
	[NonSerialized]
	public static JSONPlayerPrefs instance;

	public virtual void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			// saveData is assigned only in Load, so every Get, Set, HasKey and DeleteKey call
			// needs Load to have run first.
			Load();
		}
		else if (instance != this)
		{
			Destroy(this);
		}
	}

	public static void Load()
	{
		string path = Application.dataPath + "/save data.txt";
		fileStream = File.Open(path, FileMode.OpenOrCreate);
		byte[] bytes = new byte[(int)fileStream.Length];
		int bytesRead = fileStream.Read(bytes, 0, (int)fileStream.Length);
		// OpenOrCreate yields an empty file when none exists, which leads to a fresh empty object.
		if (bytesRead > 0)
		{
			saveData = JSONObject.Parse(Encoding.UTF8.GetString(bytes));
		}
		else
		{
			saveData = new JSONObject();
		}
		fileStream.Dispose();
		UnlockControl.Load();
	}

	public static void Save()
	{
		// Writes the whole object to a side file first, then replaces the old save by deleting it
		// and moving the new one into place.
		string newPath = Application.dataPath + "/save data_new.txt";
		string savePath = Application.dataPath + "/save data.txt";
		byte[] bytes = Encoding.UTF8.GetBytes(saveData.ToString());
		fileStream = File.Open(newPath, FileMode.Create);
		fileStream.Write(bytes, 0, bytes.Length);
		fileStream.Flush();
		fileStream.Dispose();
		if (File.Exists(savePath))
		{
			File.Delete(savePath);
		}
		File.Move(newPath, savePath);
	}

	public static bool HasKey(string key)
	{
		return saveData.ContainsKey(key);
	}

	public static void DeleteKey(string key)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			saveData.Remove(key);
		}
	}

	public static void SetString(string key, string value)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			saveData[key] = value;
		}
		else
		{
			saveData.Add(key, value);
		}
	}

	public static string GetString(string key)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			return saveData.GetString(key);
		}
		// A missing key reads as an empty string; GetFloat and GetInt likewise return 0.
		return string.Empty;
	}

	public static void SetFloat(string key, float value)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			saveData[key] = value;
		}
		else
		{
			saveData.Add(key, value);
		}
	}

	public static float GetFloat(string key)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			return (float)saveData.GetNumber(key);
		}
		return 0f;
	}

	public static void SetInt(string key, int value)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			saveData[key] = value;
		}
		else
		{
			saveData.Add(key, value);
		}
	}

	public static int GetInt(string key)
	{
		if (JSONPlayerPrefs.HasKey(key))
		{
			return (int)saveData.GetNumber(key);
		}
		return 0;
	}
}
