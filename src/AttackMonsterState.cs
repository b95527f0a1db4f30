using UnityEngine;

/// <summary>
/// The hero plays its skill at the victim. Nothing runs per frame: the skill animation's events
/// deal the damage and its completion returns the hero to idle.
/// </summary>
public class AttackMonsterState : State<Hero>
{
	static AttackMonsterState instance;
	private AttackMonsterState()
	{
	}
	public static AttackMonsterState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AttackMonsterState();
			}
			return instance;
		}
	}
	public override void Enter(Hero hero)
	{
		hero.EnterAttackMonsterState();
	}
}
