/*
 * Runs the in-game pause panel for two modes chosen by isShmup: the racing mode checks GameManager
 * and the crash flag, and the shooter mode checks NewGameManager. Pausing sets Time.timeScale to
 * 0. Resuming hides the panel and plays a countdown, and only CountEnd restores the time scale and
 * resets the countdown tweens. Going home runs through GoMainMenu, which may first play an ad
 * based on counters kept in PlayerPrefs, then reports the give-up and loads m_strMainName after
 * clearing state.
 */
using UnityEngine;
using System;

public class PauseButton : MonoBehaviour {
	public bool isShmup;
	
	public GameObject m_objPause;
	public GameObject m_objCounter;
	public GameObject m_objShootComment;

	public MyTutorial m_myTutorial;
	[HideInInspector]
	public bool isDontShow;

	public string m_strTutorName = "gameTutor";
	public string m_strMainName = "Scene_home";

	private bool m_bReady;
	private bool m_bHome;
	[HideInInspector]
	public bool isPause;

	/// <summary>
	/// Holds the time scale saved at pause in racing mode, which CountEnd writes back; it starts at
	/// 1.
	/// </summary>
	private float m_dwOriginTime = 1;
	private string m_strTitleName = "Scene_title";

	public static bool g_bThread = false;
	public void GamePause() {
		Debug.LogError("isDontShow : " + isDontShow + " isPause:" + isPause);
		Debug.LogError("isShmup : " + isShmup);
		if(!isShmup)
			Debug.LogError("Pause : " + GameManager.Instance.Pause + " g_bCrash:" + Ani_Player.g_bCrash);
		// isPause blocks a second pause while the panel or the countdown is up; GameResume, the
		// tutorial callback and the blocked branches below clear it.
		if(isDontShow || isPause) {
			return;
		}
		
		if(!isShmup) {
			if(!GameManager.Instance.Pause) {
				// A crash in progress blocks the pause and leaves time running.
				if(!Ani_Player.g_bCrash) {
					isPause = true;
					GameManager.Instance.Pause = true;
					m_objPause.SetActive(true);
					// The scale is saved before it is zeroed, so a race running slower or faster
					// than normal resumes at the same rate.
					m_dwOriginTime = Time.timeScale;
					Time.timeScale = 0.0f;
					Debug.LogError("Pause! Time Scale : " + m_dwOriginTime + " -> 0");
				}
				else {
					isPause = false;
				}
			}
		}
		else {
			// The shooter mode saves no old scale; CountEnd always resumes it at 1.0.
			if(!NewGameManager.Instance.m_bAssassinePopupOn) {
				m_objPause.SetActive(true);
				Time.timeScale = 0.0f;
				isPause = true;
			}
			else
				isPause = false;
		}
	}

	public void GameResume() {
		if(!isPause)
			return;
		
		// Time stays frozen here: ShowCount only starts the countdown tweens, and the game runs
		// again only when CountEnd sets the time scale.
		isPause = false;
		if(!isShmup) {
			if(GameManager.Instance.Pause) {
				if(g_bThread) { g_bThread = false; }
				
				m_objPause.SetActive(false);
				ShowCount();
			}
		}
		else {
			if(g_bThread) { g_bThread = false; }
			
			m_objPause.SetActive(false);
			ShowCount();
		}
	}
	
	public void ReviewTutorial() {
		if(m_myTutorial != null) {
			if(m_objPause != null) {
				m_objPause.SetActive(false);
			}
			
			// The callback clears isPause and starts the countdown with m_bShowShootComment set.
			m_myTutorial.ResetTutorial(delegate() {	isPause = false; ShowCountwithComment();});
		}
	}

