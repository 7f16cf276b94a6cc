/*
 * Fills a shared help window's title and description from localization keys and opens it. With
 * isPressType the window stays up only while the button is held and closes through its tweens on
 * release. Otherwise a click opens it, and OnPress does nothing.
 */
using UnityEngine;

public class ShowHelpWindowButton : MonoBehaviour
{
	public ShowHelpWindowInfo _Window;
	
	public string strTitle;
	public string strDescription;
	
	public bool isPressType;
	
	public void OnPress( bool _press )
	{
		if (!isPressType)
		{
			return;
		}

		if( _Window != null )
		{
			if (_press)
			{
				if( _Window.uiTitle != null )
				{
					_Window.uiTitle.text = Localization.instance.Get( strTitle );
				}

				if( _Window.uiDescription != null )
				{
					_Window.uiDescription.text = Localization.instance.Get( strDescription );
				}
				// Hidden first, so a close still playing stops and OnEnable plays the tweens again.
				_Window.gameObject.SetActive( false );
				_Window.gameObject.SetActive( true );
			}
			else
			{
				_Window.Close();
			}
		}
	}

	public void OnClick()
	{
		if( isPressType )
		{
			return;
        }

		if (_Window != null)
		{
			if (_Window.uiTitle != null)
			{
				_Window.uiTitle.text = Localization.instance.Get(strTitle);
			}

			if (_Window.uiDescription != null)
			{
				_Window.uiDescription.text = Localization.instance.Get(strDescription);
			}

			// If the window is already active, this does not rerun its OnEnable, so its tweens are
			// not replayed.
			_Window.gameObject.SetActive(true);
		}
	}
}
