/*
 * Draws one shop slot for the item at _ID in ItemManager's list and passes the slot's button
 * actions back to ItemManager. InitItem picks the visible buttons and labels from four cases:
 * owned and selected, owned but not selected, owned special skill, and not owned. It runs on every
 * enable and again after each purchase, use, replace or successful rewarded ad, so the slot shows
 * ItemManager's state after the call. The isShow flag blocks a second ad request while one is
 * pending.
 */
using UnityEngine;

public class MyItemShopInfo : MonoBehaviour
{
	public int _ID;
	public UISprite ItemIcon;
	public UILabel CountLabel;
	public UILabel PriceLabel;
	
	public UIButton m_objPurchase;
	public UIButton m_objPurchaseAD;
	public UIButton m_objUse;
	public UIButton m_objEquiped;
	
	private bool isShow = false;
	
	// Use this for initialization
	void OnEnable ()
	{
		InitItem ();
	}
	
	//-----------------------------------------------------------------------------
	/// <summary>
	/// 전체 리로드
	/// </summary>
	//-----------------------------------------------------------------------------'
	public void InitItem ()
	{
		// Without an ItemManager nothing is redrawn and the slot keeps its current state.
		if (ItemManager.Instance != null)
		{
			//구매된 아이템인 경우
			if (ItemManager.Instance.items [_ID].value > 0)
			{
				if (ItemIcon != null)
				{
					ItemIcon.color = new Color (1f, 1f, 1f, 1f);
				}
				
				//스패셜 아이템이 아닌경우
                if (ItemManager.Instance.items[_ID]._type != eItemType.SpecialSkill)
				{
					//선택된 경우
					if (ItemManager.Instance.SelectedCheck (_ID))
					{
						if (CountLabel != null)
						{
							// The label shows value minus one and hides when that is zero or less;
							// value 3 shows 2, while value 1 hides the label.
							if (ItemManager.Instance.items [_ID].value - 1 > 0)
							{
								CountLabel.text = (ItemManager.Instance.items [_ID].value - 1).ToString ();
								CountLabel.gameObject.SetActive (true);
                            }
							else
							{
								CountLabel.gameObject.SetActive (false);
							}
						}
						
						if (m_objPurchase != null)
						{
							m_objPurchase.gameObject.SetActive (false);
						}
						
						if (m_objPurchaseAD != null)
						{
							m_objPurchaseAD.gameObject.SetActive (false);
						}
						
						if (m_objUse != null)
						{
							m_objUse.gameObject.SetActive (false);
						}
						
						if (m_objEquiped != null)
						{
							m_objEquiped.gameObject.SetActive (true);
						}

						Debug.LogError ("Equipped[" + _ID + "]:" + ItemManager.Instance.items [_ID].value);
					}
					//선택되지 않은경우
					else
					{
						if (CountLabel != null)
						{
                            // This branch reads the _value field for the label text, not value.
                            CountLabel.text = ItemManager.Instance.items[_ID]._value.ToString();
							CountLabel.gameObject.SetActive (true);
						}

						if (m_objPurchase != null)
						{
							m_objPurchase.gameObject.SetActive (false);
						}
						
						if (m_objPurchaseAD != null)
						{
							m_objPurchaseAD.gameObject.SetActive (false);
						}

						if (m_objUse != null)
						{
							m_objUse.gameObject.SetActive (true);
						}

						if (m_objEquiped != null)
						{
							m_objEquiped.gameObject.SetActive (false);
						}
					}
				}
				//스패셜 아이템인경우(보조스킬)
				else
				{
					//버튼 이미지 변경 (사용->교체)
					ItemManager.Instance.SelectItem (_ID);

					// Special skills are passed to SelectItem on every redraw, before their counts
					// are drawn.
					if (CountLabel != null)
					{
						CountLabel.text = ItemManager.Instance.items [_ID].value.ToString ();
						CountLabel.gameObject.SetActive (true);
					}

					if (PriceLabel != null)
					{
                        PriceLabel.text = ItemManager.Instance.items[_ID]._price.ToString();
					}


					if (m_objPurchase != null)
					{
						m_objPurchase.gameObject.SetActive (true);

                        // Both purchase buttons stay visible but are disabled and recoloured once
                        // value reaches _MaxValue; with _MaxValue 5, value 5 disables them and
                        // value 4 enables them.
                        if (ItemManager.Instance.items[_ID].value >= ItemManager.Instance.items[_ID]._MaxValue)
						{
							m_objPurchase.isEnabled = false;
							m_objPurchase.UpdateColor (false, true);
						}
						else
						{
							m_objPurchase.isEnabled = true;
							m_objPurchase.UpdateColor (true, false);
						}
					}
					
					if (m_objPurchaseAD != null)
					{
						m_objPurchaseAD.gameObject.SetActive (true);
						
						if (ItemManager.Instance.items[_ID].value >= ItemManager.Instance.items[_ID]._MaxValue)
						{
							m_objPurchaseAD.isEnabled = false;
							m_objPurchaseAD.UpdateColor (false, true);
						}
						else
						{
							m_objPurchaseAD.isEnabled = true;
							m_objPurchaseAD.UpdateColor (true, false);
						}
					}
					
					if (m_objUse != null)
					{
						m_objUse.gameObject.SetActive (false);
					}
										
					if (m_objEquiped != null)
					{
						m_objEquiped.gameObject.SetActive (false);
					}
				}
			}
			//구매가 안된 경우
			else
			{
				if (CountLabel != null)
				{
                    CountLabel.text = ItemManager.Instance.items[_ID].value.ToString();
					CountLabel.gameObject.SetActive (false);
				}

				if (PriceLabel != null)
				{
                    PriceLabel.text = ItemManager.Instance.items[_ID]._price.ToString();
				}

				if (ItemIcon != null)
				{
					// Equal RGB channels below 1 dim the icon for unowned items; owned items reset
					// it to full white.
					ItemIcon.color = new Color (0.41960785f, 0.41960785f, 0.41960785f, 1f);
				}
				
				if (m_objPurchase != null)
				{
					m_objPurchase.gameObject.SetActive (true);
				}
				
				if (m_objPurchaseAD != null)
				{
					m_objPurchaseAD.gameObject.SetActive (true);
				}
				
				if (m_objUse != null)
				{
					m_objUse.gameObject.SetActive (false);
				}
				
				if (m_objEquiped != null)
				{
					m_objEquiped.gameObject.SetActive (false);
				}
			}
			
			//보스지력경우는 구매하기 버튼 자체가 없음
            if ((int)ItemManager.Instance.items[_ID]._type == 0)
			{
				// This check runs after every branch above, so for a type whose value is 0 it
				// hides the purchase button even where a branch has just shown it.
				if (m_objPurchase != null)
				{
					m_objPurchase.gameObject.SetActive (false);
				}
			}
		}
	}

