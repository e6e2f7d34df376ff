// Stand-in for UniWebView (the in-game web view plugin): compiles and keeps what it is told; nothing is shown. The game reaches it only on Android or iPhone. Not the real plugin.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
	None,
	Top,
	Left,
	Bottom,
	Right
}

public class UniWebView : MonoBehaviour
{
	public delegate bool ShouldCloseDelegate(UniWebView _webView);

	/// <summary>Asked when the user would close the view; true lets it close. No user closes it here.</summary>
#pragma warning disable 0067
	public event ShouldCloseDelegate OnShouldClose;
#pragma warning restore 0067

	private string m_url;

	public Rect Frame { get; set; }

	public string Url
	{
		get { return m_url; }
	}

	public void Load(string _url, bool _skipEncoding = false)
	{
		m_url = _url;
		Debug.Log("UniWebView (stand-in): load " + _url);
	}

	public void SetShowToolbar(bool _show, bool _animated = false, bool _onTop = true, bool _adjustInset = false)
	{
	}

	public bool Show(bool _fade = false, UniWebViewTransitionEdge _edge = UniWebViewTransitionEdge.None, float _duration = 0.4f, Action _completionHandler = null)
	{
		Debug.Log("UniWebView (stand-in): shown (nothing drawn) " + m_url);
		if (_completionHandler != null)
		{
			_completionHandler();
		}
		return true;
	}
}