	private void GameReStart() {
		// m_bReady lets the restart run once, so repeated taps don't start several scene loads.
		if( !m_bReady ) {
			m_bReady = true;
			
			if(g_bThread) { g_bThread = false; }
			
			GlobalDefine.GameInit();
			
			StartManager.g_bReady = true;
			
			// Collecting garbage first drops managed references, so UnloadUnusedAssets can release
			// more of the current match's assets before the async load.
			System.GC.Collect();
			
			Resources.UnloadUnusedAssets();
			
			if(LoginManager.Instance != null) {
				Application.LoadLevelAsync(m_strMainName);
			}
			else {
				Application.LoadLevelAsync(m_strMainName);
			}
		}
	}

	private void GoMainMenu() {
		// m_bHome makes repeated taps count, show the ad and give up only once.
		if( !m_bHome ) {
			m_bHome = true;
			int nGameCount = 0;
			bool bAdPlayFlag = false;
			
			if(isShmup) {
				// Example: a stored Tan count of 2 becomes 3, meets the threshold, is saved back
				// as 0 and sets ShowAdMob_Tan to 1; a stored 0 just becomes 1.
				nGameCount = PlayerPrefs.GetInt("GameCountForAD_Tan", 0);
				nGameCount += 1;
				if(nGameCount >= 3) {
					Debug.LogError("Pause AD Count : " + nGameCount + " ShowAdMob_Tan:1");
					nGameCount = 0;
					PlayerPrefs.SetInt("ShowAdMob_Tan", 1);
					PlayerPrefs.Save();	
					bAdPlayFlag = true;
				}
				else
					Debug.LogError("Pause AD Count : " + nGameCount + " ShowAdMob_Tan:0");
				
				PlayerPrefs.SetInt("GameCountForAD_Tan", nGameCount);
				PlayerPrefs.Save();
			}
			else {
				// The race counter is read but not raised here, so the ad fires when the stored
				// value is already 2 or more.
				nGameCount = PlayerPrefs.GetInt("GameCountForAD_Race", 0);
				if(nGameCount >= 2) {
					Debug.LogError("Pause AD Count : " + nGameCount + " ShowAdMob_Race:1");
					nGameCount = 0;
					PlayerPrefs.SetInt("ShowAdMob_Race", 1);
					PlayerPrefs.Save();	
					bAdPlayFlag = true;
				}
				else
					Debug.LogError("Pause AD Count : " + nGameCount + " ShowAdMob_Race:0");
				
				PlayerPrefs.SetInt("GameCountForAD_Race", nGameCount);
				PlayerPrefs.Save();
			}
			
			// A pending ShowRAD request takes priority: only the Vungle ad plays. A ShowAdMob flag
			// set above then stays 1, because only the AdMob callback clears it.
			int nShowRAD = PlayerPrefs.GetInt("ShowRAD", 0);	//r AD
			if(nShowRAD == 1) {
				PlayerPrefs.SetInt("ShowRAD", 0);
				PlayerPrefs.Save();
				
				// The give-up continues whether the ad succeeded or not; nRet only changes the log
				// line.
				AdManager.GetInstance().ShowAD_Vungle(31, delegate(int nRet) {
					if(nRet == 0)
						Debug.LogError("Tan부활- vungle 광고를 보여 준다:fail:nRet:" + nRet.ToString());
					else
						Debug.LogError("Tan부활- vungle 광고를 보여 준다:success:nRet:" + nRet.ToString());
					
					m_bHome = true;
					if(g_bThread) { g_bThread = false; }
					
					if(!isShmup) {
						if(MapManager.Instance != null) {
							for(int i = 0; i < MapManager.Instance.m_bBossState.Length; i++) { // <- 리플레이 기능 삽입시 맵을 다시 선택해야 하기 때문에 필수.
								MapManager.Instance.m_bBossState[i] = false;
							}
						}
						
						// MoveScene is passed as the callback of GiveUpGame rather than called
						// directly.
						LoginManager.Instance.GiveUpGame(MoveScene);
					}
					else {
						// The shoot mode sent with the give-up is the selected special-skill
						// item's value cast to ushort. It is 0 when no such item or no ItemManager
						// exists.
						ushort sShootMode = 0;
						if(ItemManager.Instance != null) {
							EffectItem sSpecialSkillItem = ItemManager.Instance.SelectedItem.Find(a => a._type == eItemType.SpecialSkill);
							if(sSpecialSkillItem != null) {
								sShootMode = (ushort)sSpecialSkillItem.value;
							}
						}
						
						LoginManager.Instance.ShmupGameGiveUp(sShootMode, () => MoveScene());	
					}
				});
			}
			else if(bAdPlayFlag) {
				// The loading overlay stays visible while the AdMob ad plays, and the ad's
				// callback hides it again.
				if(LoginManager.Instance.m_objLoading != null) {
					LoginManager.Instance.m_objLoading.SetActive(true);	
				}
				
				LoginManager.Instance.ShowAD(0, () => {
					Debug.LogError("애드몹 광고출력 fihish");
					if(isShmup) {
						// Clearing both the flag and the counter starts the next ad cycle from
						// zero.
						PlayerPrefs.SetInt("ShowAdMob_Tan", 0);
						PlayerPrefs.SetInt("GameCountForAD_Tan", 0);
						PlayerPrefs.Save();
					}
					else {
						PlayerPrefs.SetInt("ShowAdMob_Race", 0);
						PlayerPrefs.SetInt("GameCountForAD_Race", 0);
						PlayerPrefs.Save();	
					}
					
					if(LoginManager.Instance.m_objLoading != null) {
						LoginManager.Instance.m_objLoading.SetActive(false);	
					}
					
					m_bHome = true;
					if(g_bThread) { g_bThread = false; }
					
					if(!isShmup) {
						if(MapManager.Instance != null) {
							for(int i = 0; i < MapManager.Instance.m_bBossState.Length; i++) { // <- 리플레이 기능 삽입시 맵을 다시 선택해야 하기 때문에 필수.
								MapManager.Instance.m_bBossState[i] = false;
							}
						}
						
						LoginManager.Instance.GiveUpGame(MoveScene);
					}
					else {
						ushort sShootMode = 0;
						if(ItemManager.Instance != null) {
							EffectItem sSpecialSkillItem = ItemManager.Instance.SelectedItem.Find(a => a._type == eItemType.SpecialSkill);
							if(sSpecialSkillItem != null) {
								sShootMode = (ushort)sSpecialSkillItem.value;
							}
						}
						
						LoginManager.Instance.ShmupGameGiveUp(sShootMode, () => MoveScene());
					}
				});
			}
			else {
				// With no ad pending, the same give-up runs at once.
				m_bHome = true;
				if(g_bThread) { g_bThread = false; }
				
				if(!isShmup) {
					if(MapManager.Instance != null) {
						for(int i = 0; i < MapManager.Instance.m_bBossState.Length; i++) { // <- 리플레이 기능 삽입시 맵을 다시 선택해야 하기 때문에 필수.
							MapManager.Instance.m_bBossState[i] = false;
						}
					}
					
					LoginManager.Instance.GiveUpGame(MoveScene);
				}
				else {
						ushort sShootMode = 0;
						if(ItemManager.Instance != null) {
							EffectItem sSpecialSkillItem = ItemManager.Instance.SelectedItem.Find(a => a._type == eItemType.SpecialSkill);
							if(sSpecialSkillItem != null) {
								sShootMode = (ushort)sSpecialSkillItem.value;
							}
						}
						
						LoginManager.Instance.ShmupGameGiveUp(sShootMode, () => MoveScene());
				}
			}
		}
	}

