/// <summary>
/// Base for Hero4 variants: sets id 4, footstep sound and cooldown after base Start, and matches
/// run smoke to facing every frame.
/// </summary>
public class Hero4 : Hero
{
	protected override void Start ()
	{
		base.Start();
		id = 4;
		isFootStep = true;
		strWalkSound = "hero4_walk";
		skillCoolTime = 1;
	}
	protected override System.Collections.IEnumerator Init ()
	{
		StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Run_smoke" ) );
		CreateRunSmoke();
		ShowRunSmoke();
		yield return null;
	}
	protected override void Update ()
	{
		base.Update();
		SetRunSmokeLocalScale( isMirroring );
		ShowRunSmoke();
	}
}
