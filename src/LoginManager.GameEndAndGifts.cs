/*
 * Packs end-of-game results and gift, visit, attendance, character, purchase and equipment
 * requests into binary packets and hands them to Send. For several requests, when isLogin is
 * false, it saves the same changes to local storage and finishes the flow at once. Each packet
 * starts with a header holding the payload size and protocol id. Its byte array is sized as
 * payload plus HEADER_SIZE plus HEADER_LENGTH and filled in wire order by a BinaryWriter.
 * Callbacks are stored in per-request fields before sending, and some offline paths call them
 * directly. Score, ruby, gold and wing values travel XOR-encoded through the set/get helpers, and
 * the receive-state coroutines coordinate with the confirmation callbacks through shared flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System;
using ProtocolBufferData;

public partial class LoginManager : MonoBehaviour
{

	#region Protocol - Game

	/// <summary>
	/// Online, serializes a _GAMEEND_REQ in a fixed field order whose total byte count must match
	/// ph.size. Offline, saves user, card, character, item, record and map data locally and
	/// completes with the current ticket values.
	/// </summary>
	public void GameEndSingle(ProtocolBufferData._GAMEEND_REQ _req)
	{
		if(isLogin)
		{
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// Payload size is 70 fixed bytes, plus two per item count, two per map, 30, two per
			// card count and one. For example, 5 items, 3 maps and 4 cards give 70+10+6+30+8+1 =
			// 125 bytes.
			ph.size = (uint)(70 + 2 * _req.m_sItemCount.Length) + 2u * _req.m_sMapCount + 30u + (uint)(2 * _req.m_sCardCount.Length) + 1u;
			ph.protocol = (ushort)eProtocol.ePROTOCOL_GAME_END_SINGLE;

			MyDebug("Game End Protocol : " + ph.protocol + ", Data Size : " + ph.size + " m_nGoldCount:" + _req.m_nGoldCount);

			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			// Score, ruby, gold and wing are written in encoded form through the set helpers; the
			// counters after them go out raw.
			bw.Write(setMyScore(_req.m_nScore));
			bw.Write(setRubyCount(_req.m_sRubyCount));
			bw.Write(setGoldCount(_req.m_nGoldCount));
			bw.Write(setWingCount(_req.m_sWingCount));
			
			bw.Write(_req.m_nWeekKillCnt);
			bw.Write(_req.m_sEnchantCount);
			bw.Write(_req.m_sDiceCount);
			bw.Write(_req.m_sStoneCount);
			bw.Write(_req.m_sKillCount);

			bw.Write(_req.m_sTDiceCount);
			bw.Write(_req.m_sTDeathCount);
			bw.Write(_req.m_sTMagnetCount);
			bw.Write(_req.m_sTNitroCount);
			bw.Write(_req.m_sTLaserCount);
			bw.Write(_req.m_sTBossCount);
			bw.Write(_req.m_sTSkillCount);

			bw.Write(_req.m_nTotalDistance);
			bw.Write(_req.m_nTotalGameCount);

			// Every element of m_sItemCount is written, matching the two bytes per item counted in
			// the size.
			for (int i = 0; i < _req.m_sItemCount.Length; ++i)
			{
				bw.Write(_req.m_sItemCount[i]);
			}

			bw.Write(_req.m_sCurCharacter);
			bw.Write(_req.m_sCharacterEXP);

			bw.Write(_req.m_sStartMap);

			bw.Write(_req.m_sMapCount);

			// Writes m_sMapCount open-status entries taken from m_sMapInfo, so m_sMapInfo must
			// hold at least that many elements or indexing throws.
			if(_req.m_sMapCount > 0)
			{
				Debug.Log("[Socket] Game End : Map Count -> "  + _req.m_sMapCount + ", Map Info Count : " + _req.m_sMapInfo.Length);
				for(int i = 0; i < _req.m_sMapCount; i++)
				{
					bw.Write(_req.m_sMapInfo[i].m_sOpenStatus);
				}
			}

			bw.Write(_req.m_sMapCurrent);
			Debug.LogError("Send Mission Info : " + _req.m_szMission.Length);
			for(int i =0; i < _req.m_szMission.Length; ++i)
			{
				Debug.LogError("Send : " + System.Convert.ToByte(_req.m_szMission[i]));
			}
			bw.Write(_req.m_szMission);
			bw.Write(_req.m_nDistance);

			bw.Write(_req.m_sMeteo);

			bw.Write(_req.m_sEnemy);

			bw.Write(_req.m_sBoss);

			bw.Write(_req.m_sCombo);

			bw.Write(_req.m_bChangeCard);

			// One entry per card count, the last variable-length block of the payload.
			for(int i = 0; i < _req.m_sCardCount.Length; ++i)
			{
				bw.Write(_req.m_sCardCount[i]);
			}
			Log.log("Send End Data : " + (eProtocol)ph.protocol, "L");
			Send(byteBuffer);
		}
		else
		{
			SetLocalUserInfo();
			SetLocalCardInfo();
			SetLocalCharacterInfo(MyCharacterManager.Instance.m_nID, MyCharacterManager.Instance.m_CharacterInfo._exp);
			
			// The offline item list always has five slots. When ItemManager holds fewer items the
			// loop stops early and the remaining slots stay zero; items beyond the fifth are
			// ignored.
			ushort[] itemList = new ushort[5];
			for(int i = 0; i < itemList.Length; i++)
			{
				if(i < ItemManager.Instance.items.Length)
				{
					itemList[i] = (ushort)ItemManager.Instance.items[i].value;
				}
				else
				{
					break;
				}
			}
			SetLocalAllItemInfo(itemList);
			SetLocalRecordInfo();
			SetLocalMapInfo();

			// Passes the ticket count and charge seconds straight back, so offline the result step
			// sees the values TicketCheck already holds.
			onLocalGameEndComplete((ushort)TicketCheck.getTicket, (ushort)TicketCheck.g_nSecond);
		}
	}

	/// <summary>
	/// Stores the wing count and charging time in TicketCheck, refreshes the friend and gift lists
	/// from the arguments, then advances the result screen if one exists.
	/// </summary>
	public void onGameEndComplete(ProtocolBufferData._FRIEND_INFO[] _FriendList, ProtocolBufferData._GIFT_INFO[] _GiftList, ushort _nWingCount, ushort _nChargingTime)
	{
		if(isLogin)
		{
			// Online, the wing count arrives encoded and getWingCount reverses the XOR; offline it
			// is stored unchanged.
			TicketCheck.getTicket = getWingCount(_nWingCount);
		}
		else
		{
			TicketCheck.getTicket = _nWingCount;
		}
		TicketCheck.g_nSecond = _nChargingTime;
		LoadFriendInfo(_FriendList);
		ReceiveGift(_GiftList);
		
		Log.log("Send End Data (Race mode) - Success send data", "L");
		
		if(ResultManager.Instance != null)
		{
			ResultManager.Instance.NextStep();
		}
	}

	/// <summary>
	/// Performs the same ticket update and result advance as onGameEndComplete, without touching
	/// the friend or gift lists. GameEndSingle calls it on its offline path.
	/// </summary>
	public void onLocalGameEndComplete(ushort _nWingCount, ushort _nChargingTime)
	{
		if(isLogin)
		{
			TicketCheck.getTicket = getWingCount(_nWingCount);
		}
		else
		{
			TicketCheck.getTicket = _nWingCount;
		}
		TicketCheck.g_nSecond = _nChargingTime;
		
		if(ResultManager.Instance != null)
		{
			ResultManager.Instance.NextStep();
		}
	}

	public void onGameEndFailed()
	{
		Log.log("Send End Data (Race mode) - Failed send data", "L");
	}

	/// <summary>
	/// Online, sends the remaining skill count in a two-byte payload and stores the callback in
	/// GiveupShmupGameCallback without calling it. Offline, saves user info, stores the count on
	/// the first SpecialSkill item only, and calls the callback at once.
	/// </summary>
	public void ShmupGameGiveUp(ushort _skillCount, ReceiveCallback _callback = null)
	{
		if(isLogin)
		{
			GiveupShmupGameCallback = _callback;

			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			ph.size = 2;
			ph.protocol = (ushort)eProtocol.ePROTOCOL_SHMUPGIVEUP_REQ;
			
			MyDebug("Shmup Give up Protocol : " + ph.protocol + ", Data Size : " + ph.size);
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			bw.Write(_skillCount);

			Send(byteBuffer);
		}
		else
		{
			SetLocalUserInfo();
			for(int i = 0; i < ItemManager.Instance.items.Length; i++)
			{
				if(ItemManager.Instance.items[i]._type == eItemType.SpecialSkill)
				{
					SetLocalItemInfo(i, _skillCount);
					break;
				}
			}
			if(_callback != null)
				_callback();
		}
	}

	/// <summary>
	/// isLegend selects the challenge end request instead of the normal one. Online, the payload
	/// layout depends on isCardChange and isSpecialParts, and the size is computed from the same
	/// flags before anything is written.
	/// </summary>
	public void ShmupGameEnd(_SHMUP_GAMEEND_DATA _data, ReceiveCallback _callback = null, bool isLegend = false, bool isFinal = false)
	{
		if(isLogin)
		{
			Log.log("End Game (Shmup mode)", "L");
			if(ItemManager.Instance != null && ItemManager.Instance.items != null)
			{
				for(int i = 0; i < ItemManager.Instance.items.Length; i++)
				{
					Log.log(string.Format("Item Count - (Item Type : {0} , Count : {1}) -", ItemManager.Instance.items[i]._type.ToString(), ItemManager.Instance.items[i]._value), "L");
				}
			}

			// A null _data returns after the item log, before the callback is stored or anything
			// is sent.
			if(_data == null)
				return;

			Log.log(string.Format("End Game Result (Shmup Mode) stage {9} -> (is Clear : {0}, Get Gold : {1}) Get Ruby : {2}, Get Enchant : {3}, Get Dice : {4}, Remain Skill : {5}, Play Count : {6}, is Get Parts : {7}, SpecialParts : {8}, is Legend : {10}", _data.bSuccess, _data.m_nGoldCount, _data.m_sRubyCount, _data.m_sBoxCount, _data.m_sDiceCount, _data.m_sSkillCount, _data.m_sGameCount, _data.isSpecialParts, _data.isSpecialParts? _data.strPartsInven: "none", _data.m_sMapNum, isLegend ), "L");
			EndShmupGameCallback = _callback;

			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			if(!isLegend)
				ph.protocol = (ushort)eProtocol.ePROTOCOL_SHMUPEND_REQ;
			else
			{
				ph.protocol = (ushort)eProtocol.ePROTOCOL_CHALLENGE_SHMUPEND_REQ;
			}

			// The base is 19 bytes. A card change adds 16, and special parts add a two-byte length
			// plus partsSize bytes. With both set and partsSize 10, the payload is 19+16+12 = 47.
			ph.size = 19;
			if(_data.isCardChange)
				ph.size += 16;
			if(_data.isSpecialParts)
				ph.size += (uint)(2 + _data.partsSize);

			MyDebug("Game End Protocol : " + ph.protocol + ", Data Size : " + ph.size);
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			bw.Write(_data.m_sMapNum);
			bw.Write(_data.m_sGameCount);
			bw.Write(_data.bSuccess);
			bw.Write(_data.m_sRubyCount);
			bw.Write(_data.m_nGoldCount);
			bw.Write(_data.m_sBoxCount);
			bw.Write(_data.m_sDiceCount);
			bw.Write(_data.m_sSkillCount);
			bw.Write(_data.isCardChange);
			if(_data.isCardChange)
			{
				for(int i = 0; i < _data.m_sCardCount.Length; i++)
				{
					bw.Write(_data.m_sCardCount[i]);
				}
			}
			
			bw.Write(_data.isSpecialParts);
			if(_data.isSpecialParts)
			{
				// partsSize is both the written length and the number of characters of
				// strPartsInven encoded. The string must therefore have at least partsSize
				// characters, and they must encode into partsSize bytes, or GetBytes throws.
				bw.Write(_data.partsSize);
				byte[] strBuffer = new byte[_data.partsSize];
				Encoding.UTF8.GetBytes(_data.strPartsInven, 0, _data.partsSize, strBuffer, 0);
				bw.Write(strBuffer);
			}

			Send(byteBuffer);
		}
		else
		{
			// Offline, card and equipment data are saved only when the matching flags are set, and
			// shmup progress only on a successful clear.
			SetLocalUserInfo();
			if(_data.isCardChange)
			{
				SetLocalCardInfo();
			}
			if(_data.isSpecialParts)
			{
				SetLocalEquipInfo();
			}
			if(_data.bSuccess)
				SetLocalShmupInfo (_data.m_sMapNum, _data.m_sGameCount);
			// Saves the current value of the first SpecialSkill item; the break skips any later
			// items of that type.
			for(int i = 0; i < ItemManager.Instance.items.Length; i++)
			{
				if(ItemManager.Instance.items[i]._type == eItemType.SpecialSkill)
				{
					SetLocalItemInfo(i, ItemManager.Instance.items[i].value);
					break;
				}
			}

			if(_callback != null)
				_callback();
		}
	}

	/// <summary>
	/// Sends only when logged in. Offline, nothing is sent and the callback is neither stored nor
	/// called.
	/// </summary>
	public void PayGift(short _type, ReceiveCallback _callback = null)
	{
		if(isLogin)
		{
			PayGiftCallback = _callback;

			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			ph.size = 2;
			ph.protocol = (ushort)eProtocol.ePROTOCOL_PAY_LEGENDGIFT;
			
			MyDebug("Pay Gift Protocol : " + ph.protocol + ", Data Size : " + ph.size);
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			bw.Write(_type);
			
			Send(byteBuffer);
		}
	}

	/// <summary>
	/// Decodes a ruby count by XOR with a fixed constant. The unchecked casts keep only the low 16
	/// bits of both constants here. A zero input returns that fixed value instead of being decoded.
	/// </summary>
	public ushort getRubyCount(ushort sData)			// 루비
	{
		if(sData == 0)
			return unchecked((ushort)888888888);

		return (ushort)(sData ^ 290838462);
	}

	/// <summary>
	/// A zero input returns a fixed value. Anything else is XORed with m_nGoldKey, the same key
	/// setGoldCount uses, so decoding a nonzero encoded value restores the original.
	/// </summary>
	public uint getGoldCount(uint sData)			// 골드
	{
		if(sData == 0)
			return 888888888;

		return sData ^ m_nGoldKey;
	}

	/// <summary>
	/// XORs with 0x227D, the same mask setWingCount uses. For example, encoding 1 gives 0x227C and
	/// decoding 0x227C gives 1 back. A zero input returns a fixed value.
	/// </summary>
	public ushort getWingCount(ushort sData)
	{
		if(sData == 0)
			return unchecked((ushort)888888888);

		return (ushort)(sData ^ 0x0000227D);
	}

	/// <summary>
	/// Unlike the other getters, zero maps to zero; any other value is XORed with m_nScoreKey.
	/// </summary>
	public uint getMyScore(uint sData)
	{
		if(sData == 0)
			return 0;

		return sData ^ m_nScoreKey;
	}

	/// <summary>
	/// Zero stays zero; any other count is XORed with 0x1881.
	/// </summary>
	public ushort setRubyCount(ushort sData)			// 루비
	{
		if(sData == 0)
			return 0;

		return (ushort)(sData ^ 0x00001881);
	}

	/// <summary>
	/// Uses the same key as getGoldCount. Zero stays zero, so a zero count is sent as zero.
	/// </summary>
	public uint setGoldCount(uint sData)			// 골드
	{
		if(sData == 0)
			return 0;
		
		return sData ^ m_nGoldKey;
	}

	/// <summary>
	/// A count equal to 0x227D encodes to zero, which getWingCount treats as its zero case rather
	/// than decoding.
	/// </summary>
	public ushort setWingCount(ushort sData)
	{
		if(sData == 0)
			return 0;

		return (ushort)(sData ^ 0x0000227D);
	}

	/// <summary>
	/// Zero stays zero and other scores are XORed with m_nScoreKey; getMyScore applies the same
	/// operation.
	/// </summary>
	public uint setMyScore(uint sData)
	{
		if(sData == 0)
			return 0;

		return sData ^ m_nScoreKey;
	}
	
	#endregion

	#region Protocol - Receive State

	/// <summary>
	/// 현재 수신 여부 값을 가져온다.
	/// </summary>
	/// <value><c>true</c> if get my receive state; otherwise, <c>false</c>.</value>
	public bool GetMyReceiveState
	{
		get
		{
			return isReceiveState;
		}
	}

	/// <summary>
	/// 수신 여부 Set을 Block 해야할 때 response.
	/// </summary>
	public IEnumerator SetMyReceiveState()
	{
		// While receiving is on, this clears the check flag, shows the confirmation message and
		// polls each frame until ReceiveOFF_OK or ReceiveOFF_CANCEL sets isReceiveCheck. Only a
		// confirmed result sends the block request. When receiving is off, the request to allow it
		// goes out without asking.
		if(isReceiveState)
		{	//수신 block여부를 확인하는 메시지를 띄운다.
			isReceiveCheck = false;
			ShowErrorMessage("SET_BLOCK_MESSAGE", null, null);
			while(!isReceiveCheck)
				yield return null;
			if(isReceiveStateResult)
			{	//메시지 성공시 수신을 block한다.
				yield return StartCoroutine("MyReceiveStateREQ", true);
			}
		}
		else
		{	//수신 허용으로 설정한다.
			yield return StartCoroutine("MyReceiveStateREQ", false);
		}
		// Both flags are reset after either branch so the next call starts a fresh confirmation.
		isReceiveCheck = false;
		isReceiveStateResult = false;
	}

	/// <summary>
	/// 내 수신 여부를 Field에 추가하도록 서버로 요청한다.
	/// </summary>
	/// <returns>The my receive state.</returns>
	public IEnumerator MyReceiveStateREQ(bool _isReceiveState)
	{
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = 0;
		// The argument is the state being left: false requests receiving on, true requests it off.
		if(!_isReceiveState)
			ph.protocol = (ushort)eProtocol.ePROTOCOL_RECEIVE_SET_ON_REQ;
		else
			ph.protocol = (ushort)eProtocol.ePROTOCOL_RECEIVE_SET_OFF_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		Send(byteBuffer);

		// Polls each frame until isReceiveState no longer equals the argument. This method never
		// changes that field, so the coroutine, and any caller waiting on it, finishes only once
		// another path flips it.
		while(_isReceiveState == isReceiveState)
			yield return null;
		MyDebug("Set My Receive State !!!!");
		yield return null;
	}

	/// <summary>
	/// 수신 block을 수락하는 메시지 콜백 함수
	/// </summary>
	public void ReceiveOFF_OK()
	{
		// Setting isReceiveCheck releases the wait loop in SetMyReceiveState, and a true
		// isReceiveStateResult makes it send the block request.
		isReceiveCheck = true;
		isReceiveStateResult = true;
		MainMenu.Instance.CheckPopup(false);
		MyAndroidBackKey.isInactive = true;
	}

	/// <summary>
	/// 수신 block을 취소한 메시지 콜백 함수
	/// </summary>
	public void ReceiveOFF_CANCEL()
	{
		// Releases the same wait loop with a false result, so no request is sent.
		isReceiveCheck = true;
		isReceiveStateResult = false;
		MainMenu.Instance.CheckPopup(false);
		MyAndroidBackKey.isInactive = true;
	}

	#endregion

	#region Protocol - Attend

	/// <summary>
	/// 받은 출석체크 데이터를 이용하여 request에 대응되는 callback 함수를 호출하는 함수.
	/// </summary>
	/// <returns>The daily check.</returns>
	/// <param name="_resultCallback">Result callback.</param>
	public void SendDailyCheck(AttendResult _resultCallback = null)
	{
		// A null argument leaves the previously stored attendResult in place rather than clearing
		// it.
		if(_resultCallback != null)
			attendResult = _resultCallback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		// The payload is zero bytes, so only the header is sent.
		ph.size = 0;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_ATTEND_START_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		Send(byteBuffer);
	}
	/// <summary>
	/// 받은 출석체크 데이터를 이용하여 request에 대응되는 callback 함수를 호출하는 함수.
	/// </summary>
	/// <param name="_resultCallback">Result callback.</param>
	public void GetDaily(AttendDayCallback _resultCallback = null)
	{
		// As in SendDailyCheck, a null argument keeps the earlier attendCountCallback.
		if(_resultCallback != null)
			attendCountCallback = _resultCallback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = 0;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_ATTEND_CHECK_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		Send(byteBuffer);
	}

	#endregion

	#region Protocol - Gift

	/// <summary>
	/// 기프트 박스 요청
	/// </summary>
	/// <param name="_callback">Callback.</param>
	public void CheckGiftBox(ReceiveCallback _callback = null)
	{
		// Assigned unconditionally, so a null argument clears any earlier gift-list callback.
		GiftListCallback = _callback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = USER_ID_SIZE;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_GIFT_GET_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		// The ID goes into a zero-filled field of fixed USER_ID_SIZE. GetBytes throws if its UTF-8
		// bytes do not fit.
		byte[] strBuffer = new byte[USER_ID_SIZE];
		Encoding.UTF8.GetBytes(m_strMyId, 0, m_strMyId.Length, strBuffer, 0);
		bw.Write(strBuffer);
		
		Send(byteBuffer);
	}
	/// <summary>
	/// 선물 보낼 때
	/// </summary>
	/// <param name="_receiver">Receiver.</param>
	/// <param name="_giftType">Gift type.</param>
	/// <param name="_giftCount">Gift count.</param>
	public void SendGift(string _receiver, int _giftType, int _giftCount)
	{
		MyDebug("Send Gift -> Receiver : " + _receiver + ", Gift Type : " + _giftType + ", Gift Count : " + _giftCount);

		_SEND_GIFT_REQ sgr = new _SEND_GIFT_REQ();
		sgr._header = new _PROTOCOL_HEADER();
		sgr._header.protocol = (ushort)eProtocol.ePROTOCOL_GIFT_SEND_REQ;
		// The payload is the fixed-width receiver ID plus a two-byte gift type and a two-byte gift
		// count.
		sgr._header.size = USER_ID_SIZE + sizeof(ushort) + sizeof(ushort);
		sgr.m_strFriendID = _receiver;
		// Casting to ushort keeps only the low 16 bits of the int arguments.
		sgr.m_sGiftType = (ushort)_giftType;
		sgr.m_sGiftCount = (ushort)_giftCount;
		
		byte[] byteBuffer = new byte[sgr._header.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(sgr._header.size);
		bw.Write(sgr._header.protocol);
		
		byte[] strBuffer = new byte[USER_ID_SIZE];
		Encoding.UTF8.GetBytes(sgr.m_strFriendID, 0, sgr.m_strFriendID.Length, strBuffer, 0);
		bw.Write(strBuffer);
		
		bw.Write(sgr.m_sGiftType);
		bw.Write(sgr.m_sGiftCount);

		Send(byteBuffer);
	}
	/// <summary>
	/// 수신 check 요청
	/// </summary>
	/// <param name="_strID">String I.</param>
	/// <param name="_callback">Callback.</param>
	public void CheckUserReceiveState(string _strID, ReceiveShortCallback _callback = null)
	{
		CheckReceiveStateCallback = _callback;

		// Unlike the fixed-width ID fields elsewhere, this request sends a two-byte length
		// followed by exactly that many bytes. The length is the string's character count, used
		// both for the buffer size and for the characters encoded. An ID whose UTF-8 form is
		// longer than its character count therefore makes GetBytes throw.
		int nIDSize = _strID.Length;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		// For a 6-character ID, the payload is 6 + 2 = 8 bytes.
		ph.size = (uint)(nIDSize + sizeof(ushort));
		ph.protocol = (ushort)eProtocol.ePROTOCOL_CHECK_RECEIVE_STATE_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		bw.Write((ushort)nIDSize);
		byte[] strBuffer = new byte[nIDSize];
		Encoding.UTF8.GetBytes(_strID, 0, nIDSize, strBuffer, 0);
		bw.Write(strBuffer);
		
		Send(byteBuffer);
	}
	/// <summary>
	/// 기프트 수신 callback
	/// </summary>
	/// <param name="_giftList">Gift list.</param>
	public void ReceiveGift(_GIFT_INFO[] _giftList)
	{
		// Hands the list to GiftManager; onGameEndComplete also routes its gift list through here.
		GiftManager.Instance.SetGiftList(_giftList);
	}
	/// <summary>
	/// 기프트 수령 요청 단건
	/// </summary>
	/// <param name="_giftInfo">Gift info.</param>
	/// <param name="_callback">Callback.</param>
	public void ReceiveItem(_GIFT_INFO _giftInfo, ReceiveCallback _callback)
	{
		ReceiveItemCallback = _callback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		// Carries the sender ID, gift type, gift number and date. The ID and the date are each
		// padded into a zero-filled fixed-size field.
		ph.size = USER_ID_SIZE + sizeof(ushort)*2 + DATE_SIZE;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_GIFT_RECV_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		byte[] strBuffer = new byte[USER_ID_SIZE];
		Encoding.UTF8.GetBytes(_giftInfo.m_strFriendID, 0, _giftInfo.m_strFriendID.Length, strBuffer, 0);
		bw.Write(strBuffer);
		
		bw.Write(_giftInfo.m_sGiftType);
		bw.Write(_giftInfo.m_sGiftNum);
		
		byte[] dateBuffer = new byte[DATE_SIZE];
		Encoding.UTF8.GetBytes(_giftInfo.m_strGiftDate, 0, _giftInfo.m_strGiftDate.Length, dateBuffer, 0);
		bw.Write(dateBuffer);
		
		Send(byteBuffer);
	}
	/// <summary>
	/// 기프트 수령 요청 전체
	/// </summary>
	/// <param name="_giftCount">Gift count.</param>
	/// <param name="_callback">Callback.</param>
	public void ReceiveItem(ushort _giftCount, ReceiveCallback _callback)
	{
		ReceiveAllCallback = _callback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		// Claim-all request: the payload is just the two-byte gift count, and the callback goes to
		// a different field from the single-gift overload.
		ph.size = sizeof(ushort);
		ph.protocol = (ushort)eProtocol.ePROTOCOL_GET_TOTAL_GIFT_COUNT_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		bw.Write(_giftCount);

		Send(byteBuffer);
	}

	#endregion

	#region Protocol - Visit

	/// <summary>
	/// 친구 방문하기 protocol.
	/// </summary>
	/// <param name="_friendID">Friend I.</param>
	/// <param name="_callback">Callback.</param>
	public void VisitFriendREQ(string _friendID, ReceiveUserCallback _callback = null)
	{
		// The friend's ID is recorded in FriendHangarInfo before the request is sent, so it is set
		// before any reply is handled.
		GetVisitCallback = _callback;
		FriendHangarInfo.Instance.SetUserID(_friendID);
		Debug.Log("Visit Friend : " + _friendID);
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = USER_ID_SIZE;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_BEE_VISIT_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		byte[] strBuffer = new byte[USER_ID_SIZE];
		Encoding.UTF8.GetBytes(_friendID, 0, _friendID.Length, strBuffer, 0);
		bw.Write(strBuffer);
		
		Send(byteBuffer);
	}
	/// <summary>
	/// 친구 방문하기 gauge 요청
	/// </summary>
	/// <param name="_userInfo">User info.</param>
	public void VisitFriendACK(_USER_INFO _userInfo)
	{
		// The hangar info is initialized from the received user data before the asynchronous load
		// of Scene_Friends begins.
		FriendHangarInfo.Instance.Initialize(_userInfo);
		Application.LoadLevelAsync("Scene_Friends");
	}
	/// <summary>
	/// 받은 방문 체크 수 가져오기
	/// </summary>
	/// <param name="_callback">Callback.</param>
	public void VisitFriendCount(ReceiveCallback _callback = null)
	{
		VisitCountCallback = _callback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = 0;
		ph.protocol = (ushort)eProtocol.ePROTOCOL_ALLOWCNT_REQ;

		// Allocated without ph.size, which is zero here, so the buffer holds only the header.
		byte[] byteBuffer = new byte[HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);

		Send(byteBuffer);

		Debug.Log("Sent Protocol : " + ph.protocol.ToString() + ", " + (int)ph.protocol);
	}
	/// <summary>
	/// 인터페이스 off 등의 이유로 방문 체크 수요 사용하지 않음.
	/// </summary>
	/// <param name="_friendID">Friend I.</param>
	/// <param name="_isVisit">If set to <c>true</c> is visit.</param>
	/// <param name="_callback">Callback.</param>
	public void SetFriendVisitFlag(string _friendID, bool _isVisit, ReceiveCallback _callback = null)
	{
		SetVisitCallback = _callback;
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ph.size = USER_ID_SIZE;
		// true selects the allow-set request and false the allow-reset request; both carry the
		// same fixed-width friend ID.
		if(_isVisit)
			ph.protocol = (ushort)eProtocol.ePROTOCOL_ALLOWSET_REQ;
		else
			ph.protocol = (ushort)eProtocol.ePROTOCOL_ALLOWRESET_REQ;
		
		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);
		
		byte[] strBuffer = new byte[USER_ID_SIZE];
		Encoding.UTF8.GetBytes(_friendID, 0, _friendID.Length, strBuffer, 0);
		bw.Write(strBuffer);
		
		Send(byteBuffer);
	}

	#endregion

	#region Protocol - Character

	/// <summary>
	/// 캐릭터 교체 protocol. 꽃병에서 사용변경
	/// </summary>
	/// <param name="_curIndex">Current index.</param>
	/// <param name="_callback">Callback.</param>
	public void ChangeCharacter(ushort _curIndex, ReceiveCallback _callback = null)
	{
		// Online, sends the new index in a two-byte payload. Offline, saves it locally and calls
		// the callback immediately.
		if(isLogin)
		{
			ChangeCharCallback = _callback;
			
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			ph.size = sizeof(ushort);
			ph.protocol = (ushort)eProtocol.ePROTOCOL_CHA_CHANGECAHRACTER_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			bw.Write(_curIndex);
			
			Send(byteBuffer);
		}
		else
		{
			SetLocalCurCharInfo(_curIndex);
			if(_callback != null)
				_callback();
		}
	}

	/// <summary>
	/// 캐릭터 구매 protocol. 꽃병에서 사서 변경
	/// </summary>
	/// <param name="_curIndex">Current index.</param>
	/// <param name="_buyIndex">Buy index.</param>
	/// <param name="_callback">Callback.</param>
	public void BuyCharacter(ushort _curIndex, ushort _buyIndex, ReceiveCallback _callback = null)
	{
		if(isLogin)
		{
			BuyCharCallback = _callback;
			
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// Ten bytes: the current index, the bought index, the encoded ruby (two bytes) and the
			// encoded gold (four bytes), with ruby and gold read from CashManager at send time.
			ph.size = sizeof(ushort) * 2 + sizeof(ushort) + sizeof(uint);
			ph.protocol = (ushort)eProtocol.ePROTOCOL_CHA_BUYCHARACTER_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			bw.Write(_curIndex);
			bw.Write(_buyIndex);
			bw.Write(setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond)));
			bw.Write(setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin)));
			
			Send(byteBuffer);
		}
		else
		{
			// Offline, sets the current character, stores 1 for the bought index through
			// SetLocalCharacterInfo, saves user info, then calls back.
			SetLocalCurCharInfo(_curIndex);
			SetLocalCharacterInfo(_buyIndex, 1);
			SetLocalUserInfo();
			if(_callback != null)
				_callback();
		}
	}

	#endregion

	#region Protocol - Buy

	/// <summary>
	/// 캐쉬 & 골드, 즉 돈을 사용하는 관련된 아이템 구매 protocol
	/// </summary>
	/// <param name="items">Items.</param>
	/// <param name="_sRuby">S ruby.</param>
	/// <param name="_nGold">N gold.</param>
	/// <param name="_callback">Callback.</param>
	public void BuyItem(ushort[] items, ushort _sRuby, uint _nGold, ReceiveCallback _callback = null)
	{
		if(isLogin)
		{
			BuyItemCallback = _callback;
			
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// Two bytes per item plus encoded ruby and gold; three items give 6 + 2 + 4 = 12
			// bytes.
			ph.size = (uint)(sizeof(ushort) * items.Length + sizeof(ushort) + sizeof(uint));
			ph.protocol = (ushort)eProtocol.ePROTOCOL_ITEM_BUY_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			for(int i = 0; i < items.Length; i++)
			{
				bw.Write(items[i]);
			}
			bw.Write(setRubyCount(_sRuby));
			bw.Write(setGoldCount(_nGold));
			
			Send(byteBuffer);
		}
		else
		{
			// Offline, the callback runs before SetLocalUserInfo, so it executes before the user
			// info is saved.
			SetLocalAllItemInfo(items);
			if(_callback != null)
				_callback();
			SetLocalUserInfo();
		}
	}
	/// <summary>
	/// 결제 검증 전용 REQ, ACK - Client to Server
	/// </summary>
	/// <param name="receipt">Receipt.</param>
	/// <param name="_callback">Callback.</param>
	public void PayReceiptCheck(string receipt, ReceiveShortCallback _callback = null)
	{
		// Sends only outside the editor with isTest false. In the editor or in test mode, the
		// callback receives 1 immediately and no request goes out.
		if(!Application.isEditor && !isTest)
		{
			byte[] recipeByte = System.Text.Encoding.UTF8.GetBytes(receipt);

			_receiptCallback = _callback;

			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// A two-byte length prefix plus the receipt's UTF-8 bytes, counted from the encoded
			// array so multibyte characters are sized correctly.
			ph.size = 2 + (uint)recipeByte.Length;
			ph.protocol = (ushort)eProtocol.ePROTOCOL_VERFY_RECEIPT;

			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);

			bw.Write(ph.size);
			bw.Write(ph.protocol);

			bw.Write((short)recipeByte.Length);
			bw.Write(recipeByte);

			Send(byteBuffer);
		}
		else
		{
			if(_callback != null)
				_callback(1);
		}
	}
	/// <summary>
	/// 결제 REQ , Store 아이템, 일단 기획상으로는 루비밖에 없음.
	/// </summary>
	/// <param name="m_sType">M s type.</param>
	/// <param name="m_sCount">M s count.</param>
	/// <param name="_callback">Callback.</param>
	public void SetPayREQ(ushort m_sType, ushort m_sCount, PayCallback _callback = null)
	{
		if(isLogin)
		{
			_payCallback = _callback;
			
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// Twelve bytes: type, count, then encoded ruby, gold and wing taken from the current
			// CashManager and TicketCheck values.
			ph.size = sizeof(ushort) * 2 + sizeof(ushort) + sizeof(uint) + sizeof(ushort);
			ph.protocol = (ushort)eProtocol.ePROTOCOL_PAY_PURCHASE_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			bw.Write(m_sType);
			bw.Write(m_sCount);
			
			bw.Write(setRubyCount((ushort)CashManager.GameDiamond));
			bw.Write(setGoldCount((uint)CashManager.GameCoin));
			bw.Write(setWingCount((ushort)TicketCheck.getTicket));
			
			Send(byteBuffer);
		}
		else
		{
			// Guest path: uses a different protocol whose payload also carries an OS code, a
			// version and a length-prefixed ID before the same purchase fields.
			_payCallback = _callback;

			string id = "localUser";
			byte[] idStrByte = System.Text.Encoding.Default.GetBytes(id);
			Debug.Log("ID Size : " + idStrByte.Length);
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			// The payload is 18 bytes plus the ID length; the nine-byte "localUser" gives 27.
			ph.size = (uint)(2 + 2 + sizeof(ushort) + idStrByte.Length + 2 + 2 + 2 + 4 + 2);
			ph.protocol = (ushort)eProtocol.ePROTOCOL_PAY_PURCHASE_GUEST_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			bw.Write(GetOSCode());
			if(!isTest)
			{
				bw.Write(m_sVersion);
			}
			else
			{
				// Test builds send 30000 in place of m_sVersion.
				bw.Write((short)30000);
			}
			
			bw.Write((ushort)idStrByte.Length);
			bw.Write(idStrByte);
			
			bw.Write(m_sType);
			bw.Write(m_sCount);
			
			bw.Write(setRubyCount((ushort)CashManager.GameDiamond));
			bw.Write(setGoldCount((uint)CashManager.GameCoin));
			bw.Write(setWingCount((ushort)TicketCheck.getTicket));
			
			Send(byteBuffer);
		}
	}
	/// <summary>
	/// 결제 REQ, Client to Server 현재로는 package 아이템 구매에만 사용.
	/// </summary>
	/// <param name="_receipt">Receipt.</param>
	/// <param name="m_sType">M s type.</param>
	/// <param name="m_sCount">M s count.</param>
	/// <param name="_callback">Callback.</param>
	public void SetPayREQ(string _receipt, ushort m_sType, ushort m_sCount = 0, PayPackageCallback _callback = null)
	{
		_payPackageCallback = _callback;
		
		_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
		ushort nReceiptsize = (ushort)_receipt.Length;
		// Sized for the longer package layout, 14 bytes plus the receipt length; a 100-character
		// receipt gives 114. The gift box branch writes fewer fields, leaving the tail of the
		// buffer zero.
		ph.size = (uint)(sizeof(ushort) + nReceiptsize + sizeof(ushort) + sizeof(ushort) + sizeof(ushort) + sizeof(uint) + sizeof(ushort));
		// Types 2000 and above use the gift box purchase request; lower types use the package
		// purchase request.
		if(m_sType >= 2000)
			ph.protocol = (ushort)eProtocol.ePROTOCOL_GIFT_BOX_PURCHASE_REQ;
		else
			ph.protocol = (ushort)eProtocol.ePROTOCOL_PACKAGE_PURCHASE_REQ;

		byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
		MemoryStream ms = new MemoryStream(byteBuffer, true);
		BinaryWriter bw = new BinaryWriter(ms);
		
		bw.Write(ph.size);
		bw.Write(ph.protocol);

		// The receipt's character count serves as both the prefix and the number of characters
		// encoded, so a receipt containing multibyte characters makes GetBytes throw.
		bw.Write(nReceiptsize);
		byte[] receiptBuffer = new byte[nReceiptsize];
		Encoding.UTF8.GetBytes(_receipt, 0, nReceiptsize, receiptBuffer, 0);
		bw.Write(receiptBuffer);

		bw.Write(m_sType);
		if(m_sType >= 2000)
		{
			bw.Write(setRubyCount((ushort)CashManager.GameDiamond));
		}
		else
		{
			bw.Write(m_sCount);
			
			bw.Write(setRubyCount((ushort)CashManager.GameDiamond));
			bw.Write(setGoldCount((uint)CashManager.GameCoin));
			bw.Write(setWingCount((ushort)TicketCheck.getTicket));
		}
		
		Send(byteBuffer);
	}

	#endregion

	#region Protocol - Equip

	/// <summary>
	/// 파츠 인벤토리용 분해하기
	/// </summary>
	/// <param name="_sEnchant">_s enchant.</param>
	/// <param name="_nType">_n type.</param>
	/// <param name="_partsID">_parts I.</param>
	public void BreakEquip(ushort _sEnchant, ushort _nType, string _partsID)
	{
		if(isLogin)
		{
			_PROTOCOL_HEADER ph = new _PROTOCOL_HEADER();
			ushort uSize = (ushort)_partsID.Length;
			// Three two-byte fields (type, ID length, enchant) plus the ID bytes; a 12-character
			// ID gives 18 bytes.
			ph.size = (uint)(sizeof(ushort) * 3 + uSize);
			ph.protocol = (ushort)eProtocol.ePROTOCOL_PARTS_BREAK_REQ;
			
			byte[] byteBuffer = new byte[ph.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream(byteBuffer, true);
			BinaryWriter bw = new BinaryWriter(ms);
			
			bw.Write(ph.size);
			bw.Write(ph.protocol);
			
			// Wire order is type, ID length, ID, enchant, which differs from the parameter order.
			bw.Write(_nType);
			bw.Write(uSize);
			byte[] partsBuffer = new byte[uSize];
			Encoding.UTF8.GetBytes(_partsID, 0, uSize, partsBuffer, 0);
			bw.Write(partsBuffer);
			bw.Write(_sEnchant);

			Send(byteBuffer);
		}
		else
		{
			// Offline, no packet is sent; user and equipment data are saved locally, and there is
			// no callback to call.
			SetLocalUserInfo();
			SetLocalEquipInfo();
		}
	}

	#endregion
}
