/*
 * Shows an announcement web view inside a panel. `SetAnnouncement` waits until `InitAnnouncement`
 * reports loading done and borrows its web view. `ShowAnnouncement` then places the view over the
 * area marked by `trLeftTop`. A click that raycasts onto "btn_CloseAnnouncement" hides both the
 * panel and the web view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Kogarasi.WebView;

public class Announcement : MonoBehaviour, Kogarasi.WebView.IWebViewCallback {

    WebViewBehavior webview;

    public static Announcement self;
    public Transform trLeftTop;

    RaycastHit hit;
    void Awake()
    {
        // Static reference used by `SetAnnouncement`, which has no instance of its own.
        self = this;
    }

    public static IEnumerator SetAnnouncement()
    {
        while (!InitAnnouncement.self.isAnnouncementLoadDone)
            yield return null;

        self.webview = InitAnnouncement.self.webview;

        self.ShowAnnouncement(true);
    }


    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit))
            {
                // The close button is matched by object name, so renaming it disables closing.
                if (hit.transform != null && hit.transform.name == "btn_CloseAnnouncement")
                {
                    MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"), 1);
                    ShowAnnouncement(false);
                }
            }
        }
    }

    public void ShowAnnouncement(bool b)
    {
        if (b)
        {
            StartCoroutine(ShowAnnouncement_Routine());
        }
        else
        {
            CloseThisPlane();           
        }
    }

	IEnumerator ShowAnnouncement_Routine()
	{
		// Waits until the panel's x position is at most 1 before showing.
		while (transform.position.x > 1)
		{
			yield return null;
		}

        iTween it = gameObject.GetComponent<iTween>();
        while (it != null)
		{
			yield return null;
		}
        
		gameObject.SetActive(true);

        Vector3 lefttop = Camera.main.WorldToScreenPoint(trLeftTop.position);
        int left = (int)lefttop.x;
        // Screen coordinates count y from the bottom while margins count from the top. With
        // Screen.height 720 and a point at y 620, top is 100.
        int top = (int)(Screen.height - lefttop.y);

        // The same left and top values serve as right and bottom margins, so the view is inset
        // equally on opposite sides.
        webview.SetMargins(left, top, left, top);		
        webview.SetVisibility(true);
    }

    public void CloseThisPlane()
    {
        gameObject.SetActive(false);        
        DisableWebView();
    }

    public void DisableWebView()
    {
        if (webview != null)
            webview.SetVisibility(false);
    }

    public void onLoadStart(string url)
    {
        Debug.Log("call onLoadStart : " + url);
    }

    public void onLoadFinish(string url)
    {
        Debug.Log("call onLoadFinish : " + url);
        // Each finished page load shows the panel again.
        ShowAnnouncement(true);
    }

    public void onLoadFail(string url)
    {
        Debug.Log("call onLoadFail : " + url);
    }

    void OnEnable()
    {
        // The panel's collider is active only while `Data.IsSigned` is false.
        gameObject.GetComponent<BoxCollider>().enabled = !Data.IsSigned;
    }
}