	//-----------------------------------------------------------------------------
	/// <summary>
	/// 아이템 구매하기
	/// </summary>
	//-----------------------------------------------------------------------------
	public void PurchaseItem ()
	{
		if (ItemManager.Instance != null)
		{
			// InitItem runs even without an ItemManager, and then returns without changes.
			ItemManager.Instance.PurchaseItem (_ID);
		}

		InitItem ();
	}
	
	//-----------------------------------------------------------------------------
	/// <summary>
	/// 아이템 광고보고 획득하기
	/// </summary>
	//-----------------------------------------------------------------------------
	public void PurchaseItemWithAD ()
	{
		// The flag is set before each ad request and cleared in its callback, so taps while an ad
		// is pending only log.
		if (isShow )
		{
			Debug.LogError( "ad : isShow : true" );
			return;
		}
		
		
		// The ad source depends on _ID: 0 uses AdManager's Vungle call with 20, 1 uses
		// LoginManager's rewarded zone, and 2 uses AdManager's reward call with 1. Any other ID
		// only logs and leaves isShow unchanged.
		if ( _ID == 0 )
		{
			isShow = true;
			AdManager.GetInstance ().ShowAD_Vungle (20, (int nRet ) =>
			{
				Debug.LogError( "nRet:" + nRet );
				
				//정상적으로 보여진경우
				if (   nRet == 0 )
				{
					//선물 처리
					if (ItemManager.Instance != null)
					{
						// Only nRet 0 counts as success for this source. The item is granted and
						// the slot redrawn before the flag is cleared.
						ItemManager.Instance.PurchaseItemAD (_ID);
						InitItem ();
						
						isShow = false;
					}
				}
				else
				{
					isShow = false;
				}
			});
		}
		else if ( _ID == 1 )
		{
			isShow = true;
			LoginManager.Instance.ShowADwithReward( "rewardedVideoZone",
				( resultCode ) =>
				{
					Debug.LogError( "resultCode:" + resultCode );
					
					if ( resultCode == 2 )
					{
						if (ItemManager.Instance != null)
						{
							// For this source success is resultCode 2; any other code only clears
							// the flag.
							ItemManager.Instance.PurchaseItemAD (_ID);
							InitItem ();
							
							isShow = false;
						}
					}
					else
					{
						Debug.LogError( "resultCode:" + resultCode );
						isShow = false;
					}
					
				}
			);
		}
		//애드몹
		else if ( _ID == 2 )
		{
			isShow = true;
			AdManager.GetInstance ().ShowAD_Reward(1, (int nRet ) =>
			{
				Debug.LogError("애드몹 광고출력:gold double");
				// Unlike the Vungle path, this callback treats nRet 1 as success.
				if (   nRet == 1 )
				{
					//선물 처리
					if (ItemManager.Instance != null)
					{
						ItemManager.Instance.PurchaseItemAD (_ID);
						InitItem ();
						
						isShow = false;
					}
				}
				else
				{
					Debug.LogError("item:golddouble:admob:  fail:nRet:" + nRet.ToString () );
					isShow = false;
				}
			});
		}
		else
		{
			Debug.LogError("_ID error:" + _ID );
		}
	}

	//-----------------------------------------------------------------------------
	/// <summary>
	/// 아이템 사용
	/// </summary>
	//-----------------------------------------------------------------------------	
	public void UseItem ()
	{
		if (ItemManager.Instance != null)
		{
			// The redraw that follows shows whatever selection ItemManager now holds.
			ItemManager.Instance.SelectItem (_ID);
		}
		
		InitItem ();
	}
	
	//-----------------------------------------------------------------------------
	/// <summary>
	/// 아이템 교체(스패셜일경우)
	/// </summary>
	//-----------------------------------------------------------------------------
	public void ReplaceItem ()
	{
		if (ItemManager.Instance != null)
		{
			// ItemManager performs the swap itself; this slot only redraws afterwards.
			ItemManager.Instance.ReplaceItem(_ID);
		}
		
		InitItem ();
	}
}
