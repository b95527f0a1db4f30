/*
 * Drives one button of the build bar. The button's object name is parsed as its id: ids 1 to 3
 * build towers for gold, and 4 to 6 cast equipped skills that have a cooldown. Start sets the
 * button up once. Afterwards CD_Full greys it out and disables it, and CD_Empty enables it, both
 * subject to the shared statuss table and the lock state. A press shows a shared highlight, and
 * dragging far enough spawns a tower object bound to this button. Skill cooldowns run in the
 * Cooling coroutine, which counts the shown value down once a second, and ReduceCoolingTime can
 * shorten every running cooldown.
 */
using UnityEngine;
using System.Collections;
using PI;

public class TowerSkillButton : MonoBehaviour
{
	public Transform _transform;
	GameObject currentTower;
	string curTag;
	public PackedSprite spriteCooling;
	public PackedSprite spriteLock;
	public PackedSprite spriteFlash;
	float orgWidth;
	float orgHeight;
	public PackedSprite sprite;
	public TextMesh txtValue;
	/// <summary>
	/// Holds the displayed number in encoded form. The setter stores the XOREncrypt result and
	/// updates the text, and the getter decodes and parses it on every read, so even showValue -= 1
	/// goes through both.
	/// </summary>
	private string _showValue = "-1";
	public int showValue
	{
		get
		{
			return int.Parse(StaticFunctions.XORDecrypt(_showValue.ToString(), 'M'));
		}
		
		set
		{
			_showValue = StaticFunctions.XOREncrypt(value.ToString(), 'M');
			ShowValue(value.ToString());
		}
	}

	public UIButton thisUIButton;
	
	public int id;
	private string _name;
	
	public TowerInfo ti;
	
	public int gear;

	public static int manualID = 0;
    /// <summary>
    /// One-shot callback shared by all buttons; it is fired and cleared by the next CD_Empty or by
    /// a press on a cooling button.
    /// </summary>
    public static System.Action canPressAction;
	
	/// <summary>
	/// The button last pressed while not cooling; it is cleared when a drag turns the press into
	/// tower placement.
	/// </summary>
	public static TowerSkillButton activeButton;
	public static TowerSkillButton button;

	void Awake() 
	{
		_transform = transform;
        // Static state is reset on every Awake, so button ends up as the last button to wake.
        canPressAction = null;
		button = this;
		activeButton = null;
		spriteActiveButton = null;
	}

	/// <summary>
	/// Per-id restriction shared by all buttons: 1 keeps a button disabled and 2 locks it. It is
	/// indexed by id, and SetStatuss replaces the array reference.
	/// </summary>
	public static int[] statuss = new int[8];
	public static void SetStatuss(int[] _statuss)
	{
		statuss = _statuss;
	}

	public int status;
	float coolTime;
	public bool isCooling;
	
	float coolEndTime;
	int preSecond;
	
	public bool isLock = false;
	void Start()
	{
		spriteLock.Hide(true);
		if (spriteFlash != null)
		{
			spriteFlash.Hide(true);
		}
		isDrag = false;
		timerFlag = false;
		StartCoroutine(UpdateTimer());
		thisUIButton.AddInputDelegate(MyDelegate);
		_name = gameObject.name;
		
		// The object name must parse as an integer, and that value becomes the id.
		id = int.Parse(_name);

		_name = GetTowerNameByOrder(id);
		
		// Id 0, ids above 6 and empty skill slots get no name. They are shown as a lasting lock
		// and skip all registration and setup below.
		if (string.IsNullOrEmpty(_name))
		{
			gameObject.name = "Locked";
			sprite.Hide(true);
			
			thisUIButton.controlIsEnabled = false;
			thisUIButton.Hide(true);
			spriteCooling.Hide(false);
			spriteCooling.SetColor(new Color(1, 1, 1, 1));
			
			spriteCooling.transform.localPosition = new Vector3(0, -0.41f, 0);
			spriteCooling.PlayAnim("lock");
			
			return;
		}
                   
		gameObject.name = _name;
		
		
		
		if (id < 4)
		{
			Global.towerButtons.Add(this);
		}

		orgWidth = spriteCooling.width;
		orgHeight = spriteCooling.height;
		
		curTag = _name;
	
		ti = Global.GetTowerInfoByName(curTag);

		sprite.PlayAnim(curTag);
		
		if (id >= 4)
		{
			// The skill cooldown comes from the config key "<name>_CD". In hell mode it is scaled
			// and truncated, so 10 seconds times 0.85 gives 8.
			coolTime = ConfigInfo.config.ToFloat(curTag + "_CD");
            
            if (SelectLevel.li.hellInfo != null)
            {
                if (SelectLevel.li.hellInfo.skillCoolingTimeAddition != 1)
                {
                    coolTime = (int)(coolTime * SelectLevel.li.hellInfo.skillCoolingTimeAddition);
                }
            }
			Global.coolingdownButtons.Add(this);
		}
		else
		{
			coolTime = 0;
		}
		
		if (id == 2 && !FunctionOpen.dicUnlockState["cannonTower"])
		{
			Lock();
		}
		
		if (id == 3 && !FunctionOpen.dicUnlockState["magicTower"])
		{
			Lock();
		}
		
		// Towers show their base gold cost; skills show 0 and start ready through CD_Empty.
		showValue = id >= 4 ? 0 : ti.towerGold;
		if (id >= 4)
		{
			CD_Empty();
		}
	}
	
