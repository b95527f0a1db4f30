/*
 * Builds a user record from a JSON string with Id, Name, Sex, City, Distance, Vip and IconUrl
 * members, and exposes the fields as read-only properties. It turns the raw distance into a "KM"
 * string. It downloads the icon as a coroutine hosted on MomoMsgManager.self. Icons are cached
 * under StaticFunctions.photoUrl, using the last path segment of the URL as the file name, and a
 * cached file is loaded locally instead of being downloaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON2;
using System;

public class MomoUserInfo {

    public const string CACHE_FOLDER_NAME = "/PHOTO/";
    private string      _id;
    private string      _name;
    private string      _emojiName;
    private bool        _isWoman;
    private string      _city;
    private string      _distance;
    private bool        _isVip;
    private string      _iconUrl;
    /// <summary>
    /// Set when a load finishes, even if the load failed.
    /// </summary>
    public Texture2D    iconTex;
    private bool        isInvited;
    
    private Action<MomoUserInfo> DownloadEndCallBack;

    public MomoUserInfo(string jsonStr) {
        InitJsonInfo(jsonStr);
    }
    /// <summary>
    /// Builds a record without JSON: city stays null, VIP is false, the icon URL is empty so no
    /// download starts, and emojiName is the raw name, not passed through EmojiText.
    /// </summary>
    public MomoUserInfo(string id, string name, bool isWoman, string distance) {
        SetUserInfo(id, name, isWoman, distance, string.Empty);
    }
    public MomoUserInfo(string jsonStr, Action<MomoUserInfo> _DownloadEndCallBack) {
        InitJsonInfo(jsonStr);
        StartDownLoadIcon(_DownloadEndCallBack, true);
    }

    public string id {
        get {
            return _id;
        }
    }
    public string name {
        get {
            return _name;
        }
    }
    public string emojiName {
        get {
            return _emojiName;
        }
    }
    public bool isWoman {
        get {
            return _isWoman;
        }
    }
    public string city {
        get {
            return _city;
        }
    }
    public string distance {
        get {
            return _distance;
        }
    }
    public bool isVip {
        get {
            return _isVip;
        }
    }
    public string iconUrl {
        get {
            return _iconUrl;
        }
    }
    public bool IsInvited {
        get { return isInvited; }
        set { isInvited = value; }
    }

    private void SetUserInfo(string id, string name, bool isWoman, string distance, string url) {
        _id       = id;
        _name     = _emojiName = name;
        _isWoman  = isWoman;
        _distance = distance;
        _iconUrl  = url;
    }

    private void InitJsonInfo(string jsonStr) {
        JSON info = new JSON();
        info.serialized = jsonStr;
        _id = info.ToString("Id");
        SetName(info.ToString("Name"));
        // Sex "1" means woman and any other value means not; any Vip value other than "0" counts
        // as VIP.
        _isWoman = info.ToString("Sex") == "1";
        _city    = info.ToString("City");
        SetDistance(info);
        _isVip  = info.ToString("Vip") != "0";
        _iconUrl = info.ToString("IconUrl");
    }
    private void SetName(string name) {
        _name = name;
        _emojiName = EmojiText.GetEmojiStr(name);
    }
    /// <summary>
    /// The finally block always sets the distance. A raw "-1" becomes "0KM". If parsing fails, the
    /// raw string is kept. Otherwise the value is divided by 10, rounded up, and divided by 100;
    /// for example, 1234 becomes 124 and then "1.24KM".
    /// </summary>
    private void SetDistance(JSON jsonInfo) {
        float nowDistance = -1;
        try {
            nowDistance = jsonInfo.ToFloat("Distance");
        }
        catch {
            nowDistance = -1;
        }
        finally {
            string distanceStr = jsonInfo.ToString("Distance");
            if (distanceStr == "-1") {
                _distance = "0KM";
            }
            else {
                _distance = nowDistance == -1 ? distanceStr : Mathf.CeilToInt(nowDistance / 10) / 100f + "KM";
            }
        }
    }

    //***** 開始下載 Icon *****
    public void StartDownLoadIcon(Action<MomoUserInfo> _DownloadEndCallBack = null, bool isSave = true) {
        // With no icon URL, nothing starts and the callback never runs. A second call before the
        // first ends replaces the callback.
        if (!string.IsNullOrEmpty(iconUrl)) {
            DownloadEndCallBack = _DownloadEndCallBack;
            MomoMsgManager.self.StartCoroutine(DowloadIcon(isSave));
        }
    }
    private IEnumerator DowloadIcon(bool isSave) {
        if (!Directory.Exists(StaticFunctions.photoUrl)) {
            Directory.CreateDirectory(StaticFunctions.photoUrl);
        }
        // For "a/b/c.png" the name is "c.png"; a URL with no '/' uses the whole string as the
        // name.
        int subStartIndex = iconUrl.LastIndexOf('/');
        string iconName = iconUrl.Substring(subStartIndex + 1, iconUrl.Length - subStartIndex - 1);
        string iconPath = StaticFunctions.photoUrl + iconName;
        bool isExists = File.Exists(iconPath);
        string loadUrl = isExists ? ("file://" + iconPath) : iconUrl;
        using (WWW www = new WWW(loadUrl)) {
            yield return www;
            iconTex = www.texture;
            // On error the callback is skipped and nothing is cached.
            if (www.error != null) {
                DebugText.Log(www.error);
                yield break;
            }
            // The callback runs before the texture is written to the cache, and the write happens
            // only for network downloads.
            if (DownloadEndCallBack != null) {
                DownloadEndCallBack(this);
            }
            if (!isExists) {
                StaticFunctions.WriteTexture(iconTex, iconPath);
            }
            UnityEngine.Object.DestroyImmediate(www.texture);
        }
    }
}
