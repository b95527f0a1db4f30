/*
 * Lazily created shared state that runs the Hero's drag-move update each tick and its drag-move
 * cleanup on exit; entering does nothing.
 */
using UnityEngine;

public class DragMoveState : State<Hero>
{
	/// <summary>
	/// One object serves every Hero, so it keeps no per-hero data.
	/// </summary>
	static private DragMoveState instance;

	//DragMoveState用のプライベートコンストラクタ
	private DragMoveState()
	{
	}

	//DragMoveStateのシングルトンなゲッタ
	static public DragMoveState Instance {
		get {
			if( instance == null ) {
				instance = new DragMoveState();
			}
			return instance;
		}
	}

	//ステート突入時に呼ばれるメソッドのオーバーライド
	override public void Enter( Hero hero )
	{
	}

	//毎回実行するステートの内容をオーバーライド
	override public void Execute( Hero hero )
	{
		hero.DragMoveState_Update();
	}

	//ステート終了時に呼ばれるメソッドのオーバーライド
	override public void Exit( Hero hero )
	{
		hero.ExitDragMoveState();
	}
}