	void ShowValue(string strValue)
	{
		txtValue.text = strValue;
	}
	
	public void CoolBegin()
	{
		NextTower();
	}

	public void NextTower()
	{
		// Skills start the countdown. The coroutine is started by name so that ReduceCoolingTime
		// can stop it with StopCoroutine("Cooling"). Towers have no cooldown and instead compare
		// gold with cost plus towerGoldAddition.
		if (coolTime != 0)
		{
			coolEndTime = Time.time + coolTime;
			StartCoroutine("Cooling", coolTime);
		}
		else
		{
			switch (id)
			{
				case 1: case 2: case 3:
					if (Data.gear < ti.towerGold + Global.towerGoldAddition)
					{
						CD_Full();
					}
					else
					{
						CD_Empty();
					}
				break;				
			}
		}
	} 
	
	IEnumerator Cooling(float dua)
	{
		isCooling = true;
		showValue = (int)dua;
		spriteCooling.PlayAnim("mask");
	    spriteCooling.Setup(orgWidth, orgHeight);
		while (true)
		{
			yield return new WaitForSeconds(1);
			
			// The counter is checked after each one-second wait, so a duration of 3 shows 3, 2, 1
			// and ends after three seconds.
			if (showValue <= 1)
            {
                CoolingOver(); 
                break;
            }
            else
            {
                showValue -= 1;
            }
		}
	}
	
	public static void ReduceCoolingTime(int reduceValue)
	{
        for (int i = 0,count = Global.coolingdownButtons.Count; i < count; i++)
		{
            var item = Global.coolingdownButtons[i];
			// A nonzero counter marks a cooling skill; ready skills show 0 and are skipped.
			if (item.showValue != 0)
			{
				GameObject go = PoolManager.Spawn("DamageNum", Vector3.zero);
				go.transform.parent = UIButtonManager.ubm.transform;
				go.transform.localPosition = new Vector3(item._transform.position.x, item._transform.position.y, 0);
				go.GetComponent<DamageNum>().ShowNum("-" + reduceValue.ToString(), 0.4f);
				// With 5 left, a reduction of 3 leaves 2; with 2 left, the same reduction ends the
				// cooldown at once.
				if (item.showValue <= reduceValue)
				{
					item.StopCoroutine("Cooling");
					item.CoolingOver();
				}
				else
				{
					item.showValue -= reduceValue;
				}
			}
		}
	}
	
	public void CoolingOver()
	{
		showValue = 0;
		spriteFlash.Hide(false);
		// Fades the flash from opaque to transparent over 0.4 seconds, and then ColorOver hides
		// it.
		MuTween.ValueTo(gameObject, MuTween.Hash("from", 1f, "to", 0f, "time", 0.4f, "easetype", MuEaseType.linear, "onupdate", new System.Action<float>(ChangeColor), "oncomplete", new System.Action(ColorOver)));
		isCooling = false;
		CD_Empty();
	}
	
	void ChangeColor(float val)
	{
		spriteFlash.SetColor(new Color(1,1,1,val));
	}
	
