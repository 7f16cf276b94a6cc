using UnityEngine;

/// <summary>
/// The in-game tutorial page: ResetTutorial shows it again, a tap closes it and calls back.
/// </summary>
public class MyTutorial : MonoBehaviour
{
	public delegate void TutorialCallback();

	public static bool isTutorial;

	private TutorialCallback m_callback;

	public void ResetTutorial(TutorialCallback _callback)
	{
		m_callback = _callback;
		isTutorial = true;
		gameObject.SetActive(true);
	}

	void OnClick()
	{
		isTutorial = false;
		gameObject.SetActive(false);

		TutorialCallback _callback = m_callback;
		m_callback = null;
		if(_callback != null)
			_callback();
	}
}
