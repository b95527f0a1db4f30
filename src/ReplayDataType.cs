/// <summary>
/// Record type, the first cell of a replay line; InitData is the JSON header line.
/// </summary>
public enum ReplayDataType
{
	InitData,
	CreateMonster,
	FireBall,
	AddPath,
	ShowGear,
	ShowLife,
	ShowWave,
	SpeedUp,
	MonsterApplyDamage,
	CreateTower,
	CombineTower,
	CommonSkill,
	CreateProjectile,
	TowerAttackAnimation,
	HeroAttack,
	HeroMove,
	SellTower,
	NovaSkill,
	Heroic,
	BecomeSheep,
	AddBlood
}
