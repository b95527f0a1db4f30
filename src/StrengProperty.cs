/*
 * Loads the upgrade tables once from the StrengInfo text asset into a lazily built singleton. The
 * tables are four rows of five base-plus-increment properties, per-star upgrade gold by level,
 * sell caps, exchange ratios, and skill and tower unlock stages. StrengProperty turns a level into
 * a value cut to two decimals. SkillSumProperty holds the five current skill totals that StrengNet
 * writes.
 */
using System.Collections.Generic;
using MiniJSON2;
using UnityEngine;

public class StrengInfo
{
    private static StrengInfo _self;

    private int[] _exchangeNumArr;//材料交换比例

    private List<int[]> _taskGoldList;

    private int[] _maxSellGold;

    private List<StrengProperty[]> _propertyList;//升级属性

    private Vector2[] _skillOpenArr;//开启Vector需求，

    private Vector2[] _towerOpenArr;//开启Vector需求，

    public static StrengInfo self
    {
        get
        {
            if (_self == null)
            {
                _self = new StrengInfo();
                _self.StrengInfoInit();
            }
            return _self;
        }
    }

    private void StrengInfoInit()
    {
        JSON json = new JSON();
        json.serialized = StaticFunctions.ReadText("StrengInfo", true);

        JSON[] strengJsonArr = json.ToArray<JSON>("StrengProperty");
        _propertyList = new List<StrengProperty[]>();
        for (int i = 0; i < 4; i++)
        {
            StrengProperty[] tmpStrengPropertyArr = new StrengProperty[5];
            for (int j = 0; j < tmpStrengPropertyArr.Length; j++)
            {
                // The flat StrengProperty array is read five entries per row, so entry 7 lands in
                // row 1, slot 2; it needs at least 20 entries.
                JSON tmpJson = strengJsonArr[i * 5 + j];

                int id = tmpJson.ToInt("ID");
                float baseProperty = tmpJson.ToFloat("Base");
                float addProperty = tmpJson.ToFloat("Addition");
                tmpStrengPropertyArr[j] = new StrengProperty(id, baseProperty, addProperty);
            }
            _propertyList.Add(tmpStrengPropertyArr);
        }

        _exchangeNumArr = json.ToArray<int>("ExchangePart");
        _maxSellGold = json.ToArray<int>("MaxSellGold");

        _taskGoldList = new List<int[]>();
        for (int i = 0; i < 5; i++)
        {
            // StrengInfo1 to StrengInfo5 are the five star ranks. Each key is a 1-based level, and
            // the second number of its array is the gold, so key "3" with [x, 120] puts 120 at
            // goldArr[2]. Keys must run 1 to count without gaps.
            JSON starLvlJson = json.ToJSON("StrengInfo" + (i + 1));
            int count = starLvlJson.fields.Count;
            int[] goldArr = new int[count];
            foreach (KeyValuePair<string, object> pair in starLvlJson.fields)
            {
                int index = int.Parse(pair.Key) - 1;
                int[] tmpArr = starLvlJson.ToArray<int>(pair.Key);
                goldArr[index] = tmpArr[1];
            }
            taskGoldList.Add(goldArr);
        }

        _skillOpenArr = new Vector2[5];
        int[] skillOpenIntArr = json.ToArray<int>("SkillOpen");
        // Consecutive pairs become (stage, sub-stage) vectors: [2,3,4,1] gives (2,3) and (4,1),
        // and a trailing odd value is ignored.
        for (int i = 1; i < skillOpenIntArr.Length; i += 2)
        {
            Vector2 tmpVc = new Vector2(skillOpenIntArr[i - 1], skillOpenIntArr[i]);
            _skillOpenArr[i / 2] = tmpVc;
        }

        _towerOpenArr = new Vector2[6];
        int[] towerOpenIntArr = json.ToArray<int>("TowerOpen");
        for (int i = 1; i < towerOpenIntArr.Length; i += 2)
        {
            Vector2 tmpVc = new Vector2(towerOpenIntArr[i - 1], towerOpenIntArr[i]);
            _towerOpenArr[i / 2] = tmpVc;
        }
    }

    /// <summary>
    /// At or past maxLv, upgrading costs 0 and selling pays the star's cap. Below it the price is
    /// that level's gold, and selling pays a tenth by integer division (125 becomes 12). star and
    /// lv start at 1.
    /// </summary>
    public int GetGoldWithStar(int star, int lv, int maxLv, bool isSell)
    {
        int index = star - 1;
        if (lv >= maxLv)
        {
            return isSell ? _maxSellGold[index] : 0;
        }

        int gold = _taskGoldList[index][lv - 1];
        if (isSell)
        {
            gold = gold / 10;
        }
        return gold;
    }

    public int[] exchangeNumArr
    {
        get { return _exchangeNumArr; }
    }

    public List<int[]> taskGoldList
    {
        get { return _taskGoldList; }
    }

    public int[] maxSellGold
    {
        get { return _maxSellGold; }
    }

    public List<StrengProperty[]> propertyList
    {
        get { return _propertyList; }
    }

    public Vector2[] skillOpenArr
    {
        get { return _skillOpenArr; }
    }

    public Vector2[] towerOpenArr
    {
        get { return _towerOpenArr; }
    }
}

public class StrengProperty
{
    public int id;
    public float baseProperty;
    public float addProperty;
    public StrengProperty(int _id, float _baseProperty, float _addProperty)
    {
        id = _id;
        baseProperty = _baseProperty;
        addProperty = _addProperty;
    }

    public float GetSumProperty(int lv)
    {
        // The value grows linearly with level, then is cut toward zero at two decimals. Base 1.5,
        // addition 0.333 at level 4 gives 2.499, returned as 2.49.
        float tmpValue = baseProperty + (lv - 1) * addProperty;
        return (int)(tmpValue * 100) / 100.0f;
    }
}

public class SkillSumProperty
{
    public static float[] sumProperty = new float[5];

    /// <summary>
    /// FireBall and SuicideSheep are read as whole numbers, dropping any fraction of their totals.
    /// </summary>
    public static int FireBall { get { return (int)sumProperty[0]; } }

    public static float Bloodlust { get { return sumProperty[1]; } }

    public static float FrostNova { get { return sumProperty[2]; } }

    public static float Transfiguration { get { return sumProperty[3]; } }//强化属性

    public static int SuicideSheep { get { return (int)sumProperty[4]; } }
}
