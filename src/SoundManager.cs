using UnityEngine;

/// <summary>
/// The sound settings: background music and effect sounds can each be muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static SoundManager instance;
	public static SoundManager Instance { get { return instance; } }

	public bool m_bBGSoundMute;
	public bool m_bEffectSoundMute;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// There is no audio output to play the clip on.
	public void PlayEffectSound(AudioClip _clip, bool _bOneShot)
	{
	}

	public void MuteBGSound(bool _bMute)
	{
		m_bBGSoundMute = _bMute;
	}

	public void MuteEffectSound(bool _bMute)
	{
		m_bEffectSoundMute = _bMute;
	}
}
