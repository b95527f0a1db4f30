/*
 * Maps a ChallengeInfo XML document onto eight per-stone property arrays and a level list, and
 * exposes the parsed result through a lazily filled static instance. The first read of info loads
 * the "ChallengeInfo" text through StaticFunctions.ReadText and deserializes it. Later reads reuse
 * the cached object. The prop getter then picks one of the eight arrays by the stone currently
 * selected on ChallengePlane.self.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Challenge settings loaded from XML. It holds one property table per stone plus the level list.
/// </summary>
[XmlRootAttribute("ChallengeInfo")]
public class ChallengeInfo
{
    /// <summary>
    /// Each array maps a wrapper element holding repeated value elements. ChallengePlane reads them
    /// by stone level, clamped to 0–9.
    /// </summary>
    [XmlArrayItemAttribute("Prop1PropertyValue")]
    [XmlArrayAttribute("Prop1Property")]
    public ChallengePropProperty[] prop1;
    [XmlArrayItemAttribute("Prop2PropertyValue")]
    [XmlArrayAttribute("Prop2Property")]
    public ChallengePropProperty[] prop2;
    [XmlArrayItemAttribute("Prop3PropertyValue")]
    [XmlArrayAttribute("Prop3Property")]
    public ChallengePropProperty[] prop3;
    [XmlArrayItemAttribute("Prop4PropertyValue")]
    [XmlArrayAttribute("Prop4Property")]
    public ChallengePropProperty[] prop4;
    [XmlArrayItemAttribute("Prop5PropertyValue")]
    [XmlArrayAttribute("Prop5Property")]
    public ChallengePropProperty[] prop5;
    [XmlArrayItemAttribute("Prop6PropertyValue")]
    [XmlArrayAttribute("Prop6Property")]
    public ChallengePropProperty[] prop6;
    [XmlArrayItemAttribute("Prop7PropertyValue")]
    [XmlArrayAttribute("Prop7Property")]
    public ChallengePropProperty[] prop7;
    [XmlArrayItemAttribute("Prop8PropertyValue")]
    [XmlArrayAttribute("Prop8Property")]
    public ChallengePropProperty[] prop8;

    /// <summary>
    /// The length of this array sets how many challenge bars ChallengePlane builds in its slide
    /// plane.
    /// </summary>
    [XmlArrayItemAttribute("LevelInfo")]
    [XmlArrayAttribute("Level")]
    public ChallengeLevelInfo[] levelInfo;

    static ChallengeInfo challengeInfo;

    //读配置情报类
    public static ChallengeInfo info
    {
        get
        {
            // Loading runs only while the cache is null, so if deserialization yields null, the
            // next read tries again.
            if (challengeInfo == null)
            {
                ReadXml();
            }
            return challengeInfo;
        }
    }

    //读配置
    static void ReadXml()
    {
        // This instance serves only to supply the target type through GetType, and the
        // deserialized object replaces it.
        challengeInfo = new ChallengeInfo();
        string txt = StaticFunctions.ReadText("ChallengeInfo", true);
        challengeInfo = (ChallengeInfo)StaticFunctions.XmlDeserializeByXmlString
            (txt, challengeInfo.GetType());
    }

    /// <summary>
    /// Depends on ChallengePlane.self being live with propName already set. It returns null for any
    /// value not listed.
    /// </summary>
    public ChallengePropProperty[] prop
    {
        get
        {
            // ChallengePlane sets propName by casting a bar index to the enum, so the enum's order
            // decides which array each bar reads.
            switch (ChallengePlane.self.propName)
            {
                case ChallengePropName.LIFE_STONE: return prop1;
                case ChallengePropName.SUN_STONE: return prop2;
                case ChallengePropName.FROST_STONE: return prop3;
                case ChallengePropName.SOUL_STONE: return prop4;
                case ChallengePropName.LORD_STONE: return prop5;
                case ChallengePropName.FIRE_STONE: return prop6;
                case ChallengePropName.SAVAGE_STONE: return prop7;
                case ChallengePropName.DIE_STONE: return prop8;
            }
            return null;
        }
    }
}

public class BuyChallenge
{
    [XmlAttributeAttribute("gemNum")]
    public readonly int gemNum;
}

/// <summary>
/// One stone level entry whose value is passed into the explanation text.
/// </summary>
public class ChallengePropProperty
{
    [XmlAttributeAttribute("value")]
    public float propertyValue;
}


public class ChallengeLevelInfo
{
    [XmlAttributeAttribute("unlockStarNum")]
    public int unlockStarNum;
}
