/*
 * Base for egg-laying heroes. A background routine now and then sends an idle hero toward a free
 * path grid, and the state-machine callbacks walk it there and play the lay animation. A grid is
 * claimed in Global.lockedEggGrids while the hero travels and moves to Global.eggedGrids when the
 * egg spawns, so other heroes skip it and the egg cap counts trips still in progress. Run smoke is
 * created in Init and its scale is synced to the hero's facing every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using PI;

public class Hero5 : Hero
{
	protected int curEggGrid;


	protected override void Start()
	{
		base.Start();
		
		id = 5;
		isFootStep = true;
		strWalkSound = "hero4_walk";
		skillCoolTime = 1;
	}

	protected override IEnumerator Init()
	{
		StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Run_smoke" ) );
		CreateRunSmoke();
		ShowRunSmoke();
		yield return null;
	}

	protected override void Update()
	{
		base.Update();
		SetRunSmokeLocalScale( isMirroring );
		ShowRunSmoke();
	}

	//-----------------------------------------------

	public IEnumerator Skill3_Attack_Routine()
	{
		while( true )
		{
			// Checks every 3 seconds, skips the check while resurrecting, and then waits until the
			// hero is idle.
			yield return new WaitForSeconds( 3 );
			if( Global.isResurrecting == true )
			{
				continue;
			}

			bool isSomeState = false;
			while( stateMachine.CurrentState() != HeroIdleState.Instance )
			{
				isSomeState = true;
				yield return null;
			}

			// If the hero had to wait, Random.value > 0.4 skips this egg about 60% of the time, so
			// a busy hero lays less often.
			if( isSomeState && Random.value > 0.4f )
			{
				continue;
			}			

			if( Global.eggedGrids.Count > Global.maxEggCount )
			{
				continue;
			}

			stateMachine.ChangeState( MoveBeforeEggState.Instance );
		}
	}

	//-------------------------------------------------------

	public override void EnterMoveBeforeEggState()
	{
		skillID = 3;

		curEggGrid = FindEggGrid();
		// The grid is locked before the cap check so that this hero's own claim counts. With
		// maxEggCount 3, two eggs laid and one other claim, 2 + 2 = 4 > 3 sends the hero back to
		// idle and releases the lock. A grid of 0 means none was free.
		Global.lockedEggGrids.Add( curEggGrid );
		if( curEggGrid == 0 || Global.eggedGrids.Count + Global.lockedEggGrids.Count > Global.maxEggCount )
		{
			RemoveLockedEgg();
			stateMachine.ChangeState( HeroIdleState.Instance );
		}
		else
		{
			MoveToEgg();
		}
	}
	
	//-------------------------------------------------------------
	
	public override void MoveBeforeEggState_Update()
	{
		distance = distance + speed * Time.deltaTime;
		curPerc = distance / pathLength;

		if( curPerc >= 1.0f )
		{
			stateMachine.ChangeState( EggState.Instance );
		}
		else
		{
			seg = MyPath.MyPutOnPath( gameObject, pathname, curPerc );
			if( preSeg != seg )
			{
				ChangeDir( seg );
				preSeg = seg;
			}
		}
	}
	
	//------------------------------------------------------

	public override void EnterEggState()
	{
		skeletonAnimation.state.SetAnimation( 0, "skill" + skillID.ToString(), false ).TimeScale = attackTimeScale;
	}
	
	//-------------------------------------------------------------

	int FindEggGrid()
	{
		SortedList<float, int> sorted = new SortedList<float, int>();		
		foreach( int g in PlaneGrid.freePathGrids )
		{
			float disSquared;
			disSquared = ( new Vector2( _transform.position.x, _transform.position.y ) - new Vector2( PlaneGrid.gridPos[g].x, PlaneGrid.gridPos[g].y ) ).sqrMagnitude;
			// A random 0.001–0.009 is added so that equal distances get distinct keys in random
			// order. If two keys still collide, the later grid is dropped.
			disSquared += Random.Range( 0.001f, 0.009f );
			if( sorted.ContainsKey( disSquared ) == false )
				sorted.Add( disSquared, g );
		}

		// SortedList keeps its keys in ascending order, so this returns the nearest grid that is
		// neither laid nor claimed.
		foreach( int g in sorted.Values )
		{
			if( !Global.eggedGrids.Contains( g ) && !Global.lockedEggGrids.Contains( g ) )
				return g;
		}

		return 0;
	}
	
	//------------------------------------------


	void MoveToEgg()
	{
		Vector3 goalPos = PlaneGrid.gridPos[ curEggGrid ];
		Vector2 dis = Random.insideUnitCircle * 0.2f;

        goalPos.x += dis.x;
        goalPos.y += dis.y;
        goalPos.z = _transform.position.z;

        if (_transform.position.x < goalPos.x)
        {
            SetLocalScale( true );
        }
        else
        {
            SetLocalScale( false );
        }

        if ( isMirroring )
        {
            goalPos.x += 0.2f;
        }
        else
        {
            goalPos.x -= 0.2f;
        }

		Vector3[] path = { _transform.position, goalPos };
		// Any running MoveCheckLine is stopped. The path is registered and all progress counters
		// are zeroed, so MoveBeforeEggState_Update starts from the path's beginning.
		StopCoroutine( "MoveCheckLine" );
		
		MyPath.AddPath( pathname, path );
		pathLength = MyPath.MyPathLength( path );
		
		curPerc  = 0;
		distance = 0;
		seg = 0;
		preSeg = 0;
		PlayWalk();
	}

	protected override void RemoveLockedEgg()
	{
		Global.lockedEggGrids.Remove( curEggGrid );
	}
	
	//-------------------------------------------------
	
	protected void Skill3_Effect()
	{
		// Moving the grid from claimed to laid keeps its place in the cap total unchanged.
		Global.eggedGrids.Add( curEggGrid );
		RemoveLockedEgg();

		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero5_3_egg" ), 1 );

		Vector3 Pos = isMirroring ? new Vector3( -0.2f, 0.09f, 0.4f ) : new Vector3( 0.2f, 0.09f, 0.4f );
		Vector3 tmpPosition = _transform.position;
		tmpPosition.z = 0;
		GameObject egg = PoolManager.Spawn( "Projectile", _transform.position + Pos );
		egg.name = "Egg";
		Vector3 rot = isMirroring ? new Vector3( 0, 180, 0 ) : Vector3.zero;
		CreateEffect( "Effects/FX_Hero5_2_skill3_1", _transform.position + new Vector3( 0, 0, -0.1f ), rot, 1 );

		GameObject FX = CreateEffect( "Effects/FX_Hero5_2_skill3_egg", egg.transform.position, Vector3.zero );
		FX.transform.parent = egg.transform;
		FX.transform.localPosition += new Vector3( 0, 0, -0.1f );

		Projectile projectile = egg.GetComponent<Projectile>();

		projectile.Egg( curEggGrid, skill2Value );
	}
}
