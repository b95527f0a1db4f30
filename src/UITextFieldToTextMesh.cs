using UnityEngine;

public class UITextFieldToTextMesh : MonoBehaviour {

	public TextMesh m_textMesh;
	public UITextField m_text;

	// Use this for initialization
	void Awake () {
        if (m_text != null)  {
            // Mirrors every edit into m_textMesh, which must then be assigned.
            m_text.AddValueChangedDelegate(Text);
        }
	}
	
	void Text(IUIObject obj)
	{
		m_textMesh.text = m_text.Text;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
