/*
 * Toggles replay recording. Each call flips GameManager's m_bRecording_Start flag and stops or
 * starts recording through GameManager. It also sets the mic sprite and the REC label to black
 * when idle or red while recording, using NGUI colour markup in the label text.
 */
using UnityEngine;

public class ReplayButton : MonoBehaviour {
	
	public UILabel txtStatus;
	public UISprite  spriteMic;
	
	
	public static bool g_bThread = false;
	
	public bool		isPause;
	
	
	public bool		isRecording;
	public bool		isMicrophoneEnabled;
	public bool		isAvailable;

	private float m_dwOriginTime = 1;

	#region 옛날 프로그램
	
	public void Recording(){
		if( GameManager.Instance.m_bRecording_Start )
		{
			GameManager.Instance.m_bRecording_Start = false;
			spriteMic.color = Color.black;
			txtStatus.text = "[000000]REC[-]";
			GameManager.Instance.Replay_StopRecording();
			
		}
		else
		{
			GameManager.Instance.m_bRecording_Start = true;
			spriteMic.color = Color.red;
			txtStatus.text = "[ff0000]REC[-]";
			GameManager.Instance.Replay_StartRecording();
		}
	}
	
	/// <summary>
	/// Pausing or resuming the app does nothing in this class.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			
		}
	}
	
	#endregion
	
}
