/*
 * Holds a SpriteText and lists of materials and font assets; Awake does nothing with them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITextLanguage : MonoBehaviour {

	public SpriteText m_text;
	public List<Material> m_mats;
	public List<TextAsset> m_fonts;

	// Use this for initialization
	void Awake () {
	
	}
	
}
