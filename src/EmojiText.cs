/*
 * Loads an emoji table from JSON and an emoji asset bundle, then rewrites names that contain emoji
 * keys. Start must run before the static methods: it sets self, fills emojiDic and starts the
 * bundle load, which callers can await through WaitEmojiAssetBundle. GetEmojiStr turns each key
 * into an @ marker followed by its mapped code and shortens the result. SetEmojiStr turns each
 * marker whose code is in the bundle into a TextMesh quad tag with its own material.
 */
using UnityEngine;
using System.Collections;
using PI;
using System.Collections.Generic;

public class EmojiText : MonoBehaviour {
	
	const int MAX_NAME_LEN = 6;
	public static EmojiText self;
	public Shader texShader;
	public static Dictionary<string,string> emojiDic = new Dictionary<string, string>();
	public TextAsset emojiJsonText;
	
	private static AssetBundle emojiAsset;
	
	// Use this for initialization
	void Start () {		
		self = this;
		ReadEmojiJson();
		StartCoroutine(DonwloadEmojiAssetBundle("Sprite_Atlases/Emoji"));
		
		if(emojiDic.Count==0){
			Debug.LogWarning("emojiDic.count:"+emojiDic.Count);
		}
	}
	
	//转换ngui字符串，替换字符
	public static string MatchEmojiForNGUI(string name){			
		foreach(var key in emojiDic) {
			if(name.Contains(key.Key)){
				name = name.Replace(key.Key,Global.DecodeEncodedNonAsciiCharacters("\\u"+key.Value));
			}
				name = name.Replace("\uFE0F",string.Empty);
		}
		DebugText.Log(Global.EncodeNonAsciiCharacters(name));
		return name;
	}
	
	//返回带emoji表达式的字符串
	public static string GetEmojiStr(string name){						
		foreach(var key in emojiDic) {
			if(name.Contains(key.Key)){
				name = name.Replace(key.Key,"@"+key.Value);
			}
		}
		
		string targetStr = string.Empty;//目标字符串
		int countNum	= 0;													//只计算文字数目，但是截取的是实际字符串
		try
		{
			for(int i=0;i<name.Length;i=i){																	
				// Counts visible units, where a marker with its four-character code counts as one
				// unit. Ten plain letters give the first seven letters plus "..".
				if(countNum>MAX_NAME_LEN){
					targetStr+="..";
					break;
				}
				int stoLen = 1;
				if(name[i] == '@' && i+4 < name.Length)
				{
					string testUnicode = name.Substring(i+1,4);		//标记的字符串
					// If the bundle is not loaded yet this throws, and the catch then returns the
					// marker string untruncated.
					if(emojiAsset.Contains(testUnicode)){
						stoLen = 5;
					}
				}
				targetStr+=name.Substring(i,stoLen);
				countNum++;
				i+=stoLen;
			}
			targetStr = targetStr.ToString();
			print(targetStr);
		}
		catch (System.Exception e)
		{
			Debug.Log(e.ToString());
			targetStr = name;
		}
		return targetStr;
	}
	
	public static void SetEmojiStr(string name,TextMesh textMech,bool isCenter){
		try
		{
			//一定要新建一个sharedMaterial，否则制作itemButton的时候会影响到全局文字
			textMech.renderer.materials = new Material[]{textMech.renderer.sharedMaterial};			
			List<Material> quadMaterialList = new List<Material> ();
			while (name.Contains("@")) {									//开始处理emoji			
				int replasIndex = name.IndexOf ('@');
				int remove_ch_len = 1;
				string testUnicode = string.Empty;
				string replaseStr = string.Empty;
				if(name.Length>(replasIndex+4))
				{	testUnicode = name.Substring (replasIndex+1, 4);
					if(emojiAsset.Contains(testUnicode)){
						Texture decodeTex = emojiAsset.Load (testUnicode) as Texture;
						Material eMat = new Material(self.texShader);
						eMat.mainTexture = decodeTex;
						quadMaterialList.Add (eMat);
								
						// The quad's material index is the list count after adding, which is
						// 1-based because the text's own material is inserted at index 0 below.
						replaseStr = @"<quad material="+ quadMaterialList.Count + @" size=" + GetTexSize() + @" x=0" + @" y=0" + @" width=1" + @" height=1/>";
						remove_ch_len = 5;
					}
				}
				// The @ is always removed, along with its code when matched, so the loop ends; an
				// unmatched @ is simply dropped.
				name = name.Remove (replasIndex, remove_ch_len);
				if(!string.IsNullOrEmpty(replaseStr)){
						name = name.Insert (replasIndex, replaseStr);	
				}
			}
			if(quadMaterialList.Count>0){
				if(isCenter)
				   SetPosOffset(textMech,quadMaterialList.Count);				
				quadMaterialList.Insert (0,textMech.renderer.sharedMaterial);
				textMech.renderer.materials = quadMaterialList.ToArray ();
			}
				
		}catch(System.Exception e){
			DebugText.Log(e.ToString());
		}finally{
			// Runs even after an exception, so the mesh gets however much of the name had been
			// rewritten by then.
			textMech.text = name;
		}
	}
	
	private static void SetPosOffset(TextMesh textMech,int emojiNum)
	{
		float temp = -0.07f*emojiNum;
		// x starts at -1 and moves 0.07 left per emoji, so two emojis give -1.14.
		textMech.transform.localPosition = new Vector3(-1+temp,-0.06f,-0.01f);
	}
	
	void ReadEmojiJson(){
		MiniJSON2.JSON reader = new MiniJSON2.JSON();
		reader.serialized = emojiJsonText.text;
		foreach(var field in (Dictionary<string,System.Object>)(reader.fields)){
			emojiDic.Add(field.Key,field.Value.ToString());
		}
	}
	
	static IEnumerator DonwloadEmojiAssetBundle(string url)
	{
		if(!url.Contains("file://"))
		{
			url = "file://" + Application.dataPath+"/../ios/"+url+".unity3d";
		}
				
		string newURL = "jar:file://"+Application.dataPath+"!/assets/android"+url.Substring(url.IndexOf("ios")+3);
		url = newURL;
		
		DebugText.Log("from android:"+url);
		using(WWW www = new WWW(url))
		{
			yield return www;
			byte[] data = www.bytes;
			// The downloaded bytes pass through StaticFunctions.DecryptABData before they are
			// opened as a bundle.
			byte[] decryptedData = StaticFunctions.DecryptABData(data);
			AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory(decryptedData);		
			yield return acr;
			emojiAsset = acr.assetBundle; 
		}		
	}
	
	static int GetTexSize()
	{
		return 32;
	}
	
	public static IEnumerator WaitEmojiAssetBundle()
	{		
		while(true)
		{
			if(emojiAsset!=null)
				break;
			yield return null;
		}
	}
}
