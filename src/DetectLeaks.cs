/*
 * Shows, on every GUI pass, how many loaded Unity objects exist for each runtime type, most
 * numerous first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class DetectLeaks : MonoBehaviour
{
    void OnGUI()
    {
        // The scan and count are redone on every OnGUI call, and Unity can make several of those
        // in one frame.
        UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));
        Dictionary<string, int> dict = new Dictionary<string, int>();

        foreach (UnityEngine.Object entry in objects)
        {
            string objectType = entry.GetType().ToString();

            if (!dict.ContainsKey(objectType))
            {
                dict[objectType] = 1;
            }
            else
            {
                ++dict[objectType];
            }
        }

        var entries = new List<KeyValuePair<string, int>>(dict);
        entries.Sort(
                delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
                {
                    // The arguments are swapped so the sort runs descending by count.
                    return nextPair.Value.CompareTo(firstPair.Value);
                }
            );

        foreach (KeyValuePair<string, int> entry in entries)
        {
            GUILayout.Label(entry.Key + ": " + entry.Value);
        }
    }
}
