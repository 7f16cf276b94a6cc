using UnityEngine;

/// <summary>
/// The China account form: an ID and a password. Login asks the server for the ID, Register
/// binds the ID to this device's user; on 1 the game logs in with the ID as its account, any
/// other answer shows its popup (CN_LOGIN_n or CN_REGISTER_n) and the form stays.
/// </summary>
public class NewLoginForm : MonoBehaviour
{
	public UIInput m_uiID;
	public UIInput m_uiPassword;

	public void ShowWithInit()
	{
		m_uiID.text = string.Empty;
		m_uiPassword.text = string.Empty;
		gameObject.SetActive(true);
	}

	void Login()
	{
		LoginManager.Instance.FindChinaID(m_uiID.text, m_uiPassword.text, delegate(int _nResult) { OnAnswer("CN_LOGIN_", _nResult); });
	}

	void Register()
	{
		LoginManager.Instance.RegisterChinaID(m_uiID.text, m_uiPassword.text, delegate(int _nResult) { OnAnswer("CN_REGISTER_", _nResult); });
	}

	void OnAnswer(string _strCode, int _nResult)
	{
		if (_nResult != 1)
		{
			LoginManager.Instance.ShowErrorMessage(_strCode + _nResult);
			return;
		}
		gameObject.SetActive(false);
		LoginManager.Instance.AccountLogin(m_uiID.text, m_uiID.text);
	}
}
