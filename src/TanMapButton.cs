/*
 * Draws one stage button on a map list and decides which popup a tap opens. Index covers two
 * stages per map: Index/2 picks the entry in MapManager.m_Maps and Index%2 the variant, while
 * Index itself picks the entry in m_SpecialMaps. Start caches the UIButton, then sets the main,
 * count and stage sprites. ShowPopup opens the info popup for a playable stage, or the lock popup
 * with a reason code. A test login or a negative m_nLimitTanMap skips every lock check.
 */
using UnityEngine;

public class TanMapButton : MonoBehaviour 
{
    public int Index;

    public TanMapInfoPopup InfoPopup;
    public TanMapLockPopup LockPopup;
    public UISprite uiMainSprite;
    public UISprite uiCountSprite;
	public UISprite uiStageSprite;

    public string strLockStageFormat;
    public string strStageSpriteFormat;
    public string strCountNameFormat;
	public string strHeroSpriteName;
	public string strLegnedSpriteName;
    
    private UIButton _button;

    /// <summary>
    /// _button must be cached before ChangeMainSprite, because its gray path recolours the button.
    /// </summary>
    void Start()
    {
        if (_button == null)
        {
            _button = GetComponent<UIButton>();
        }

        ChangeMainSprite();
        ChangeCountSprite();
		ChangeStageSprite();
    }

    public void ShowPopup()
    {
        if (MapManager.Instance != null)
        {
            if (LoginManager.Instance.isTest || MapManager.Instance.m_nLimitTanMap < 0)
            {
                // Skipped while the info popup is already enabled, so repeated taps do not
                // reinitialise it.
                if (InfoPopup != null && !InfoPopup.isEnabled)
                {
                    InfoPopup.ShowWithInit(Index, null);
                }
            }
            else if (Index < MapManager.Instance.m_SpecialMaps.Count)
            {
                // The lock popup gets a reason code: 0 when the map is not open, 1 when
                // CheckLimitTan fails, and 2 when Index is past the special-map list.
                if (MapManager.Instance.CheckLimitTan())
                {
                    // Index 5 checks m_Maps[2], which it shares with Index 4.
                    if (MapManager.Instance.m_Maps[Index / 2]._bOpen)
                    {
                        if (InfoPopup != null && !InfoPopup.isEnabled)
                        {
                                InfoPopup.ShowWithInit(Index, null);
                            
                        }
                    }
                    else
                    {
                        if (LockPopup != null)
                        {
                            LockPopup.ShowWithInit(0, Index);
                        }
                    }
                }
                else
                {
                    if (LockPopup != null)
                    {
                        LockPopup.ShowWithInit(1, Index);
                    }
                }
            }
            else
            {
                if (LockPopup != null)
                {
                    LockPopup.ShowWithInit(2, Index);
                }
            }
        }
        
    }

    public void ChangeMainSprite()
    {
        if (uiMainSprite != null && MapManager.Instance != null)
        {
            if (LoginManager.Instance.isTest || MapManager.Instance.m_nLimitTanMap >= 0)
            {
                // Only non-test logins reach these lock checks. They match ShowPopup's three lock
                // cases and end early with the lock sprite.
                if ( LoginManager.Instance.isTest == false)
                {
                    if (Index >= MapManager.Instance.m_SpecialMaps.Count  ||  !MapManager.Instance.CheckLimitTan() || !MapManager.Instance.m_Maps[Index / 2]._bOpen)
                    {
                        // The lock format gets 1 for even indexes and 2 for odd ones.
                        uiMainSprite.spriteName = string.Format(strLockStageFormat, Index % 2 + 1);
                        return;
                    }
                }

                // Index 5 formats stage 3 with "_2"; Index 4 formats stage 3 with an empty suffix.
                uiMainSprite.spriteName = string.Format(strStageSpriteFormat, Index / 2 + 1, (Index % 2 == 0) ? string.Empty : "_2");

                // A stage beyond the special-map list has no plays left, as its info popup shows.
                if (Index < MapManager.Instance.m_SpecialMaps.Count && MapManager.Instance.m_SpecialMaps[Index].LimitCount - MapManager.Instance.m_SpecialMaps[Index].PlayCount > 0)
                {
                    uiMainSprite.color = Color.white;
                }
                else
                {
                    uiMainSprite.color = Color.gray;
                    
                    if (_button != null)
                    {
                        // Setting default, pressed and hover to gray keeps the button gray in
                        // every state.
                        _button.defaultColor = Color.gray;
                        _button.pressed = Color.gray;
                        _button.hover = Color.gray;
                        
                        _button.UpdateColor(true, false);
                    }
                }
            }
            else
            {
                    // This branch is reached only with a negative limit and no test login. The
                    // same sprite and colour rules apply, without any lock sprite.
                    uiMainSprite.spriteName = string.Format(strStageSpriteFormat, Index / 2 + 1, (Index % 2 == 0) ? string.Empty : "_2");

                    if (Index < MapManager.Instance.m_SpecialMaps.Count && MapManager.Instance.m_SpecialMaps[Index].LimitCount - MapManager.Instance.m_SpecialMaps[Index].PlayCount > 0)
                    {
                        uiMainSprite.color = Color.white;
                    }
                    else
                    {
                        uiMainSprite.color = Color.gray;

                        if (_button != null)
                        {
                            _button.defaultColor = Color.gray;
                            _button.pressed = Color.gray;
                            _button.hover = Color.gray;

                            _button.UpdateColor(true, false);
                        }
                    }
            }
        }
    }

    public void ChangeCountSprite()
    {
        if (MapManager.Instance != null)
        {
            int remainCount = 0;
            // The count sprite is shown only when the special-map entry exists and the sprite is
            // set; every other case hides it.
            if (MapManager.Instance.m_SpecialMaps.Count > Index)
            {
                remainCount = MapManager.Instance.m_SpecialMaps[Index].getRemainCount;

                if (uiCountSprite != null)
                {
                    uiCountSprite.gameObject.SetActive( true );
                    uiCountSprite.spriteName = string.Format( strCountNameFormat, remainCount );
                    return;
                }
            }
        }

        if (uiCountSprite != null)
        {
            uiCountSprite.gameObject.SetActive(false);
        }
	}
	
	public void ChangeStageSprite()
	{
		if (uiStageSprite != null)
		{
			// Maps 0 to 13, that is Index 0 to 27, never show the stage sprite. Later maps show
			// the hero sprite when a name is set.
			if( Index/2 < 14 )
			{
				uiStageSprite.gameObject.SetActive( false );
			}
			else
			{
				if( !string.IsNullOrEmpty(strHeroSpriteName) )
				{
					uiStageSprite.spriteName = strHeroSpriteName;
					uiStageSprite.gameObject.SetActive( true );
				}
				else
				{
					uiStageSprite.gameObject.SetActive( false );
				}
			}
		}
	}
}
