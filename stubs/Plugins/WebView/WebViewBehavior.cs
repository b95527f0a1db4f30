// Stands in for unity-webview-integration (Kogarasi.WebView): the page is loaded over HTTP through WWW and the result is reported to the callback.
using System.Collections;
using UnityEngine;

namespace Kogarasi.WebView
{
	public interface IWebViewCallback
	{
		void onLoadStart(string url);
		void onLoadFinish(string url);
		void onLoadFail(string url);
	}

	public class WebViewBehavior : MonoBehaviour
	{
		IWebViewCallback callback;
		bool visible;
		int marginLeft, marginTop, marginRight, marginBottom;

		public void setCallback(IWebViewCallback callback)
		{
			this.callback = callback;
		}

		public void SetMargins(int left, int top, int right, int bottom)
		{
			marginLeft = left;
			marginTop = top;
			marginRight = right;
			marginBottom = bottom;
		}

		public void SetVisibility(bool state)
		{
			visible = state;
		}

		public void LoadURL(string url)
		{
			StartCoroutine(Load(url));
		}

		IEnumerator Load(string url)
		{
			// Callers set the callback right after LoadURL, so the load starts on the next frame.
			yield return null;
			if (callback != null)
				callback.onLoadStart(url);
			WWW www = new WWW(url);
			yield return www;
			if (callback != null)
			{
				if (string.IsNullOrEmpty(www.error))
					callback.onLoadFinish(url);
				else
					callback.onLoadFail(url);
			}
			www.Dispose();
		}
	}
}
