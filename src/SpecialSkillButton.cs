/*
 * Runs the button for the selected special-skill item. Start reads the item count from ItemManager
 * and hides the button when none is owned. OnClick spends one item and fires the skill through
 * Ani_Player in racing mode or through NewController otherwise. Update runs the cooldown, driving
 * a slider, a seconds label and a bounce on each whole second. The button hides itself 0.2 s after
 * the last use and stays disabled while cooling down.
 */
using UnityEngine;
using System.Collections;

public class SpecialSkillButton : MonoBehaviour {
	public bool isTest;
	public UISprite m_uiTriSprite;
	
	public float m_dwCoolTime = 10.0f;
	public float m_fScaleDelay;
	public Vector3[] m_vCoolTimeScale;
	public UILabel m_uiSkillCounter;
	public UILabel m_uiCoolTimeLabel;
	public UISlider m_uiCoolTimeSlider;
	private UIButton _uiButton;

	private EffectItem m_SpecialSkillItem;

	private bool m_bCoolTime;
	/// <summary>
	/// Holds the whole seconds last reached; Update compares it with the truncated remaining time
	/// so the bounce fires once per second.
	/// </summary>
	private int m_nCoolTime = 21;
	private float m_dwRemainTime;
	
	public int skillCount;

	void Start()
	{
		if(_uiButton == null){
			_uiButton = GetComponent<UIButton>();
		}
			
		m_nCoolTime = (int)m_dwCoolTime;
		m_dwRemainTime = m_dwCoolTime;
		
		if(ItemManager.Instance != null) {
			m_SpecialSkillItem = ItemManager.Instance.SelectedItem.Find(a => a._type == eItemType.SpecialSkill);
			if(m_SpecialSkillItem == null){
				if(!isTest)
					NGUITools.SetActive(gameObject, false);
			}
			else {
				if(!isTest) {
					if(m_SpecialSkillItem.value <= 0)
					{
						NGUITools.SetActive(gameObject, false);
					}
					else{
						NGUITools.SetActive(gameObject, true);
					}	
				}
				
				// Values of 100 or more show as 99, which keeps the counter to two digits.
				if(m_SpecialSkillItem.value < 100)
					skillCount = m_SpecialSkillItem.value;
				else
					skillCount = 99;
				
				if(m_uiSkillCounter != null)
					m_uiSkillCounter.text = skillCount.ToString();
			}
		}
		else if(m_uiSkillCounter != null && m_SpecialSkillItem != null)
			m_uiSkillCounter.text = m_SpecialSkillItem._value.ToString();
		else if(m_uiSkillCounter != null)
			m_uiSkillCounter.text = "0";
	}
	
	public void LockButton()
	{
		if(_uiButton != null)
		{
			_uiButton.isEnabled = false;
		}
	}
	
	public void UnlockButton()
	{
		if(_uiButton != null)
		{
			_uiButton.isEnabled = true;
		}			
	}
	
	void OnClick() {
		if(_uiButton != null && !_uiButton.isEnabled)
			return;
		
		if( GameManager.Instance != null && Controller.instance != null && Ani_Player.Instance ) {
			// The skill fires only while the game is running, the camera state is set, the player
			// has not crashed, no cooldown runs and no skill is already active.
			if( !GameManager.Instance.GetGameOverState() && Controller.instance.CameraState && !Ani_Player.Instance.getCrashState() && !m_bCoolTime && !Ani_Player.Instance.GetSpecialSkillState() ) {
					// UseItem is tried only when skillCount is positive, and the count drops only
					// if UseItem succeeds.
					if(skillCount > 0 && ItemManager.Instance.UseItem(ItemManager.Instance.GetItemInfo(eItemType.SpecialSkill))) {
						Ani_Player.Instance.PlaySpecialSkill();
						skillCount--;
						
						if(m_uiSkillCounter != null)
							m_uiSkillCounter.text = skillCount.ToString();
						
						// If either the local count or the item's own value reaches zero, the
						// button hides after 0.2 s; otherwise the cooldown starts.
						if(skillCount <= 0 || m_SpecialSkillItem.value <= 0)
						{
							Invoke("HideButton", 0.2f);
						}
						else{
							NGUITools.SetActive(gameObject, true);
							StartCoolTime();
						}
						
						GetComponent<UIButton>().isEnabled = false;
				}
				else if(skillCount <= 0 || m_SpecialSkillItem.value <= 0)
					{
						Invoke("HideButton", 0.2f);
					}
					else{
						NGUITools.SetActive(gameObject, true);
						StartCoolTime();
					}
			}
		}
		else if(NewController.Instance != null) {
			
			// In NewController test mode no item is spent; only the cooldown runs.
			if(!NewController.Instance.isTest) {		
				if(skillCount > 0 && ItemManager.Instance.UseItem(m_SpecialSkillItem)) {
					if(m_SpecialSkillItem.value <= 0)
						{
							Invoke("HideButton", 0.2f);
						}
						else{
							NGUITools.SetActive(gameObject, true);
							StartCoolTime();
						}
					
					skillCount--;				
					NewController.Instance.UseSkill();
				}
			}
			else{
				StartCoolTime();
			}
			
			
			// This check runs after both branches, so an exhausted count hides the button and
			// skips the label and disable steps.
			if(skillCount <= 0 || m_SpecialSkillItem.value <= 0)
					{
						Invoke("HideButton", 0.2f);
						return;
					}
			if(m_uiSkillCounter != null && m_SpecialSkillItem != null)
				m_uiSkillCounter.text = skillCount.ToString();
			
			GetComponent<UIButton>().isEnabled = false;
		}
	}
	
