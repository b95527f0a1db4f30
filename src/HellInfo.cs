/*
 * Holds the hell-mode settings as public fields; the constructor gives each the same default as
 * its initializer and creates the features list.
 */
using UnityEngine;
using System.Collections.Generic;

public class HellInfo {

	//破壳黑洞
	public bool isDestroyRandomTower=false;
	//双倍攻击
	public bool isDoubleDamage=false;
	//技能冷却时间
	public float skillCoolingTimeAddition=1.0f;
	//收费城门生命值
	public int maxLife = 20;
	//每次城门被摧毁塔减金币
	public int towerGoldAddition=0;
	//随机塔类型Mask，1下1上2横
	public int useTowerMask=0;
	//出现时怪物得到的buff血量倍数
	public float appearAddBloodBuff =0;
	//怪物半血移动速度
	public float halfLifeAddSpeed=0;
	//小怪合体时移动速度倍数
	public float combineAddSpeed=0;
	//小怪合体时得到的血量倍数
	public float combineAddBlood=0;
	//地狱模式的特殊要素
	public List<LevelFeatureEnum> features;
	public HellInfo()
	{
		isDestroyRandomTower=false;
		isDoubleDamage=false;
		skillCoolingTimeAddition = 1.0f;
		maxLife = 20;
		towerGoldAddition=0;
		useTowerMask=0;
		appearAddBloodBuff =0;
		halfLifeAddSpeed=0;
		combineAddSpeed=0;
		combineAddBlood=0;
		// Features has no initializer, so without this line the list would be null for callers
		// that add to it.
		features = new List<LevelFeatureEnum>();
	}
}
