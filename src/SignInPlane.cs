/*
 * Shows the daily sign-in board, ticks the days already claimed and spins a highlight behind
 * today's slot. Claiming sends SignInNet.SignIn, whose reply calls GetRewardSuccess to play a
 * sound, show a tip and close the plane.
 */
using UnityEngine;

public class SignInPlane : PlaneManager {
	public static SignInPlane self = null;

	public GameObject[] getObjArr = null;
	public PackedSprite[] getPsArr = null;
	public TextMesh[] getTmArr = null;
	public Transform rotateBg = null;

	public AudioClip getClip = null;

	protected override void Start() {
		self = this;
		base.Start();
		Init();
	}

	void Init() {
		rotateBg.gameObject.SetActive(false);
		for (int i = 0; i < getObjArr.Length; i++) {
			// Days before Sign_num show their claimed marker, and the highlight moves into the
			// slot whose index equals Sign_num; e.g. Sign_num 2 ticks slots 0 and 1 and highlights
			// slot 2.
			getObjArr[i].SetActive((i < Data.Sign_num));
			if (i == Data.Sign_num) {
				rotateBg.gameObject.SetActive(true);
				rotateBg.transform.parent = getObjArr[i].transform.parent;
				rotateBg.localPosition = new Vector3(0, 0.333f, -0.01f);
			}
		}

		int signIndex = -1;
		int tmIndex = 0;
		// signArr holds (id, amount) pairs, with even indices as ids and odd indices as amounts,
		// and each pair fills the next text and sprite slot; e.g. {4000, 50, 1203, 1} gives slot 0
		// "50" plus text 20044 and slot 1 the name of id 1203 with no suffix.
		for (int i = 0; i < Data.signArr.Length; i++) {
			//parse value
			if (i % 2 == 0) {
				signIndex = Data.signArr[i];
			} else {
				int passValue = Data.signArr[i];
				string numStr;
				switch (signIndex) {
					case 4000:
					case 4001:
						string goodsName = string.Empty;
						if (signIndex == 4000) {
							goodsName = GlobalTextInfo.GetGlobalText(20044);
						} else if (signIndex == 4001) {
							goodsName = GlobalTextInfo.GetGlobalText(20045);
						}
						getTmArr[tmIndex].text = passValue + goodsName;
						getPsArr[tmIndex].PlayAnim(signIndex.ToString());
						break;
					default:
						// An "X" count suffix appears only for amounts of 2 or more.
						numStr = (passValue < 2) ? string.Empty : "X" + passValue.ToString();
						getTmArr[tmIndex].text = GlobalTextInfo.GetGlobalText(signIndex) + numStr;
						getPsArr[tmIndex].PlayAnim(signIndex.ToString());
						break;
				}
				tmIndex++;
			}
		}
	}

	protected override void Update() {
		base.Update();

		// Rotates the highlight at 30 degrees per second, clockwise from the camera's view.
		rotateBg.transform.eulerAngles = new Vector3(0, 0, Time.time * (-30));

		if (!isCanTouch)
			return;

		if (Input.GetButtonUp("Fire1")) {
			switch (hit.transform.name) {
				case "btn_GetReward":
					SignInNet.SignIn();
					break;
			}
		}
	}

	public static void GetRewardSuccess() {
		// Does nothing when the plane is not open.
		if (self != null) {
			self.PlayAudio(self.getClip);
			RolePlane.self.OpenTipPLane(4);
			self.CloseMainPlane();
		}
	}
}
