using UnityEngine;

/// <summary>
/// A popup described by data: its title and text keys (Localization).
/// SetInfo opens it as a dialog under the given parent.
/// </summary>
[System.Serializable]
public class MyPopupInfo
{
	public string TitleKey;
	public string TextKey;

	public MyPopupDialog SetInfo(GameObject _parent, MyPopupDialog.delegateDialogResult _ok, MyPopupDialog.delegateDialogResult _cancel)
	{
		MyPopupDialog _pop = MyPopupDialog.Create(_parent);
		_pop.InitDialog(Vector3.one, Localization.instance.Get(TitleKey), Localization.instance.Get(TextKey), _ok, _cancel);
		return _pop;
	}
}