	private void MoveScene() {
		// Runs the same cleanup as GameReStart but without the m_bReady guard or
		// StartManager.g_bReady; m_bHome in GoMainMenu keeps the path from starting twice.
		GlobalDefine.GameInit();
		
		System.GC.Collect();
		
		Resources.UnloadUnusedAssets();
		
		if(LoginManager.Instance != null) {
			Application.LoadLevelAsync(m_strMainName);
		}
		else {
			Application.LoadLevelAsync(m_strMainName);
		}
	}

	private void ShowCount() {
		// Activates the counter and plays every child alpha and scale tween forward; CountEnd
		// later resets them, so the next pause replays them from the start.
		m_objCounter.SetActive(true);
		TweenAlpha[] objAlpha = m_objCounter.GetComponentsInChildren<TweenAlpha>();
		TweenScale[] objScale = m_objCounter.GetComponentsInChildren<TweenScale>();
		
		for(int i=0; i<objAlpha.Length; i++) {
			objAlpha[i].Play(true);
		}
		for(int i=0; i<objScale.Length; i++) {
			objScale[i].Play(true);
		}
	}

	private void ShowCountwithComment() {
		m_objCounter.SetActive(true);
		TweenAlpha[] objAlpha = m_objCounter.GetComponentsInChildren<TweenAlpha>();
		TweenScale[] objScale = m_objCounter.GetComponentsInChildren<TweenScale>();
		
		for(int i=0; i<objAlpha.Length; i++) {
			objAlpha[i].Play(true);
		}
		for(int i=0; i<objScale.Length; i++) {
			objScale[i].Play(true);
		}
		
		// Runs the same countdown as ShowCount and also raises a flag on GameManager after the
		// tutorial review.
		GameManager.Instance.m_bShowShootComment = true;
	}

