/*
 * Level-up popup. Start shows the current level, the max-level group from level 30 upward, and a
 * copy of the current character's prefab. ShowReward fills the reward list for a given level.
 * Closing chains two scale tweens, from GetRewardButton and then HidePopup, and the second tween's
 * finish calls ClosePopup, which submits the level-up and destroys the popup.
 */
using UnityEngine;

public class PopLevelUp : MonoBehaviour
{
	public UILabel m_uiLevelLabel;

	public GameObject m_objRewardParent;

	public GameObject[] m_objCharacter;

	public GameObject[] m_objRewardPrefabs;

	public GameObject m_objLevelMaxGroup;

	public GameObject m_objPopParent;

	public UITweener.Method eHideType_00 = UITweener.Method.EaseOut;

	public float m_dwHideSpeed_00 = 0.2f;

	public Vector3 m_vHideScale_00;

	public UITweener.Method eHideType_01 = UITweener.Method.EaseOut;

	public float m_dwHideSpeed_01 = 0.2f;

	public Vector3 m_vHideScale_01;

	private bool m_bClose;

	private void Start()
	{
		if (MyCharacterManager.Instance.GetThisLevel() >= 30 && m_objLevelMaxGroup != null)
		{
			m_objLevelMaxGroup.SetActive(true);
		}
		if (m_uiLevelLabel != null)
		{
			m_uiLevelLabel.text = MyCharacterManager.Instance.GetThisLevel().ToString();
		}
		if (m_objCharacter != null)
		{
			// m_nID indexes m_objCharacter directly. The copy is created under this object, then
			// moved under m_objPopParent so it shrinks with the closing tweens.
			NGUITools.AddChild(base.gameObject, m_objCharacter[MyCharacterManager.Instance.m_nID]).transform.parent = m_objPopParent.transform;
		}
	}

	private void Update()
	{
		// Escape, which is also the Android back key, starts the same close sequence; m_bClose
		// makes repeated presses harmless.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GetRewardButton();
		}
	}

	public void ShowReward(int level)
	{
		if (MyCharacterManager.Instance == null || m_objRewardParent == null)
		{
			return;
		}
		int nRewardLevel = 0;
		int nPrefabIndex = 0;
		// A level past the table uses its last entry. Example: with 31 entries, level 40 uses
		// entry 30 and level 5 uses entry 5.
		if (level < MyCharacterManager.Instance.m_LevelReward.Length)
		{
			nRewardLevel = level;
		}
		else
		{
			nRewardLevel = MyCharacterManager.Instance.m_LevelReward.Length - 1;
		}
		for (int i = 0; i < MyCharacterManager.Instance.m_LevelReward[nRewardLevel]._rewards.Length; i++)
		{
			// Coin maps to prefab 0, Enchant to prefab 1, and every other type to prefab 2. A
			// missing or null prefab silently skips that reward.
			switch (MyCharacterManager.Instance.m_LevelReward[nRewardLevel]._rewards[i]._type)
			{
			case RewardType.Coin:
				nPrefabIndex = 0;
				break;
			case RewardType.Enchant:
				nPrefabIndex = 1;
				break;
			default:
				nPrefabIndex = 2;
				break;
			}
			if (m_objRewardPrefabs.Length > nPrefabIndex && m_objRewardPrefabs[nPrefabIndex] != null)
			{
				GameObject objReward = NGUITools.AddChild(m_objRewardParent, m_objRewardPrefabs[nPrefabIndex]);
				// Each reward prefab needs a UILabel among its children to show the amount.
				objReward.GetComponentInChildren<UILabel>().text = MyCharacterManager.Instance.m_LevelReward[nRewardLevel]._rewards[i]._value.ToString();
				objReward = null;
			}
		}
	}

	public void GetRewardButton()
	{
		if (!m_bClose)
		{
			m_bClose = true;
			TweenScale tweenScale = TweenScale.Begin(m_objPopParent, m_dwHideSpeed_00, m_vHideScale_00);
			tweenScale.method = eHideType_00;
			tweenScale.eventReceiver = base.gameObject;
			tweenScale.callWhenFinished = "HidePopup";
		}
	}

	private void HidePopup()
	{
		TweenScale tweenScale = TweenScale.Begin(m_objPopParent, m_dwHideSpeed_01, m_vHideScale_01);
		tweenScale.method = eHideType_01;
		tweenScale.eventReceiver = base.gameObject;
		tweenScale.callWhenFinished = "ClosePopup";
	}

	public void ClosePopup()
	{
		// When MyCharacterManager is gone, nothing is submitted or destroyed and the popup stays
		// in place.
		if (MyCharacterManager.Instance != null)
		{
			MyCharacterManager.Instance.SubmitLevelUp();
			Object.Destroy(base.gameObject);
		}
	}
}
