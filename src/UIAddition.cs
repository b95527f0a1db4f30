/*
 * Displays one addition card. When m_data is set, Show starts loading the icon asset bundle and
 * plays Appear on both the Animation component and the packed sprite. Clicking the card opens a
 * Message_Tip box with the card's name and info. It also shows the icon image, but only if the
 * bundle is already cached in AssetBundleManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIAddition : MonoBehaviour 
{  
    public class Addition
    {
        public string cardID;
        public string name;        
        public string icon;
        public string info;
    } 
    
    public UIAddition.Addition m_data;
    public PackedSprite m_animationSprite;
    public SimpleSpriteExtend m_iconSprite;

    // Use this for initialization
    void Start () 
    {
    }
    // Update is called once per frame
    void Update () 
    {
    }
    
    public void Show()
    {
        if(m_data != null)
        {
            Debug.Log(m_data.icon);
            StartCoroutine(LoadIconImages(m_data.icon));
            Appear();
        }
    }
    
    public void Appear()
    {
        animation.Play("Appear");
        m_animationSprite.PlayAnim("Appear");
    }
    
    /// <summary>
    /// Bundles are read from ios/Icon beside Application.dataPath, named after the icon with
    /// .unity3d added. On a cache miss the coroutine waits for DownloadAssetBundle and then reads
    /// the cache again. The icon is the bundle's mainAsset cast to Texture2D.
    /// </summary>
    IEnumerator LoadIconImages(string iconName)
    {
       Debug.Log("LoadIconImages"+iconName); 
       string url = "file://" + Application.dataPath + "/../ios/Icon/" + iconName + ".unity3d";
       AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
       if (bundle == null)
       {
            Debug.Log("asset bundle not in the Dictionary");
            yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle(url) );
            bundle = AssetBundleManager.GetAssetBundle(url);
       }
       
       m_iconSprite.Setup(bundle.mainAsset as Texture2D);
    }
    
    void OnClick()
    {
        // Builds the same URL as LoadIconImages. If that bundle has not been cached yet, the box
        // shows only name and info.
        string url = "file://" + Application.dataPath + "/../ios/Icon/" + m_data.icon + ".unity3d";
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
        Debug.Log("OnClick:" + m_data.icon + "      " + bundle);
        List<MessageBox.Pair> ps = new List<MessageBox.Pair>();
        ps.Add( new MessageBox.Pair("Name", MessageBox.PairType.Text, m_data.name)  );
        ps.Add( new MessageBox.Pair("Info", MessageBox.PairType.Text, m_data.info)  );
        if (bundle != null)
            ps.Add( new MessageBox.Pair("Icon", MessageBox.PairType.Image, bundle.mainAsset as Texture2D)  );
        MessageBox.Box("Message_Tip", ps.ToArray());
    }
}
