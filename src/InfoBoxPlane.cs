/*
 * Shows one pop-up tip panel at a time: a tower unlock, an advanced tower branch, a merge rule, a
 * skill, the power slot, a level's new content, a monster, a challenge reward or a level's special
 * rules. Each public entry point first calls Init, which hides every optional background and icon
 * and applies the title atlas texture. Most entry points then start a coroutine that downloads a
 * tip image bundle, fills the text meshes, and places elements vertically as fractions of the
 * background height. The panel then pops in with a scale tween. The callback in action and the
 * bundle URLs in unloadAfterTap are kept until ButtonPress runs the callback once, unloads the
 * bundles and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class InfoBoxPlane : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened panel.
	/// </summary>
	public static InfoBoxPlane self;
	/// <summary>
	/// Callback run once by ButtonPress and then cleared. Only some entry points set it, and Init
	/// leaves it untouched.
	/// </summary>
	Action action;
	private Transform _transform;
	
	public SimpleSprite image1;
	
	public TextMesh txtTitle;
	public TextMesh txtInfo;
	public TextMesh txtInfo2_1;
	public TextMesh txtInfo2_2;
	public TextMesh txtInfo3_1;
	public TextMesh txtInfo3_2;
	public TextMesh txtInfo3_3;
	public TextMesh txtInfo4_1;
	public TextMesh txtInfo4_2;
	
	public PackedSprite bgBigTitle;
	public PackedSprite bgBigTitle2;
	public PackedSprite bgTitle;
	public PackedSprite bgInfo1;
	public PackedSprite bgInfo2;
	public PackedSprite bgInfo3;
	public PackedSprite bgInfo4;
	public PackedSprite bgInfo5;
	public PackedSprite skillIcon;
	public PackedSprite weaknessIcon;

	public PackedSprite[] featureImg;
	public TextMesh[] txtInfo5;
		
	public Transform[] trFeatureItem;
	
	public Transform trBtnKnow;
	public Transform trTitle;
	public Transform trInfo;
	public Transform trInfo2;
	public Transform trInfo3;
	public Transform trInfo4;
	public Transform trInfo5;
	
	public PackedSprite bg1;
	public PackedSprite bg2;
	public PackedSprite bg3;
	
	/// <summary>
	/// URLs of bundles loaded for the current tip. ButtonPress unloads each one and then empties
	/// the list.
	/// </summary>
	List<string> unloadAfterTap = new List<string>();
	
	// Use this for initialization
	void Awake()
	{
		self = this;
		// The transform is cached because every display path moves and scales it.
		_transform = transform;
	}
	//处理从资源服务器取回来的照片，初始化
	void Init()
	{		
		bgBigTitle.Hide(true);
		bgBigTitle2.Hide(true);
		bgInfo1.Hide(true);
		bgInfo2.Hide(true);
		bgInfo3.Hide(true);
		bgInfo4.Hide(true);
		bgInfo5.Hide(true);
		skillIcon.Hide(true);
		weaknessIcon.Hide(true);
		foreach (PackedSprite ps in featureImg) ps.Hide(true);
		
		// The atlas URL also serves as the key for GetAssetBundle, both here and in
		// LoadInfoBoxPlaneImageDone.
		string url = "file://" + Application.dataPath + "/../ios/Sprite_Atlases/InfoBoxPlane.unity3d";
		AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
		if (ab != null)
		{
			// This writes the shared material, so every renderer using that material gets the new
			// texture.
			bgTitle.renderer.sharedMaterial.mainTexture = ab.mainAsset as Texture2D;
		}
		else
		{
			// Raises the panel 10 units while the atlas downloads. LoadInfoBoxPlaneImageDone
			// lowers it again, and each display path then lowers it a further 10 to bring it into
			// view.
			_transform.position += new Vector3(0f, 10f, 0f);
			StartCoroutine(AssetBundleManager.DownloadAssetBundle(url, LoadInfoBoxPlaneImageDone));
		}
	}
	
	/// <summary>
	/// Download callback for Init. It receives the same URL that Init requested, so the bundle
	/// lookup uses the same key.
	/// </summary>
	void LoadInfoBoxPlaneImageDone(string url)
	{
		_transform.position += new Vector3(0f, -10f, 0f);
		AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
		bgTitle.renderer.sharedMaterial.mainTexture = ab.mainAsset as Texture2D;
	}
	
	/*
	 * 炮塔解锁
	 */
	public void TowerUnlock(string towerName)
	{
		Init();
		StartCoroutine(TowerUnlock_Routine(towerName));
	}
	
	/// <summary>
	/// Starts with cannon text as the default, and the switch overrides it per tower, so an
	/// unlisted name shows the default text. Waits for the download coroutine and then polls
	/// IsLoaded by bundle name every 0.1 s before reading the bundle by URL.
	/// </summary>
	IEnumerator TowerUnlock_Routine(string towerName)
	{
		// 初始化
		string strTitle = "炮塔解锁";
		string strInfo = "范围攻击擅长对付密集的敌人";
		string bundleName = "Tips/towerUnlock_Cannon";
		switch (towerName)
		{
		case "arrowTower":
			strTitle = "箭塔解锁";
			strInfo = "擅长对付高移速的敌人";
			bundleName = "Tips/towerUnlock_Arrow";
			break;
		case "cannonTower":
			strTitle = "炮塔解锁";
			strInfo = "擅长对付密集的敌人";
			bundleName = "Tips/towerUnlock_Cannon";
			break;
		case "magicTower":
			strTitle = "电塔解锁";
			strInfo = "擅长对付重甲的敌人";
			bundleName = "Tips/towerUnlock_Magic";
			break;
		}
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		// Recorded so that ButtonPress unloads this bundle when the tip is dismissed.
		unloadAfterTap.Add(url);
		
		// 设置界面
		SetBackgroundSize(3.2f, 3.2f);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		CenterText(strTitle, txtTitle, false);
		CenterText(strInfo, txtInfo, false);
		// With a background height of 3.2, the title at 0.1 lands at y = 1.6 − 0.32 = 1.28 and the
		// button at 0.85 lands at 1.6 − 2.72 = −1.12.
		AdaptivePosition(new Transform[]{trTitle,trInfo,image1.transform,trBtnKnow}, new float[]{0.1f,0.18f,0.5f,0.85f});
		
		// Zero scale keeps the panel invisible while it is moved into place; ScaleAnimation then
		// grows it.
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 进阶塔说明
	 */
	public void AdvancedTower(string towerName)
	{
		Init();
		StartCoroutine(AdvancedTower_Routine(towerName));
	}
	
	IEnumerator AdvancedTower_Routine(string towerName)
	{
		// 初始化
		string strTitle = "导弹塔";
		string strInfo1 = "炮塔LV4~5";
		string strInfo2_1 = "向敌人进行轰炸,并使轰炸区域燃烧";
		string strInfo2_2 = "当炮塔升至4级时可选择导弹塔分支";
		// The bundle name comes straight from towerName, so even an unlisted name requests
		// Tips/<name>. Only the text falls back to the missile tower defaults.
		string bundleName = "Tips/"+towerName;
		switch (towerName)
		{
		case "ArrowTower41":
			strTitle = "多重箭塔";
			strInfo1 = "箭塔LV4~5";
			strInfo2_1 = "同时向多个敌人发射弓箭";
			strInfo2_2 = "(当箭塔升至4级时可选择多重箭塔分支)";
			break;
		case "ArrowTower42":
			strTitle = "毒箭塔";
			strInfo1 = "箭塔LV4~5";
			strInfo2_1 = "向敌人发射毒箭,使敌人中毒";
			strInfo2_2 = "(当箭塔升至4级时可选择毒箭塔分支)";
			break;
		case "CannonTower41":
			strTitle = "激光塔";
			strInfo1 = "炮塔LV4~5";
			strInfo2_1 = "向敌人发射激光,对直线上的\n敌人造成伤害";
			strInfo2_2 = "(当炮塔升至4级时可选择激光塔分支)";
			break;
		case "CannonTower42":
			strTitle = "导弹塔";
			strInfo1 = "炮塔LV4~5";
			strInfo2_1 = "向敌人进行轰炸,并使轰炸\n区域燃烧";
			strInfo2_2 = "(当炮塔升至4级时可选择导弹塔分支)";
			break;
		case "MagicTower41":
			strTitle = "闪电塔";
			strInfo1 = "魔能塔LV4~5";
			strInfo2_1 = "向敌人发射连锁闪电";
			strInfo2_2 = "(当魔能塔升至4级时可选择闪电塔分支)";
			break;
		case "MagicTower42":
			strTitle = "电磁塔";
			strInfo1 = "魔能塔LV4~5";
			strInfo2_1 = "范围波状攻击,有减速效果";
			strInfo2_2 = "(当魔能塔升至4级时可选择电磁塔分支)";
			break;
		}
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		unloadAfterTap.Add(url);
		
		SetBackgroundSize(3.8f, 4.6f);
		// Narrows the title bar to 3.4 inside the 3.8-wide background while keeping its height.
		bgTitle.Setup(3.4f,bgTitle.height);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		
		CenterText(strTitle, txtTitle, false);
		CenterText(strInfo1, txtInfo, false);
		CenterText(strInfo2_1, txtInfo2_1, false);
		CenterText(strInfo2_2, txtInfo2_2, false);
		AdaptivePosition(new Transform[]{trTitle,trInfo,image1.transform,trInfo2,trBtnKnow}, new float[]{0.1f,0.15f,0.38f,0.67f,0.88f});
		
		// Shows the background behind the second text block, which Init hid.
		bgInfo2.Hide(false);
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 组合塔说明
	 */
	public void CombineTowerUnlock(string combine, Action _action)
	{
		Init();
		StartCoroutine(CombineTowerUnlock_Routine(combine, _action));
	}
	
	IEnumerator CombineTowerUnlock_Routine(string combine, Action _action)
	{
		// The last character of combine is read as the target level. For example, "x3" gives level
		// 3, the title from levelName[2], the rule text from levelName[1], and the bundle
		// Tips/combine2to3. int.Parse throws on a non-digit, and levelName indexing needs a level
		// from 2 to 5.
		int towerLevel = int.Parse(combine.Substring(combine.Length-1,1));
		string[] levelName = new string[]{"一级","二级","三级","四级","五级"};
		string strTitle = levelName[towerLevel-1]+"合成解锁";
		// Level 2 gets its own title instead of the generated one.
		if (towerLevel == 2) strTitle = "二级合成";
		string strInfo1 = "相邻3个同类型的"+levelName[towerLevel-2]+"防御塔\n可合成为1个"+levelName[towerLevel-1]+"防御塔";
		string bundleName = "Tips/combine"+(towerLevel-1)+"to"+towerLevel;
		// Stored before the first yield, so the callback is in place as soon as StartCoroutine
		// returns.
		action = _action;
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		unloadAfterTap.Add(url);
		
		
		
		SetBackgroundSize(3.8f, 4.6f);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		
		CenterText(strTitle, txtTitle, false);
		// Alignment and line spacing are set before CenterText measures the multi-line text.
		txtInfo.alignment = TextAlignment.Center;
		txtInfo.lineSpacing = 1.2f;
		CenterText(strInfo1, txtInfo, false);
		AdaptivePosition(new Transform[]{trTitle,image1.transform,trInfo,trBtnKnow}, new float[]{0.09f,0.4f,0.67f,0.88f});
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 技能解锁说明
	 */
	public void SkillUnlock(string skillName, Action _action)
	{
		Init();
		StartCoroutine(SkillUnlock_Routine(skillName, _action));
	}
	
	/// <summary>
	/// Maps skill names to icon bundle numbers. Indexing with an unlisted name throws
	/// KeyNotFoundException before any download starts.
	/// </summary>
	Dictionary<string, int> skillName_ID = new Dictionary<string, int>()
	{
		{"fireBall", 1},
		{"heroic", 2},
		{"novaSkill", 3},
		{"becomeSheep", 4},
		{"bombSheep", 5}
	};
	
	IEnumerator SkillUnlock_Routine(string skillName, Action _action)
	{
		action = _action;
		string strTitle = "火球解锁";
		string strInfo1 = string.Empty;
		// For example, "novaSkill" maps to 3 and loads Tips/skillIcon3.
		string bundleName = "Tips/skillIcon"+skillName_ID[skillName];
		switch (skillName)
		{
		case "fireBall":
			strTitle = "火球解锁";
			strInfo1 = "召唤三个火球,对指定范围内\n的敌人造成魔法伤害";
			break;
		case "heroic":
			strTitle = "英勇解锁";
			strInfo1 = "暂时提高任意一座防御塔\n的攻击速度";
			break;
		case "novaSkill":
			strTitle = "冰霜新星解锁";
			strInfo1 = "冻结范围内的敌人";
			break;
		case "becomeSheep":
			strTitle = "群羊解锁";
			strInfo1 = "使范围内的敌人变成弱小\n的绵羊";
			break;
		case "bombSheep":
			strTitle = "炸弹绵羊解锁";
			strInfo1 = "召唤一群炸弹绵羊冲向敌人\n自爆,造成真实伤害";
			break;
		}
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		unloadAfterTap.Add(url);
		
		SetBackgroundSize(3.8f, 3.8f);
		bgTitle.Setup(3.4f,bgTitle.height);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		// Passing true centres the text vertically on its parent (y = 0, MiddleLeft anchor) as
		// well as horizontally.
		CenterText(strTitle, txtTitle, true);
		CenterText(strInfo1, txtInfo, true);
		AdaptivePosition(new Transform[]{trTitle,image1.transform,trInfo,trBtnKnow}, new float[]{0.1f,0.3f,0.6f,0.87f});
		
		// Shows the background behind the single info block.
		bgInfo1.Hide(false);
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 能量槽解锁说明
	 */
	public void PowerUnlock()
	{
		Init();
		StartCoroutine(PowerUnlock_Routine());
	}
	
	IEnumerator PowerUnlock_Routine()
	{
		string strTitle = "能量槽解锁";
		string strInfo1 = "合成防御塔,可使用能量槽升级\n2级能量槽可直接建造2级防御塔\n3级能量槽可直接建造3级防御塔";
		string bundleName = "Tips/powerUnlock";
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		unloadAfterTap.Add(url);
		
		SetBackgroundSize(3.8f, 3.8f);
		bgTitle.Setup(3.4f,bgTitle.height);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		CenterText(strTitle, txtTitle, true);
		// Centre alignment is set before measuring, so that the three lines share one centred
		// block.
		txtInfo.alignment = TextAlignment.Center;
		CenterText(strInfo1, txtInfo, true);
		AdaptivePosition(new Transform[]{trTitle,image1.transform,trInfo,trBtnKnow}, new float[]{0.1f,0.3f,0.6f,0.87f});
		
		bgInfo1.Hide(false);
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 本关已开放内容
	 */
	public void CurLevelOpen(string name, Action _action)
	{
		// The callback is stored before Init here, unlike the other entry points; Init does not
		// touch it, so the order has no effect.
		action = _action;
		Init();
		StartCoroutine(CurLevelOpen_Routine(name));
	}
	
	IEnumerator CurLevelOpen_Routine(string name)
	{
		// Tower names use a Tips/clo_<name> bundle, while skill names switch to the same
		// Tips/skillIconN bundles that SkillUnlock loads.
		string bundleName = "Tips/clo_"+name;
		string strInfo4_1 = string.Empty;
		string strInfo4_2 = string.Empty;
		switch (name)
		{
		case "cannonTower":
			strInfo4_1 = "炮塔";
			strInfo4_2 = "擅长对付密集的敌人";
			break;
		case "magicTower":
			strInfo4_1 = "电塔";
			strInfo4_2 = "擅长对付重甲的敌人";
			break;
		case "ArrowTower41":
			strInfo4_1 = "多重箭塔";
			strInfo4_2 = "同时向多个敌人发射弓箭";
			break;
		case "ArrowTower42":
			strInfo4_1 = "毒箭塔";
			strInfo4_2 = "向敌人发射毒箭,使敌人中毒";
			break;
		case "CannonTower41":
			strInfo4_1 = "激光塔";
			strInfo4_2 = "向敌人发射激光,对直线上的敌人\n造成伤害";
			break;
		case "CannonTower42":
			strInfo4_1 = "导弹塔";
			strInfo4_2 = "向敌人进行轰炸,并使轰炸区域燃烧";
			break;
		case "MagicTower41":
			strInfo4_1 = "闪电塔";
			strInfo4_2 = "向敌人发射连锁闪电";
			break;
		case "MagicTower42":
			strInfo4_1 = "电磁塔";
			strInfo4_2 = "范围波状攻击,有减速效果";
			break;
		case "fireBall":
			strInfo4_1 = "火球";
			strInfo4_2 = "召唤三个火球,对指定范围内的敌人\n造成魔法伤害";
			bundleName = "Tips/skillIcon1";
			break;
		case "heroic":
			strInfo4_1 = "英勇";
			strInfo4_2 = "暂时提高任意一座防御塔的攻击速度";
			bundleName = "Tips/skillIcon2";
			break;
		case "novaSkill":
			strInfo4_1 = "冰霜新星";
			strInfo4_2 = "冻结范围内的敌人";
			bundleName = "Tips/skillIcon3";
			break;
		case "becomeSheep":
			strInfo4_1 = "群羊";
			strInfo4_2 = "使范围内的敌人变成弱小的绵羊";
			bundleName = "Tips/skillIcon4";
			break;
		case "bombSheep":
			strInfo4_1 = "炸弹绵羊";
			strInfo4_2 = "召唤一群炸弹绵羊冲向敌人自爆\n造成真实伤害";
			bundleName = "Tips/skillIcon5";
			break;
		}
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		unloadAfterTap.Add(url);
		
		SetBackgroundSize(4.4f, 2.6f);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);

		// These fields are written directly without CenterText, so they keep the positions and
		// anchors they were given in the scene.
		txtInfo4_1.text = strInfo4_1;
		txtInfo4_2.text = strInfo4_2;
		// A fraction of 0 puts the big title at y = halfHeight, the top edge of bg1. The image and
		// the text block share 0.39, so they sit on one row.
		AdaptivePosition(new Transform[]{bgBigTitle.transform,image1.transform,trInfo4,trBtnKnow}, new float[]{0f,0.39f,0.39f,0.8f});
		
		bgBigTitle.Hide(false);
		bgBigTitle2.Hide(false);
		// The big title replaces the normal title bar for this layout.
		bgTitle.Hide(true);
		bgInfo4.Hide(false);
		
		// After layout, the image moves 1.35 left in world space so it sits beside the text block,
		// and 0.1 toward negative z so it draws in front.
		Vector3 tmpVec = image1.transform.position;
		tmpVec.x += -1.35f;
		tmpVec.z += -0.1f;
		image1.transform.position = tmpVec;
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
		
	}
	
	/*
	 * 怪物信息
	 */
	public void MonsterInfo(string name, Texture2D img, Action _action)
	{
		// Synchronous: no bundle is loaded and nothing goes into unloadAfterTap, because the
		// caller supplies the image.
		Init();
		action = _action;
		
		// Monster data is looked up under the name with a "1_" prefix, and its fields are used
		// without a null check.
		MD md = Global.GetMonsterInfoByName("1_"+name);
		
		string strTitle = md.chineseName;
		string strInfo1 = md.note;
		string strInfo3_2 = md.skillNote;
		string strInfo3_3 = md.weaknessNote;
		
		SetBackgroundSize(3.8f, 3.8f);
		StaticFunctions.SetupSimpleSprite(image1, img);
		
		CenterText(strTitle, txtTitle, false);
		CenterText(strInfo1, txtInfo3_1, false);
		txtInfo3_2.text = strInfo3_2;
		txtInfo3_3.text = strInfo3_3;
		AdaptivePosition(new Transform[]{trTitle,image1.transform,trInfo3,trBtnKnow}, new float[]{0.1f,0.28f,0.58f,0.85f});
		
		bgInfo3.Hide(false);
		weaknessIcon.Hide(false);
		// With no skill note, the skill icon is hidden and the other icon and its text drop about
		// 0.1 to fill the gap. These are relative world-space moves applied on each call.
		if (string.IsNullOrEmpty(strInfo3_2))
		{
			weaknessIcon.transform.position += new Vector3(0f, -0.11f, 0f);
			txtInfo3_3.transform.position += new Vector3(0f, -0.1f, 0f);
			skillIcon.Hide(true);
		}
		else
		{
			skillIcon.Hide(false);
		}
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
		
	}
	
	
	/*
	 * 挑战奖励
	 */
	public void ChallengeReward(string num, Action _action)
	{
		Init();
		action = _action;
		StartCoroutine(ChallengeReward_Routine(num));
	}
	
	IEnumerator ChallengeReward_Routine(string num)
	{
		string strTitle = "挑战奖励";
		// num is inserted verbatim into the text as the wave count.
		string strInfo1 = "坚持到"+num+"波即可获得宝箱一个\n结算时将开启宝箱并获得其中的奖励";
		string bundleName = "Tips/challengeReward";
		
		string url = AssetBundleManager.GetAssetUrl(bundleName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		while (!AssetBundleManager.IsLoaded(bundleName))
			yield return new WaitForSeconds(0.1f);
		
		unloadAfterTap.Add(url);
		
		SetBackgroundSize(3.8f, 3.6f);
		
		bgTitle.Setup(3.4f,bgTitle.height);
		// The info background is resized to 3.2 by 1 before it is shown.
		bgInfo1.Setup(3.2f, 1f);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = bundle.mainAsset as Texture2D;
		StaticFunctions.SetupSimpleSprite(image1, image);
		
		CenterText(strTitle, txtTitle, true);
		txtInfo.alignment = TextAlignment.Center;
		CenterText(strInfo1, txtInfo, true);
		AdaptivePosition(new Transform[]{trTitle,image1.transform,trInfo,trBtnKnow}, new float[]{0.1f,0.29f,0.59f,0.86f});
		
		bgInfo1.Hide(false);
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/*
	 * 本关特色说明
	 */
	public void LevelFeature(HellInfo hi, Action _action)
	{
		Init();
		action = _action;
		
		string strTitle = "本关特色";
		// Each feature adds 0.3 to the height. With 3 features, num is 0.9, the background becomes
		// 3.8 by 3.1, and bgInfo5 becomes 3.4 by 1.4.
		float num = hi.features.Count*0.3f;
		SetBackgroundSize(3.8f, 2.2f+num);
		bgTitle.Setup(3.4f,bgTitle.height);
		bgInfo5.Setup(3.4f, 0.5f+num);
		CenterText(strTitle, txtTitle, true);
		
		int count = hi.features.Count;
		for (int i = 0; i < count; i++)
		{
			// txtInfo5, featureImg and trFeatureItem must have at least as many entries as
			// hi.features.
			txtInfo5[i].text = ParseLevelFeatureText(hi, i);
		}
		// Only counts 1 to 4 have a layout. For any other count, the items, title and button keep
		// their current positions.
		switch (count)
		{
		case 1:
			// The three-argument overload places feature rows within bgInfo5's height instead of
			// bg1's.
			AdaptivePosition(new Transform[]{trFeatureItem[0]}, new float[]{0.5f}, bgInfo5.height);
			AdaptivePosition(new Transform[]{trTitle,trInfo5,trBtnKnow}, new float[]{0.15f,0.44f,0.8f});
			break;
		case 2:
			AdaptivePosition(new Transform[]{trFeatureItem[0],trFeatureItem[1]}, new float[]{0.33f,0.66f}, bgInfo5.height);
			AdaptivePosition(new Transform[]{trTitle,trInfo5,trBtnKnow}, new float[]{0.13f,0.45f,0.82f});
			break;
		case 3:
			AdaptivePosition(new Transform[]{trFeatureItem[0],trFeatureItem[1],trFeatureItem[2]}, new float[]{0.25f,0.5f,0.75f}, bgInfo5.height);
			AdaptivePosition(new Transform[]{trTitle,trInfo5,trBtnKnow}, new float[]{0.12f,0.45f,0.83f});
			break;
		case 4:
			AdaptivePosition(new Transform[]{trFeatureItem[0],trFeatureItem[1],trFeatureItem[2],trFeatureItem[3]}, new float[]{0.2f,0.4f,0.6f,0.8f}, bgInfo5.height);
			AdaptivePosition(new Transform[]{trTitle,trInfo5,trBtnKnow}, new float[]{0.1f,0.45f,0.85f});
			break;
		}
		for (int i = 0; i < count; i++)
		{
			featureImg[i].Hide(false);
			PackedSprite ps = featureImg[i];
			// The animation is selected by name, using the decimal string of the number from
			// ParseLevelFeatureAnim.
			int idx = ParseLevelFeatureAnim(hi, i);
			ps.PlayAnim(idx.ToString());
		}
		
		bgInfo5.Hide(false);
		
		_transform.localScale = Vector3.zero;
		_transform.position += new Vector3(0f, -10f, 0f);
		ScaleAnimation();
	}
	
	/// <summary>
	/// Builds one line of text per feature. Multipliers become percentages: appearAddBloodBuff 0.05
	/// gives 5%, and combineAddSpeed 1.25 gives 125 − 100 = 25%. UseTowerMask values other than 1,
	/// 2 or 4, and features not listed here, fall through and return null.
	/// </summary>
	string ParseLevelFeatureText(HellInfo hi, int idx)
	{
		switch (hi.features[idx])
		{
		case LevelFeatureEnum.AppearAddBloodBuff:
			return ("所有敌人每秒回血"+Mathf.FloorToInt(hi.appearAddBloodBuff*100f)+"%");
		case LevelFeatureEnum.MaxLife:
			return ("最高血量为"+hi.maxLife);
		case LevelFeatureEnum.SkillCoolingTimeAddition:
			return ("技能冷却时间增加"+hi.skillCoolingTimeAddition+"倍");
		case LevelFeatureEnum.DoubleDamage:
			return ("所有怪物造成伤害提高到2倍");
		case LevelFeatureEnum.CombineAddSpeed:
			return ("合塔将使场上敌人移速增加"+(Mathf.FloorToInt(hi.combineAddSpeed*100f)-100)+"%");
		case LevelFeatureEnum.CombineAddBlood:
			return ("合塔将使场上敌人血量恢复"+Mathf.FloorToInt(hi.combineAddBlood*100f)+"%");
		case LevelFeatureEnum.TowerGoldAddition:
			return ("每有一个防御塔,塔建造齿轮增加"+hi.towerGoldAddition);
		case LevelFeatureEnum.DestroyRandomTower:
			return ("每通过一个敌人,随机摧毁一座防御塔");
		case LevelFeatureEnum.UseTowerMask:
			if (hi.useTowerMask == 1) return ("箭塔无法建造");
			else if (hi.useTowerMask == 2) return ("炮塔无法建造");
			else if (hi.useTowerMask == 4) return ("电塔无法建造");
			break;
		case LevelFeatureEnum.HalfLifeAddSpeed:
			return ("敌人血量一半时,移速提高"+(Mathf.FloorToInt(hi.halfLifeAddSpeed*100f)-100)+"%");
		}
		return null;
	}
	
	/// <summary>
	/// Any feature other than UseTowerMask uses its enum value as the animation number.
	/// UseTowerMask maps 1, 2 and 4 to 11, 21 and 31, and any other mask value to 0.
	/// </summary>
	int ParseLevelFeatureAnim(HellInfo hi, int idx)
	{
		if (hi.features[idx] != LevelFeatureEnum.UseTowerMask)
			return (int)hi.features[idx];
		
		if (hi.useTowerMask == 1) return (11);
		else if (hi.useTowerMask == 2) return (21);
		else if (hi.useTowerMask == 4) return (31);
		
		return 0;
	}
	
	/// <summary>
	/// Sets the text, then reads the world-space width of the rendered mesh and moves the text left
	/// by half of it. For example, a width of 2 gives a local x of −1. The y value is kept unless
	/// vertical centring is requested, in which case y becomes 0 and the anchor becomes MiddleLeft.
	/// </summary>
	void CenterText(string msg, TextMesh textMesh, bool isVerticalCenter = false)
	{
		textMesh.text = msg;
		Transform tr = textMesh.transform;
		Vector3 bounds = textMesh.renderer.bounds.size;
		float y = isVerticalCenter ? 0f : tr.localPosition.y;
		if (isVerticalCenter)
			textMesh.anchor = TextAnchor.MiddleLeft;
		// The z value is preserved so that the draw order against the backgrounds does not change.
		tr.localPosition = new Vector3(-bounds.x*0.5f, y, tr.localPosition.z);
	}
	
	/// <summary>
	/// Sets each transform's local y to h/2 − h·p, where h is bg1's height: p = 0 is the top edge,
	/// 0.5 the centre and 1 the bottom. x and z are kept, and pers needs at least as many entries
	/// as trs.
	/// </summary>
	void AdaptivePosition(Transform[] trs, float[] pers)
	{
		float bgInfo1height = bg1.height;
		float halfHeight = bgInfo1height*0.5f;
		for (int i = 0, n = trs.Length; i < n; i++)
		{
			trs[i].localPosition = new Vector3(trs[i].localPosition.x, halfHeight-bgInfo1height*pers[i], trs[i].localPosition.z);
		}
	}
	
	/// <summary>
	/// Same placement rule, but measured against a given height instead of bg1's.
	/// </summary>
	void AdaptivePosition(Transform[] trs, float[] pers, float height)
	{
		float halfHeight = height*0.5f;
		for (int i = 0, n = trs.Length; i < n; i++)
		{
			trs[i].localPosition = new Vector3(trs[i].localPosition.x, halfHeight-height*pers[i], trs[i].localPosition.z);
		}
	}
	
	void ScaleAnimation()
	{
		// Scale starts at (0, 0, 1) so that z stays at 1 while x and y tween.
		_transform.localScale = new Vector3(0f, 0f, 1f);
		// A 0.3 s spring tween that ignores the time scale, so it still plays when Time.timeScale
		// is zero.
		iTween.ScaleTo(gameObject, iTween.Hash("x",1f, "y",1f, "time",0.3f, "easetype","spring", "ignoretimescale", true));
	}
	
	void SetBackgroundSize(float width, float height)
	{
		// The inner background is 0.1 smaller in each dimension, so a 3.8 by 4.6 panel gets a 3.7
		// by 4.5 inner layer.
		bg1.Setup(width, height);
		bg2.Setup(width - 0.1f, height - 0.1f);
	}
	
	/// <summary>
	/// Runs the stored callback, unloads every bundle loaded for this tip and, during battle,
	/// restores the time scale and reports one finished unlock tip before destroying the panel.
	/// </summary>
	void ButtonPress()
	{
		//如果callback 方法不为空则执行
		if (action != null)
		{
			action();
			// Cleared after running, so the callback never fires twice.
			action = null;
		}
		
		foreach (string url in unloadAfterTap)
		{
			AssetBundleManager.Unload(url);
		}
		
		// Emptied after unloading, so no URL is unloaded again.
		unloadAfterTap.Clear();
		
		// The time scale restore and the TipManager notification happen only during the battle
		// step.
		if (Data.whichStep == SCENE.battle)
		{
			StaticFunctions.BackTimeScale();
			TipManager.instance.CompleteOneUnlockTip();
		}
		// The whole panel object is destroyed, so each tip needs a fresh instance.
		Destroy(gameObject);
	}
}
