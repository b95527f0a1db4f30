/*
 * Defines four hero states for the State<Hero> machine, each a lazily created singleton with a
 * private constructor, so every hero shares one instance that holds no per-hero data. Idle and the
 * two move states forward Enter and Execute to hero methods, with idle also forwarding Exit; pause
 * freezes the current animation track instead and leaves its other hooks empty.
 */
using UnityEngine;

public class HeroIdleState:State<Hero>
{
    static HeroIdleState instance;
    private HeroIdleState()
    {
    }
    public static HeroIdleState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HeroIdleState();
            }
            return instance;
        }
    }
    public override void Enter(Hero hero)
    {
        // Starts the idle animation before the hero's own idle setup runs.
        hero.PlayIdle();
        hero.EnterHeroIdleState();
    }
    public override void Execute(Hero hero)
    {
        // Idle per-tick logic lives in the hero's update method.
        hero.HeroIdleState_Update();
    }
    public override void Exit(Hero hero)
    {
        hero.ExitHeroIdleState();
    }
}

public class HeroPauseState : State<Hero>
{
    static HeroPauseState instance;
    private HeroPauseState()
    {
    }
    public static HeroPauseState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HeroPauseState();
            }
            return instance;
        }
    }
    public override void Enter(Hero hero)
    {
        // Setting track 0's timeScale to 0 halts the current animation in place; nothing in this
        // state sets it back.
        hero.skeletonAnimation.state.GetCurrent(0).timeScale = 0;
    }
    public override void Execute(Hero hero)
    {

    }
    public override void Exit(Hero hero)
    {

    }
}

public class MoveBeforeAttackState : State<Hero>
{
    static MoveBeforeAttackState instance;
    private MoveBeforeAttackState()
    {
    }
    public static MoveBeforeAttackState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MoveBeforeAttackState();
            }
            return instance;
        }
    }
    public override void Enter(Hero hero)
    {
        // Movement setup and the per-tick update are both owned by the hero; Exit does nothing.
        hero.EnterMoveBeforeAttackState();
    }
    public override void Execute(Hero hero)
    {
        hero.MoveBeforeAttackState_Update();
    }
    public override void Exit(Hero hero)
    {

    }
}
public class MoveBeforeEggState:State<Hero>
{
    static MoveBeforeEggState instance;
    private MoveBeforeEggState()
    {
    }
    public static MoveBeforeEggState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MoveBeforeEggState();
            }
            return instance;
        }
    }
    public override void Enter(Hero hero)
    {
        hero.EnterMoveBeforeEggState();
    }
    public override void Execute(Hero hero)
    {
        hero.MoveBeforeEggState_Update();
    }
    public override void Exit(Hero hero)
    {
        
    }

}
