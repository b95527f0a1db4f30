/*
 * Keeps the rank reward table, parsed from JSON, in a static list shared by every instance. It
 * answers rank lookups and builds one row per entry when the panel starts. InitRankRewardInfo must
 * run before Start for any rows to appear. The cancel button hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeRankReward : PlaneManager {

	public GameObject rankRewardItemObj;

	private static List<RankRewardItem> rankRewardItemList = new List<RankRewardItem>();
	
	protected override void Start () {
		base.Start();
		InitRankRewardPlane();
		rayCamera = TapEffect.self.cam;
	}
	
	protected override void Update () {
		base.Update();
		if(!isCanTouch || hit.transform == null) {
			return;
		}
		if(Input.GetButtonUp("Fire1")) {
			switch(hit.transform.name) {
			case "btn_Cancel":
				gameObject.SetActive(false);
				break;
			}
		}
	}
	
	void BtnKnowDel (ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			Debug.LogError("ComeHere");
			gameObject.SetActive(false);
		}
	}

	public static void InitRankRewardInfo(MiniJSON2.JSON js) {
		// Clearing first makes each call replace the table rather than append to it.
		rankRewardItemList.Clear();
		MiniJSON2.JSON[] rankRewardJsonArr = js.ToArray<MiniJSON2.JSON>("RankRewardInfo");
		foreach (MiniJSON2.JSON itemJson in rankRewardJsonArr)
		{
			RankRewardItem item = new RankRewardItem(itemJson, true);
			if (!rankRewardItemList.Contains(item))
			{
				rankRewardItemList.Add(item);
			}
		}
	}

	/// <summary>
	/// Returns the largest upper bound among all entries, or 0 when the list is empty.
	/// </summary>
	public static int GetMaxRank() {
		int maxRank = 0;
		foreach (RankRewardItem item in rankRewardItemList)
		{
			if (item.Range[1] > maxRank)
			{
				maxRank = item.Range[1];
			}
		}
		return maxRank;
	}

	/// <summary>
	/// Ranges are inclusive and the first match in list order wins; with [1,3] and [4,10], rank 5
	/// returns the second entry. Returns null when no range holds the rank.
	/// </summary>
	public static RankRewardItem GetRankRewardItem(int worldRank) {
		foreach (RankRewardItem item in rankRewardItemList)
		{
			if (item.Range[0] <= worldRank && item.Range[1] >= worldRank)
			{
				return item;
			}
		}
		return null;
	}
	
	void InitRankRewardPlane() {
		int i = 0;
		foreach (RankRewardItem item in rankRewardItemList)
		{
			
			GameObject rankRewardItemGo = Instantiate(rankRewardItemObj) as GameObject;
			rankRewardItemGo.SetActive(true);
			rankRewardItemGo.transform.parent = transform;
			// Rows go down 0.67 per entry from y = 1.68, so the third row (i = 2) sits at 0.34.
			rankRewardItemGo.transform.localPosition = new Vector3(0f, 1.68f - i * 0.67f, -0.01f);
			
			rankRewardItemGo.GetComponent<RankRewardBox>().Init(item);
			
			i++;
		}
	}
}
