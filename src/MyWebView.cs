/*
 * Hosts an in-game web view and maps messages from the page to close, quit or open-link actions.
 * ShowWebView creates a child WebViewObject, sizes it from the margin fields and loads Url.
 * CloseWebView saves or clears the "OnlyDay" preference from m_bOnlyDay, destroys the view and
 * hides this object. The static g_bWebView is true while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyWebView : MonoBehaviour
{
	public string Url = "http://";
	
	private WebViewObject webObject;
	private bool serverNotice = false;

	public int m_nMarginLeft;
	public int m_nMarginTop;
	public int m_nMarginRight;
	public int m_nMarginBottom;
	
	private bool m_bOnlyDay = true;
	
	static public bool g_bWebView = false;
	public bool ShowWebViewState
    {
		get
		{
			if (webObject != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

    void OnEnable()
    {
        g_bWebView = true;
    }

	void Update ()
    {
		// Escape closes a normal notice only after login; a server notice takes the quit path
		// instead.
		if (Input.GetKeyDown (KeyCode.Escape) )
		{
			if (!serverNotice)
			{
				if( LoginManager.isLogin )
				{
					CloseWebView ();
				}
			}
			else
			{
				QuitGame ();
			}
		}
	}
	
	public void ShowWebView(bool isServer = false)
	{
		serverNotice = isServer;

		gameObject.SetActive (true);
		webObject = new GameObject ("Webview_Notice").AddComponent<WebViewObject>();
		// Messages are matched exactly against the three commands. Any other message containing an
		// http or https address is opened outside the game.
		webObject.Init(msg => {
			Debug.Log(string.Format("CallFromJS[{0}] -> Received", msg) );
			
			if (msg.Equals ("/close"))
			{
				CloseWebView ();
			}
			else if (msg.Equals ("/day_close"))
			{
				OnlyOneDay();			
			}
			else if (msg.Equals ("/close_server") )
			{
				QuitGame();
			}	
			else if (msg.Contains("http://")  ||   msg.Contains("https://") )
			{
				Application.OpenURL(msg); 
			}
		});
		
		if (webObject != null)
		{
			webObject.transform.parent = transform;
			// Only the bottom margin scales with screen height over 640; m_nMarginBottom 50 on a
			// 1280-high screen gives 100.
			webObject.SetMargins (m_nMarginLeft, m_nMarginTop, m_nMarginRight, (int)(m_nMarginBottom * ( Screen.height / 640f )));
			webObject.LoadURL(Url);
			webObject.SetVisibility(true);
		}
		

		
		switch (Application.platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			// On macOS and iOS the injected script defines window.Unity.call. It passes a message
			// by briefly adding an iframe whose source is 'unity:' plus the message.
			webObject.EvaluateJS (
				"window.addEventListener('load', function() {" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tvar iframe = document.createElement('IFRAME');" +
				"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
				"\t\t\tdocument.documentElement.appendChild(iframe);" +
				"\t\t\tiframe.parentNode.removeChild(iframe);" +
				"\t\t\tiframe = null;" +
				"\t\t}" +
				"\t}}, false);");
			break;
		}
	}

	public void SetOnlyDay()
	{
		// m_bOnlyDay starts true, so an odd number of toggles makes CloseWebView delete the key
		// instead of setting it.
		m_bOnlyDay = !m_bOnlyDay;
		
		Debug.Log ("Webview Only Day set : " + m_bOnlyDay);
	}

	public void CloseWebView ()
	{
		// 하루 안보이기 체크시
		
		if( m_bOnlyDay )
		{
			PlayerPrefs.SetInt("OnlyDay",1);
			PlayerPrefs.Save();
		}
		else
		{
			PlayerPrefs.DeleteKey("OnlyDay");
			PlayerPrefs.Save();
		}

		if (webObject != null)
		{
			Destroy (webObject.gameObject);
			webObject = null;
		}

		gameObject.SetActive (false);
	}

	public void OnlyOneDay()
	{
		PlayerPrefs.SetInt("OnlyDay",1);
		PlayerPrefs.Save();

		// Setting the flag keeps CloseWebView from deleting the key just written.
		m_bOnlyDay = true;
		CloseWebView();
	}

	public void QuitGame()
	{
		LoginManager.isLogin = false;
		CloseWebView();
		LoginManager.Instance.Close ();
		LoginManager.Instance.QuitGame();
	}

	void OnDisable()
    {
        g_bWebView = false;
    }
}
