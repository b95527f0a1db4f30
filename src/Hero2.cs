/*
 * Sets up hero id 2 with a run-smoke effect: Start sets its tuning values, Init loads and shows
 * the smoke, and Update turns the smoke to match isMirroring every frame.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 켜릴ㄴ
/// </summary>
public class Hero2 : Hero
{
	#region -- Inherited methods --
	protected override void Start()
	{
		base.Start();


		id = 2;
		isFootStep = false;
		strWalkSound = "hero2_walk";
		skillCoolTime = 1.5f;
		hitPointPer = 0.5f;
		nextPositionPer = 0.0f;
	}

	protected override IEnumerator Init()
	{
		// base.Init is started but not awaited, so the smoke bundle download below begins without
		// waiting for it to finish.
		StartCoroutine(base.Init());

		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Run_smoke"));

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
