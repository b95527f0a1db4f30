/*
 * Loads clips from the Sounds resource folder once per name, caching them in a static dictionary
 * until DestroyAll unloads and clears them.
 */
using UnityEngine;
using System.Collections.Generic;
public class AllSound : MonoBehaviour
{
    public static Dictionary<string, Object> soundObjects = new Dictionary<string, Object>();
	public static AudioClip GetAudioClip(string _name)
	{
		Object obj;
        if (!soundObjects.TryGetValue(_name, out obj))
        {

            obj = Resources.Load("Sounds/" + _name);
            // The load result is cached even when null, so a missing name is not loaded again.
            soundObjects.Add(_name, obj);
        }
		var clip = (obj as AudioClip);
        return clip;
	}
    public static void DestroyAll()
    {
        foreach (Object obj in soundObjects.Values)
        {
            Resources.UnloadAsset(obj);
        }

        soundObjects.Clear();
    }
}
