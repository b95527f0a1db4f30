/*
 * Runs the level 2 movement tutorial as a chain of callbacks. Start preloads the drag effects and
 * the finger, locks hero movement, and waits for the hero to be ready. Each message's tapAction
 * then starts the next step: HeroReady leads to HeroReady2, which unlocks movement, pauses
 * monsters and shows a looping finger drag toward grid cell 19. Reaching that cell, whether
 * reported by dragAction or found by polling, leads to HeroMoveComplete and then StartButtonTip.
 * The pre-button press runs PreButtonAction, which unloads the bundles, saves "level2" and ends
 * the guide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuideLevel2 : Guide
{
	GameObject dragHero1;
	GameObject dragHero2;
	bool heroMoveDone;
	/// <summary>
	/// Same x and vertical offset as GuideManager.startX and offsetY, measured from the screen's
	/// bottom edge held in StaticFunctions.rightBottom.
	/// </summary>
	Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y + 1.6f, 0);

	// 这些引导资源在不再使用以后开始Unload的
	List<string> willUnloadURL = new List<string>();

	protected override IEnumerator Start()
	{
		// The base coroutine is started separately rather than yielded, so the preloading below
		// begins in the same frame without waiting for it.
		StartCoroutine(base.Start());

		// 预先Load必要资源
		string[] bundles = {"Effects/DragHero1", "Effects/DragHero2", "Guide/Finger"};
		string url;
		foreach (string b in bundles) {
			// 不用开始Unload
			url = AssetBundleManager.GetAssetUrl(b);
			// Each URL is recorded before its download, and each download is yielded, so bundles
			// load one after another and Unload releases every one requested.
			willUnloadURL.Add(url);
			yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		}

		// 不让移动
		Hero.isCanMove = false;
		// Load好后，再显示
		while(!AssetBundleManager.IsLoaded("Guide/Finger"))
			yield return new WaitForSeconds(0.1f);
		InitFinger();

		while(!Global.instance.myHero.isReady)
			yield return null;

		// 英雄准备好
		HeroReady();
	}

	protected override void Update()
	{
		base.Update();
	}

	// 英雄准备好
	void HeroReady()
	{
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.isMask = true;
		mp.msg = "你可以随意移动机甲,机甲能够自动攻击敌人";
		mp.tapAction = HeroReady2;
		mp.isTimeScale = false;
		mp.position = textMessagePosition;
		mp.isUICamera = true;

		StartCoroutine(ShowTextMessageRoutine(mp));
	}

	void HeroReady2()
	{
		HideTextMessage();

		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.animName = "Guide/dragMoveMech";
		mp.tapAction = DestroySimpleImage;
		mp.isTimeScale = false;
		mp.position = Global.instance.myHero.transform.position + new Vector3(0, 0.7f, 0);
		mp.isUICamera = true;

		StartCoroutine(ShowSimpleImage(mp));

		// 开始前让移动
		Hero.isCanMove = true;
		
		// 让敌人停止移动
		Global.isMonsterPause = true;
		// Started by string name so HeroMoveComplete can stop it with
		// StopCoroutine("DragHero_Routine"). The end point is cell 19 shifted by (0.2, 0.05) at z
		// = 1; for a cell at (2, 3) the finger ends at (2.2, 3.05, 1).
		StartCoroutine("DragHero_Routine", new Vector3(PlaneGrid.gridPos[19].x, PlaneGrid.gridPos[19].y, 1f) + new Vector3(0.2f, 0.05f, 0));
		// 完成后开始下一步
		Global.instance.myHero.dragAction = HeroMoveComplete;
		// 判断当前位置是否在19上，在的话，开始下一步
		StartCoroutine(CheckHeroMoveComplete());

		dragHero1 = BaseAsset.Instantiate_mainAsset("Effects/DragHero1") as GameObject;
		dragHero1.transform.position = PlaneGrid.gridPos[19];
	}

	/// <summary>
	/// Polls every 0.2 s in case dragAction does not fire; both paths call HeroMoveComplete, which
	/// only advances the step on its first call.
	/// </summary>
	IEnumerator CheckHeroMoveComplete()
	{
		while(true) {
			yield return new WaitForSeconds(0.2f);
			int index = PlaneGrid.AtWhichIndex(Global.instance.myHero._transform.position);
			if (index == 19) {
				HeroMoveComplete();
				yield break;
			}
		}
	}

	/// <summary>
	/// Repeats until stopped: while the hero moves it rechecks every 0.5 s. Otherwise it waits 0.5
	/// s, puts the finger 0.4 above the hero, shrinks it to 0.8 over 0.2 s, moves it at speed 4
	/// after a 0.5 s delay, and restores the scale at 1.5 s. After 3 s it stops all tweens before
	/// the next pass.
	/// </summary>
	IEnumerator DragHero_Routine(Vector3 endPoint)
	{
		while(true) {
			if (Global.instance.myHero.IsMoving()) {
				yield return new WaitForSeconds(0.5f);
				continue;
			}
			else {
				yield return new WaitForSeconds(0.5f);

				Vector3 vecHero = Global.instance.myHero._transform.position;
				vecHero = new Vector3(vecHero.x, vecHero.y + 0.4f, 1);
				objFinger.transform.localPosition = vecHero;
				iTween.ScaleTo(objFinger, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.2f, "easetype", "linear"));
				iTween.MoveTo(objFinger, iTween.Hash("position", endPoint, "speed", 4f, "delay", 0.5f, "easetype", "linear", "islocal", true));
				iTween.ScaleTo(objFinger, iTween.Hash("x", 1, "y", 1, "time", 0.2f, "delay", 1.5f, "easetype", "linear"));

				yield return new WaitForSeconds(3f);
				iTween.Stop(objFinger);
				continue;
			}
		}
	}

	void HeroMoveComplete()
	{
		if (heroMoveDone)
			return;
		heroMoveDone = true;
		Destroy(dragHero1);

		dragHero2 = BaseAsset.Instantiate_mainAsset("Effects/DragHero2") as GameObject;
		dragHero2.transform.position = Global.instance.myHero.transform.position;

		// Monsters resume, and the finger loop is stopped by the name it was started under before
		// the finger is hidden.
		Global.isMonsterPause = false;
		StopCoroutine("DragHero_Routine");
		NoFinger();

		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.msg = "干得好!开始战斗吧!";
		mp.tapAction = StartButtonTip;
		mp.isTimeScale = false;
		mp.position = textMessagePosition;
		mp.isUICamera = true;

		StartCoroutine(ShowTextMessageRoutine(mp));
	}

	void StartButtonTip()
	{
		UnloadTextMessage();
		
		StartCoroutine(StartButtonTip_Routine());
	}

	IEnumerator StartButtonTip_Routine()
	{
		// The press callback is registered before the 0.3 s wait; the hint image and the finger
		// tap are then placed relative to the first pre-button's position.
		Director.instance.CreatePreButtonAfterGuideHero();
		Director.preButtonAppearAction2 = PreButtonAction;

        yield return new WaitForSeconds(0.3f);

		Vector3 vec = Director.instance.preButtons[0].transform.position;
		Vector3 pos1 = vec + new Vector3(0.5f, -0.6f, 0);
		pos1.z = 1f;

		MsgParameter mp = new MsgParameter();
		mp.delay = 0.1f;
		mp.tapAction = DestroySimpleImage;
		mp.animName = "Guide/start";
		mp.isTimeScale = false;
		mp.position = pos1;
		mp.isUICamera = true;
		
		StartCoroutine(ShowSimpleImage(mp));

		Vector3 pos = Director.instance.preButtons[0].transform.position + new Vector3(0.19f, -0.19f, -0.8f);
        StartCoroutine(FingerTap2(pos, 0.1f, UIButtonManager.ubm.transform, "GUI"));
	}

	void PreButtonAction()
	{
		HideArrow();
		DestroySimpleImage();

		// Bundles are released and the state is saved before EndLevel2, because EndLevel2 destroys
		// this object.
		Unload();
		GuideManager.self.SaveGuideState("level2");
		GuideManager.self.EndLevel2();
	}

	// 在不再使用以后开始Unload
	void Unload()
	{
		foreach(string s in willUnloadURL) {
			AssetBundleManager.Unload(s);
		}

		willUnloadURL.Clear();
	}

	/// <summary>
	/// Also ends the guide when the component is disabled before PreButtonAction runs, such as on a
	/// scene change.
	/// </summary>
	void OnDisable()
	{
		GuideManager.self.EndLevel2();
	}
}
