/*
 * Runs the stage-clear result screen: it picks one random bonus reward from one of four weighted
 * tables, credits it together with the run's gold, heart bonus and enchant count, uploads the
 * totals, and animates the reveal. Result drives the sequence: Init, then tween waits, CheckUI,
 * revival heart bonuses, then CheckRandomItem, which waits until ShowRandItem sets a flag and
 * calls SaveResult before showing the reward. The static rndValue draw sequence and _selectIndex
 * persist across result screens, so consecutive clears step through one pre-drawn sequence. Every
 * third result also raises a PlayerPrefs ad flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewResultManager : MonoBehaviour {

	/// <summary>
	/// One configurable entry in a reward table; setDetailValue rolls its concrete amount or index,
	/// which SaveResult then credits and CheckRandomItem displays.
	/// </summary>
	[System.Serializable]
	public class ResultRewardInfo
	{
		public eResultReward RewardType;
		public string RewardName = string.Empty;
		/// <summary>
		/// Relative weight, compared against the table's highest Rate by SelectRandomItem; 0 makes
		/// this entry unreachable.
		/// </summary>
		public int Rate;
		/// <summary>
		/// For Gold, Ruby, Enchant and Dice, the amount is Interval times a value starting at
		/// MinValue; see setDetailValue for the range actually produced.
		/// </summary>
		public int MinValue = 1;
		public int MaxValue = 2;
		public int Interval = 1;
		/// <summary>
		/// Localization keys indexed by DetailValue for NormalCard and AdvanceCard, so it needs at
		/// least four entries.
		/// </summary>
		public string[]	DetailName;		// Name
		/// <summary>
		/// For SpecialParts this is a format string filled with DetailValue; for other types it is
		/// used as the sprite name directly.
		/// </summary>
		public string SpriteName = string.Empty;
		public string ResultFormat = string.Empty;
		
		/// <summary>
		/// Activated at the end of CheckRandomItem when this reward is shown.
		/// </summary>
		public GameObject _EffectObject;

		private int DetailValue;	// Value

		public int getDetailValue{
			get{return DetailValue;}
		}

		/// <summary>
		/// Resets and rolls DetailValue by reward type and returns it. Countable rewards get an
		/// amount, cards get an index 0 to 3, and SpecialParts gets a number read from a random
		/// equipment ID in AllEquipments[4]. The stage number and _Result.m_bIsFinal choose which
		/// _SpecialFlag group is used, so a manager must be passed for SpecialParts.
		/// </summary>
		public int setDetailValue(NewResultManager _Result=null)
		{
			DetailValue = 0;

			if (RewardType == eResultReward.Gold ||
				RewardType == eResultReward.Ruby ||
			    RewardType == eResultReward.Enchant ||
			    RewardType == eResultReward.Dice) {
			
				// Worked example: MinValue 2, MaxValue 5, Interval 10 gives _intervalMax 3;
				// Random.Range(0,3) returns 0 to 2, so DetailValue is 20, 30 or 40. With the
				// defaults 1 and 2, _intervalMax is 1 and the result is just Interval.
				int _intervalMax = MaxValue - MinValue;

				if (_intervalMax > 1) {
					// MinValue로 설정하지 않는다면 MinValue~MaxValue사이의 값으로 설정...
					DetailValue = (Interval * (MinValue + Random.Range (0, _intervalMax)));
				} else {
					DetailValue = (Interval * MinValue);	// MinValue로 설정...
				}
			} else if (RewardType == eResultReward.AdvanceCard ||
			           RewardType == eResultReward.NormalCard) {
				// Integer Random.Range excludes the upper bound, so this yields 0 to 3. SaveResult
				// uses it as a card index, and the display uses it to index DetailName.
				DetailValue = Random.Range(0, 4);
			} else if (RewardType == eResultReward.SpecialParts) {
				// Stages below 28 draw mid-boss parts from flag 0 and final-boss parts from flag
				// 1. Later stages draw from flag 2.
				if(DataManager.Instance != null && DataManager.Instance.AllEquipments.Count > 4)
				{
					if(NewGameManager.Instance.m_nStageNum < 28)
					{
						if (!_Result.m_bIsFinal)
						{
							// Mid Boss

							List<BaseEquipment> _equipments = DataManager.Instance.AllEquipments[4].Equipments.FindAll(
								delegate(BaseEquipment a) {
								return (a._SpecialFlag.Equals(0)) ;
								}
							);

							if(_equipments != null)
							{
								int _rnd = Random.Range(0, _equipments.Count);
								// The part number is the two characters at index 5 of the
								// equipment ID parsed as an integer. SaveResult and the labels
								// later find the item whose _ITEMCODE equals 900 plus this number.
								DetailValue = int.Parse(_equipments[_rnd]._ID.Substring(5,2));
							}
						}
						else
						{
							List<BaseEquipment> _equipments = DataManager.Instance.AllEquipments[4].Equipments.FindAll(
								delegate(BaseEquipment a) {
								return (a._SpecialFlag.Equals(1)) ;
								}
							);
							
							if(_equipments != null)
							{
								int _rnd = Random.Range(0, _equipments.Count);
								DetailValue = int.Parse(_equipments[_rnd]._ID.Substring(5,2));
							}
						}
					}
					else
					{
						if (!_Result.m_bIsFinal)
						{
							// Mid Boss
							List<BaseEquipment> _equipments = DataManager.Instance.AllEquipments[4].Equipments.FindAll(
								delegate(BaseEquipment a) {
								return (a._SpecialFlag.Equals(2)) ;
								}
							);
							
							if(_equipments != null)
							{
								int _rnd = Random.Range(0, _equipments.Count);
								DetailValue = int.Parse(_equipments[_rnd]._ID.Substring(5,2));
							}
						}
						else
						{
							List<BaseEquipment> _equipments = DataManager.Instance.AllEquipments[4].Equipments.FindAll(
								delegate(BaseEquipment a) {
								return (a._SpecialFlag.Equals(2)) ;
								}
							);
							
							if(_equipments != null)
							{
								int _rnd = Random.Range(0, _equipments.Count);
								DetailValue = int.Parse(_equipments[_rnd]._ID.Substring(5,2));
							}
						}
					}
				}
			}
			else if (RewardType == eResultReward.LegendCard) {
				// Legend cards carry no amount; SaveResult only passes a flag to the server.
				DetailValue = 0;
			} else {
				Debug.LogError("This reward type is invaild type.");
			}

			Debug.Log ("Detail Value : " + DetailValue + " Interval: " + Interval + " MaxValue: " + MaxValue
			           + "MinValue : " + MinValue);

			return DetailValue;
		}
	}

	[System.Serializable]
	public class RandomRewardInfo
	{
		public List<ResultRewardInfo> RandomRewards;
		public int MaxRate = 100;
	}

	/// <summary>
	/// The four draw tables: stage below 28 uses the first pair, otherwise the "2" pair, with mid
	/// or final chosen by m_bIsFinal.
	/// </summary>
	public RandomRewardInfo MidBossReward = new RandomRewardInfo();
	public RandomRewardInfo FinalBossReward = new RandomRewardInfo();
	public RandomRewardInfo MidBossReward2 = new RandomRewardInfo();
	public RandomRewardInfo FinalBossReward2 = new RandomRewardInfo();

	public UIButton _ButtonOK;
	public UIButton _ButtonRandItem;
	public UISprite _LevelSprite;
	public UISprite _RewardSprite;
	public UISprite _RandomSprite;
	public UISprite _HeartSprite;

	public UILabel _MapNameLabel;
	public UILabel _GoldLabel;
	public UILabel _HeartLabel;
	public UILabel _ScoreLabel;

	public UILabel _DefaultRewardLabel;
	public UILabel _RewardCountLabel;
	public UILabel _RewardResultLabel;
	public UILabel _RandomCountLabel;
	public UILabel _RandomResultLabel;
	public MySpriteAnimation _RandomBlink;
	public AudioClip GoldSound;
	/// <summary>
	/// Filled with the map's star level, for example level 3 gives "Tan_stars_03".
	/// </summary>
	public string _strLevelFormat = "Tan_stars_{0:00}";

	public GameObject _objHighScore;
	public GameObject _objReadyEffect;
	public GameObject _objRandItem;

	public List<int> SpecialPartsRate;
	/// <summary>
	/// Static position in rndValue, shared across result screens. CheckRandomItem advances it after
	/// each reveal, and Init redraws once it runs past the end.
	/// </summary>
	public static int _selectIndex;

	public static int[] PartsReward;
	public static int _partsRewardIndex;
	public static int _partsChangeRate;
	private bool isInit;
	private bool isRandomItem;
	private bool isShowRandItem;

	/// <summary>
	/// Static draw table shared by every result screen. Init refills it when it is null, fully
	/// used, or drawn from another of the four reward tables (rndTable).
	/// </summary>
	public static int[] rndValue = null;
	/// <summary>
	/// Which of the four tables (0 to 3) rndValue was drawn from; -1 forces the first draw.
	/// </summary>
	private static int rndTable = -1;

	private ResultRewardInfo _RewardInfo;
	private NewGameManager.StageInfo _stageInfo;
	private int nHeartBonus;
	private int nEnchantCount;
	private bool isHighScore;

	/// <summary>
	/// Results since the last ad flag, persisted under GameCountForAD_Tan.
	/// </summary>
	private int gameCountAD;
	private int nGameInterval;
	private int nGameMaxCount;
	/// <summary>
	/// Set once the OK button is enabled; until then Update ignores Escape.
	/// </summary>
	private bool isResult;

	public virtual void Start()
	{
		StartCoroutine ("Result");
	}

	/// <summary>
	/// Main sequence of the screen, started from Start. Later steps wait for earlier animations,
	/// and the OK button is enabled only after the random reward has been revealed and saved.
	/// </summary>
	IEnumerator Result()
	{
		// The count is loaded and incremented before the screen runs, and written back at the end.
		gameCountAD = PlayerPrefs.GetInt("GameCountForAD_Tan", 0);
		gameCountAD++;

		// Any stage type other than default is treated as a final-boss result.
		if (!isInit) {
			if(NewGameManager.Instance!=null)
			{
				eTanStageType _eStagetype = NewGameManager.Instance.getStageType;
				if(_eStagetype == eTanStageType.StageType_Default)
					Init(false);
				else
					Init(true);
			}
			else
				Init(false);
		}

		UITweener[] _tweens = this.GetComponentsInChildren<UITweener>();

		if (_tweens != null) {
			foreach (UITweener _tween in _tweens) {
				// Only one-shot tweens are awaited, since looping or ping-pong tweens stay
				// enabled.
				if (_tween.style != UITweener.Style.Once) continue;

				while (_tween.enabled)
					yield return null;
			}
		}

		CheckUI();

		// Revival Dialog
		if (NewGameManager.Instance != null) {
			if (NewGameManager.Instance.m_objRevivalSprite != null) {
				TweenTransform _tweenTrs = null;

				// Each active revival sprite plays its tween, is hidden, and adds one heart bonus,
				// so several revivals add several bonuses.
				for (int i = NewGameManager.Instance.m_objRevivalSprite.Length - 1; i >= 0; --i) {
					if(NewGameManager.Instance.m_objRevivalSprite [i] != null)
					{
						if (!NewGameManager.Instance.m_objRevivalSprite [i].activeSelf)
							continue;

						_tweenTrs =  NewGameManager.Instance.m_objRevivalSprite [i].GetComponent<TweenTransform>();
						if(_tweenTrs != null)
						{
							_tweenTrs.Play ();
							while(_tweenTrs.enabled)
								yield return null;
						}

						NewGameManager.Instance.m_objRevivalSprite[i].SetActive(false);

						// HeartBonus
						HeartBonus();
					}
				}
			}
		}

		if (_ButtonRandItem != null) {
			_ButtonRandItem.isEnabled = isRandomItem;
			_ButtonRandItem.UpdateColor (_ButtonRandItem.isEnabled, !_ButtonRandItem.isEnabled);
		}
		Debug.LogError (string.Format ("isRandomItem:%d", isRandomItem));
		// This blocks until ShowRandItem is called, then saves and reveals the reward.
		if (isRandomItem) {
			yield return StartCoroutine ("CheckRandomItem");
		}

		if (_ButtonOK != null) {
			isResult = true;
			_ButtonOK.isEnabled = true;			// 게임 클리어 버튼 활성화 : 모든 결과 보이고 OK 할수 있도록...
			_ButtonOK.UpdateColor (_ButtonOK.isEnabled, !_ButtonOK.isEnabled);
		}
		// Example: a stored 2 becomes 3 here, so ShowAdMob_Tan is set to 1 and the counter is
		// stored as 0.
		if (gameCountAD >= 3)
		{
			Debug.LogError("NewFailedResult AD Count : " + gameCountAD + " ShowAdMob_Tan:1");

			gameCountAD = 0;
			PlayerPrefs.SetInt("ShowAdMob_Tan", 1);
			PlayerPrefs.Save();
		}
		else
			Debug.LogError("NewFailedResult AD Count : " + gameCountAD + " ShowAdMob_Tan:0");
		PlayerPrefs.SetInt("GameCountForAD_Tan", gameCountAD);
		PlayerPrefs.Save();

		yield return null;
	}

	/// <summary>
	/// Prepares the screen once: disables both buttons, picks the table, redraws rndValue when
	/// needed, records a high score, sets the level sprite, and rolls this screen's reward from
	/// rndValue[_selectIndex].
	/// </summary>
	void Init(bool isFinal)
	{
		m_bIsFinal = isFinal;

		if (_ButtonOK != null) {
			_ButtonOK.isEnabled = false;
			_ButtonOK.UpdateColor (_ButtonOK.isEnabled, !_ButtonOK.isEnabled);
		}
		if (_ButtonRandItem != null) {
			_ButtonRandItem.isEnabled = false;
			_ButtonRandItem.UpdateColor (_ButtonRandItem.isEnabled, !_ButtonRandItem.isEnabled);
		}

		// Example: stage 30 with a final boss gives 2 + 1 = 3, the FinalBossReward2 table. A
		// change of table discards the old sequence.
		int _table = (NewGameManager.Instance.m_nStageNum < 28 ? 0 : 2) + (isFinal ? 1 : 0);
		if(_table != rndTable)
		{
			rndValue = null;
			rndTable = _table;
		}
		if(rndValue == null)
		{
			// 추첨을 뽑는다.
			if (NewGameManager.Instance.m_nStageNum < 28) {
				SelectRandomItem (isFinal ? FinalBossReward : MidBossReward);
			} else {
				SelectRandomItem (isFinal ? FinalBossReward2 : MidBossReward2);
			}
			_selectIndex = 0;
		}
		else if(_selectIndex > rndValue.Length - 1)
		{
			if (NewGameManager.Instance.m_nStageNum < 28) {
				SelectRandomItem (isFinal ? FinalBossReward : MidBossReward);
			} else {
				SelectRandomItem (isFinal ? FinalBossReward2 : MidBossReward2);
			}
			_selectIndex = 0;
		}

		if (NewGameManager.Instance != null) {
			int _score = NewGameManager.Instance.GetScore;
			// The new high score is written into the map info here. SaveResult persists it through
			// MapManager only when isHighScore is set.
			if (_score > NewGameManager.Instance.GetMapInfo.HighScore) {
				isHighScore = true;
				NewGameManager.Instance.GetMapInfo.HighScore = _score;
			}
				
			nEnchantCount = NewGameManager.Instance.GetMapInfo.EnchantCount;

			if(_LevelSprite != null)			// Level 표시
			{	
				int _level = NewGameManager.Instance.GetMapInfo.getLevel(string.Format("shmup_star_{0}", NewGameManager.Instance.m_nStageNum));
				if(!string.IsNullOrEmpty(_strLevelFormat))
				{
					_LevelSprite.spriteName = string.Format (_strLevelFormat, _level);
				}
			}
		}

		// 보상 설정
		if (NewGameManager.Instance.m_nStageNum < 28) {
			// rndValue holds indexes into RandomRewards of the table drawn, so it must match the
			// table chosen here.
			_RewardInfo = isFinal ? FinalBossReward.RandomRewards [rndValue [_selectIndex]] : MidBossReward.RandomRewards [rndValue [_selectIndex]];
		} else {
			_RewardInfo = isFinal ? FinalBossReward2.RandomRewards [rndValue [_selectIndex]] : MidBossReward2.RandomRewards [rndValue [_selectIndex]];
		}

		// Passing this lets SpecialParts read m_bIsFinal.
		_RewardInfo.setDetailValue (this);

		isRandomItem = true;

		//끝~!
		isInit = true;
	}
	
	// Update is called once per frame
	void Update () {
		// Escape returns to the main screen only after the result is complete.
		if (isResult) 
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				NewGameManager.Instance.MoveMain();
			}
		}
	}

	/// <summary>
	/// Credits the base and random rewards locally, fills _SHMUP_GAMEEND_DATA with the new totals,
	/// and waits until LoginManager reports the upload done. It runs from CheckRandomItem before
	/// the reward is shown.
	/// </summary>
	public virtual IEnumerator SaveResult()
	{
		if (isHighScore)
		{
			MapManager.SaveMapInfo ();
		}

		// Waits until Init has chosen a reward.
		while (_RewardInfo == null)
			yield return null;

		// 서버 데이터 넘김
		_SHMUP_GAMEEND_DATA _data = new _SHMUP_GAMEEND_DATA();
		_data.bSuccess = true;

		if (NewGameManager.Instance != null) {
			// Test logins reset the play count instead of incrementing it.
			if (!LoginManager.Instance.isTest)
				NewGameManager.Instance.GetMapInfo.PlayCount++;
			else
				NewGameManager.Instance.GetMapInfo.PlayCount = 0;
			
			// MapInfo 정보 처리
			_data.m_sMapNum = (short)(NewGameManager.Instance.m_nStageNum);
			_data.m_sGameCount = (short)(NewGameManager.Instance.GetMapInfo.PlayCount);
		}

		if (CashManager.Instance != null && DataManager.Instance != null
			&& LoginManager.Instance != null) {
			int _getGold = 0;
			int _getRuby = 0;
			int _getBox = 0;
			int _getDice = 0;

			bool isLegend = false;
			// 보상을 정산한다.
			_getGold += NewGameManager.Instance.GetGold + nHeartBonus;
			_getBox += nEnchantCount;		// 별조각

			if(_RewardInfo.RewardType == eResultReward.Gold)
				_getGold += _RewardInfo.getDetailValue;
			else if(_RewardInfo.RewardType == eResultReward.Ruby)
				_getRuby += _RewardInfo.getDetailValue;
			else if(_RewardInfo.RewardType == eResultReward.Enchant)
				_getBox += _RewardInfo.getDetailValue;
			else if(_RewardInfo.RewardType == eResultReward.Dice)
				_getDice += _RewardInfo.getDetailValue;
			else if(_RewardInfo.RewardType == eResultReward.NormalCard)
			{
				_data.isCardChange = true;
				CashManager.Instance.EarnCard(_RewardInfo.getDetailValue, 1);
				_data.m_sCardCount = CashManager.Instance.GetAllCardCount();
			}
			else if(_RewardInfo.RewardType == eResultReward.AdvanceCard)
			{
				_data.isCardChange = true;
				// Advance cards use indexes 4 to 7, following normal cards at 0 to 3.
				CashManager.Instance.EarnCard(4 + _RewardInfo.getDetailValue, 1);
				_data.m_sCardCount = CashManager.Instance.GetAllCardCount();
			}
			else if(_RewardInfo.RewardType == eResultReward.SpecialParts)
			{
				// The part is matched by _ITEMCODE 900 + DetailValue. A clone is added to
				// inventory so the catalogue entry is not the stored item.
				BaseEquipment _equip = DataManager.Instance.AllEquipments[4].Equipments.Find(delegate(BaseEquipment a) {
					return a._ITEMCODE.Equals(900 + _RewardInfo.getDetailValue);
				} );
				if(_equip != null)
					_equip = _equip.Clone();

				if(_equip != null)
				{
					DataManager.Instance.MyEquipInventory[4].AddInventory(_equip);
					_data.isSpecialParts = true;
					_data.strPartsInven = _equip.GetItemCode();
					_data.partsSize = (short)(_data.strPartsInven.Length);
				}
			}
			else if(_RewardInfo.RewardType == eResultReward.LegendCard)
			{
				isLegend = true;
			}

			if (_getGold > 0)
				CashManager.Instance.EarnCoin (_getGold);
			if (_getRuby > 0)
				CashManager.Instance.EarnDiamond (_getRuby);
			if (_getBox > 0)
				CashManager.Instance.EarnEnchant (_getBox);
			if (_getDice > 0)
				BonusManager.BonusCount += _getDice;

			// Totals are read back from CashManager after earning, so the server receives
			// balances, not deltas.
			_data.m_nGoldCount = LoginManager.Instance.setGoldCount((uint)CashManager.GameCoin);
			_data.m_sRubyCount = LoginManager.Instance.setRubyCount((ushort)CashManager.GameDiamond);
			_data.m_sBoxCount = (ushort)CashManager.GameEnchant;
			_data.m_sDiceCount = (ushort)BonusManager.BonusCount;
			_data.m_sSkillCount = 0;
			
			if (ItemManager.Instance != null)
			{
				EffectItem _specialSkillItem = ItemManager.Instance.SelectedItem.Find(a=>a._type == eItemType.SpecialSkill);
	
				if(_specialSkillItem != null)
				{
					_data.m_sSkillCount = (ushort)_specialSkillItem.value;
				}
			}

			// 서버 전송
			bool isSendData = false;
			// The callback only sets isSendData; nothing below runs until it fires.
			LoginManager.Instance.ShmupGameEnd(_data, delegate() {

				isSendData = true;
				Debug.Log("Shmup result data success");
				//결과 데이터 업로드 성공
			}, isLegend, m_bIsFinal);

			while(!isSendData)
				yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// True when the stage is not the default type. It selects the final-boss tables and is sent
	/// with the game-end data.
	/// </summary>
	public bool m_bIsFinal = false;


	/// <summary>
	/// Adds one revival's heart bonus to nHeartBonus, shows the running total and replays the heart
	/// scale tween. Each call accumulates, and SaveResult adds the total to gold.
	/// </summary>
	public void HeartBonus() {
		if (NewGameManager.Instance != null) {
			if (GoldSound != null && SoundManager.Instance != null) {
				SoundManager.Instance.PlayEffectSound (GoldSound, true);
			}

			nHeartBonus += NewGameManager.Instance.GetHeartBonus;

			if (_HeartLabel != null) {
				_HeartLabel.text = nHeartBonus.ToString ("#,##0");
			}

			if (_HeartSprite != null) {
				TweenScale _tweenScale = _HeartSprite.GetComponent<TweenScale> ();
				if (_tweenScale != null) {
					_tweenScale.Reset ();
					_tweenScale.enabled = true;
					_tweenScale.Play (true);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the summary labels from NewGameManager. It is called again after the reveal and by
	/// ShowRandItem, so it must stay repeatable.
	/// </summary>
	public virtual void CheckUI()
	{
		if (NewGameManager.Instance != null) {
			if(_MapNameLabel != null)
			{
				_MapNameLabel.text = Localization.instance.Get(NewGameManager.Instance.GetMapName);
			}
			
			if(_ScoreLabel != null)
			{
				_ScoreLabel.text = NewGameManager.Instance.GetScore.ToString("#,##0");
			}

			if(_GoldLabel != null)
			{
				_GoldLabel.text = NewGameManager.Instance.GetGold.ToString ("#,##0");
			}

			if(_DefaultRewardLabel != null)
			{
				_DefaultRewardLabel.text = nEnchantCount.ToString ();
			}

			if(isHighScore && _objHighScore != null)
				_objHighScore.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Waits for ShowRandItem, saves the result, then reveals the reward in the random-item panel
	/// and again in the main reward slot, waiting for the panel's tweens in between. It ends by
	/// advancing _selectIndex so the next screen uses the next draw.
	/// </summary>
	public IEnumerator CheckRandomItem()
	{
		while(!isShowRandItem)
			yield return null;

		// 결과 보상 저장
		yield return StartCoroutine ("SaveResult");

		if (_objRandItem != null) {

			_objRandItem.SetActive (true);		// 추첨 후 보여지는 연출...(처음은 안보여짐)
			
			if (_objReadyEffect != null) {		// 추첨 전 보여지는 연출...(처음은 보여짐.. 추첨후 안보여짐)
				_objReadyEffect.SetActive (false);
			}

			if(_RandomSprite != null)
			{
				if(_RewardInfo.RewardType != eResultReward.SpecialParts)
				{
					_RandomSprite.spriteName = _RewardInfo.SpriteName;
				}
				else
				{
					if(DataManager.Instance != null && DataManager.Instance.AllEquipments.Count > 4)
					{
						// For example, SpriteName "part_{0}" with DetailValue 3 gives "part_3".
						_RandomSprite.spriteName = string.Format(_RewardInfo.SpriteName, _RewardInfo.getDetailValue);
					}
				}
			}

			if(_RandomCountLabel != null)
			{
				if(_RewardInfo.RewardType == eResultReward.Gold ||
				   _RewardInfo.RewardType == eResultReward.Ruby ||
				   _RewardInfo.RewardType == eResultReward.Enchant ||
				   _RewardInfo.RewardType == eResultReward.Dice)
				{
					if(_RewardInfo.getDetailValue > 0)
					{
						_RandomCountLabel.gameObject.SetActive(true);
						_RandomCountLabel.text = _RewardInfo.getDetailValue.ToString();
					}
					else
					{
						Debug.LogError(string.Format("This reward count is invaild value:%d", _RewardInfo.getDetailValue));
						_RandomCountLabel.gameObject.SetActive(false);
					}
				}
				else if(_RewardInfo.RewardType == eResultReward.AdvanceCard ||
				        _RewardInfo.RewardType == eResultReward.NormalCard ||
				        _RewardInfo.RewardType == eResultReward.SpecialParts ||
				        _RewardInfo.RewardType == eResultReward.LegendCard)
				{
					_RandomCountLabel.gameObject.SetActive(false);
				}
				else
				{
					Debug.LogError("This reward type is invaild type.");
				}
			}

			if(_RandomResultLabel != null)
			{
				_RandomResultLabel.text = string.Empty;

				if (_RewardInfo.RewardType == eResultReward.AdvanceCard ||
				    _RewardInfo.RewardType == eResultReward.NormalCard) {
					if(_RewardInfo.DetailName != null)
					{
						_RandomResultLabel.text = string.Format (Localization.instance.Get(_RewardInfo.ResultFormat), 
						                                         Localization.instance.Get(_RewardInfo.DetailName[_RewardInfo.getDetailValue]));
					}
				} else if (_RewardInfo.RewardType == eResultReward.SpecialParts) {
					if(DataManager.Instance != null && DataManager.Instance.AllEquipments.Count > 4)
					{
						_RandomResultLabel.text = string.Format (Localization.instance.Get (_RewardInfo.ResultFormat), 
						                                         Localization.instance.Get (DataManager.Instance.AllEquipments [4].Equipments.Find (a => a._ITEMCODE == 900 + _RewardInfo.getDetailValue)._Name));
					}
				}
				else if(_RewardInfo.RewardType == eResultReward.LegendCard)
				{
					_RandomResultLabel.text = Localization.instance.Get (_RewardInfo.ResultFormat);
				}
				else
				{
					_RandomResultLabel.text = string.Format (Localization.instance.Get(_RewardInfo.ResultFormat), _RewardInfo.getDetailValue);
				}
			}

			// Each tween is awaited in turn; the loop ends when all are disabled.
			UITweener[] _tweens = _objRandItem.GetComponentsInChildren<UITweener>();
			if (_tweens != null) 
			{	// OnComplete까지 기다린다.
				for (int i = 0; i < _tweens.Length; ++i) {
					if (_tweens [i] != null) {
						while (_tweens [i].enabled)		// 실행이 끝날때까지 기다린다.
							yield return null;
					}
				}
			}
		}

		if (_RandomBlink != null) {
			_RandomBlink.gameObject.SetActive (false);
		}
	
		if (_RewardSprite != null) {
			if (_RewardInfo.RewardType != eResultReward.SpecialParts) {
				_RewardSprite.spriteName = _RewardInfo.SpriteName;
			} else {
				if (DataManager.Instance != null && DataManager.Instance.AllEquipments.Count > 4) {
					_RewardSprite.spriteName = string.Format (_RewardInfo.SpriteName, _RewardInfo.getDetailValue);
				}
			}
		}

		if(_RewardCountLabel != null) {
			if (_RewardInfo.RewardType == eResultReward.Gold ||
			    _RewardInfo.RewardType == eResultReward.Ruby ||
			    _RewardInfo.RewardType == eResultReward.Enchant ||
			    _RewardInfo.RewardType == eResultReward.Dice) {
				if (_RewardInfo.getDetailValue > 0) {
					_RewardCountLabel.gameObject.SetActive (true);
					_RewardCountLabel.text = _RewardInfo.getDetailValue.ToString ();
				} else {
					_RewardCountLabel.gameObject.SetActive (false);
				}
			} else if (_RewardInfo.RewardType == eResultReward.AdvanceCard ||
			           _RewardInfo.RewardType == eResultReward.NormalCard ||
			           _RewardInfo.RewardType == eResultReward.SpecialParts ||
			           _RewardInfo.RewardType == eResultReward.LegendCard) {
				_RewardCountLabel.gameObject.SetActive (false);
			} else {
				Debug.LogError ("This reward type is invaild type.");
			}
		}

		if(_RewardResultLabel != null) {
			_RewardResultLabel.text = string.Empty;
			
			if (_RewardInfo.RewardType == eResultReward.AdvanceCard ||
			    _RewardInfo.RewardType == eResultReward.NormalCard) {
				if(_RewardInfo.DetailName != null)
				{
					_RewardResultLabel.text = string.Format (Localization.instance.Get(_RewardInfo.ResultFormat), 
					                                         Localization.instance.Get(_RewardInfo.DetailName[_RewardInfo.getDetailValue]));
				}
			} else if (_RewardInfo.RewardType == eResultReward.SpecialParts) {
				if (DataManager.Instance != null && DataManager.Instance.AllEquipments.Count > 4) {
					_RewardResultLabel.text = string.Format (Localization.instance.Get (_RewardInfo.ResultFormat), 
					                                         Localization.instance.Get (DataManager.Instance.AllEquipments [4].Equipments.Find (a => a._ITEMCODE == 900 + _RewardInfo.getDetailValue)._Name));
				}
			}
			else if(_RewardInfo.RewardType == eResultReward.LegendCard)
			{
				_RewardResultLabel.text = Localization.instance.Get (_RewardInfo.ResultFormat);
			}
			else {
				_RewardResultLabel.text = string.Format (Localization.instance.Get (_RewardInfo.ResultFormat), _RewardInfo.getDetailValue);
			}
		}

		if (_RewardInfo._EffectObject != null) {
			_RewardInfo._EffectObject.SetActive (true);
		}

		yield return null;

		// Advanced only after the reveal, so a screen left before this point reuses the same draw
		// next time.
		_selectIndex++;

		if (_ButtonRandItem != null) {
			_ButtonRandItem.isEnabled = isRandomItem;
		}

		CheckUI ();
	}

	/// <summary>
	/// Fills the static rndValue with MaxRate draws by rejection sampling and returns it. Each draw
	/// picks an index uniformly and accepts it with probability Rate / highest Rate, so the
	/// frequencies follow the Rate weights. It returns null and leaves rndValue untouched when the
	/// table is empty or MaxRate is not positive.
	/// </summary>
	public int[] SelectRandomItem(RandomRewardInfo _info)
	{
		if (_info != null && _info.RandomRewards != null && _info.RandomRewards.Count > 0) {
			int _rnd = -1;
			int _maxRate = -1;

			for (int i = 0; i < _info.RandomRewards.Count; ++i) {
				if (_info.RandomRewards [i].Rate > _maxRate) {
					_maxRate = _info.RandomRewards [i].Rate;
				}
			}

			if (_info.MaxRate > 0) {
				rndValue = new int[_info.MaxRate];
				for (int i = 0; i < _info.MaxRate; ++i) {
					do {
						_rnd = Random.Range (0, _info.RandomRewards.Count);
						// Example: Rates 50 and 25 give a highest Rate of 50. Index 0 is always
						// accepted and index 1 about half the time, a 2:1 ratio.
						if (Random.Range (0, _maxRate) < _info.RandomRewards [_rnd].Rate) {		// 뽑히는 확률이 랭크보다 높을 경우 (0이라면 무조건 뽑히지 않는다.)
							break;
						}
					} while(true);

					rndValue [i] = _rnd;
				}

				return rndValue;
			}
		}

		return null;
	}

	/// <summary>
	/// Releases CheckRandomItem and disables further random-item use; it does nothing without
	/// _objRandItem.
	/// </summary>
	public void ShowRandItem()
	{
		if (_objRandItem != null) {
			isShowRandItem = true;
			isRandomItem = false;
			CheckUI ();
		}
	}

	/// <summary>
	/// Unity serializes enum fields by value, so inserting or reordering members changes rewards
	/// set in the inspector.
	/// </summary>
	public enum eResultReward
	{
		Gold = 0,
		Ruby,
		Enchant,
		Dice,
		NormalCard,
		AdvanceCard,
		SpecialParts,
		LegendCard
	}
}
