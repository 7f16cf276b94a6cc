/*
 * Holds a help window's labels. When isAutoTween is set, it plays its child tweens forward on
 * enable and in reverse on Close. CloseEvent waits until every tween has disabled itself, then one
 * more frame, before hiding the object.
 */
using UnityEngine;
using System.Collections;

public class ShowHelpWindowInfo : MonoBehaviour
{
	public UILabel uiTitle;
	public UILabel uiDescription;

	public bool isAutoTween = false;
	
	// Start/End 시 Play될 Tween들
	private	UITweener[]	_tweens = null;
	
	void OnEnable()
	{
		StartTween ();
	}

	void ResetTween()
	{
		if (_tweens != null)
		{
			Debug.Log ("Tween is not null");
			foreach (UITweener _tween in _tweens)
			{
				_tween.Reset();
				_tween.enabled = false;
			}
		}
	}

	void StartTween ()
	{
		if (isAutoTween)
		{
			// Tweens are found once, on the first enable with isAutoTween, and reused after that.
			if(_tweens == null)	_tweens = GetComponentsInChildren<UITweener>();
			if (_tweens != null)
			{
				foreach (UITweener _tween in _tweens)
				{
					_tween.enabled = true;
					_tween.Play(true);
				}
			}
		}
	}

	public void Close ()
	{
		// Unity cannot start a coroutine on an inactive object, and the string form needs the
		// method name to stay CloseEvent.
		if( gameObject.activeSelf )
		{
			StartCoroutine ("CloseEvent");
		}
	}
	
	public IEnumerator CloseEvent ()
	{
		if (_tweens != null)
		{
			foreach (UITweener _tween in _tweens)
			{
				_tween.enabled = true;
				_tween.Play(false);
			}
			foreach (UITweener _tween in _tweens)
			{
				while (_tween.enabled)
				{
					yield return null;
				}
			}
		}

		yield return null;
		
		gameObject.SetActive( false );
	}
}
