/*
 * Maps an original language code to substitute codes, one each for scene, prefab and speech
 * bundles. Each getter scans the array in order and returns the first match's code, so a duplicate
 * entry is shadowed by the earlier one. An unknown code gives an empty string, which callers read
 * as "no substitute".
 */
using UnityEngine;
using System;

[System.Serializable]
public class LanguageAnalog
{
	public string originalLanguageCode;
	public string analogLanguageCodeForScene;
	public string analogLanguageCodeForPrefabs;
	public string analogLanguageCodeForSpeech;
}

public class DLCLanguageAnalog : Singleton<DLCLanguageAnalog>
{
	public LanguageAnalog[] DLCLanguageAnalogs;

	public string GetAnalogForScene(string originalLangID)
	{
		foreach(LanguageAnalog langAnalog in DLCLanguageAnalogs)
		{
			if(langAnalog.originalLanguageCode == originalLangID)
			{
				return langAnalog.analogLanguageCodeForScene;
			}
		}
		return string.Empty;
	}

	public string GetAnalogForPrefabs(string originalLangID)
	{
		foreach(LanguageAnalog langAnalog in DLCLanguageAnalogs)
		{
			if(langAnalog.originalLanguageCode == originalLangID)
			{
				return langAnalog.analogLanguageCodeForPrefabs;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// InitializeLevelAsync uses this to pick a speech suffix before it falls back to en and ru.
	/// </summary>
	public string GetAnalogForSpeech(string originalLangID)
	{
		foreach(LanguageAnalog langAnalog in DLCLanguageAnalogs)
		{
			if(langAnalog.originalLanguageCode == originalLangID)
			{
				return langAnalog.analogLanguageCodeForSpeech;
			}
		}
		return string.Empty;
	}
}
