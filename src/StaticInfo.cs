/*
 * Plain data holders for levels, towers, MD records, tutorial actions, messages, monster skills
 * and cards; they have public fields and no logic, so whatever fills them decides every value and
 * default.
 */
using UnityEngine;
using MiniJSON2;
public class LevelInfo
{
    public int id;
    public string mapName;//地图文件名称
    public int mapID;
    public bool isPassed;
    //过关的初始金币
    public int initGold_Normal;
    public int initGold_PVP;
    //boss pathID 所在哪条路
    public int pathNum;
    public int bigLevel;
    public int smallLevel;
    public int star;
    public float posX;
    public float posY;
    public int ExpPerSweep;
    public int GoldPerSweep;
    /// <summary>
    /// Both arrays stay null until assigned, so readers must not assume an empty array.
    /// </summary>
    public int[] dropItems;
    public string[] bossNames;

    public int threeStarExp;
    public int threeStarGold;

    public int dayTimesLimit;

    public HellInfo hellInfo;
}
public class TowerInfo
{
    /// <summary>
    /// 在Collection中枚举的定义值
    /// </summary>
    public int id;

    public string name;

    public int level;
    /// <summary>
    /// Attack force is kept as three separate floats; nothing here combines them.
    /// </summary>
    public float attackForceU;
    public float attackForceB;
    public float attackForceAdditional;

    public float attackRange;

    public string ProjectileType;

    public int ProjectileNum;

    public float rateOfFire;

    public int towerGold;

    public float fireTimer;

    public float slowPer;

    public float slowDuration;

    public float jiansheRange;

    public int points;

    public int levelNum;

    /// <summary>
    /// X and Y fire-point coordinates live in two separate arrays with no length check tying them
    /// together.
    /// </summary>
    public float[] firePointX;
    public float[] firePointY;

    public int damageType;
    public float fireFramePer;
    public float offsetY;
}
public class MD
{
    /// <summary>
    /// ushort caps id and monsterGear at 65535; byte caps monsterGem, level, skillID and
    /// dieActionType at 255.
    /// </summary>
    public ushort id;
    public string name;
    public int health;
    public float speed;
    public float defense;
    public int damage;
    public ushort monsterGear;
    public byte monsterGem;
    public byte level;
    public bool isSky;
    public float magicDefense;
    public byte skillID;
    public byte dieActionType;
    public bool canDivision;//是否可以分裂
    public string division;//分裂的怪物ID
    public bool hasAperture;//是否有出生特效
    public int tipAsBoss;//是否为Boss
    //0不是Boss，1：在关卡结束的结算界面里显示Boss，并单独收集Boss信息，2：只在怪物收集界面显示Boss
    public int point;
    public string chineseName;
    public string note;
    public string skillNote;//技能描述
    public string weaknessNote;
}
public class TutorialAction
{
    public int id;
    public int messageID;
    public float delay;
    public int trigger;
    public int otherTrigger;
}
public class CustomMessage
{
    public int id;
    public string boardType;
    public float boardX;
    public float boardY;
    /// <summary>
    /// Each message keeps two text fields, message_CN and message_EN, side by side.
    /// </summary>
    public string message_CN;
    public string message_EN;
}
public class MonsterSkill
{
    public int id;
    public float interval1;
    public float interval2;
    public int maxCount;
    public float duration;
    public int skillType;
    /// <summary>
    /// Each valueN string sits beside an int valueTypeN, so the string is stored raw and its type
    /// code is kept separately.
    /// </summary>
    public int valueType1;
    public string value1;
    public int valueType2;
    public string value2;
    public int valueType3;
    public string value3;
    public float when;
    public float animDuration;
    public float interval3;
}
public class CardInfo
{
    public int cardID;
    public int cardNumber;
}
