/*
 * Builds a seven-day sign-in panel from one reward sprite prefab. Four copies go in a row starting
 * at the prefab's position, 0.93 apart, and three go on a second row; then the prefab is
 * destroyed. Each day shows its reward amount and either the signed mark or its day label,
 * according to Data.Sign_num, and the next day plays its normal animation. The static instance
 * field keeps one panel alive. Pressing sign in queues a network task and closes the panel.
 */
using UnityEngine;

public class UISignIn : MonoBehaviour
{
	public static UISignIn instance = null;
	
	private Transform _transform;
    private PackedSprite[] psReward = new PackedSprite[7];
    
    public PackedSprite psRewardPrefab;
	
	private int[] rewardNum = {2000,4000,6000,8000,10000,10000,10000};
	
	private void Awake()
	{
		if (instance != null) 
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}
	
	// Use this for initialization
	private void Start () 
	{
		// Values above 6 wrap to 0, so the seven slots start over.
		if(Data.Sign_num > 6) Data.Sign_num = 0;
		
		
		_transform = transform;
		GameObject reward;
		for(int j = 0; j <= 3; j++)
		{
			reward = Instantiate(psRewardPrefab.gameObject) as GameObject;
			reward.transform.parent = _transform;
			reward.transform.localPosition = new Vector3(psRewardPrefab.transform.localPosition.x + j * 0.93f, psRewardPrefab.transform.localPosition.y, psRewardPrefab.transform.localPosition.z);
			reward.name = "reward" + (j);
			psReward[j] = reward.GetComponent<PackedSprite>();
			psReward[j].PlayAnim("tex_Gold_Disable");
		}
		
		for(int j = 4; j <= 6; j++)
		{
			reward = Instantiate(psRewardPrefab.gameObject) as GameObject;
			reward.transform.parent = _transform;
			reward.transform.localPosition = new Vector3(-0.85f + (j-4) * 0.93f, -0.6f, 0f);
			reward.name = "reward" + j;
			psReward[j] = reward.GetComponent<PackedSprite>();
			if(j == 6)
			{
				psReward[j].PlayAnim("tex_Card_Disable");
			}
			else
			{
				psReward[j].PlayAnim("tex_Gold_Disable");
			}
		}
		
		Destroy(psRewardPrefab.gameObject);
		
	    // Day i uses slot i-1, and days 1 to Sign_num get the signed mark: with Sign_num 3, days 1
	    // to 3 are marked and slot 3 (day 4) is highlighted below. The day 7 amount is moved to x
	    // = -0.18.
	    for(int i = 1; i <= 7; i++)
        {
			PackedSprite temp = psReward[i-1].transform.FindChild("isSigned").GetComponent<PackedSprite>();
			if (temp != null)
			{
	            if (i <= Data.Sign_num)
	            {
	                temp.PlayAnim("tex_isSigned" + Data.GetLanguageSuffix());
	            }
	            else
	            {
	                temp.PlayAnim("tex_day" + i + Data.GetLanguageSuffix());
	            }
			}
			else
			{
				Debug.LogWarning("gameObject isSigned == null");
			}
			SpriteText temp_num = psReward[i-1].transform.FindChild("lbl_num").GetComponent<SpriteText>();
			if(temp_num != null)
			{
				temp_num.Text = rewardNum[i-1].ToString();
				if(i == 7) temp_num.transform.localPosition = new Vector3(-0.18f, temp_num.transform.localPosition.y, temp_num.transform.localPosition.z);
			}
        }
        
		// Slot 6 holds the card reward, so it plays the card animation; every other slot in range
		// plays the gold one.
		if (Data.Sign_num == 6)
		{
	        psReward[6].PlayAnim("tex_Card_Normal");
		}
		else if(Data.Sign_num >=0 && Data.Sign_num < psReward.Length)
		{
			psReward[Data.Sign_num].PlayAnim("tex_Gold_Normal");
		}
	}
	
	public void OnPressSignIn()
	{
        NetworkRoutine.AddOneTask(new Task(){MID = 2, AID = 20});
		Destroy(gameObject);
	}
}
