/*
 * Sets up a map's start buttons from two special-map entries and opens the race or dungeon mode
 * popups. Init reads the entries at Index*2 and Index*2+1 and works out each one's remaining
 * plays. It uses these for the count sprites, the label text and the dungeon button state.
 * RaceMode and RaceModeClose tell MainMenu that a popup opened or closed, and while the race popup
 * is up, Escape closes it.
 */
using UnityEngine;

public class StartButtons : MonoBehaviour 
{
	public UIButton dungeonButton;	// 던전시작 버튼
	public UISprite midDungeonCount;	// 던전 남은 횟수 스프라이트
	public UISprite finDungeonCount;    // 던전 남은 횟수 스프라이트
    public UILabel dungeonLabel;        // 던전 텍스트 라벨
	
	public string dungeonEnter = "New_start_02";
	public string dungeonSoon = "New_start_04";
	
	public string countSpriteFormat;

	public GameObject RaceModePop;		// 레이스모드 선택 팝업
	public TanMapSelectPopup DungeonModePop;		// 던전모드 선택 팝업

	private int Index = -1;				// 던전 배열 인덱스
    private SpecialMapInfo mapInfoM;    // 맵 정보(남자)
    private SpecialMapInfo mapInfoF;    // 맵 정보(여자)
    private bool isRace = false;
	
	public void Init(int mapIndex)
	{
		Debug.Log ("Map Button Init");
        Index = mapIndex;
        
		// mapInfoM takes the even entry and mapInfoF the odd one; mapIndex 3 reads entries 6 and
		// 7.
		mapInfoM = MapManager.Instance.GetSpecialMap(Index * 2);
        mapInfoF = MapManager.Instance.GetSpecialMap(Index * 2 + 1);
        
		// -1 marks a missing entry, which keeps it apart from an exhausted one that gives 0 or
		// less.
		int remainCountM = -1;
        int remainCountF = -1;

        if (mapInfoM != null)
        {
            remainCountM = mapInfoM.LimitCount - mapInfoM.PlayCount;
        }

        if (mapInfoF != null)
        {
            remainCountF = mapInfoF.LimitCount - mapInfoF.PlayCount;
        }

		//남은 횟수에 따른 표시
		if( midDungeonCount != null)
		{
			if( remainCountM > 0)
			{
				// LimitCount 3 and PlayCount 1 give 2, formatted with "m" into countSpriteFormat;
				// at 0 or below the sprite hides.
				midDungeonCount.spriteName = string.Format(countSpriteFormat, "m", remainCountM);
				midDungeonCount.gameObject.SetActive(true);
			}
			else
			{
				midDungeonCount.gameObject.SetActive(false);
			}
		}
		
		//남은 횟수에 따른 표시
		if( finDungeonCount != null)
		{
			if( remainCountF > 0)
			{
				finDungeonCount.spriteName = string.Format(countSpriteFormat, "f", remainCountF);
				finDungeonCount.gameObject.SetActive(true);
			}
			else
			{
				finDungeonCount.gameObject.SetActive(false);
			}
		}
		
		//던전 들어가기 텍스트
		if( dungeonLabel != null )
		{
			// The coming-soon text needs both entries missing. One present entry, even with no
			// plays left, shows the enter text.
			if( remainCountM < 0 && remainCountF < 0)
			{
				dungeonLabel.text = Localization.instance.Get(dungeonSoon);
			}
			else
			{
				dungeonLabel.text = Localization.instance.Get(dungeonEnter);
			}
		}

		//남은 횟수에 따른 버튼 색상
		if( dungeonButton != null )
		{
			bool isOpen = MapManager.Instance.m_Maps[Index]._bOpen;

			if (isOpen)
			{
				// An open map disables the button only when neither entry has plays left; a closed
				// map disables it without a colour update.
				if (remainCountM <= 0 && remainCountF <= 0)
				{
					dungeonButton.enabled = false;
					dungeonButton.UpdateColor (false, true);
				}
				else
				{
					dungeonButton.enabled = true;
					dungeonButton.UpdateColor (true, false);
				}
			}
			else
			{
				dungeonButton.enabled = false;
			}
		}
	}

    void Update()
    {
        if (isRace)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                RaceModeClose();
            }
        }
    }

	public void RaceMode ( )
	{
		if (RaceModePop != null)
		{
			isRace = true;
			RaceModePop.SetActive (true);
			MainMenu.Instance.CheckPopup(true);
			Debug.LogError ("[dev]11");
		}
	}
	
	public void RaceModeClose()
	{
		if (RaceModePop != null)
		{
            isRace = false;
            RaceModePop.SetActive (false);

            if ( MainMenu.Instance != null)
            {
                MainMenu.Instance.CheckPopup(false);
            }
		}
	}
	
	public void DungeonMode ()
	{
		if (DungeonModePop != null)
		{
            DungeonModePop.ShowWithInit(Index, this);
        }
	}
}
