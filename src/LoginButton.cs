/*
 * Starts an SNS or guest login on click, depending on m_bGuest. Without network, the SNS button is
 * disabled at start and its tween stopped. An SNS login while a guest account exists first shows
 * the OFFLINE_DELETE message, which deletes the guest and then logs in. The static isClick is set
 * before every login call.
 */
using UnityEngine;

public class LoginButton : MonoBehaviour
{
	public UILabel m_uiLoginInfo;

	public GameObject m_objProgress;

	public bool m_bGuest;

	public GameObject m_objButtons;

	private static bool isClick;

	private void Start()
	{
		if (!this.m_bGuest && Application.internetReachability == NetworkReachability.NotReachable)
		{
			UIButton button = base.GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = false;
				// Redraws the button right away in its disabled look.
				button.UpdateColor(false, true);
			}
			UITweener tweener = base.GetComponent<UITweener>();
			if (tweener != null)
			{
				tweener.enabled = false;
			}
		}
	}

	private void OnClick()
	{
		if (!this.m_bGuest)
		{
			if (!LoginManager.Instance.CheckGuest())
			{
				this.Login();
			}
			else
			{
				LoginManager.Instance.ShowErrorMessage("OFFLINE_DELETE", delegate
				{
					LoginManager.Instance.DeleteGuest();
					this.Login();
				}, null, null);
			}
		}
		else
		{
			LoginButton.isClick = true;
			LoginManager.Instance.GuestLogin();
		}
	}

	private void Login()
	{
		LoginButton.isClick = true;
		LoginManager.Instance.SNSLogin();
	}
}
