using UnityEngine;

/// <summary>
/// A message dialog: a title, a text and OK/Cancel buttons. Each button calls its delegate, if
/// there is one, and then closes the dialog.
/// </summary>
public class MyPopupDialog : MonoBehaviour
{
	public delegate void delegateDialogResult();

	public UILabel m_uiTitle;
	public UILabel m_uiText;
	public GameObject m_objOK;
	public GameObject m_objCancel;

	private string m_strText = string.Empty;
	private delegateDialogResult m_OK;
	private delegateDialogResult m_Cancel;

	/// <summary>
	/// Builds a plain dialog (labels and two buttons, no art) under the parent.
	/// </summary>
	public static MyPopupDialog Create(GameObject _parent)
	{
		GameObject _root = new GameObject("MyPopupDialog");
		if (_parent != null)
			_root.transform.parent = _parent.transform;
		MyPopupDialog _pop = _root.AddComponent<MyPopupDialog>();
		_pop.m_uiTitle = AddChild(_root, "Title").AddComponent<UILabel>();
		_pop.m_uiText = AddChild(_root, "Text").AddComponent<UILabel>();
		_pop.m_objOK = AddChild(_root, "OK");
		_pop.m_objOK.AddComponent<MyPopupDialogButton>().m_bOK = true;
		_pop.m_objOK.AddComponent<UILabel>().text = "OK";
		_pop.m_objCancel = AddChild(_root, "Cancel");
		_pop.m_objCancel.AddComponent<MyPopupDialogButton>();
		_pop.m_objCancel.AddComponent<UILabel>().text = "Cancel";
		return _pop;
	}

	static GameObject AddChild(GameObject _parent, string _name)
	{
		GameObject _child = new GameObject(_name);
		_child.transform.parent = _parent.transform;
		return _child;
	}

	public void InitDialog(Vector3 _size, string _title, string _text, delegateDialogResult _ok, delegateDialogResult _cancel)
	{
		m_strText = _text;
		m_uiTitle.text = _title;
		m_uiText.text = _text;
		m_OK = _ok;
		m_Cancel = _cancel;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Puts the values into the text's {0}, {1}, ... places. An empty array leaves the text as it is.
	/// </summary>
	public void SetPrefixes(string[] _prefixes)
	{
		if (_prefixes.Length > 0)
			m_uiText.text = string.Format(m_strText, _prefixes);
	}

	public void OnButton(bool _bOK)
	{
		delegateDialogResult _result = _bOK ? m_OK : m_Cancel;
		m_OK = null;
		m_Cancel = null;
		Destroy(gameObject);
		if (_result != null)
			_result();
	}
}
