/// <summary>
/// Special rules of a hell level. The value, from 1, is also the feature animation that
/// InfoBoxPlane plays.
/// </summary>
public enum LevelFeatureEnum
{
	AppearAddBloodBuff = 1,
	MaxLife,
	SkillCoolingTimeAddition,
	DoubleDamage,
	CombineAddSpeed,
	CombineAddBlood,
	TowerGoldAddition,
	DestroyRandomTower,
	UseTowerMask,
	HalfLifeAddSpeed
}
