// Stand-in for unity-webview's WebViewObject: no native view exists, so it keeps the URL and logs each load.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onLoaded;

	// The last URL passed to LoadURL, so a test can see what would have been shown.
	public string Url { get; private set; }

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		onLoaded = ld;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool v)
	{
	}

	public void LoadURL(string url)
	{
		Url = url;
		Debug.Log("WebView: " + url);
		if (onLoaded != null)
		{
			onLoaded(url);
		}
	}
}
