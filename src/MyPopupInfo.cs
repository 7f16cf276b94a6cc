using UnityEngine;

/// <summary>
/// A popup described by data: its title and text keys (Localization) and its window size.
/// SetInfo opens it as a dialog under the given parent.
/// </summary>
[System.Serializable]
public class MyPopupInfo
{
	public string TitleKey;
	public string TextKey;
	public Vector3 Size = new Vector3(500f, 270f, 1f);

	public MyPopupDialog SetInfo(GameObject _parent, MyPopupDialog.delegateDialogResult _ok, MyPopupDialog.delegateDialogResult _cancel)
	{
		MyPopupDialog _pop = MyPopupDialog.Create(_parent);
		_pop.InitDialog(Size, Localization.instance.Get(TitleKey), Localization.instance.Get(TextKey), _ok, _cancel);
		return _pop;
	}
}
