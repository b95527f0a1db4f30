// Stands in for NGUI 3.x (pre-3.5) Localization: "key = value" lines read from Resources/Localization/<language>.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	/// <summary>
	/// A plain field, so changing it after the first Get keeps the old dictionary, unlike NGUI,
	/// whose currentLanguage setter loads the new language.
	/// </summary>
	public string currentLanguage = "Chinese";
	Dictionary<string, string> mDictionary;

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("_Localization");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	void Awake()
	{
		if (mInstance == null)
			mInstance = this;
	}

	// An unknown key is returned as it is.
	public string Get(string key)
	{
		if (mDictionary == null)
			Load();
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}

	void Load()
	{
		mDictionary = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Localization/" + currentLanguage) as TextAsset;
		if (asset == null)
			return;
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}
}
