// Config data the jobs read: each loader reads its file through StaticFunctions.ReadText as the
// program does, and a value of it lands where a job reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
	public ConfigTests()
	{
		// as Startup.Awake does before anything reads a file
		StaticFunctions.InitCacheUrl();
	}

	[Fact]
	public void LevelTablesLoad()
	{
		// level + LevelDetailInfo: the level button and the detail plane
		LevelInfo level = SelectLevel.GetLevelInfoByID(1001);
		Assert.Equal(1, level.mapID);
		Assert.Equal(300, level.initGold_Normal);
		Assert.Equal(1, level.bigLevel);
		Assert.Equal(1, level.smallLevel);
		Assert.Equal(20, level.threeStarExp);
		Assert.Equal(new[] { 3001, 1, 4000, 100 }, level.dropItems);
		Assert.Equal(new[] { "DaShaGuai" }, SelectLevel.GetLevelInfoByID(1010).bossNames);
		Assert.Equal(1000, SelectLevel.GetLevelInfoByID(1000).mapID);

		// level_hell + LevelDetailInfo_Hell: the hell mode's features and rewards
		LevelInfo hell = SelectLevel.GetLevelInfoByID(1002, true);
		Assert.True(hell.hellInfo.isDoubleDamage);
		Assert.Contains(LevelFeatureEnum.DoubleDamage, hell.hellInfo.features);
		Assert.Equal(48, hell.threeStarExp);

		// freePath: the battle grid's monster route of map 1
		SelectLevel.li = level;
		new GameObject("PlaneGrid").AddComponent<PlaneGrid>();
		Assert.Equal(new[] { 1, 9, 17, 25, 33, 41, 49, 57, 65, 73 }, PlaneGrid.freePathDic["A1"]);
	}

	[Fact]
	public void MechAndStrengthenTablesLoad()
	{
		// MechInfo: the workshop's properties of mech 1010 at level 1 (attack speed shown x10)
		float[] property = MachinePlane.GetSumProperty(1010, 1);
		Assert.Equal(120f, property[0]);
		Assert.Equal(120f, property[1]);
		Assert.Equal(400, MechInfo.self.enertyInfoDic[3001].exp);

		// StrengInfo: the skill row's cost at level 1 and the unlock level of skill 2
		Assert.Equal(100, StrengInfo.self.GetGoldWithStar(1, 1, 80, false));
		Assert.Equal(new Vector2(2, 7), StrengInfo.self.skillOpenArr[1]);
		Assert.Equal(100f, StrengInfo.self.propertyList[0][0].GetSumProperty(1));
	}

	[Fact]
	public void BattleConfigChallengeAndTextsLoad()
	{
		// config: the fireball's cool-down of the battle's skill button
		Assert.Equal(30f, ConfigInfo.config.ToFloat("FireBall_CD"));

		// ChallengeInfo: the second challenge bar's star gate and the fire stone's start gold
		Assert.Equal(30, ChallengeInfo.info.levelInfo[1].unlockStarNum);
		Assert.Equal(20f, ChallengeInfo.info.prop6[0].propertyValue);

		// GlobalTextInfo (plain): the power purchase question with its count
		Assert.Equal("Not enough power. Buy power? (bought 2 times today)", GlobalTextInfo.GetGlobalText(110, 2));
	}

	[Fact]
	public void EveryBundleTheCodeLoadsByNameHasItsFile()
	{
		// the names the scripts write out in full, each monster of MonsterInfo (MonsterOne.LoadAssetBundle) and its tip
		// (Tip.LoadMonsterImages), the witch's particles (LoadMonsterParticle), the tips of FunctionOpen's unlocks (combine
		// tips, LevelTip's flag and its box, InfoBoxPlane.AdvancedTower), ShowMessage_Routine's words and each level's map
		string src = Path.Combine(AppContext.BaseDirectory, "../../../../../src");
		List<string> names = Directory.GetFiles(src, "*.cs").SelectMany(f => Regex.Matches(File.ReadAllText(f),
			@"(?<!Resources\.Load\()""((?:Effects|Guide|Particle|Tips)/[\w.]+)""(?!\s*\+)").Select(m => m.Groups[1].Value)).ToList();
		foreach (string row in StaticFunctions.ReadText("MonsterInfo").Split('\n').Skip(1).Where(r => r.Contains(";")))
		{
			string name = row.Split(';')[1];
			names.Add("Monster/" + name.Substring(name.IndexOf('_') + 1));
			names.Add("Tips/" + name.Substring(name.IndexOf('_') + 1) + "_Tip");
		}
		names.AddRange(new[] { "Particle/NvYaoParticle", "Tips/combine1to2", "Tips/combine2to3", "Tips/combine3to4", "Tips/combine4to5",
			"Tips/energyGroove1", "Tips/energyGroove2", "Tips/energyGroove3", "Tips/openHellMode", "Tips/openSpeedUp", "SM/map0", "SM/map1" });
		string[] branchTowers = { "ArrowTower41", "MagicTower41", "MagicTower42", "CannonTower41", "CannonTower42", "ArrowTower42" };
		names.AddRange(branchTowers.Select(t => "Tips/" + t));
		foreach (string unlock in branchTowers.Concat(new[] { "cannonTower", "magicTower", "fireBall", "heroic", "novaSkill", "becomeSheep", "bombSheep" }))
		{
			names.AddRange(new[] { "Tips/clo_" + unlock + "_tip", "Tips/clo_" + unlock });
		}
		string bundles = Path.Combine(AppContext.BaseDirectory, "Resources/Data/assets/android");
		Assert.Contains("Effects/Hit", names);
		Assert.Empty(names.Where(n => !File.Exists(Path.Combine(bundles, n + ".unity3d"))).Distinct());
	}
}
