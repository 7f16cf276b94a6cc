using UnityEngine;

/// <summary>
/// The OK or Cancel button of a MyPopupDialog: a click goes to the dialog it belongs to.
/// </summary>
public class MyPopupDialogButton : MonoBehaviour
{
	public bool m_bOK;

	void OnClick()
	{
		MyPopupDialog _pop = transform.parent.GetComponent<MyPopupDialog>();
		if (_pop != null)
			_pop.OnButton(m_bOK);
	}
}
