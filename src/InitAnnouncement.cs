/*
 * Loads an announcement page into a hidden web view at start and sets a flag when the load
 * finishes; the static self points to the most recently awakened instance.
 */
using UnityEngine;
using System.Collections;
using Kogarasi.WebView;

public class InitAnnouncement : MonoBehaviour, IWebViewCallback {
	public static InitAnnouncement self;
	public WebViewBehavior webview;
	private string url = "http://announcements.example/android-activities/";
	
	public bool isAnnouncementLoadDone = false;	
	
	void Awake()
	{
		self  = this;
	}

	// Use this for initialization
	IEnumerator Start () {		
		webview = gameObject.GetComponent<WebViewBehavior>();
		webview.SetVisibility(false);
		// A random query number from 1 to 9999998 makes each request URL differ.
		webview.LoadURL(url + "?p=" + Random.Range(1, 9999999));
		webview.setCallback(this);
		yield return null;
	}
		
	public void onLoadStart(string url) {
		Debug.Log("call onLoadStart : " + url);
	}

	public void onLoadFinish(string url) {
		Debug.Log("call onLoadFinish : " + url);
		webview.SetVisibility(false);
		isAnnouncementLoadDone = true;		
	}

	public void onLoadFail(string url) {
		Debug.Log("call onLoadFail : " + url);
	}				
}
