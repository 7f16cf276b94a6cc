using UnityEngine;

/// <summary>
/// The OK or Cancel button of a MyPopupDialog: a click goes to the dialog it belongs to.
/// </summary>
public class MyPopupDialogButton : MonoBehaviour
{
	public bool m_bOK;

	void OnClick()
	{
		transform.parent.GetComponent<MyPopupDialog>().OnButton(m_bOK);
	}
}
