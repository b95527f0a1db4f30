using UnityEngine;

/// <summary>
/// The hero walks the path that HeroIdleState_Update set towards its return point; the walk
/// animation was started by ReadyMove, and arriving returns the hero to idle.
/// </summary>
public class AutoBackState : State<Hero>
{
	static AutoBackState instance;
	private AutoBackState()
	{
	}
	public static AutoBackState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AutoBackState();
			}
			return instance;
		}
	}
	public override void Execute(Hero hero)
	{
		hero.AutoBackState_Update();
	}
}
