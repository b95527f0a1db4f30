/*
 * Shows three badges for energy, system and friend-request message counts, each hidden at zero and
 * showing the number otherwise. While enabled, its handlers sit in Data's static callback fields,
 * so the badges refresh when Data calls them.
 */
using UnityEngine;

public class MessagePlane : MonoBehaviour {

	public static MessagePlane self;

	public UISprite energyPs;
	public UISprite sysPs;
	public UISprite friendPs;
	public UILabel energyLable;
	public UILabel sysLabel;
	public UILabel friendLabel;

	void Start () {
		// Refreshes every badge once so it matches the counts present at load.
		OnPPMsgNumChanged();
		OnFriendMsgNumChanged();
		OnSysMsgChanged();
	}
	
	void Update () {
	}

	void Awake()
	{
		// Only the first instance becomes self.
		if(self == null)
		{
			self = this;
		}
	}

	void OnEnable()
	{
		// Plain assignment replaces any other subscriber, and OnDisable clears these fields even
		// if another object has set them since.
		Data.onPPMsgNumChanged = OnPPMsgNumChanged;
		Data.onFriendMsgNumChanged = OnFriendMsgNumChanged;
		Data.onSysMsgChanged = OnSysMsgChanged;
	}

	void OnDisable()
	{
		Data.onPPMsgNumChanged = null;
		Data.onFriendMsgNumChanged = null;
		Data.onSysMsgChanged = null;
	}	

	public void OnSysMsgChanged()
	{
		if(Data.SysMsgNum > 0)
		{
			sysPs.enabled = true;
			sysLabel.enabled = true;
			sysLabel.text = Data.SysMsgNum.ToString();
		}
		else
		{
			sysPs.enabled = false;
			sysLabel.enabled = false;
		}
	}

	public void OnPPMsgNumChanged()
	{
		if(Data.PpMsgNum > 0)
		{
			energyPs.enabled = true;
			energyLable.enabled = true;
			energyLable.text = Data.PpMsgNum.ToString();
		}
		else
		{
			energyPs.enabled = false;
			energyLable.enabled = false;
		}
	}
	
	public void OnFriendMsgNumChanged()
	{
		if(Data.FriendRequestMsgNum > 0)
		{
			friendPs.enabled = true;
			friendLabel.enabled = true;
			friendLabel.text = Data.FriendRequestMsgNum.ToString();
		}
		else
		{
			friendPs.enabled = false;
			friendLabel.enabled = false;
		}
	}
}
