/*
 * Reads tuning values once from the config text into a lazily built JSON object and turns
 * configured ID arrays into tutorial stacks.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON2;
public class ConfigInfo : MonoBehaviour
{

    /// <summary>
    /// Each initializer reads through the config getter.
    /// </summary>
    public static float challengeAddBloodPer = config.ToFloat("challengeAddBloodPer");

    public static float monsterBloodAddPer = config.ToFloat("monsterBloodAddPer");

    public static Color speedDownColor = new Color(0.72f, 0.96f, 1f, 1f);

    public static int monsterGearNumber = config.ToInt("monsterGearNumber");
    public static float monsterGearProbability = config.ToFloat("monsterGearProbability");
    public static float monsterGearDuration = config.ToFloat("monsterGearDuration");

    /// <summary>
    /// No initializer, so a value the getter stores during the earlier field initializers is kept.
    /// </summary>
    static JSON _config;
    public static JSON config
    {
        get
        {
            if (_config == null)
            {
                _config = SetConfigFromText();
            }

            return _config;
        }
    }
    private static JSON SetConfigFromText()
    {
        string text=StaticFunctions.ReadText("config", true);
        return new JSON { serialized = text };
    }
    static Dictionary<int, string> configs;
    public static Stack<int> TutorialInfo(string name)
    {
        Stack<int> tutorialIDs = new Stack<int>();
        int[] monsterIDs = config.ToArray<int>(name);
        int m_count = monsterIDs.Length;
        // Pushing from the last index down puts the first entry on top: [5, 7, 9] pops as 5, then
        // 7, then 9.
        for (int i = m_count - 1; i >= 0; i--)
        {
            tutorialIDs.Push(monsterIDs[i]);
        }
        return tutorialIDs;
    }
}