	void ColorOver()
	{
		spriteFlash.Hide(true);
	}
	
	void CoolingUpdate(float val)
	{
        // Shows one less than the whole seconds left, rounded up, so 2.3 seconds shows 2; it
        // writes only when that number changes.
        float leftTime = coolEndTime - Time.time;
		int sec = Mathf.CeilToInt(leftTime) - 1;

		if (preSecond != sec)
		{
			showValue = sec;
			preSecond = sec;
		}
	}
	
	private bool isDrag;
	
	void ButtonPress()
	{
		// isDrag is set before the checks below, so a refused drag is not retried through the
		// vertical test in MyDelegate.
		isDrag = true;
		timerFlag = false;
        
        if (Time.timeScale == 0)
            return;
		if (Global.activeObject)
		{
			return;
		}
		else
		{
            // Only one dragged object may exist at a time. The tower spawns off screen at (0, 10,
            // 2) and gets this button's tower info and a link back to the button.
            Global.activeObject = currentTower = PoolManager.Spawn("Tower", new Vector3(0, 10, 2));
			ArrowTower tower = currentTower.GetComponent<ArrowTower>();
			currentTower.tag = curTag;
			currentTower.layer = 20;
			tower.SetName(ti, null, false);
			tower.SetButton(this);
		}	
	}
	
	public void CD_Full()
	{
		// Guards run in order: a cooling button, id 0 or a locked button is left alone, and status
		// 2 locks the button instead. Otherwise the mask is set to full size and the button
		// disabled.
		if (isCooling)
		{
			return;
		}
		
		if (id == 0)
		{
            return;
        }
		
		if (isLock)
		{
			return;
		}
		
		if (statuss[id] == 2  && !isLock)
		{
			Lock();
			return;
		}
		
		if (statuss[id] != 2 && spriteCooling != null)
		{
			spriteCooling.Setup(orgWidth, orgHeight);
		}
        thisUIButton.controlIsEnabled = false;
	}
	
	public void CD_Empty()
	{
        // The pending callback fires here once, before any other check.
        if (canPressAction != null)
        {
            canPressAction();
            canPressAction = null;
        }
		
		// A hidden main sprite, as on a locked or empty slot, stops here, so this method never
		// undoes Lock.
		if (isCooling || sprite.IsHidden())
		{
			return;
		}
		
        // Status 1 shows the unlocked look but keeps the button disabled through CD_Full.
        if (statuss[id] == 1)
        {
            if (isLock)
            {
            	Unlock();
            }
            
            CD_Full();
            return;
        }
        
		if (statuss[id] == 2)
		{
			Lock();
			return;
		}
		
		if (isLock)
		{
			Unlock();
		}
		
		if (spriteCooling != null)
		{
			// A mask height of zero clears the grey cover, marking the button ready.
			spriteCooling.Setup(orgWidth, 0);
		}
		
        thisUIButton.controlIsEnabled = true;
	}
	
	void Lock()
	{
		isLock = true;
		sprite.Hide(true);
		thisUIButton.controlIsEnabled = false;
		thisUIButton.Hide(true);
		// The cost text is hidden by scaling it to zero; Unlock sets the scale back to 1.
		txtValue.transform.localScale = Vector3.zero;

		spriteCooling.Hide(false);
		spriteCooling.SetColor(new Color(1, 1, 1, 1));
		
		spriteCooling.transform.localPosition = new Vector3(0, -0.41f, 0);
		spriteCooling.PlayAnim("lock");
		
		spriteLock.Hide(false);
	}
	
	void Unlock()
	{
		isLock = false;
		sprite.Hide(false);
		thisUIButton.Hide(false);
		txtValue.transform.localScale = new Vector3(1, 1, 1);

		spriteCooling.Hide(false);
		spriteCooling.SetColor(new Color(1, 1, 1, 0.6f));

		spriteCooling.transform.localPosition = new Vector3(0, -0.2f, 0);
		spriteCooling.PlayAnim("mask");
		
		spriteLock.Hide(true);
	}
	
	bool timerFlag;
	float timer1;
	
	private static PackedSprite spriteActiveButton;
	
