using UnityEngine;

/// <summary>
/// Race-mode game state: pause, game over, ad mode and replay recording.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public bool Pause;
	public bool m_bShowShootComment;
	public bool m_bAdMode;
	public bool m_bRecording_Start;
	public bool m_bGameOver;
	public bool m_bRecording;

	void Awake()
	{
		Instance = this;
	}

	public bool GetGameOverState()
	{
		return m_bGameOver;
	}

	public void Replay_StartRecording()
	{
		m_bRecording = true;
	}

	public void Replay_StopRecording()
	{
		m_bRecording = false;
	}
}