	private void ShowShootComment() {
	}

	private void CountEnd() {
		if(!isShmup) {
			// The race time scale is restored only while GameManager still reports a pause, so a
			// second call leaves it unchanged.
			if(GameManager.Instance.Pause) {
				Time.timeScale = m_dwOriginTime;
				GameManager.Instance.Pause = false;
				Debug.Log("Pause! Time Scale : 0 -> " + m_dwOriginTime);
			}
		}
		else {
			Time.timeScale = 1.0f;	
		}
		
		TweenAlpha[] objAlpha = m_objCounter.GetComponentsInChildren<TweenAlpha>();
		
		for(int i=0; i<objAlpha.Length; i++) { // <- 사용하지 않는 트윈 리셋
			// Each tween is disabled and reset, and labels and sprites are made fully transparent,
			// so the counter starts invisible when it is activated again.
			objAlpha[i].enabled = false;
			objAlpha[i].Reset();
			
			if(objAlpha[i].GetComponent<UILabel>() != null) {
				objAlpha[i].GetComponent<UILabel>().alpha = 0.0f;
			}
			if(objAlpha[i].GetComponent<UISprite>() != null) {
				objAlpha[i].GetComponent<UISprite>().alpha = 0.0f;
			}
		}
		TweenScale[] objScale = m_objCounter.GetComponentsInChildren<TweenScale>();
		for(int i=0; i<objScale.Length; i++) {
			objScale[i].enabled = false;
			objScale[i].Reset();
			
			// Scale tweens are set back to a fixed (100, 100, 1), not to their own start value.
			objScale[i].transform.localScale = new Vector3(100, 100, 1);
		}
		
		m_objCounter.SetActive(false);
	}
	
	void OnApplicationPause(bool pauseStatus) {
		// Only the move to background (pauseStatus true) acts; returning to the app resumes
		// nothing here.
		if(pauseStatus) {
			Debug.LogError("m_bAdMode=" + GameManager.Instance.m_bAdMode + "isShmup:" + isShmup);
			if(!isShmup) {
				// No pause panel opens during a tutorial or while the ad-mode flag is set.
				if(!MyTutorial.isTutorial && !GameManager.Instance.m_bAdMode) {
					GamePause();
				}
			}
			else {
				if(!MyTutorial.isTutorial && !NewGameManager.Instance.m_bAdMode) {
					GamePause();
				}
			}
		}
	}
}
