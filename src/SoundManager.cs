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

	// The effect sounds played, in order.
	public System.Collections.Generic.List<AudioClip> m_PlayedEffects = new System.Collections.Generic.List<AudioClip>();

	public void PlayEffectSound(AudioClip _clip, bool _bOneShot)
	{
		if (!m_bEffectSoundMute && _clip != null)
			m_PlayedEffects.Add(_clip);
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
