/*
 * Mech preview gallery. It reads the PreviewMechInfo text once into a static id-to-star map,
 * splits that map into pages of five, and gives one page to each SlidePlane slide. Tapping a mech
 * item adds manMachineCam to UIManager and opens a detail panel with the skeleton animation,
 * properties and skills computed at MAXEXP. Tapping the animation steps through the available
 * animations, and one-shot animations fall back to idle when they end. The close button removes
 * the added camera and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MechPreViewPlane : PlaneManager {
	
	public Camera manMachineCam;
	public SkeletonAnimation machineAnim;
	int machineAnimIndex;
	public SkeletonDataAsset[] machineDataAssetArr;
	public PackedSprite machineNamePs;
	public GameObject[] machineStarObjArr;
	public TextMesh[] machineSkillNameTmArr;
	public TextMesh[] machineSkillExplainTmArr;
	public TextMesh[] machinePropertyTmArr;
	public PackedSprite[] machineSkillIconPsArr;
	public NumControlText[] machineSkillNtArr;
	public GameObject machePlaneObj;
	
	public SlidePlane slidePlane;
	Transform clickDownTra;
	public GameObject slidePrefabObj;
	public PackedSprite titleWordPs;
	
	public UIButton returnButton;
	
	readonly string[] machineAnimNameArr = new string[] { "idle", "run", "skill1", "skill2", "skill3", "skill4" };
	const int MAXEXP = 550000;

	Dictionary<int, Dictionary<int, int>> mechDic = new Dictionary<int, Dictionary<int, int>>();

	private static Dictionary<int, int> _previewMechInfoDic = new Dictionary<int, int>();

	protected override void Start () {
		base.Start();

		// The slide prefab, title frame and return button are set up only when a SettingPlane
		// exists.
		if (SettingPlane.self != null) {
			slidePlane.slidePrefabObj = slidePrefabObj;
			titleWordPs.PlayAnim(1);
			returnButton.AddInputDelegate(ButtonPress);
		}
		InitMechDic();
		InitScrollPlane();
	}

	protected override void Update () {
		base.Update();
		
		if(Input.GetButtonDown("Fire1") && TouchControl(manMachineCam)) {
			// Remembers the pressed object so a release acts only on that same object; dragging
			// off a button cancels the tap.
			clickDownTra = hit.transform;
		}
		if(Input.GetButtonUp("Fire1") && TouchControl(manMachineCam) && clickDownTra == hit.transform) {
			switch(hit.transform.name) {
			case "anim_MachineAnim": 
				ChangeMachineAnim();
				break;	
			case "btn_Close":
				PlayAudio(clickAudioClip);
                    // Removes camera slot 1, the slot ShowMachinePlane adds, but only when at
                    // least two cameras are registered.
                    if (UIManager.instance != null && UIManager.instance.uiCameras.Length >= 2)
                    {
                        UIManager.instance.RemoveCamera(1);
                    }
				machePlaneObj.SetActive(false);
				break;
			}
		}
	}
	
	void ButtonPress(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingPlane.self.ShowSettingPlane(true);
			CloseThisPlane();
		}
	}
	
	/// <summary>
	/// Splits the preview map into pages of at most five; 12 entries give pages 0 and 1 with five
	/// each and page 2 with two. Each full page is copied before the buffer is cleared, because
	/// mechDic keeps the copy. Page order follows the dictionary's enumeration order.
	/// </summary>
	void InitMechDic() {
		int dicIndex = 0;
		
		Dictionary<int, int> dic = new Dictionary<int, int>();
		
		foreach(KeyValuePair<int, int> kvp in PreviewMechInfoDic) {
			dic.Add(kvp.Key, kvp.Value);
			
			if(dic.Count == 5) {
				Dictionary<int, int> itemDic = new Dictionary<int, int>(dic);
				
				mechDic.Add(dicIndex, itemDic);
				
				dic.Clear();
				
				dicIndex++;
			}
		}
		
		if(dic.Count != 0) {
			Dictionary<int, int> itemDic = new Dictionary<int, int>(dic);
			
			mechDic.Add(dicIndex, itemDic);
			
			dic.Clear();
		}
	}
	
	void InitScrollPlane() {
		// One slide per page.
		slidePlane.instantiateNum = mechDic.Count;
		
        // A non-zero plane offset fits six rows with a raised top and a tighter row spacing;
        // otherwise five rows are shown at spacing -1.
        if(PlaneLocateManager.planeLocateOffsetY != 0f) {
            slidePlane.maxPointYOffset = -0.3f;
            slidePlane.maxShowNum = 6;
            slidePlane.yRate = -0.95f;
        } else {
        	slidePlane.maxShowNum = 5;
			slidePlane.yRate = -1f;
        }

		slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>>();
		slidePlane.slideActionDic.Add("mechItem", ShowMachinePlane);
		slidePlane.showSlideObj = ShowNewSliderObj;
		
		slidePlane.InitSlidePlane();
	}
	
	void ShowMachinePlane(GameObject obj) {
		PlayAudio(clickAudioClip);
		// Adds the detail camera at slot 1; the close button removes that slot again.
		UIManager.instance.AddCamera(manMachineCam, ~0, float.PositiveInfinity, 1);
		int id = obj.GetComponent<PreViewBox>().mechIdSave;
		machePlaneObj.SetActive(true);
		
		// The mech is built at MAXEXP, so the stats and skills shown are those at that experience.
		ObjInfo info = new ObjInfo(id, MAXEXP);

		SetMachineAnim(info, machineAnim, true);
		
		float[] propertyArr = MachinePlane.SetMachinePropertyInfo(info, null, machinePropertyTmArr, machineNamePs, machineStarObjArr, false, false);
		MachinePlane.SetMachineSkillInfo(info, machineSkillNameTmArr, machineSkillExplainTmArr, machineSkillIconPsArr, machineSkillNtArr, propertyArr);
	}
	
	void ShowNewSliderObj(GameObject newObj, int index) {
		PreViewPlane pp = newObj.GetComponent<PreViewPlane>();
		pp.Init(mechDic[index]);
	}
    /// <summary>
    /// Advances to the next name in machineAnimNameArr that the skeleton has, skipping missing
    /// ones. Past the end it wraps to index 1 without checking that this animation exists. Index 0
    /// (idle) is set only through SetMachineAnim's reset. Index 1 loops; higher indices play once
    /// and hook MechAnimCompleteEvent to return to idle.
    /// </summary>
    private void ChangeMachineAnim()
    {
        for (; ; )
        {
            machineAnimIndex++;
            if (machineAnimIndex >= machineAnimNameArr.Length)
            {
                machineAnimIndex = 1;
                break;
            }
            Spine.Animation anim = machineAnim.state.Data.skeletonData.FindAnimation(machineAnimNameArr[machineAnimIndex]);
            if (anim != null)
            {
                break;
            }
        }
        bool loop = machineAnimIndex > 1 ? false : true;
        if (!loop)
        {
            machineAnim.state.Complete += MechAnimCompleteEvent;
        }
        machineAnim.AnimationName = machineAnimNameArr[machineAnimIndex];
        machineAnim.state.SetAnimation(0, machineAnimNameArr[machineAnimIndex], loop);
        machineAnim.skeleton.SetToSetupPose();
    }
	
	/// <summary>
	/// Unhooks itself first so each one-shot play returns to idle only once.
	/// </summary>
	void MechAnimCompleteEvent(Spine.AnimationState state, int index, int loopCount) {
		machineAnim.state.Complete -= MechAnimCompleteEvent;
		machineAnim.state.SetAnimation(0, machineAnimNameArr[0], true);
		machineAnim.skeleton.SetToSetupPose();
	}
	
	void SetMachineAnim(ObjInfo objInfo, SkeletonAnimation anim, bool isReset) {
		if(isReset) {
			machineAnimIndex = 0;
		}
        // Kind is the tens digit of the id, and each kind owns five data assets, one per star
        // level. For example, id 1234 at star 2 gives kind 3 and asset index 3 * 5 + 1 = 16.
        int kindId = objInfo.id / 10 % 10;
		int starIndex = objInfo.starLevel - 1;
		int dataAssetIndex = kindId * 5 + starIndex;
		
		anim.skeletonDataAsset = machineDataAssetArr[dataAssetIndex];
		anim.AnimationName = "idle";
		anim.Reset();
	}

	/// <summary>
	/// Loaded lazily and reloaded whenever the cached map is null or empty.
	/// </summary>
	private static Dictionary<int, int> PreviewMechInfoDic {
		get {
			if (_previewMechInfoDic == null || _previewMechInfoDic.Count == 0) {
				_previewMechInfoDic = GetPreviewMechInfo();
			}
			return _previewMechInfoDic;
		}
	}

	private static Dictionary<int, int> GetPreviewMechInfo() {
		Dictionary<int, int> dic = new Dictionary<int, int>();
		
		MiniJSON2.JSON json = new MiniJSON2.JSON();
		json.serialized = StaticFunctions.ReadText("PreviewMechInfo", true);
		MiniJSON2.JSON[] previewMech = json.ToArray<MiniJSON2.JSON>("PreviewMechInfo");
		foreach(MiniJSON2.JSON itemJson in previewMech) {
			int id = itemJson.ToInt("ID");
			int star = itemJson.ToInt("Star");
			// Dictionary.Add throws if the file repeats an ID.
			dic.Add(id, star);
		}
		
		return dic;
	}
}
