using UnityEngine;

public class MyLotteryList : MonoBehaviour
{
	public MyLottery[] m_Lottery;
	public GameObject m_Parent;
	public bool m_bFirstGame;

	private int m_LotteryIndex;
	void Start()
	{
		// A first-game list opened after the first game removes itself right away, while still
		// reporting to StartManager.
		if( m_bFirstGame && LoginManager.isFirst == false )
		{
			if( StartManager.Instance != null )
				StartManager.Instance.CheckPopup( "Lottery" );
			
			Destroy( gameObject );
		}
		else
		{
			CreateLottery();
		}
	}

	/// <summary>
	/// Creates the entry at m_LotteryIndex and advances it; Complete then creates the next one, or
	/// closes the list after the last entry.
	/// </summary>
	public void CreateLottery()
	{
		if( m_Lottery.Length > 0 && m_LotteryIndex < m_Lottery.Length )
		{
			if( m_bFirstGame == true )
			{
				// On a first game, every entry whose inventory slot (same index) already holds
				// equipment is skipped; with none left, the list closes.
				while( m_LotteryIndex < m_Lottery.Length && DataManager.Instance.MyEquipInventory[m_LotteryIndex].Equipments.Count > 0 )
				{
					++m_LotteryIndex;
				}
				if( m_LotteryIndex >= m_Lottery.Length )
				{
					Close();
					return;
				}
			}
			
			GameObject newLottery = NGUITools.AddChild( m_Parent, m_Lottery[m_LotteryIndex].gameObject );
			MyLottery lotteryCompo = newLottery.GetComponent<MyLottery>();
			if( lotteryCompo != null )
			{
				// The list passes itself in so the created lottery can call back through Complete.
				lotteryCompo.Init( -2, -1, null, this );
			}
		}
		
		++m_LotteryIndex;
	}
	
	public void Complete()
	{
		if( m_Lottery.Length > 0 && m_LotteryIndex < m_Lottery.Length )
		{
			CreateLottery();	
		}
		else
		{
			Close();
		}
	}
	
	public void Close()
	{
		if( m_bFirstGame == true && StartManager.Instance != null )
			StartManager.Instance.CheckPopup( "Lottery" );
		
		Destroy( gameObject );
	}
}
