/*
 * Sets up hero id 3 with run smoke. Start sets its id, walk sound and 1.0 s skill cooldown. Init
 * waits for base.Init, loads the smoke bundle and sets maxAttackDistanceSquared. Update turns the
 * smoke to match isMirroring every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 켜릴ㄴ
/// </summary>
public class Hero3 : Hero
{
	#region -- Inherited methods --
	protected override void Start()
	{
		base.Start();


		id = 3;
		isFootStep = false;
		strWalkSound = "hero2_walk";
		skillCoolTime = 1.0f;
	}

	protected override IEnumerator Init()
	{
		yield return StartCoroutine(base.Init());

		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Run_smoke"));

		// Assigned after base.Init has completed, so it replaces any value that call sets.
		maxAttackDistanceSquared = 0.55f;

		CreateRunSmoke();
		ShowRunSmoke();

		yield return null;
	}

	protected override void Update()
	{
		base.Update();

		SetRunSmokeLocalScale(isMirroring);
		ShowRunSmoke();
	}
	#endregion
}
