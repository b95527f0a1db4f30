/*
 * Fills one leaderboard row from a FriendCardInfo: photo, name, sex, distance, score, mech and
 * rank. The stamina-send icon appears only on friend boards. It then starts the icon download,
 * whose callback swaps in the real photo.
 */
using UnityEngine;

public class RankBox : MonoBehaviour
{
	public GameObject photoObj;//头像

	public TextMesh nameTm;

	public TextMesh distanceTm;

	public Texture guestTex;//游客头像

	public PackedSprite sexPs;//性别

	public PackedSprite rankMedalPs;//排名
	public PackedSprite mechPs;//机甲
	public PackedSprite phySendPs;//精力是否发送过 0可发送 1已发送 不显示

	public PackedSprite boxBgPs;

	public NumControlText scoreNt;//总分数
	public NumControlText rankNt;//排名

	public FriendCardInfo peopleInfo;

	public void SetRankBox(FriendCardInfo _peopleInfo, RankPlane.ShowRank showRank)
	{
		// A row missing either user record is left as it was, and its stored peopleInfo is not
		// replaced.
		if (_peopleInfo.momoUserInfo == null || _peopleInfo.gameUserInfo == null)
		{
			return;
		}
		this.peopleInfo = _peopleInfo;

		//头像	
		if (peopleInfo.momoUserInfo.iconTex == null)
		{
			SetPhotoTex(guestTex);
		}
		else
		{
			SetPhotoTex(peopleInfo.momoUserInfo.iconTex);
		}

		EmojiText.SetEmojiStr(peopleInfo.momoUserInfo.emojiName, nameTm, false);

		sexPs.PlayAnim((peopleInfo.momoUserInfo.isWoman) ? 1 : 0);

		SetPhyTex(showRank);

		distanceTm.text = _peopleInfo.momoUserInfo.distance;
		scoreNt.SetNum(peopleInfo.gameUserInfo.sumChallengeScore);
		mechPs.PlayAnim(peopleInfo.gameUserInfo.mechInfo.animIndex.ToString());

		SetRankMedal(peopleInfo.rank);

		_peopleInfo.momoUserInfo.StartDownLoadIcon(IconDownloadCallBack, peopleInfo.friendType != FriendType.Other);
	}
	void IconDownloadCallBack(MomoUserInfo userInfo)
	{
		// The row can be refilled with another person before the download ends, so the photo is
		// applied only while the ids still match.
		if (peopleInfo.momoUserInfo.id == userInfo.id)
		{
			SetPhotoTex(userInfo.iconTex);
		}	
	}

	public void SetRankMedal(int rank)
	{
		// Ranks 1 to 3 show medal frame rank-1 (rank 2 plays frame 1). Zero, negative and higher
		// ranks show the number instead.
		bool isShowMedal = rank > 0 && rank <= 3;
		rankMedalPs.gameObject.SetActive(isShowMedal);
		rankNt.gameObject.SetActive(!isShowMedal);
		
		if (isShowMedal)
		{
			rankMedalPs.PlayAnim(rank - 1);
		}
		else
		{
			rankNt.SetNum(rank);
		}
	}
	public void SetPhotoTex(Texture tex)
	{		
		photoObj.renderer.material.mainTexture = tex;
	}

	void SetPhyTex(RankPlane.ShowRank showRank)
	{
		switch (showRank)
		{
		case RankPlane.ShowRank.GAME_FRIEND:
		case RankPlane.ShowRank.MOMO_FRIEND:
			// On both friend boards the icon is hidden on the player's own row; every other board
			// hides it for all rows.
			SetPhyPs(peopleInfo.friendType != FriendType.Self);
			UpdateSendPhy();
			break;
		default:
			SetPhyPs(false);
			break;
		}
	}
	public void UpdateSendPhy()
	{
		int index = peopleInfo.gameUserInfo.isSendPhy ? 1 : 0;		
		phySendPs.PlayAnim(index);		
	}
	
	public void SetPhyPs(bool isShow)
	{
		phySendPs.gameObject.SetActive(isShow);
	}
	
	public void SetMyBg()
	{
		boxBgPs.PlayAnim(1);
	}
}