	private void HideButton()
	{
		// The cooldown state and the enabled flag are reset before hiding, so the button is ready
		// if it is shown again.
		m_bCoolTime = false;
		GetComponent<UIButton>().isEnabled = true;
		m_dwRemainTime = m_dwCoolTime;
		NGUITools.SetActive(gameObject, false);
	}
	
	public void StartCoolTime() {
		// Without a slider no cooldown starts, because Update writes to the slider on every
		// cooldown frame.
		if(m_uiCoolTimeSlider != null) {
			m_bCoolTime = true;
			if(m_uiCoolTimeLabel != null) {
				m_uiCoolTimeLabel.gameObject.SetActive(true);
			}
			
			GetComponent<UIButton>().isEnabled = false;
		}
	}
	
	private IEnumerator CoolTimeScale() {
		// Runs a two-step label pulse: first to m_vCoolTimeScale[0] with BounceIn, then after
		// m_fScaleDelay to m_vCoolTimeScale[1]. The array therefore needs at least two entries.
		TweenScale _tween = TweenScale.Begin(m_uiCoolTimeLabel.gameObject, m_fScaleDelay, m_vCoolTimeScale[0]);
		_tween.method = UITweener.Method.BounceIn;
		yield return new WaitForSeconds(m_fScaleDelay);
		TweenScale.Begin(m_uiCoolTimeLabel.gameObject, m_fScaleDelay, m_vCoolTimeScale[1]);
		_tween.method = UITweener.Method.EaseIn;
	}
	
	private void Update()
	{
		if(m_bCoolTime) {		
			m_uiTriSprite.gameObject.SetActive(false);
			m_dwRemainTime -= Time.deltaTime;
			
			m_uiCoolTimeSlider.sliderValue = m_dwRemainTime / m_dwCoolTime;
			
			// Example: with a 10 s cooldown, m_nCoolTime starts at 10. When the remaining time
			// drops to 9.98, the cast gives 9, so one bounce plays and m_nCoolTime becomes 9,
			// while the label shows CeilToInt(9.98) = 10.
			if(m_nCoolTime > (int)m_dwRemainTime) {
				m_nCoolTime = (int)m_dwRemainTime;
				StartCoroutine("CoolTimeScale");
			}
			
			// On finish, the fields return to the values Start gave them, and the slider's scale
			// tween replays from its start.
			if(m_dwRemainTime <= 0.0f) {
				m_bCoolTime = false;
				m_uiTriSprite.gameObject.SetActive(true);
				GetComponent<UIButton>().isEnabled = true;
				m_dwRemainTime = m_dwCoolTime;
				m_nCoolTime = (int)m_dwCoolTime;
				
				if(m_uiCoolTimeLabel != null) {
					m_uiCoolTimeLabel.text = "0";
					m_uiCoolTimeLabel.gameObject.SetActive(false);
				}
				
				if(m_uiCoolTimeSlider.GetComponent<TweenScale>() != null) {
					m_uiCoolTimeSlider.GetComponent<TweenScale>().enabled = true;
					m_uiCoolTimeSlider.GetComponent<TweenScale>().Reset();
					m_uiCoolTimeSlider.GetComponent<TweenScale>().Play(true);
				}
			}
			else {
				if(m_uiCoolTimeLabel != null) {
					m_uiCoolTimeLabel.text = Mathf.CeilToInt(m_dwRemainTime).ToString();
				}
			}
		}
	}
	
	public void ResetCoolTime()
	{
		if(m_bCoolTime)
		{
			// Zeroing the remaining time makes the next Update take the finish path; the call does
			// nothing when no cooldown is running.
			m_dwRemainTime = 0;
		}
	}
}
