// Stand-in for the unity-webview plug-in's WebViewObject (a native web page over the game).
// Keeps the URL, bottom margin and visibility; nothing is rendered. A test plays the
// page's side with CallFromPage(msg), which reaches the callback the game gave Init.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	/// <summary>The most recently created web view (the one a test usually drives).</summary>
	public static WebViewObject Last { get; private set; }

	public string Url { get; private set; }
	public bool Visible { get; private set; }
	public int MarginBottom { get; private set; }

	Action<string> callback;

	void Awake()
	{
		Last = this;
	}

	public void Init(Action<string> cb)
	{
		callback = cb;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		MarginBottom = bottom;
	}

	public void LoadURL(string url)
	{
		Url = url;
	}

	public void SetVisibility(bool visibility)
	{
		Visible = visibility;
	}

	public void EvaluateJS(string js)
	{
	}

	/// <summary>Test side: the page sends a message to the game (as its script's Unity.call does).</summary>
	public void CallFromPage(string message)
	{
		if (callback != null)
			callback(message);
	}

	void OnDestroy()
	{
		Visible = false;
		if (Last == this)
			Last = null;
	}
}
