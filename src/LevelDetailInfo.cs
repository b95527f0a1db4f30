/*
 * Lays out the level detail panel for one LevelInfo: level label, daily play limit, three-star
 * rewards, a grid of drop items, boss icons and, in hell mode, a list of hell features. Each
 * layout step returns the extra height it added. Init moves the content down by the boss and hell
 * heights and passes the total to AdjustmentFrame, which enlarges the frames and colliders. The
 * drop item and feature templates are cloned once per entry and then hidden, so Init is meant to
 * run once per panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDetailInfo : MonoBehaviour
{
	public NumControlText numCostPhysicalNt;
	public NumControlText numDayTimesNt;
	public NumControlText numExpNt;
	public NumControlText numGoldNt;
	public PackedSprite[] monstersPs;
	public TextMesh limitLessTm;
	public TextMesh textCountTm;
	public NumControlText levelNt;
	public PackedSprite[] energyPsArr;
	public TextMesh[] energyTmArr;
	public NumControlText[] energyNtArr;
	public PackedSprite texFrameInPs;
	public PackedSprite texFrameOutPs;
	public PackedSprite hellFeatureBgPs;
	
	public PackedSprite earnThingsPs;
	public GameObject featureObj;
	public GameObject dropItemObj;
	public GameObject wordHellFeatureObj;
	public GameObject tmHellFeatureObj;
	public Transform comtentTra;
	public Transform bossTra;
	public Transform btnGoOnTra;
	public Transform hellModeFeatureTra;
	
	
	public void Init (LevelInfo levelInfo)
	{
		if(levelInfo != null){
			gameObject.SetActive (true);
			levelNt.SetNum (levelInfo.bigLevel + "-" + levelInfo.smallLevel);
			// A negative limit means unlimited plays, so the count and its label are hidden and
			// the limitless text is shown instead.
			if(levelInfo.dayTimesLimit < 0){
				numDayTimesNt.gameObject.SetActive (false);
				textCountTm.gameObject.SetActive (false);
				limitLessTm.gameObject.SetActive (true);
			}else{
				numDayTimesNt.SetNum (levelInfo.dayTimesLimit);
			}
			numExpNt.SetNum (levelInfo.threeStarExp);
			numGoldNt.SetNum (levelInfo.threeStarGold);
			float otherAdjustmentH = InitDropItem (levelInfo.dropItems);
			float bossAdjustmentH = InitBossMonster (levelInfo.bossNames);
			// The cost is 20 when any boss was laid out (nonzero boss height) and 10 otherwise.
			if(bossAdjustmentH > 0){
				numCostPhysicalNt.SetNum (20);
			}else{
				numCostPhysicalNt.SetNum (10);
			}
			
			// The boss height is passed on so the hell block can place itself below the boss row.
			float hellAdjustmentH = ShowHellFeature(LevelPlane.isHellMode,levelInfo.hellInfo,bossAdjustmentH);
			// Only the boss and hell heights move the content here; growth from the drop grid is
			// handled inside InitDropItem by moving the go-on button.
			comtentTra.localPosition -= new Vector3 (0, (bossAdjustmentH+hellAdjustmentH), 0);
			AdjustmentFrame (hellAdjustmentH+bossAdjustmentH+otherAdjustmentH);
		}
	}
	
	/// <summary>
	/// Reads the array as consecutive pairs, one DropItemBox each, in two columns 2 units apart and
	/// rows 0.33 apart. Pair k goes in column k % 2 and row k / 2. With five pairs (length 10), the
	/// last pair is k = 4, in row 2, so moveY = 0.66. That last row's offset is returned as the
	/// added height, and a null array adds nothing.
	/// </summary>
	float InitDropItem (int[] dropItems)
	{
		float moveY = 0;
		if (dropItems != null) {
			int length = dropItems.Length;
			for (int i = 0; i < length; i += 2) {
				
				GameObject itemBoxObj = Instantiate (dropItemObj) as GameObject;
				itemBoxObj.transform.parent = dropItemObj.transform.parent;
				float itemBoxX = dropItemObj.transform.localPosition.x + ((i/2) % 2 == 0 ? 0 : 1) * 2f;
				moveY = (i / 2 / 2) * 0.33f;
				itemBoxObj.transform.localPosition = new Vector3 (itemBoxX, dropItemObj.transform.localPosition.y - moveY, 0);
				DropItemBox itemBox = itemBoxObj.GetComponent<DropItemBox> ();
				if (itemBox != null) {
					itemBox.Init (dropItems[i], dropItems[i + 1]);
				}
			}
			dropItemObj.SetActive (false);
			earnThingsPs.SetSize (earnThingsPs.width, earnThingsPs.height + moveY);
			btnGoOnTra.localPosition -= new Vector3 (0, moveY, 0);
		}
		return moveY;
	}
	
	/// <summary>
	/// Turns on one monster sprite per boss name, in order. The row's grandparent transform is set
	/// to x = 0.745 * (3 - count), so one boss gives 1.49 and three bosses give 0. Any boss adds a
	/// fixed 1.44 of height.
	/// </summary>
	float InitBossMonster (string[] bossNames)
	{
 		float adjustmentH = 0;
		if (bossNames == null || bossNames.Length == 0) {
			adjustmentH = 0;
		} else {
			bossTra.gameObject.SetActive (true);
			int length = bossNames.Length;
			for (int i=0; i<length; i++) {
				InitMonster (bossNames [i], monstersPs [i]);
			}
			monstersPs[0].transform.parent.parent.transform.localPosition = new Vector3 (0.745f * (3 - length), 0, 0);
			adjustmentH = 1.44f;
		}
		return adjustmentH;
	}
	
	void InitMonster (string monsterName, PackedSprite monsterPs)
	{
		monsterPs.transform.parent.gameObject.SetActive (true);
		monsterPs.PlayAnim (monsterName);
	}
	
	float ShowHellFeature (bool isHell, HellInfo hellInfo, float movePos)
	{
		float adjustmentH = 0;
		if (isHell && hellInfo != null) {
			adjustmentH = SetFeatures (GetHellFeatureDic (hellInfo),movePos);
		}
		return adjustmentH;
	}
	
	/// <summary>
	/// Clones the template once per feature, each 0.3 below the previous one and at z -0.01. The
	/// returned height is 0.3 * count + 0.31, so three features give 1.21. When bosses are shown
	/// (movePos &gt; 0), the template is raised by 0.065 and the block is pushed below the boss row
	/// by movePos + 0.08. In that case the background also moves up 0.3, gets one extra row of
	/// height, and the alternate title object replaces the word object.
	/// </summary>
	float SetFeatures (Dictionary<int,float> featureDic,float movePos)
	{
		float adjustmentH = 0;
		if(movePos > 0){
			featureObj.transform.localPosition += new Vector3 (0, 0.065f, 0);
		}
		if (featureDic != null && featureDic.Count > 0) {
			int i = 0;
			hellModeFeatureTra.gameObject.SetActive(true);
			foreach (KeyValuePair<int, float> kvp in featureDic) {
				GameObject featureBoxObj = Instantiate (featureObj) as GameObject;
				featureBoxObj.transform.parent = featureObj.transform.parent;
				featureBoxObj.transform.localPosition = new Vector3 (featureObj.transform.localPosition.x, featureObj.transform.localPosition.y - i * 0.3f,-0.01f);
				HellFeatureBox fyBox = featureBoxObj.GetComponent<HellFeatureBox> ();
				if (fyBox != null) {
					fyBox.Init (kvp.Key, kvp.Value);
				}
				i++;
			}
			featureObj.SetActive (false);
			if(movePos > 0){
				hellModeFeatureTra.localPosition -= new Vector3 (0, movePos+0.08f, 0);
				hellFeatureBgPs.transform.localPosition += new Vector3 (0, 0.3f, 0);
				hellFeatureBgPs.SetSize (hellFeatureBgPs.width, 0.3f * (i+1));
				wordHellFeatureObj.SetActive(false);
				tmHellFeatureObj.SetActive(true);
			}else{
				hellModeFeatureTra.localPosition -= new Vector3 (0, movePos, 0);
				hellFeatureBgPs.SetSize (hellFeatureBgPs.width, 0.3f * i);
			}
			adjustmentH = 0.3f * i + 0.31f;
		}
		return adjustmentH;
	}

	/// <summary>
	/// Both frames grow by the full height, and the outer collider grows with them while its centre
	/// is lowered by half. The panel itself is raised by half, and its own collider centre is
	/// lowered by the same half to offset that move. That collider's size changes only when a plane
	/// locate offset is set.
	/// </summary>
	void AdjustmentFrame (float yPosition)
	{
		texFrameInPs.SetSize (texFrameInPs.width, texFrameInPs.height + yPosition);
		texFrameOutPs.SetSize (texFrameOutPs.width, texFrameOutPs.height + yPosition);
		BoxCollider texFrameOutBC = texFrameOutPs.GetComponent<BoxCollider> ();
		AdjustmentBoxColliderCenter (texFrameOutBC, yPosition / 2);
		AdjustmentBoxColliderSize (texFrameOutBC, yPosition);
		transform.localPosition += new Vector3 (0, yPosition / 2, 0);
		BoxCollider boxCol = transform.GetComponent<BoxCollider> ();
		AdjustmentBoxColliderCenter (boxCol, yPosition / 2);
		if(PlaneLocateManager.planeLocateOffsetY != 0){
			AdjustmentBoxColliderSize (boxCol, PlaneLocateManager.planeLocateOffsetY * 2);
		}
	}
	
	void AdjustmentBoxColliderSize (BoxCollider col, float pos)
	{
		col.size += new Vector3 (0, pos, 0);
	}
	
	void AdjustmentBoxColliderCenter (BoxCollider col, float pos)
	{
		col.center -= new Vector3 (0, pos, 0);
	}
	
	/// <summary>
	/// Adds an entry only where a value differs from the default checked here (20, 1, 0 or false).
	/// Keys are feature ids passed to HellFeatureBox.Init, and -1 is the value for features that
	/// carry no number. Multiplier values become percentages, so a combineAddSpeed of 1.2 is stored
	/// as 20.
	/// </summary>
	Dictionary<int,float> GetHellFeatureDic (HellInfo hellInfo)
	{
		Dictionary<int,float> featureDic = new Dictionary<int, float> ();
		if (hellInfo.maxLife != 20) {
			featureDic.Add (700, hellInfo.maxLife);
		}
		if (hellInfo.skillCoolingTimeAddition != 1) {
			featureDic.Add (701, hellInfo.skillCoolingTimeAddition);
		}
		if (hellInfo.isDoubleDamage) {
			featureDic.Add (702, -1);
		}
		if (hellInfo.combineAddSpeed != 0) {
			featureDic.Add (703, (hellInfo.combineAddSpeed - 1) * 100);
		}
		if (hellInfo.combineAddBlood != 0) {
			featureDic.Add (704, hellInfo.combineAddBlood * 100);
		}
		if (hellInfo.towerGoldAddition != 0) {
			featureDic.Add (705, hellInfo.towerGoldAddition);
		}
		if (hellInfo.appearAddBloodBuff != 0) {
			featureDic.Add (706, hellInfo.appearAddBloodBuff * 100);
		}
		if (hellInfo.isDestroyRandomTower) {
			featureDic.Add (707, -1);
		}
		if (hellInfo.useTowerMask != 0) {
			// The mask is read as three bits: 1 adds 708, 2 adds 709 and 4 adds 710, so 5 adds 708
			// and 710. Values outside 1 to 7 add nothing.
			switch (hellInfo.useTowerMask) {
			case 1:
				featureDic.Add (708, -1);
				break;
			case 2:
				featureDic.Add (709, -1);
				break;
			case 3:
				featureDic.Add (708, -1);
				featureDic.Add (709, -1);
				break;
			case 4:
				featureDic.Add (710, -1);
				break;
			case 5:
				featureDic.Add (708, -1);
				featureDic.Add (710, -1);
				break;
			case 6:
				featureDic.Add (709, -1);
				featureDic.Add (710, -1);
				break;
			case 7:
				featureDic.Add (708, -1);
				featureDic.Add (709, -1);
				featureDic.Add (710, -1);
				break;
			}
		}
		if (hellInfo.halfLifeAddSpeed != 0) {
			featureDic.Add (711, (hellInfo.halfLifeAddSpeed - 1) * 100);
		}
		
		return featureDic;
	}
}
