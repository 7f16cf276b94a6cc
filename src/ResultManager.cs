using UnityEngine;

/// <summary>
/// The result screen: it moves to its next step when the server confirmed the game's end.
/// </summary>
public class ResultManager : MonoBehaviour
{
	private static ResultManager instance;
	public static ResultManager Instance { get { return instance; } }

	public int m_nStep;

	void Awake()
	{
		instance = this;
	}

	public void NextStep()
	{
		m_nStep++;
	}
}
