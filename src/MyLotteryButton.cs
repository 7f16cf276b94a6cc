/*
 * Drives one card-shop button: it shows how many cards of its type the player holds, or the
 * diamond price when none are held, and enables the purchase or lottery button to match. A click
 * checks the diamond balance through CashManager, opens a confirmation dialog and tells the parent
 * menu a popup is showing. Confirming sends a card purchase through LoginManager; its callback
 * spends the diamonds locally, credits the cards and refreshes the display. Check runs on every
 * enable and after each successful purchase.
 */
using UnityEngine;

public class MyLotteryButton : MonoBehaviour
{
	/// <summary>
	/// Values are cast to ushort for BuyCard and to int for EarnCard and GetCardPrice, so
	/// declaration order is the numeric code used; reordering changes which card is requested.
	/// </summary>
	public enum eCardType
	{
		RandomCard,
		BodyCard,
		WingCard,
		OptionCard,
		
		RandomCardA,
		BodyCardA,
		WingCardA,
		OptionCardA
	};
	public eCardType eType;
	
	public UIButton uiPurchaseButton;
	public UIButton uiLotteryButton;
	
	public UISprite uiSprite;
	public string NormalSprite;
	public string ButtonSprite;
	
	public UILabel uiButtonLabel;
	public string NormalText;
	public string ButtonText;
	
	public UILabel checktimeLabel;
	public UISprite freeImage;
	public UISprite cardImage;
	public UIButton buttonFree;
	
	public int m_nFreeAD;
	public GameObject m_objEffect;
	public UILabel uiCountLabel;
	
	public string m_strCardName = string.Empty;
	public UILabel priceLabel;
	public int m_nCount = 1;
	public int m_nPrice = 5;
	
	/// <summary>
	/// Stays -1 until Check reads a count for eType, which it only does when uiCountLabel is set.
	/// </summary>
	private int _CardCount = -1;
	
	void OnEnable()
	{
		Check();
	}

	private myLotteryMenu menu;
	/// <summary>
	/// Popup and ClosePopup do nothing when the parent has no myLotteryMenu.
	/// </summary>
	void Start()
	{
		menu = transform.parent.GetComponent<myLotteryMenu>();
	}

	void Popup()
	{
		if( menu != null )
			menu.Popup( true );
	}
	
	void ClosePopup()
	{
		if( menu != null )
			menu.Popup( false );
	}
	
	void OnClick()
	{
		// Without CashManager, or when CheckDiamond rejects m_nPrice, the click does nothing and
		// no dialog opens.
		if( CashManager.Instance != null && CashManager.Instance.CheckDiamond( m_nPrice ) == true)
		{
			Popup ();
			
			CashManager.Instance.ShowPopup( "PURCHASE_CARD"
				, new string[] { m_nPrice.ToString (), Localization.instance.Get( m_strCardName ), m_nCount.ToString () }
				, new MyPopupDialog.delegateDialogResult( OnPurchaseOk )
				, new MyPopupDialog.delegateDialogResult( PurchaseCancel ) );
		}
	}
	
	public void OnPurchaseOk()
	{
		MyAndroidBackKey.isInactive = true;
		
		if( LoginManager.Instance != null )
		{
			// The value sent with BuyCard is derived from GameDiamond minus m_nPrice before any
			// local deduction; the local balance only drops later, in Result.
			ushort nRuby = LoginManager.Instance.setRubyCount( MyUtils.ChangeSHORT( CashManager.GameDiamond - m_nPrice ) );
			
			// 비용차감 + 카드 구매
			LoginManager.Instance.BuyCard( (ushort)eType, nRuby, new LoginManager.ReceiveCallback( Result ) );
		}
		
		// Runs without waiting for the server reply, and also when LoginManager is missing and no
		// purchase was sent.
		ClosePopup();
	}
	
	public void PurchaseCancel() 
	{
		MyAndroidBackKey.isInactive = true;
		ClosePopup();
	}
	
	public void Result()
	{
		
		// Cards are credited and the display refreshed only when SpendDiamond returns true;
		// otherwise the button keeps its current state.
		if( CashManager.Instance.SpendDiamond( m_nPrice ) == true )
		{
			CashManager.Instance.EarnCard( (int)eType, m_nCount );
			Check();
		}
	}
	
