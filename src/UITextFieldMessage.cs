/*
 * Sends each new text of a text field as a message named functionName to target, or to this object
 * when target is unset.
 */
using UnityEngine;

public class UITextFieldMessage : MonoBehaviour {

	public UITextField m_textField;
	public GameObject target;
	public string functionName;

	// Use this for initialization
	void Start () {
        if (m_textField != null)
        {
            m_textField.AddValueChangedDelegate(OnInput);
        }
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnInput(IUIObject obj)
	{
		Debug.Log(m_textField.Text);
		Send();
	}

	void Send()
	{
		// With no function name nothing is sent; DontRequireReceiver lets a target without a
		// handler ignore it.
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		target.SendMessage(functionName, m_textField.Text, SendMessageOptions.DontRequireReceiver);
	}
}
