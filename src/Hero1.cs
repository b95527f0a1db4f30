/*
 * Sets up a hero that plays a walking sound and shows a run-smoke effect, loaded from an asset
 * bundle, flipped each frame to match the hero's facing.
 */
using UnityEngine;
using System.Collections;

public class Hero1 : Hero
{
	protected bool isFury = false;
	protected PackedSprite spriteBuf;

	protected float orgSpeed;

	//狂暴
	protected float orgfireDuration;//原攻击速度
	protected int orgPower;//原攻击值

	protected int orgskill1Value;

	protected override void Start()
	{
		base.Start();
		id = 1;
		isFootStep = true;
		strWalkSound = "hero4_walk";
		skillCoolTime = 1;
	}

	protected override IEnumerator Init()
	{
		// The base Init is started as its own coroutine and not awaited, so the smoke bundle
		// download runs alongside it.
		StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Run_smoke"));
		CreateRunSmoke();
		ShowRunSmoke();
		
		yield return null;
	}

	//Update
	protected override void Update()
	{
		base.Update();
		SetRunSmokeLocalScale(isMirroring);
		ShowRunSmoke();
	}
}
