/*
 * Provides shared static helpers for a Unity game: time-scale switching with restore, sprite
 * registration, guide-text popups loaded from asset bundles, byte and string ciphers, config
 * reading with a cache-then-Resources fallback, background music control, and maths for parabolas,
 * ellipses and cubic Bezier paths. Most state lives in public static fields, such as the sprite
 * managers, screen offsets and folder paths, which other code reads directly. InitCacheUrl must
 * run before ReadText or WriteText, because both combine file names with fileUrl.
 * ShowMessage_Routine creates the shared text object that NoShowMessage_Routine later hides.
 * ReadText decrypts through Decrypt whenever isConfigEncrypt is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public class StaticFunctions : MonoBehaviour
{
    public const string CLIENT_UP_URL = "https://itunes.apple.com/us/app/ta-ta-ta-fang-mo-mo-da/id898189348?l=zh&ls=1&mt=8";

    public const float ROTATE_SPEED = -30.0f;

    private const string CACHE_FOLDER_NAME = "/FILE/";

    public static SpriteManager towerSM;

    public static SpriteManager mainSM;

    public static SpriteManager uiSM;

    public static Vector3 leftTop;

    public static Vector3 rightBottom;

    public static float screenWidth;

    public static float screenHeight;

    public static int mainCameraLayer;

    /// <summary>
    /// Holds the scale that was in force before the last effective ChangeTimeScale, so
    /// BackTimeScale can restore it.
    /// </summary>
    public static float lastTimeScale;

    public static string photoUrl;

    public static string fileUrl;

    /// <summary>
    /// NoShowMessage_Routine compares this value before and after its wait to tell whether a newer
    /// message was shown in the meantime.
    /// </summary>
    public static float startTime;

    public static Vector2 offsetPreButton;

    public static Vector2 offsetEndPoint;

    public static Vector2 offsetPathStart;

    public static Vector2 offsetPathEnd;

    public static bool isReplaying;

    public static float replayStartTime;

    public static char sepChar = ';';

    public static char sepChar2 = ',';

    public static bool isConfigEncrypt = true;

	public static bool isBuildAsset = true;

    public static bool isDownloadConfigEveryTime = false;

    /// <summary>
    /// Static initializers run in textual order, so isConfigEncrypt is already set when this is
    /// built. The "_encrypt/" or plain suffix is fixed when the type is initialized and does not
    /// follow later changes to isConfigEncrypt.
    /// </summary>
    public static string configDownloadURL = "http://config.example/TD_1.0/v1.1.1"
                                           + (isConfigEncrypt ? "_encrypt/" : "/");

    public static bool isShowDamageNum = false;

    public static float topY = 10.0f;

    /// <summary>
    /// ShowMessage_Routine creates this object lazily and reuses it for every message;
    /// NoShowMessage_Routine assumes it already exists.
    /// </summary>
    private static GameObject objText = null;

    private static SimpleSprite ss = null;

    /// <summary>
    /// Encrypt and Decrypt use only its first eight characters, as UTF-8 bytes, for the DES key, so
    /// it must be at least eight characters long.
    /// </summary>
    private static string sKey = "KEY_HERE";

    private static byte[] IV = { 0, 0, 0, 0, 0, 0, 0, 0 };

    public static Hashtable table = new Hashtable();

    //
    //---->else
    //
    public static void InitPhotoUrl()
    {
        // persistentDataPath is the writable per-app folder, and the trailing slash lets callers
        // append file names directly.
        photoUrl = Application.persistentDataPath + "/PHOTO/";
    }

    public static void InitCacheUrl()
    {
        fileUrl = Application.persistentDataPath + CACHE_FOLDER_NAME;
    }

    //
    //---->ChangeTimeScale
    //
    public static void ChangeTimeScale(float val)
    {
        // The early return keeps lastTimeScale from being overwritten with the current value. For
        // example, going from 1 to 2, calling again with 2, then calling BackTimeScale still
        // restores 1.
        if (Time.timeScale == val)
        {
            return;
        }

        lastTimeScale = Time.timeScale;
        Time.timeScale = val;

        // Only the battle scene has the speed-up button and needs sprite animations to follow the
        // new scale.
        if (Data.whichStep == SCENE.battle)
        {
            UIButtonManager.ubm.SetSpeedUpStatus();
            SpriteAnimationPump.timeScale = val;
        }
    }

    /// <summary>
    /// Restores the scale saved by the latest effective ChangeTimeScale. lastTimeScale is not
    /// updated here, so calling this twice in a row leaves the same value.
    /// </summary>
    public static void BackTimeScale()
    {
        Time.timeScale = lastTimeScale;

        if (Data.whichStep == SCENE.battle)
        {
            UIButtonManager.ubm.SetSpeedUpStatus();
            SpriteAnimationPump.timeScale = lastTimeScale;
        }
    }

    //
    //---->AddCollider
    //
    public static void AddCollider(GameObject objCamera, float z = 2)
    {
        // A null argument means the main camera, which must exist.
        if (objCamera == null)
        {
            objCamera = Camera.main.gameObject;
        }

        var boxCollider = objCamera.GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            boxCollider = (BoxCollider) objCamera.AddComponent("BoxCollider");
        }

        // Builds a flat 10 by 10 box with no depth, shifted along the camera's local z by the
        // given distance (2 by default). An existing collider is reused and resized rather than
        // duplicated.
        boxCollider.size = new Vector3(10, 10, 0);
        boxCollider.center = new Vector3(0, 0, z);
    }

    public static void RemoveCollider(GameObject camera = null)
    {
        var objCamera = camera;
        if (objCamera == null)
        {
            objCamera = Camera.main.gameObject;
        }

        var boxCollider = objCamera.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            // Unity defers Destroy until the end of the frame, so the collider still exists for
            // the rest of this frame.
            Destroy(boxCollider);
        }
    }

    //
    //---->MyAddSprite
    //
    public static void MyAddSprite(SMType type, GameObject obj)
    {
        // Picks the matching static manager; any other SMType value adds nothing.
        if (type == SMType.mainSM)
        {
            MyAddSprite(mainSM, obj);
        }
        else if (type == SMType.uiSM)
        {
            MyAddSprite(uiSM, obj);
        }
        else if (type == SMType.towerSM)
        {
            MyAddSprite(towerSM, obj);
        }
    }

    /// <summary>
    /// Walks the whole hierarchy depth first and registers every managed PackedSprite and UIButton
    /// on active objects with the given manager.
    /// </summary>
    public static void MyAddSprite(SpriteManager _sm, GameObject obj)
    {
        PackedSprite ps;
        UIButton b;

        if (obj == null)
        {
            return;
        }

        // An object inactive in the hierarchy is skipped. Its children are then inactive too, so
        // the recursion below registers nothing from that subtree.
        if (obj.activeInHierarchy)
        {
            ps = obj.GetComponent<PackedSprite>();

            if (ps != null && ps.managed)
            {
                _sm.AddSprite(ps);
            }
        }

        if (obj.activeInHierarchy)
        {
            b = obj.GetComponent<UIButton>();

            if (b != null && b.managed)
            {
                _sm.AddSprite(b);
            }
        }

        if (obj.transform.childCount == 0)
        {
            return;
        }

        foreach (Transform child in obj.transform)
        {
            MyAddSprite(_sm, child.gameObject);
        }
    }

    //
    //---->SetupSimpleSprite
    //
    public static void SetupSimpleSprite(SimpleSprite simpleSprite, Texture2D image)
    {
        // Setting the texture through renderer.material gives this sprite its own material
        // instance instead of changing the shared one.
        simpleSprite.renderer.material.mainTexture = image;

        // This is world units per pixel: a 240 by 120 pixel image gives a sprite 2 units wide and
        // 1 unit high.
        var size = 0.0083333f;

        var width = size * image.width;
        var heigth = size * image.height;

        // The pixel rectangle starts at (0, image.height) and spans the full image size, so the
        // whole texture is shown.
        simpleSprite.Setup(width, heigth, new Vector2(0, image.height), new Vector2(image.width, image.height));
    }

    //
    //---->ShowMessage_Routine
    //
    public static IEnumerator ShowMessage_Routine(string s, int cameraType, Vector3 vec)
    {
        // The text object is instantiated once and reused by later calls.
        if (objText == null)
        {
            objText = Instantiate(Resources.Load("Guide/SimpleSprite")) as GameObject;
            objText.name = "TB";
            ss = objText.GetComponent<SimpleSprite>();
        }

        // The message is comma-separated. words[0] is a flag where -1 hides the current text,
        // words[1] names both the bundle and the texture, and words[2] and words[3] are x and y
        // offsets added to vec.
        var words = s.Split(new char[] {','});

        if (int.Parse(words[0]) == -1)
        {
            // Hiding moves the object to y = 20 and clears its texture rather than destroying it,
            // so the next call can reuse it.
            objText.transform.position = new Vector3(0, 20, 0);

            ss.SetTexture(null);
            yield break;
        }

        //是3d层中的文字，ui层需要另外做

        var name = words[1];

        var url = "file://" + Application.dataPath + "/../ios/Tips/" + name + ".unity3d";

        AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
        // A bundle already cached by AssetBundleManager is reused. Otherwise the coroutine waits
        // for the download and then asks the cache again.
        if (bundle == null)
        {
            yield return AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));

            bundle = AssetBundleManager.GetAssetBundle(url);
        }

        //引导文字
        var tex = (Texture2D) bundle.Load(name, typeof(Texture2D));

        SetupSimpleSprite(ss, tex);

        // Starting at zero scale lets the tween below grow the text to full size.
        objText.transform.localScale = Vector3.zero;

        var x = float.Parse(words[2]);
        var y = float.Parse(words[3]);

        x += vec.x;
        y += vec.y;

        // Type 1 places the text in world space at z = -9. Any other type moves it to layer 16 and
        // parents it under the UI button manager, so its position becomes local to that object.
        if (cameraType == 1)
        {
            objText.transform.position = new Vector3(x, y, -9);
        }
        else
        {
            objText.layer = 16;
            objText.transform.parent = UIButtonManager.ubm.transform;
            objText.transform.localPosition = new Vector3(x, y, 0.4f);
        }

        // ignoretimescale keeps the tween running even when Time.timeScale is zero or has been
        // changed by ChangeTimeScale.
        iTween.ScaleTo(objText,
            iTween.Hash(
                "x", 1,
                "y", 1,
                "time", .3f,
                "easetype", "spring",
                "ignoretimescale", true
            ));
    }

    /// <summary>
    /// Hides the message after dua seconds of scaled time, unless startTime grew during the wait.
    /// For example, if startTime was 5 on entry and a newer show set it to 7, this call leaves the
    /// newer message alone.
    /// </summary>
    public static IEnumerator NoShowMessage_Routine(float dua)
    {
        //--这个设置在show之前运行，加个判断
        var time = startTime;

        yield return new WaitForSeconds(dua);

        if (time < startTime)
        {
            yield break;
        }

        objText.transform.position = new Vector3(0, 20, 0);

        ss.SetTexture(null);
    }

    //
    //---->加密解密
    //
    public static void EncryptABData(string path)
    {
        // XORs the first ten bytes of the file in place, using 0x21 on even indices and 0x12 on
        // odd ones. Files of ten bytes or fewer are rewritten unchanged. Applying it twice
        // restores the original bytes, and DecryptABData applies the same pattern in memory.
        var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
        var bytes = new byte[fs.Length];

        fs.Read(bytes, 0, (int) fs.Length);

        var length = bytes.Length > 10 ? 10 : 0;

        for (var i = 0; i < length; i++)
        {
            if (i < 10)
            {
                if (i % 2 == 0)
                {
                    bytes[i] ^= 0x21;
                }
                else
                {
                    bytes[i] ^= 0x12;
                }
            }
        }

        fs.Close();
        // The file is deleted and recreated, so the modified bytes fully replace the old contents.
        File.Delete(path);
        var fss = new FileStream(path, FileMode.Create);

        fss.Write(bytes, 0, bytes.Length);

        bytes = null;

        fss.Close();
        Debug.Log("Encrypt Complete!");
    }

    /// <summary>
    /// Modifies and returns the same array the caller passed in, so the caller's data is altered as
    /// well.
    /// </summary>
    public static byte[] DecryptABData(byte[] data)
    {
        var bytes = data;
        var length = data.Length > 10 ? 10 : 0;

        for (var i = 0; i < length; i++)
        {
            if (i % 2 == 0)
            {
                bytes[i] ^= 0x21;
            }
            else
            {
                bytes[i] ^= 0x12;
            }
        }

        return bytes;
    }

    public static bool JudgeChallenge()
    {
        // Sub-level 11 of the selected level counts as the challenge stage; GetNowLevelInfo skips
        // the same number.
        if (SelectLevel.li.smallLevel == 11)
        {
            return true;
        }

        return false;
    }

    public static int WhereShop()
    {
        if (Application.loadedLevelName.Equals("SelectLevel"))
        {
            return 1;
        }

        return 2;
    }

    /// <summary>
    /// Recurses through every descendant of trParent, but not trParent itself. A renderer whose
    /// shared material name equals the texture name receives that texture and is enabled.
    /// </summary>
    public static void SetMainTexture(Transform trParent, Texture2D tex)
    {
        foreach (Transform t in trParent)
        {
            if (t.renderer != null && t.renderer.sharedMaterial.name == tex.name)
            {
                // Changing sharedMaterial affects every renderer that uses that material, not only
                // this one.
                t.renderer.sharedMaterial.mainTexture = tex;
                t.renderer.enabled = true;
            }

            SetMainTexture(t, tex);
        }
    }

    /// <summary>
    /// Uses DES with the default CBC mode and PKCS7 padding, keyed by the first eight characters of
    /// sKey with the fixed IV, and returns the cipher bytes as Base64. Any failure is logged and
    /// yields null; Decrypt is the inverse.
    /// </summary>
    public static string Encrypt(string inputString)
    {
        var key = Encoding.UTF8.GetBytes(sKey.Substring(0, 8));
        try
        {
            var DES = new DESCryptoServiceProvider();
            var bytesIn = Encoding.UTF8.GetBytes(inputString);
            var memStream = new MemoryStream();
            var cStream = new CryptoStream(memStream, DES.CreateEncryptor(key, IV), CryptoStreamMode.Write);
            cStream.Write(bytesIn, 0, bytesIn.Length);
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(memStream.ToArray());
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);

            return null;
        }
    }

    public static string Decrypt(string inputString)
    {
        byte[] key = null;
        // This buffer is replaced by the decoded Base64 below. A null inputString throws here,
        // before the try block.
        var bytesIn = new byte[inputString.Length];

        try
        {
            key = Encoding.UTF8.GetBytes(sKey.Substring(0, 8));

            var DES = new DESCryptoServiceProvider();
            // Invalid Base64, a wrong key or bad padding throws inside the try, so callers such as
            // ReadFromFile receive null.
            bytesIn = Convert.FromBase64String(inputString);
            var memStream = new MemoryStream();
            var cStream = new CryptoStream(memStream, DES.CreateDecryptor(key, IV), CryptoStreamMode.Write);
            cStream.Write(bytesIn, 0, bytesIn.Length);
            cStream.FlushFinalBlock();

            UTF8Encoding utf8 = new UTF8Encoding();

            return utf8.GetString(memStream.ToArray());
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    public static string ShiftEncrypt(string Input)
    {
        try
        {
            var outString = string.Empty;

            var ascASCII = 0;
            var charString = Input.ToCharArray();

            for (var i = 0; i < charString.Length; i++)
            {
                ascASCII = charString[i] + 1;
                charString[i] = (char) ascASCII;
                outString += charString[i];
            }

            return outString;
        }
        catch
        {
            return Input.ToString();
        }
    }

    public static string ShiftDecrypt(string Input)
    {
        try
        {
            var outString = string.Empty;

            var ascASCII = 0;
            char[] Chars = Input.ToCharArray();

            for (var i = 0; i < Chars.Length; i++)
            {
                ascASCII = Chars[i] - 1;
                Chars[i] = (char) ascASCII;
                outString += Chars[i];
            }

            return outString;
        }
        catch
        {
            return Input.ToString();
        }
    }

    /// <summary>
    /// XOR with the same character is its own inverse, so XOREncrypt and XORDecrypt give identical
    /// results. For example, 'A' (0x41) with xor 0x20 gives 'a', and applying it again gives 'A'.
    /// </summary>
    public static string XOREncrypt(string Input, char xor)
    {
        try
        {
            var outString = string.Empty;

            var ascASCII = 0;
            var charString = Input.ToCharArray();

            for (var i = 0; i < charString.Length; i++)
            {
                ascASCII = charString[i] ^ xor;
                charString[i] = (char) ascASCII;
                outString += charString[i];
            }

            return outString;
        }
        catch
        {
            return Input.ToString();
        }
    }

    public static string XORDecrypt(string Input, char xor)
    {
        try
        {
            String outString = string.Empty;

            var ascASCII = 0;
            var charString = Input.ToCharArray();

            for (var i = 0; i < charString.Length; i++)
            {
                ascASCII = charString[i] ^ xor;
                charString[i] = (char) ascASCII;
                outString += charString[i];
            }

            return outString;
        }
        catch
        {
            return Input.ToString();
        }
    }

    /// <summary>
    /// Fits y = B*x*x + C*x + A through three points: the start, the end, and a point at the
    /// horizontal midpoint raised by waveHeight above the end (flag true) or the start (flag
    /// false). Returns {B, C, A}, the order GetY expects. Example: start (0,0), end (2,0),
    /// waveHeight 1 and flag false give the middle point (1,1), then D = 2, C = 2, B = -1 and A =
    /// 0, so y = -x*x + 2x, which peaks at 1 when x = 1.
    /// </summary>
    public static float[] Parse(Vector3 startPt, Vector3 endPt, float waveHeight, bool flag)
    {
        var abc = new float[3];

        float A, B, C;
        var cPt = Vector3.zero;

        if (flag)
        {
            cPt = new Vector3(startPt.x + (endPt.x - startPt.x) / 2, endPt.y + waveHeight, 0);
        }
        else
        {
            cPt = new Vector3(startPt.x + (endPt.x - startPt.x) / 2, startPt.y + waveHeight, 0);
        }

        var x1 = startPt.x;
        var x2 = endPt.x;
        var x3 = cPt.x;

        var y1 = startPt.y;
        var y2 = endPt.y;
        var y3 = cPt.y;

        var D = (x1 - x3) * (x1 * x1 - x2 * x2) - (x1 - x2) * (x1 * x1 - x3 * x3);
        // A zero determinant, for example when start and end share the same x, gives zero
        // coefficients instead of dividing by zero.
        C = D == 0
            ? 0
            : ((y1 - y3) * (x1 * x1 - x2 * x2) - (y1 - y2) * (x1 * x1 - x3 * x3)) / D;

        D = x1 * x1 - x2 * x2;
        B = D == 0 ? 0 : (y1 - y2 - C * (x1 - x2)) / D;

        A = y1 - B * x1 * x1 - C * x1;

        abc[0] = B;
        abc[1] = C;
        abc[2] = A;

        return abc;
    }

    public static float GetY(float posX, float[] abc)
    {
        return abc[0] * posX * posX + abc[1] * posX + abc[2];
    }

    public static void SetOffset()
    {
        // The path offsets are reset on every call. offsetPreButton and offsetEndPoint keep their
        // previous values unless a screen size below overwrites them.
        offsetPathStart = new Vector2(0.4f, 0.5f);
        offsetPathEnd = new Vector2(0.1f, 0.6f);

        if (Screen.width == 768 || Screen.width == 1536)
        {
            offsetPreButton.x = 0.3f;
            offsetPathStart.x = 0.6f;

            offsetPreButton.y = 0.3f;
            offsetEndPoint.y = 0.3f;
        }

        // This check runs after the width check, so on a screen 1536 wide and 1136 high,
        // offsetPreButton.y ends as 0.5, not 0.3.
        if (Screen.height == 1136)
        {
            offsetPreButton.y = 0.5f;
            offsetEndPoint.y = 0.7f;
            offsetPathStart.y = 1.2f;
            offsetPathEnd.y = 1.0f;
        }
    }

    /// <summary>
    /// Returns the physical address of the first interface, in enumeration order, whose address
    /// string is non-empty, as hex digits without separators. Returns an empty string when no
    /// interface has one or when enumeration throws.
    /// </summary>
    public static string GetMacAddress()
    {
        try
        {
            var nics = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var item in nics)
            {
                var address = item.GetPhysicalAddress();
                var macString = address.ToString();

                if (!string.IsNullOrEmpty(macString))
                {
                    return macString;
                }
            }
        }
        catch (Exception ec)
        {
            Debug.Log(ec.ToString());
        }

        return String.Empty;
    }

    //获取xValue在固定区间[xMin,xMax]里的比例
    public static float GetScaleValue(float xValue, float xMin, float xMax)
    {
        // Example: xValue 5 in [0, 10] gives 0.5, and 15 gives 1 after clamping; GetProgressValue
        // returns the unclamped 1.5.
        var result = (xValue - xMin) / (xMax - xMin);

        return Mathf.Clamp01(result);
    }

    public static float GetProgressValue(float xValue, float xMin, float xMax)
    {
        var result = (xValue - xMin) / (xMax - xMin);

        return result;
    }

    public static void StopMusic()
    {
        // The source goes back to PI.PoolManager only when its object is still active. The handle
        // is cleared either way, so the next PlayMusic starts a new source.
        if (audioBGMusic != null && audioBGMusic.gameObject.activeInHierarchy)
        {
            PI.PoolManager.Despawn(audioBGMusic.gameObject);
        }

        audioBGMusic = null;
    }

    /// <summary>
    /// The single background-music source shared by PlayMusic, PauseMusic, StopMusic and
    /// SetBgMusicSource.
    /// </summary>
    private static AudioSource audioBGMusic;

    public static void PlayMusic()
    {
        // GetInt returns 0 for a missing key, so music plays unless the option was stored as 1.
        if (PlayerPrefs.GetInt("isMusicOff") == 1)
        {
            return;
        }

        // An existing source is resumed, so playing after PauseMusic continues rather than
        // restarting.
        if (audioBGMusic != null)
        {
            if (!audioBGMusic.isPlaying)
            {
                audioBGMusic.Play();
            }
        }
        else
        {
            // A new source is created only in the main, level-select and battle scenes; elsewhere
            // nothing starts.
            if (Data.whichStep == SCENE.main || Data.whichStep == SCENE.selectlevel || Data.whichStep == SCENE.battle)
            {
                audioBGMusic
                    = MySoundManager.instance.PlayMusic(AllSound.GetAudioClip("bgMusicSelect"), 1f, true, true);
            }
        }
    }

    public static void SetBgMusicSource(AudioSource source)
    {
        audioBGMusic = source;
    }
    
    public static void PauseMusic()
    {
        if (audioBGMusic != null)
        {
            audioBGMusic.Pause();
        }
    }

    //
    //---->XmlDeserializeClass
    //
    public static T GetXmlDeserializeClass<T>(T t, System.Type type)
        where T : class
    {
        // The Resources path is the type's full name, namespace included, and the loaded asset's
        // text is deserialized. The t argument is ignored and only the result is returned. A
        // missing resource makes ToString throw.
        var name = type.ToString();
        var xmlOfClass = Resources.Load(name).ToString();

        t = XmlDeserializeByXmlString(xmlOfClass, type) as T;

        return t;
    }

    public static object XmlDeserializeByXmlString(string xmlOfObject, System.Type type)
    {
        using (var ms = new MemoryStream())
        {
            // Writes the string into a memory stream as UTF-8, then rewinds the stream so
            // XmlSerializer reads from the first byte.
            using (var sw = new StreamWriter(ms, Encoding.UTF8))
            {
                sw.Write(xmlOfObject);
                sw.Flush();
                ms.Seek(0, SeekOrigin.Begin);

                var xmlSearializer = new XmlSerializer(type);

                return xmlSearializer.Deserialize(ms);
            }
        }
    }

    //
    //---->文件操作
    //
    public static string GetMd5Hash(string input)
    {
        // Returns the MD5 of the input's UTF-8 bytes as 32 lowercase hex characters, two per byte.
        var md5Hash = System.Security.Cryptography.MD5.Create();

        var data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        var sBuilder = new StringBuilder();

        for (var i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        var hash = sBuilder.ToString();

        return hash;
    }

    /// <summary>
    /// Looks for the file under fileUrl first and falls back to Resources, so a downloaded copy
    /// overrides the built-in one. In encrypted mode only the ".txt" name is tried; otherwise
    /// ".csv", ".xml", ".json" and ".txt" are tried in that order and the first existing file wins.
    /// fileUrl must be set beforehand, since Path.Combine sits outside the try.
    /// </summary>
    public static string ReadText(string fileName, bool checkEncrypt = true)
    {
        var path = Path.Combine(fileUrl, fileName);

        try
        {
            if (isConfigEncrypt && checkEncrypt)
            {
                path = Path.ChangeExtension(path, ".txt");
                if (File.Exists(path))
                {
                    return ReadFromFile(path);
                }

                if (isDownloadConfigEveryTime)
                {
                    Debug.LogWarning(path + " not exists");
                }
            }
            else
            {
                string[] exts = { ".csv", ".xml", ".json", ".txt" };

                foreach (var ext in exts)
                {
                    // ChangeExtension replaces whatever extension path already has, so each pass
                    // tests the base name with the next extension.
                    path = Path.ChangeExtension(path, ext);

                    if (File.Exists(path))
                    {
                        return ReadFromFile(path);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Read and decrypt errors are only logged, and the lookup continues in Resources.
            Debug.Log("ReadText Error:" + e.ToString());
        }

        return ReadTextFromResources(fileName, checkEncrypt);
    }

    private static string ReadFromFile(string filePath)
    {
        var sr = new StreamReader(filePath, Encoding.UTF8);
        var str = sr.ReadToEnd();
        sr.Close();

        // Decryption depends only on isConfigEncrypt, so a file reached with checkEncrypt false is
        // still decrypted when that flag is set. A decryption failure gives null.
        if (isConfigEncrypt)
        {
            str = Decrypt(str);
        }

        return str;
    }

    private static string ReadTextFromResources(string fileName, bool checkEncrypt)
    {
        //remove extension
        var dotIndex = fileName.LastIndexOf(".");

        // Resources.Load takes paths without an extension, so "levels.csv" becomes "levels".
        if (dotIndex != -1)
        {
            fileName = fileName.Substring(0, dotIndex);
        }

        // Unchecked reads always come from ConfigInfos as plain text. Checked reads use
        // EncryptConfigInfos and decrypt when isConfigEncrypt is set.
        if (!checkEncrypt)
        {
            fileName = "ConfigInfos/" + fileName;
        }
        else
        {
            fileName = isConfigEncrypt ? "EncryptConfigInfos/" + fileName : "ConfigInfos/" + fileName;
        }

        TextAsset tex = (TextAsset) Resources.Load(fileName, typeof(TextAsset));
        // A missing asset returns null rather than throwing.
        if (tex == null) return null;

        if (!checkEncrypt)
        {
            return tex.text;
        }
        
        if (isConfigEncrypt)
        {
            var str = tex.text;
            str = Decrypt(str);
            return str;
        }
        
        return tex.text;
    }


    //fileUrl只有Application.persistentDataPath, 有write权限，其他目录没权限创建文件
    public static void WriteText(string fileName, string s)
    {
        MonoBehaviour.print("WriteText------->" + fileName);
        // Creates the cache folder on the first write; File.WriteAllText then replaces any
        // existing file of the same name.
        if (!Directory.Exists(fileUrl))
        {
            Directory.CreateDirectory(fileUrl);
        }
        var filePath = Path.Combine(fileUrl, fileName);
        File.WriteAllText(filePath, s, new UTF8Encoding(false)); //无BOM
    }
    
    public static void ChangeLayersRecursively(Transform t, int iLayer)
    {
        // Sets the layer on t and on every descendant.
        t.gameObject.layer = iLayer;

        foreach (Transform child in t)
        {
            child.gameObject.layer = iLayer;

            ChangeLayersRecursively(child, iLayer);
        }
    }

    //
    //--->CalculateEllipse
    //
    public static Vector3[] CalculateEllipse(float x, float y, float a, float b, float angle, int steps)
    {
        // Samples steps points of an ellipse with semi-axes a and b, centred at (x, y) and rotated
        // by angle degrees. The angle step is the integer 360/steps, so steps 8 gives 45 degrees
        // and eight points, while steps 7 gives 51 degrees and stops at seven points through the
        // count check. Steps of zero throws DivideByZeroException.
        var pos = new Vector3[steps];

        var i = 0;
        var beta = angle*Mathf.Deg2Rad;
        var sinbeta = Mathf.Sin(beta);
        var cosbeta = Mathf.Cos(beta);
        
        for (var z = 0; z < 360 && i < steps; z += 360/steps)
        {
            var alpha = z*Mathf.Deg2Rad;
            var sinalpha = Mathf.Sin(alpha);
            var cosalpha = Mathf.Cos(alpha);

            // Rotates the point (a*cos alpha, b*sin alpha) by beta, then moves it to the centre.
            var resultX = x + (a*cosalpha*cosbeta - b*sinalpha*sinbeta);
            var resultY = y + (a*cosalpha*sinbeta + b*sinalpha*cosbeta);
            pos[i] = new Vector3(resultX, resultY, 0);
            i++;
        }

        return pos;
    }

    public static void SetZAxis(Transform tr, float zValue, bool isLocal = false)
    {
        var vector3 = isLocal ? tr.localPosition : tr.position;

        vector3.z = zValue;

        if (isLocal)
        {
            tr.localPosition = vector3;
        }
        else
        {
            tr.position = vector3;
        }
    }

    /// <summary>
    /// Inserting each item at a random index from 0 to the current count builds a uniform random
    /// permutation in a new list, leaving the source list unchanged.
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }

        return newList;
    }

    //
    //---->CubicBezier
    //
    public static Vector3 PointOnCubicBezier(Vector3[] cp, float t)
    {
        var ax = 0f;
        var bx = 0f;
        var cx = 0f;
        var ay = 0f;
        var by = 0f;
        var cy = 0f;

        var tSquared = 0f;
        var tCubed = 0f;

        var result = Vector3.zero;

        // Converts the four control points to power form, x(t) = ax*t^3 + bx*t^2 + cx*t + x0. At t
        // = 0 this gives cp[0], and at t = 1 the coefficients sum to cp[3] minus cp[0], giving
        // cp[3]. Only cp[0] to cp[3] are read, and z stays 0.
        cx = 3.0f*(cp[1].x - cp[0].x);
        bx = 3.0f*(cp[2].x - cp[1].x) - cx;
        ax = cp[3].x - cp[0].x - cx - bx;

        cy = 3.0f*(cp[1].y - cp[0].y);
        by = 3.0f*(cp[2].y - cp[1].y) - cy;
        ay = cp[3].y - cp[0].y - cy - by;

        tSquared = t*t;
        tCubed = tSquared*t;

        result.x = (ax*tCubed) + (bx*tSquared) + (cx*t) + cp[0].x;
        result.y = (ay*tCubed) + (by*tSquared) + (cy*t) + cp[0].y;

        return result;
    }

    //
    //-----MoveWithCubicBezier
    //
    public static IEnumerator MoveWithCubicBezier(GameObject moveObj, Vector3[] pathArr, float timeLimit, Action EndEvent = null)
    {
        // This local startTime hides the static field of the same name and leaves that field
        // unchanged.
        var startTime = Time.time;
        var endTime = startTime + timeLimit;

        while (true)
        {
            // The loop stops as soon as the time limit is reached, with no final step at t = 1, so
            // the object rests where the last frame placed it before EndEvent runs.
            if (Time.time >= endTime)
                break;

            var progress = GetScaleValue(Time.time, startTime, endTime);

            var nextPos = PointOnCubicBezier(pathArr, progress);
            // Only the first four points shape x and y, while z always comes from the last point
            // of the array.
            nextPos.z = pathArr[pathArr.Length - 1].z;

            moveObj.transform.position = nextPos;

            yield return null;
        }

        if (EndEvent != null)
        {
            EndEvent();
        }
    }

    public static Vector3[] GetRandomPath(Vector3 startPoint, Vector3 endPoint, int pointNum, float range)
    {
        // pointNum must be at least 2. The ends are the given points, and each inner point is a
        // random point within range of the origin, taking endPoint's z. With pointNum 4 the result
        // fits PointOnCubicBezier.
        var pathArr = new Vector3[pointNum];
        pathArr[0] = startPoint;
        pathArr[pointNum - 1] = endPoint;

        for (int i = 1; i < pointNum - 1; i++)
        {
            pathArr[i] = UnityEngine.Random.insideUnitCircle*range;
            pathArr[i].z = endPoint.z;
        }

        return pathArr;
    }

    public static string GetTexAssetUrl(string assetname)
    {
        // Builds a file URL to a bundle in the ios/SM folder beside the data folder, the same way
        // ShowMessage_Routine does for ios/Tips.
        return "file://" + Application.dataPath + "/../ios/SM/" + assetname + ".unity3d";
    }

    public static string GetSouAssetUrl(string assetname)
    {
        return "file://" + Application.dataPath + "/../ios/Sounds/" + assetname + ".unity3d";
    }

    public static MiniJSON2.JSON GetJsonInfo(string jsonStr)
    {
        return new MiniJSON2.JSON {serialized = jsonStr};
    }

    public static bool IsALive(MonsterOneSpawnCount mosc)
    {
        // Besides being active and not dead, the monster's current spawnCount must equal the one
        // recorded with the handle; a handle whose count no longer matches counts as not alive.
        return mosc != null && !mosc.mo.isDie && mosc.mo.gameObject.activeInHierarchy &&
               mosc.mo.spawnCount == mosc.spawnCount;
    }

    public static bool IsALive(ActionEffectSpawnCount aesc)
    {
        return aesc != null && aesc.ae.gameObject.activeInHierarchy &&
               aesc.ae.spawnCount == aesc.spawnCount;
    }

    public static void WriteTexture(Texture2D tex, string url)
    {
        // Encodes the texture as PNG, then creates or truncates the file at url.
        var vDataTex = tex.EncodeToPNG();

        using (FileStream _vWriteFileStream = new FileStream(url, FileMode.Create, FileAccess.Write))
        {
            _vWriteFileStream.Write(vDataTex, 0, vDataTex.Length);
            _vWriteFileStream.Close();
        }
    }

    /// <summary>
    /// 播放声音检测开关
    /// </summary>
    public static void PlaySound(AudioSource source)
    {
        // A missing key reads as 0, so sounds play by default.
        if (PlayerPrefs.GetInt("isSoundOff") == 0)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Lerps x and y of local position and scale over timeLimit seconds of scaled time, keeping the
    /// starting z values. On the first frame past the limit it snaps to the exact targets, z
    /// included.
    /// </summary>
    public static IEnumerator TransformAnimPlay(Transform tra, Vector3 targetPos, Vector3 targetScale, float timeLimit)
    {
        var startTime = Time.time;
        var endTime = startTime + timeLimit;

        var startPos = tra.localPosition;
        var startScale = tra.localScale;

        while (true)
        {
            if (Time.time >= endTime)
            {
                tra.localPosition = targetPos;
                tra.localScale = targetScale;
                break;
            }

            var progress = GetScaleValue(Time.time, startTime, endTime);

            var posX = Mathf.Lerp(startPos.x, targetPos.x, progress);
            var posY = Mathf.Lerp(startPos.y, targetPos.y, progress);

            var scaleX = Mathf.Lerp(startScale.x, targetScale.x, progress);
            var scaleY = Mathf.Lerp(startScale.y, targetScale.y, progress);

            tra.localPosition = new Vector3(posX, posY, startPos.z);
            tra.localScale = new Vector3(scaleX, scaleY, startScale.z);

            yield return null;
        }
    }

    public static void SetArrayPos(PackedSprite[] psArr, int showNum, float offset)
    {
        // Shows the first showNum sprites and hides the rest; psArr must hold at least showNum
        // entries.
        for (int i = 0; i < psArr.Length; i++)
        {
            var isShow = (i + 1 <= showNum);

            psArr[i].gameObject.SetActive(isShow);
        }

        // Centres the visible sprites around x = 0 with spacing offset and z = -0.02; for other
        // counts, positions are left unchanged. With four sprites and offset 1, the x values by
        // index are -0.5, -1.5, 0.5 and 1.5, so indices 1 and 3 are the outer pair.
        switch (showNum)
        {
            case 1:
                psArr[0].transform.localPosition = new Vector3(0, 0, -0.02f);
                break;

            case 2:
                psArr[0].transform.localPosition = new Vector3(-offset/2, 0, -0.02f);
                psArr[1].transform.localPosition = new Vector3(offset/2, 0, -0.02f);
                break;

            case 3:
                psArr[0].transform.localPosition = new Vector3(-offset, 0, -0.02f);
                psArr[1].transform.localPosition = new Vector3(0, 0, -0.02f);
                psArr[2].transform.localPosition = new Vector3(offset, 0, -0.02f);
                break;

            case 4:
                psArr[0].transform.localPosition = new Vector3(-offset/2, 0, -0.02f);
                psArr[1].transform.localPosition = new Vector3(-offset/2 - offset, 0, -0.02f);
                psArr[2].transform.localPosition = new Vector3(offset/2, 0, -0.02f);
                psArr[3].transform.localPosition = new Vector3(offset/2 + offset, 0, -0.02f);
                break;

            case 5:
                psArr[0].transform.localPosition = new Vector3(-offset*2, 0, -0.02f);
                psArr[1].transform.localPosition = new Vector3(-offset, 0, -0.02f);
                psArr[2].transform.localPosition = new Vector3(0, 0, -0.02f);
                psArr[3].transform.localPosition = new Vector3(offset, 0, -0.02f);
                psArr[4].transform.localPosition = new Vector3(offset*2, 0, -0.02f);
                break;
        }
    }

    public static bool CheckNetStatus()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static Vector2 GetNowLevelInfo()
    {
        // This default applies when every key is finished or skipped; it decodes to level 8,
        // sub-level 10.
        var levelAndSubLevel = 8010;

        foreach (var item in Data.levelStarInfo)
        {
            // Takes the first entry in enumeration order whose value is 0, skipping sub-level 11
            // and the key 1000.
            if (item.Value == 0 && item.Key%100 != 11 && item.Key != 1000)
            {
                levelAndSubLevel = item.Key;

                break;
            }
        }

        // The thousands give the level and the last two digits give the sub-level; for example,
        // 3005 gives (3, 5).
        var tempLevel = levelAndSubLevel/1000;
        var subLevel = levelAndSubLevel%100;

        return new Vector2(tempLevel, subLevel);
    }

    //
    //---->main camera
    //
    public static Vector3 GetSlideCameraPos(Vector3 sourcePos)
    {
        var newPos = sourcePos;

        try
        {
            // FindGameObjectWithTag throws when the tag is not defined, and the catch turns that
            // into returning sourcePos unchanged.
            var camObj = GameObject.FindGameObjectWithTag("SlideCamera");

            if (camObj != null)
            {
                // Uses the camera's position pushed 0.5 along z; sourcePos is used only when no
                // such camera is found.
                newPos = camObj.transform.position + new Vector3(0,0,0.5f);
            }
        }
        catch (Exception)
        {
            newPos = sourcePos;
        }

        return newPos;
    }

    public static Vector3 TwoDecimal(Vector3 v)
    {
        var vector3 = Vector3.zero;

        // The cast truncates toward zero rather than rounding, so 1.239 becomes 1.23 and -1.239
        // becomes -1.23.
        var temp = (int) (v.x*100);
        vector3.x = temp/100.0f;

        temp = (int) (v.y*100);
        vector3.y = temp/100.0f;

        temp = (int) (v.z*100);
        vector3.z = temp/100.0f;

        return vector3;
    }

    public static float TwoDecimal(float t)
    {
        var temp = (int) (t*100);

        var fValue = temp/100.0f;

        return fValue;
    }

    public static void CompressFileLZMA(string inFile, string outFile)
    {
    }

    // The 7-Zip SDK's layout: 5 property bytes, the unpacked length (8 bytes, little-endian), then the data.
    public static void DecompressFileLZMA(string inFile, string outFile)
    {
        using (var input = new FileStream(inFile, FileMode.Open))
        using (var output = new FileStream(outFile, FileMode.Create))
        {
            var reader = new BinaryReader(input);
            var coder = new SharpCompress.Compressors.LZMA.Decoder();
            // Once the five property bytes and the size are read, the stream sits at the data, so
            // its remaining length is passed as the compressed size.
            coder.SetDecoderProperties(reader.ReadBytes(5));
            long outSize = reader.ReadInt64();
            coder.Code(input, output, input.Length - input.Position, outSize, null);
        }
    }

    //获取 “hh:mm:ss”格式字符串
    public static string GetTimeClock(float sumSecond, bool isReturnHour = false)
    {
        // With isReturnHour true, 3725 seconds gives "01:02:05". With it false, the hours fold
        // into the minutes, giving "62:05". Each part is padded to two digits, and minutes above
        // 99 keep all their digits.
        var hour = (int) (sumSecond/3600);
        var minute = isReturnHour ? (int) ((sumSecond - hour*3600)/60) : (int) (sumSecond/60);

        var second = (int) (sumSecond%60);

        var numHour = string.Empty;
        if (isReturnHour)
        {
            numHour = hour < 10 ? "0" + hour : hour.ToString();
            numHour += ":";
        }

        var numMinute = minute < 10 ? "0" + minute : minute.ToString();
        var numSecond = second < 10 ? "0" + second : second.ToString();

        return numHour + numMinute + ":" + numSecond;
    }
}
