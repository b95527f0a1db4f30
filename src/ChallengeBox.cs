/*
 * Shows one challenge entry: map and prop sprites, a lock mask, best-score text, prop level and
 * description, a selection bar and, when the entry is selected and its best wave is at least 20, a
 * sweep panel. SetChallengeBoxInfo fills all of it from the ChallengeNet arrays at the box's
 * index. SetSweepPlane uses the static ChallengePlane.nowSelectLevel, which every box shares, so
 * selecting one box unhighlights the others. UpdateBarInfo reruns the full setup.
 */
using UnityEngine;

public class ChallengeBox : MonoBehaviour {
	
	/// <summary>
	/// Wave step for sweeping: the minimum best wave that shows the sweep panel, the value shown by
	/// sweepTakePhyNt, and the unit the start wave is rounded down to.
	/// </summary>
	const int SWEEP_WAVE = 20;
	
	public PackedSprite mapPs;
	public PackedSprite propPs;
	public PackedSprite barBgPs;
	public PackedSprite nameBgPs;
	public PackedSprite[] sweepBgPsArr;
	public TextMesh highPointTm;
	public TextMesh propExplainTm;
	public GameObject maskObj;
	public GameObject sweepInfoObj;
	public NumControlText propLvNt;
	public NumControlText sweepTakePhyNt;
	public NumControlText sweepWaveNt;
	public NumControlText startWaveNt;
	
	int challengeIndex;
	int lv;
	bool isLock;
	
	/// <summary>
	/// Click toggle. Each ClickChallengeBar flips it, and whenever it is true on entry to
	/// SetSweepPlane the shared selection is cleared to -1. A first click therefore selects the box
	/// and a second click deselects it; setup forces it back to false.
	/// </summary>
	bool hasClick = true;
	
	/// <summary>
	/// Base text id chosen by challenge kind; a locked box shows the text at base plus its
	/// challenge index.
	/// </summary>
	int wordInfoId { get { return ChallengeNet.challengeKind == ChallengeKind.NORMAL ? 300 : 340; }}

	public void SetChallengeBoxInfo (int index) {
		challengeIndex = index;
		
		mapPs.PlayAnim(index);
		propPs.PlayAnim(index);
		
		// A best wave of -1 marks the challenge as locked.
		isLock = ChallengeNet.highWaveArr[index] == -1;
		maskObj.SetActive(isLock);

		SetHighPoint();
		
		// Written to the shared plane so GetStoreLevel reads this box's prop. The last box set up
		// leaves its value there.
		ChallengePlane.self.propName = (ChallengePropName)index;
		lv = ChallengePlane.GetStoreLevel(ChallengePlane.self.propName);
		propLvNt.SetNum(lv);
		
		SetPropExplain();
		
		SetSweepPlane(true);
		
		SetNameBar();
	}
	
	void SetHighPoint() {
		string text = string.Empty;
		if(isLock) {
			text = GlobalTextInfo.GetGlobalText(wordInfoId + challengeIndex);
		} else {
			text = GlobalTextInfo.GetGlobalText(308, ChallengeNet.highPointArr[challengeIndex]);
		}

		highPointTm.text = text;
	}

	void SetPropExplain() {
		// Hidden at level 0 or when locked; otherwise level n reads prop entry n - 1.
		if(lv == 0 || isLock) {
			propExplainTm.gameObject.SetActive(false);
		} else {
			int storeIndex = lv - 1;
			propExplainTm.text = GlobalTextInfo.GetGlobalText(310 + challengeIndex, ChallengeInfo.info.prop[storeIndex].propertyValue);
			propExplainTm.gameObject.SetActive(true);
		}
	}
	
	public void SetSweepPlane(bool isInit) {
		if(hasClick) {
			ChallengePlane.nowSelectLevel = -1;
		}
		if(isInit) {
			hasClick = false;
		} else {
			hasClick = !hasClick;
		}
		
		int index = 0;
		if(ChallengePlane.nowSelectLevel == challengeIndex) {
			// Frame 0 is unselected; a selected bar uses challengeKind + 1, so each kind has its
			// own highlight frame.
			index = (int)ChallengeNet.challengeKind + 1;
		}
		barBgPs.PlayAnim(index);
		bool isShowSweep = (index == 0 || ChallengeNet.highWaveArr[challengeIndex] < SWEEP_WAVE) ? false : true;
		sweepInfoObj.SetActive(isShowSweep);
		
		Vector3 localPos = transform.localPosition;
		localPos.z = isShowSweep ? 0.5f : 1f;
		transform.localPosition = localPos;
		
		if(isLock) {
			return;
		}
		
		if(isShowSweep) {
			sweepTakePhyNt.SetNum(SWEEP_WAVE);
			
			// Rounds the best wave down to a multiple of 20, e.g. 47 → 40, so sweepWaveNt shows 39
			// and startWaveNt shows 40.
			int startWave = ChallengeNet.highWaveArr[challengeIndex] / SWEEP_WAVE * SWEEP_WAVE;
			sweepWaveNt.SetNum(startWave - 1);
			startWaveNt.SetNum(startWave);
			
			int sweepBgIndex = ChallengeNet.challengeKind == ChallengeKind.NORMAL ? 0 : 1;
			foreach(PackedSprite ps in sweepBgPsArr) {
				ps.PlayAnim(sweepBgIndex);
			}
		}
	}
	public void ClickChallengeBar() {
		ChallengePlane.nowSelectLevel = challengeIndex;
		SetSweepPlane(false);
		
		ChallengePlane.self.ClickMapInfo(challengeIndex);
	}
	
	public int GetIndex() {
		return challengeIndex;
	}
	
	public int GetLv() {
		return lv;
	}
	
	public bool IsLock() {
		return isLock;
	}
	
	void SetNameBar() {
		float xScale = ChallengeNet.challengeKind == ChallengeKind.NORMAL ? 1f : 0.53f;
		nameBgPs.transform.localScale = new Vector3(xScale, 1f, 1f);

		nameBgPs.PlayAnim(ChallengeNet.challengeKind == ChallengeKind.NORMAL ? 0 : 1);
	}
	
	/// <summary>
	/// Calls SetSweepPlane with isInit true, so the click toggle is reset to false.
	/// </summary>
	public void UpdateBarInfo()
	{
		SetChallengeBoxInfo(challengeIndex);
	}
}
