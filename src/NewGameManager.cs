using UnityEngine;

/// <summary>
/// The shoot mode's game state: whether an ad is showing and whether the assassin popup is up
/// (no pause while it is).
/// </summary>
public class NewGameManager : MonoBehaviour
{
	private static NewGameManager instance;
	public static NewGameManager Instance { get { return instance; } }

	public bool m_bAdMode;
	public bool m_bAssassinePopupOn;

	void Awake()
	{
		instance = this;
	}
}
