/*
 * Shows one friend-hero tip in battle level 4 after a 1 s wait. It stops quietly when there is no
 * friend hero; otherwise it waits for that hero to be ready, plus 1.5 s, before showing the
 * message. Tapping the message drops the test friend entries, saves "level4" and ends the guide.
 * levelEnded keeps OnDisable from ending it a second time.
 */
using UnityEngine;
using System.Collections;

public class GuideLevel4 : Guide
{
	Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y + 1.6f, 0);
	bool levelEnded = false;

	protected override IEnumerator Start()
	{
		StartCoroutine(base.Start());

		// Load好后，再显示
		yield return new WaitForSeconds(1f);

		if (Global.instance.friendHero == null)
			yield break;
		while(!Global.instance.friendHero.isReady)
			yield return new WaitForSeconds(0.2f);

		yield return new WaitForSeconds(1.5f);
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
		mp.delay = 1f;
		mp.msg = "战友们的机甲也可任你操作";
		mp.tapAction = TextEnd;
		mp.isTimeScale = true;
		mp.position = textMessagePosition;
		mp.isUICamera = true;
		
		StartCoroutine(ShowTextMessageRoutine(mp));
	}

	void TextEnd()
	{
		// 不要数据了
		FriendNet.friendInfoHireDic.Remove(LevelDetailPlane.testID);
		FriendNet.friendInfoDic.Remove(LevelDetailPlane.testID);

		UnloadTextMessage();
		GuideManager.self.SaveGuideState("level4");
		levelEnded = true;
		GuideManager.self.EndLevel4();
	}

	void OnDisable()
	{
		if (levelEnded)
			return;
		GuideManager.self.EndLevel4();
	}
}
