using UnityEngine;
using System;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the full-screen ads, over the ads service.
/// </summary>
public class AdManager : MonoBehaviour
{
	private static AdManager instance;

	public const string AD_ZONE = "video";

	public static AdManager GetInstance()
	{
		if (instance == null)
			new GameObject("AdManager").AddComponent<AdManager>();
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows an ad and calls hideCallback once it is closed, or at once when none is ready.
	/// </summary>
	public void ShowAD(int nType, Action hideCallback)
	{
		ShowAD_Vungle(nType, nRet => { if (hideCallback != null) hideCallback(); });
	}

	/// <summary>
	/// Shows an ad; the callback gets 0 when it was watched to the end, -1 otherwise.
	/// </summary>
	public void ShowAD_Vungle(int _nPlacement, Action<int> _callback)
	{
		if (!IsReady())
		{
			_callback(-1);
			return;
		}
		ShowOptions options = new ShowOptions();
		options.resultCallback = result => _callback(result == ShowResult.Finished ? 0 : -1);
		Advertisement.Show(AD_ZONE, options);
	}

	// Unity Ads is started the way LoginManager starts it, if nothing has yet.
	bool IsReady()
	{
		if (!Advertisement.isInitialized && LoginManager.Instance != null)
			LoginManager.Instance.InitUnityAD();
		return Advertisement.IsReady(AD_ZONE);
	}

	/// <summary>
	/// Shows a rewarded ad; the callback gets 1 when it was watched to the end (the reward is due), 0 otherwise.
	/// </summary>
	public void ShowAD_Reward(int _nType, Action<int> _callback)
	{
		ShowAD_Vungle(_nType, nRet => _callback(nRet == 0 ? 1 : 0));
	}

	// The ads service shows no banner.
	public void ShowBannerAD()
	{
	}

	public void HideBannerAD()
	{
	}
}
