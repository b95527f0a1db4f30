/*
 * Sets up a SpriteText at Awake and serves the game's localised strings. FontText picks the
 * language from Data.languageID and loads the material and font for its kind and language from
 * Resources. It then applies size, spacing, offsets and colour, and fills the text from
 * GlobalTextInfo when textID is set. GlobalTextInfo loads an XML list of Text entries once and
 * maps them by id, and Text.systemText picks the string for the shared myLanguage.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using PI;

public class FontText:MonoBehaviour{

	const string BASE_PATH = "Font/Font";
	/// <summary>
	/// -1 marks an unset field, which keeps the SpriteText's own value.
	/// </summary>
	const int DEFAULT = -1;
	const float Z_OFFSET = -0.001f;
	const int HIDE = -1;
	public int textID = DEFAULT;
	public string[] textValue;
	public enum FontKind
	{
		UI,Name,Tips
	}
	public FontKind fontKind;
	public int layer;
	public float  size_cn = DEFAULT;
	public float  space_cn = DEFAULT;
	public float  size_en = DEFAULT;
	public float  space_en = DEFAULT;
	public bool isNameRim = true;
	
	public Color	 fontColor = Color.white;
	Vector3 offsetUI_EN = new Vector3(-0.02f,0.02f,0);
	Vector3 offsetName_EN = new Vector3(0,0.005f,0);
	private SpriteText spriteText;
	/// <summary>
	/// Static and rewritten by every Awake, so all instances and Text.systemText share the last
	/// value. A languageID of 1 means Chinese and any other value means English.
	/// </summary>
	public static SystemLanguage myLanguage = SystemLanguage.Chinese;
	
	void Awake()
	{		
		myLanguage =  Data.languageID == 1? SystemLanguage.Chinese : SystemLanguage.English;		
		spriteText = GetComponent<SpriteText>();
		
		InitSystemTexAsset();
		FontConfig();
	
		if(textID!=DEFAULT){
			GlobalTextInfo.SetGlobalText(spriteText,textID,textValue);
		}		
	}
	
	void InitSystemTexAsset(){
		string path = BASE_PATH;
		switch (fontKind) {
		case FontKind.UI:
			path += "UI";
			break;
		case FontKind.Name:
			path += "Name";			
			if(isNameRim){
				path += "_Rim";
			}
			break;
		case FontKind.Tips:
			path += "Tips";
			break;
		}
		// The language material loaded below replaces this first one. Example: a Name font with
		// rim in Chinese loads the font Font/FontName_CN and the material Font/FontName_Rim_CN.
		renderer.material = Resources.Load(path, typeof(Material)) as Material;
		switch (myLanguage) {
		case SystemLanguage.Chinese:
			path += "_CN";
			break;
		case SystemLanguage.English:
			path += "_EN";
			break;
		}
		spriteText.font = Resources.Load (path.Replace("_Rim",string.Empty), typeof(TextAsset)) as TextAsset;
		renderer.material = Resources.Load(path, typeof(Material)) as Material;
	}
	
	void FontConfig(){
		float charSize	= spriteText.characterSize;
		float charSpace = spriteText.CharacterSpacing;
		switch (myLanguage) {
		case SystemLanguage.Chinese:			
			if(size_cn!=DEFAULT)
				charSize = size_cn;
			if(space_cn!=DEFAULT)
				charSpace = space_cn;
			break;
		case SystemLanguage.English:
			if(size_en!=DEFAULT)
				charSize = size_en;
			if(space_en!=DEFAULT)
				charSpace = space_en;
			if(fontKind==FontKind.UI){
				transform.Translate(offsetUI_EN);
			}else if(fontKind==FontKind.Name){
				transform.Translate(offsetName_EN);
			}
			break;
		}
		// Always shifts the text by -0.001 on local z, after any English offset.
		transform.Translate(0,0,Z_OFFSET);
		spriteText.characterSize = charSize;
		spriteText.CharacterSpacing = charSpace;
		renderer.material.SetColor("_Color",fontColor);
	}
	
	
	public void SetLayer(int layer){
		gameObject.layer = layer;		
	}
}

[XmlRoot("GlobalTextInfo")]
public class GlobalTextInfo{
	[XmlElement("Text")]
	public Text[] _text;
	
	private static GlobalTextInfo globalTextInfo;
	public static Dictionary<int,Text> textInfo;
	
	public static GlobalTextInfo self{
		get {
			if(globalTextInfo==null){
				// Loaded only on first access; a duplicate id in the XML makes Dictionary.Add
				// throw.
				globalTextInfo = new GlobalTextInfo();
				string textFile = StaticFunctions.ReadText("GlobalTextInfo", false);
				globalTextInfo = (GlobalTextInfo)StaticFunctions.XmlDeserializeByXmlString(textFile,globalTextInfo.GetType());
				
				textInfo = new Dictionary<int,Text>();
				foreach(var t in globalTextInfo._text){
					textInfo.Add(t.id,t);
				}
			}
			return globalTextInfo;
		}
	}
	
	public static string GetGlobalText(int id,params object[] textValue){
		if(self==null)
			Debug.Log ("GetGlobalText Error");
		
		string text = string.Empty;	
		if(textInfo.ContainsKey(id)){
			text = FilterText(textInfo[id].systemText,textValue);
		}		
		return text;
	}
	
	public static void SetGlobalText(SpriteText spriteText,int id,params object[] textValue){
		if(self!=null && textInfo.ContainsKey(id)){
			spriteText.renderer.enabled = true;
			spriteText.Text = FilterText(textInfo[id].systemText,textValue);
		}else{
			// An unknown id hides the renderer instead of leaving the text shown.
			spriteText.renderer.enabled = false;
			Debug.Log ("Key Not Found:"+id);
		}
	}
	
	static string FilterText(string text,params object[] textValue){
		string txt = text;
		// Replaces @0, @1 and so on with the matching argument, then @n with a newline: "Lv @0@nHP
		// @1" with (3, 50) gives "Lv 3\nHP 50".
		for(int i=0;i<textValue.Length;i++){
			txt = txt.Replace("@"+i,textValue[i].ToString());
		}
		txt = txt.Replace("@n","\n");
		return txt;
	}
}

public class Text{
	[XmlAttribute("id")]	
	public int id;
	[XmlAttribute("cn")]	
	public string cn;
	
	
	public string systemText{
		get{
			// Only Chinese has a stored string, so English and every other language get an empty
			// string.
			switch (FontText.myLanguage) {
			case SystemLanguage.Chinese:
				return cn;
			case SystemLanguage.English:
			default:
				break;
			}
			return string.Empty;
		}
	}
}
