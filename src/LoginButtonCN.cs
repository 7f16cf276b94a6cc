/*
 * On click, opens the assigned login form with ShowWithInit; nothing happens if none is set.
 */
using UnityEngine;

public class LoginButtonCN : MonoBehaviour
{
	public NewLoginForm loginForm;

	private void OnClick()
	{
		if (this.loginForm != null)
		{
			this.loginForm.ShowWithInit();
		}
	}
}
