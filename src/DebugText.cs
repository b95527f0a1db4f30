/*
 * Collects log text through Log and LogWarning into a static queue, then writes at most one entry
 * per frame, timestamped, to NetInfo.txt under the persistent data path. Entries are encrypted
 * first when StaticFunctions.isConfigEncrypt is set. The most recent entries are also kept in
 * memory and drawn full-screen while the NetInfo toggle in OnGUI is on. The static isUse turns off
 * both logging and the overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;

public class DebugText : MonoBehaviour
{
    public static bool isUse = true;

    private static DebugText self;
    /// <summary>
    /// Static so callers can log through the static methods without holding the component; Update
    /// drains it.
    /// </summary>
    private static Queue<string> writeQueue = new Queue<string>();
    private static FileStream fs;
    private bool isShowDebugInfo;
    /// <summary>
    /// Keeps only one asynchronous file write in flight; WriteCallBack sets it back once the stream
    /// is closed.
    /// </summary>
    private bool isCanWrite = true;
    private string textPath = string.Empty;
    private List<string> debugStrList = new List<string>();
    private string showStr = string.Empty;

    private void Awake()
    {
        self = this;
    }
    private void Start()
    {
        DontDestroyOnLoad(this);
        textPath = Application.persistentDataPath + "/NetInfo.txt";
    }
    private void Update()
    {
        if (isCanWrite && writeQueue.Count > 0)
        {
            WriteStart(writeQueue.Dequeue());
        }
    }
    /// <summary>
    /// Picks a fixed User_id from the first one or two characters of deviceUniqueIdentifier,
    /// falling back to the last branch; the identifier must hold at least one character.
    /// </summary>
    public static void SetEditorUserID()
    {
        if (NetworkRoutine.info.deviceUniqueIdentifier[0] == '5' && NetworkRoutine.info.deviceUniqueIdentifier[1] == 'F')
        {
            NetworkRoutine.info.User_id = "G:987654321";
        }
        else if (NetworkRoutine.info.deviceUniqueIdentifier[0] == 'C' || NetworkRoutine.info.deviceUniqueIdentifier[0] == '0')
        {
            NetworkRoutine.info.User_id = "G:00000002";
        }
        else if (NetworkRoutine.info.deviceUniqueIdentifier[0] == 'A' && NetworkRoutine.info.deviceUniqueIdentifier[1] == 'B')
        {
            NetworkRoutine.info.User_id = "G:00000004";
        }
        else
        {
            NetworkRoutine.info.User_id = "G:00000001";
        }
    }
    private void OnGUI()
    {
        if (isUse)
        {
            isShowDebugInfo = GUI.Toggle(new Rect(0, Screen.height - 40, 60, 40), isShowDebugInfo, "NetInfo");
            if (isShowDebugInfo)
            {
                showStr = string.Empty;
                foreach (string s in debugStrList)
                {
                    showStr += s;
                }
                Rect textRect = new Rect(0, 0, Screen.width, Screen.height);
                GUI.Box(textRect, string.Empty);
                GUI.Label(textRect, showStr);
            }
        }
    }
    public static void Log(string str)
    {
        if (isUse)
        {
            writeQueue.Enqueue(str);
        }
    }
    public static void LogWarning(string str)
    {
        if (isUse)
        {
            writeQueue.Enqueue(str);
        }
    }
    private void WriteStart(string str)
    {
        try
        {
            isCanWrite = false;
            str = System.DateTime.Now + " " + str + "\n\n";
            // Caps the overlay history at 21 entries: at 21 the oldest is dropped before the new
            // one is added.
            if (debugStrList.Count > 20)
            {
                debugStrList.RemoveAt(0);
            }
            debugStrList.Add(str);
            if (StaticFunctions.isConfigEncrypt)
            {
                str = StaticFunctions.Encrypt(str);
            }
            // The first write of a run opens with OpenOrCreate; fs stays set afterwards, so every
            // later write uses Append.
            FileMode mode = fs == null ? FileMode.OpenOrCreate : FileMode.Append;
            fs = new FileStream(textPath, mode);
            byte[] info = System.Text.Encoding.UTF8.GetBytes(str);
            fs.BeginWrite(info, 0, info.Length, new System.AsyncCallback(WriteCallBack), self);
        }
        catch (System.Exception ex)
        {
            if (fs != null)
            {
                fs.Close();
            }
            Debug.Log(ex.ToString());
        }
    }
    /// <summary>
    /// Runs when the asynchronous write finishes, possibly off the main thread; it re-enables
    /// Update's next dequeue.
    /// </summary>
    private void WriteCallBack(System.IAsyncResult ar)
    {
        fs.EndWrite(ar);
        fs.Close();
        isCanWrite = true;
    }
}
