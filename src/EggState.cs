/*
 * Lazily created shared state whose only work is calling the Hero's egg setup on entry; its
 * per-tick and exit steps do nothing.
 */
using UnityEngine;

public class EggState : State<Hero>
{
	/// <summary>
	/// Shared by every Hero that enters this state.
	/// </summary>
	static private EggState instance;

	//EggState用のプライベートコンストラクタ
	private EggState()
	{
	}

	//EggStateのシングルトンなゲッタ
	static public EggState Instance {
		get {
			if( instance == null ) {
				instance = new EggState();
			}
			return instance;
		}
	}

	//ステート突入時に呼ばれるメソッドのオーバーライド
	override public void Enter( Hero hero )
	{
		hero.EnterEggState();
	}

	//毎回実行するステートの内容をオーバーライド
	override public void Execute( Hero hero )
	{
	}

	//ステート終了時に呼ばれるメソッドのオーバーライド
	override public void Exit( Hero hero )
	{
	}
}
