using UnityEngine;

/// <summary>
/// The home menu: knows whether a popup is open, starts the game scene once the server allows it,
/// opens the package shop and shows the promotion button while a promotion is left.
/// </summary>
public class MainMenu : MonoBehaviour
{
	private static MainMenu instance;
	public static MainMenu Instance { get { return instance; } }

	public bool m_bPopup;
	public string m_strGameScene;
	public GameObject m_objPromotionButton;
	public GameObject m_objPackageShop;

	void Awake()
	{
		instance = this;
	}

	public void CheckPopup(bool _bPopup)
	{
		m_bPopup = _bPopup;
	}

	public void GameStartComplete()
	{
		Application.LoadLevelAsync(m_strGameScene);
	}

	public void GameStartFailed()
	{
		m_bPopup = false;
	}

	public void PackageButton()
	{
		m_objPackageShop.SetActive(true);
	}

	public void CheckPromotionButton()
	{
		if (m_objPromotionButton != null)
			m_objPromotionButton.SetActive(LoginManager.Instance.m_Promotions.Exists(promotion => !promotion.isAvailible));
	}
}