	void MyDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			if (!isCooling)
			{
				isDrag = false;
				// A press arms a 0.3-second timer, cleared on release or by UpdateTimer, and moves
				// the shared highlight just above the button.
				timer1 = Time.time + 0.3f;
				timerFlag = true;
				activeButton = this;
			
				PlayActiveButton(_transform.position + new Vector3(0, 0.1f, 0));
			}
			else
			{
				if (canPressAction != null)
				{
					canPressAction();
					canPressAction = null;
				}
			}
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			if (!isCooling)
			{
				timerFlag = false;
			}
		}

		// A vertical move over 30 pixels counts only before a drag starts, but a horizontal one
		// counts at any time; either hands off to ButtonPress.
		if ((!isDrag && ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG &&
			Mathf.Abs(ptr.devicePos.y - ptr.origPos.y) > 30) ||
			(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG &&
			Mathf.Abs(ptr.devicePos.x - ptr.origPos.x) > 30))
		{
			if (!isCooling)
			{
				timerFlag = false;
				activeButton = null;
				StopActiveButton();
                
				Global.dragOffsetY = 0.5f;
				ButtonPress();
			}
		}
	}
	
	IEnumerator UpdateTimer()
	{
		while (true)
		{
			// Polls every 0.1 seconds of scaled time, so the timer does not run out while time
			// scale is 0.
			if (timerFlag && Time.time > timer1)
			{
				timerFlag = false;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private static readonly string[] skillNames = new string[]{ "FireBall", "Bloodlust", "FrostNova", "Transfiguration", "SuicideSheep" };
	
	string GetTowerNameByOrder(int order)
	{
		switch (order)
		{
			case 1:
				return "ArrowTower1";
			case 2:
				return "CannonTower1";
			case 3:
				return "MagicTower1";
			case 4:
			case 5:
			case 6:
				// Skill slots 4 to 6 read Data.skillEquipInfo entries 0 to 2. A 0 means the slot
				// is empty; otherwise the value is a 1-based index into skillNames, so 1 gives
				// FireBall.
				int indexNum = Data.skillEquipInfo[order - 4];
				if (indexNum == 0)
				{
					return null;
				}
				
				return skillNames[indexNum - 1];
			default:
				return null;
		}
	}
	
	public void ClearZeroNum()
	{
		showValue = 0;
	}
	
	public static void PlayActiveButton(Vector3 vec)
	{
		// A single highlight sprite is created on first use and shared by all buttons.
		if (spriteActiveButton == null)
		{
			GameObject tmp = Instantiate(Resources.Load("Prefabs/ActiveButton")) as GameObject;
			tmp.transform.parent = UIButtonManager.ubm.transform;
			StaticFunctions.MyAddSprite(UIButtonManager.ubm.SM, tmp);
			spriteActiveButton = tmp.GetComponent<PackedSprite>();
		}
		
		spriteActiveButton.Hide(false);
		spriteActiveButton.transform.position = vec;
		spriteActiveButton.PlayAnim(0);
	}
	
	public static void StopActiveButton()
	{
		if (spriteActiveButton != null)
		{
			spriteActiveButton.StopAnim();
			spriteActiveButton.Hide(true);
		}
	}
	
	public void ChangeTowerLevel()
	{
		string[] towerNames = new string[]{"ArrowTower", "CannonTower", "MagicTower"};
		// This lookup only works for ids 1 to 3; id 2 at level 3 gives "CannonTower3".
		curTag = towerNames[id - 1] + Global.curLevel.ToString();
		ti = Global.GetTowerInfoByName(curTag);
		sprite.PlayAnim(curTag);
		
		showValue = ti.towerGold + Global.towerGoldAddition;
		if (Data.gear < ti.towerGold)
		{
			CD_Full();
		}
		else
		{
			CD_Empty();
		}
		
		// Pops the button to 1.1 scale, ignoring time scale, and ScaleOver snaps it back to 1.
		MuTween.ScaleTo(gameObject, MuTween.Hash("x", 1.1f, "y", 1.1f, "time", 0.2f, "easetype", MuEaseType.spring, "oncomplete", new System.Action(ScaleOver), "ignoretimescale", true));
	}
	
	void ScaleOver()
	{
		_transform.localScale = Vector3.one;
	}
	
	public void TowerAdditionChanged()
	{
		showValue = ti.towerGold + Global.towerGoldAddition;
	}
}