	/// <summary>
	/// Three display states: cards held (count shown, lottery enabled, purchase disabled); none
	/// held with m_nFreeAD from 5 to 8 (count shown, both disabled); none held otherwise (price
	/// shown, purchase enabled).
	/// </summary>
	public void Check()
	{
		if( uiCountLabel != null )
		{
			if( eType == eCardType.RandomCard )
				_CardCount = CashManager.RandomCard;
			else if( eType == eCardType.BodyCard )
				_CardCount = CashManager.BodyCard;
			else if( eType == eCardType.WingCard )
				_CardCount = CashManager.WingCard;
			else if( eType == eCardType.OptionCard )
				_CardCount = CashManager.OptionCard;
			else if( eType == eCardType.RandomCardA )
				_CardCount = CashManager.RandomCardA;
			else if( eType == eCardType.BodyCardA )
				_CardCount = CashManager.BodyCardA;
			else if( eType == eCardType.WingCardA )
				_CardCount = CashManager.WingCardA;
			else if( eType == eCardType.OptionCardA )
				_CardCount = CashManager.OptionCardA;
			
			// With no cards, the price is refreshed from the server before being displayed.
			if( _CardCount <= 0 )
			{
				// 보유한 카드가 없다면
				if( LoginManager.Instance != null )
				{
					short nPrice = LoginManager.Instance.GetCardPrice( (int)eType );
					if( nPrice != 0 )
					{
						// 추첨 가격
						int temp_nPrice = LoginManager.Instance.getRubyCount((ushort)nPrice);
						
						// 서버에 추첨 가격 값이 우상하고, 그게 30보다 클수 없으니 값이 정상일때만 적용한다.
						if( temp_nPrice > 0 && temp_nPrice <= 30 )
							m_nPrice = temp_nPrice;
					}
					
				}
					
				// Inclusive range; in it no card can be bought or drawn, though the effect object
				// is shown.
				if( m_nFreeAD >= 5 && m_nFreeAD <= 8 )
				{
					if( freeImage != null )
						freeImage.gameObject.SetActive( false );
						
					if( checktimeLabel != null )
						checktimeLabel.gameObject.SetActive( false );
						
					uiCountLabel.text = _CardCount.ToString();
					uiCountLabel.gameObject.SetActive( true );
					
					if( uiSprite != null )
						uiSprite.spriteName = Localization.instance.Get( NormalSprite );
					
					if( uiButtonLabel != null )
						uiButtonLabel.text = Localization.instance.Get( NormalText );
					
					if( m_objEffect != null )
						m_objEffect.SetActive( true );
				
					if( uiPurchaseButton != null)
					{
						uiPurchaseButton.isEnabled = false;
						uiPurchaseButton.UpdateColor(false, true);
					}

					if( uiLotteryButton != null)
					{
						uiLotteryButton.isEnabled = false;
						uiLotteryButton.UpdateColor(false, true);
					}
				}
				else
				{
					if( freeImage != null )
						freeImage.gameObject.SetActive( false );
						
					if( checktimeLabel != null )
						checktimeLabel.gameObject.SetActive( false );
					
					// This branch alone shows the price rather than the card count, e.g. "5" with
					// the default m_nPrice.
					uiCountLabel.text = m_nPrice.ToString();
					uiCountLabel.gameObject.SetActive( true );
					
					if( uiSprite != null )
						uiSprite.spriteName = Localization.instance.Get( ButtonSprite );
					
					if( uiButtonLabel != null )
						uiButtonLabel.text = Localization.instance.Get( ButtonText );
					
					uiSprite.gameObject.SetActive(true);
					uiButtonLabel.gameObject.SetActive(true);
					
					if( m_objEffect != null )
						m_objEffect.SetActive( false );
					
					if( uiPurchaseButton != null)
					{
						uiPurchaseButton.isEnabled = true;
						uiPurchaseButton.UpdateColor(true, false);
					}
					
					if( uiLotteryButton != null)
					{
						uiLotteryButton.isEnabled = false;
						uiLotteryButton.UpdateColor(false, true);
					}
				}
			}
			else
			{
				// At least one card held: drawing is allowed and buying more is disabled.
				if( freeImage != null )
					freeImage.gameObject.SetActive( false );
					
				if( checktimeLabel != null )
					checktimeLabel.gameObject.SetActive( false );
					
				uiCountLabel.text = _CardCount.ToString();
				uiCountLabel.gameObject.SetActive( true );
				
				
				if( uiSprite != null )
					uiSprite.spriteName = Localization.instance.Get( NormalSprite );
				
				if( uiButtonLabel != null )
					uiButtonLabel.text = Localization.instance.Get( NormalText );
				
				if( m_objEffect != null )
					m_objEffect.SetActive( true );
			
				if( uiPurchaseButton != null)
				{
					uiPurchaseButton.isEnabled = false;
					uiPurchaseButton.UpdateColor(false, true);
				}
					
				if( uiLotteryButton != null)
				{
					uiLotteryButton.isEnabled = true;
					uiLotteryButton.UpdateColor(true, false);
				}
			}
		}
	}
}
