/*
 * Lets the player choose one of three starting mechs by clicking buttons found by raycast. OK
 * sends the chosen id to the server. The static callback reaches this picker through self,
 * replaces the current mech in MechNet, runs the one-shot okAction and destroys the picker.
 */
using UnityEngine;
using System.Collections;

public class GuideSelectHero : MonoBehaviour
{
	public PackedSprite planeBg1;
	public PackedSprite planeBg2;
	public PackedSprite planeBg3;

	/// <summary>
	/// 0 means nothing chosen; 1 to 3 select mechID[selecedID - 1].
	/// </summary>
	int selecedID;

	int [] mechID = {1000, 1010, 1020};

	public static GuideSelectHero self;

	RaycastHit hit;

	void Awake()
	{
		self = this;
	}

	void Update()
	{
		TouchCheck();
	}

	void TouchCheck()
	{
		// Only the collider hit first is checked; names not matched in the switch are ignored.
		if (Input.GetButtonDown("Fire1")) {
			Ray r = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(r, out hit)) {
				string name = hit.transform.name;
				switch(name) {
					case "btn_Hero1":
						Hero1_Press();
						break;
					case "btn_Hero2":
						Hero2_Press();
						break;
					case "btn_Hero3":
						Hero3_Press();
						break;
					case "btn_OK":
						OK_Press();
						break;
				}
			}
		}
	}

	System.Action okAction;
	public void SetOKAction(System.Action _action)
	{
		okAction = _action;
	}

	void OK_Press()
	{
		// OK does nothing until a mech is chosen.
		if (selecedID == 0)
			return;

		Hashtable dataForm = new Hashtable();
		dataForm.Add("Id", selecedID);

		Task task = new Task(4, 5, dataForm, "v1/mech/set_init_mech&");
		NetworkRoutine.AddOneTask(task);
	}

	/// <summary>
	/// Static server callback that reaches the instance through self, so only one picker can exist
	/// at a time. An error result leaves the mech and the picker as they are.
	/// </summary>
	public static void SetInitMech_CallBack(string ret)
	{
		if (!BoxPlane.HasErrorPlane((ResultInfo)StaticFunctions.GetJsonInfo(ret).ToInt("Result")))
		{
			self.SetInitMech();
		}
	}

	public void SetInitMech()
	{
		// 设置机甲
		MechNet.objInfoList.Remove(MechNet.currentMechInfo);
		// For a choice of 2 the new mech is mechID[1] = 1010, and the current and last mech fields
		// point to the same new ObjInfo.
		MechNet.currentMechInfo = MechNet.currentLastMechInfo = new ObjInfo(mechID[selecedID-1], 0);
		MechNet.objInfoList.Add(MechNet.currentMechInfo);
		MechNet.ComputeCurrentMechProperty();

		if (okAction != null) {
			okAction();
			// Cleared after the call so the action runs once.
			okAction = null;
		}

		Destroy(gameObject);
	}

	void Hero1_Press()
	{
		// Each press stores its id and plays "selected" on its own background and "normal" on the
		// other two.
		selecedID = 1;
		planeBg1.PlayAnim("selected");
		planeBg2.PlayAnim("normal");
		planeBg3.PlayAnim("normal");
	}

	void Hero2_Press()
	{
		selecedID = 2;
		planeBg1.PlayAnim("normal");
		planeBg2.PlayAnim("selected");
		planeBg3.PlayAnim("normal");
	}

	void Hero3_Press()
	{
		selecedID = 3;
		planeBg1.PlayAnim("normal");
		planeBg2.PlayAnim("normal");
		planeBg3.PlayAnim("selected");
	}
}
