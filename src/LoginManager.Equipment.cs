/*
 * Builds equipment, hangar, banner, coupon, option and mission requests as length-prefixed binary
 * packets and sends them to the game server, and credits reward items locally. Each sender
 * allocates a zeroed buffer sized from the body length plus HEADER_SIZE and HEADER_LENGTH. It
 * writes the body size and protocol code with BinaryWriter, appends the body and passes the whole
 * buffer to Send. Most equipment and hangar senders check isLogin first; when it is false they
 * skip the network and refresh local state through the SetLocal methods. Callbacks are stored in
 * shared fields on the online path and called directly on the offline path, and SetPartsInfo
 * chains two sends by waiting on the shared _isSendParts flag.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public partial class LoginManager : MonoBehaviour
{
	/// <summary>
	/// Body layout is ruby (2 bytes), gold (4), type (2), ID length (2), then the ID bytes. For the
	/// ID "P01", that gives 2 + 4 + 2 + 2 + 3 = 13 as the body size.
	/// </summary>
	public void BuyEquipment(ushort _sRuby, uint _nGold, ushort _nType, string _partsID)
    {
		Debug.LogError("Ruby : " + _sRuby + ", Gold : " + _nGold + ", Type : " + _nType + ", partsID : " + _partsID);

		if (isLogin)
		{
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length; 
			// The header size counts only the body; the header bytes are added separately when the
			// buffer is allocated.
			proheader.size = (uint)(2 + 4 + 2 + 2 + sIDSize);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_BUY;
			
			// new byte[] is zero-filled, so any bytes after the last write stay zero and are still
			// sent, because Send receives the whole array.
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			// BinaryWriter writes little-endian, so the size goes out as a 4-byte uint and the
			// protocol code as a 2-byte ushort, ahead of the body.
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sRuby);
			writer.Write(_nGold);
			writer.Write(_nType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			// The buffer is sized by character count, not encoded length, so IDs must be
			// single-byte text; a character that needs more than one UTF-8 byte makes GetBytes
			// throw for lack of room.
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			Send(packetData);		
		}
		else
		{
			// Offline, nothing is charged on a server; user and equipment info are simply reloaded
			// from local data.
			SetLocalUserInfo();
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Item-code variant with a fixed 8-byte body: ruby (2), gold (4), item code (2), sent under
	/// PRO_EQUIP_BUY1 instead of PRO_EQUIP_BUY.
	/// </summary>
	public void BuyEquipment(ushort _sRuby, uint _nGold, ushort _sItemCode)
	{
		Debug.LogError("Ruby : " + _sRuby + ", Gold : " + _nGold + ", ItemCode : " + _sItemCode);

		if (isLogin)
		{
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			proheader.size = 4 + 2 + 2;
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_BUY1;
			
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sRuby);
			writer.Write(_nGold);
			writer.Write(_sItemCode);

			Send(packetData);		
		}
		else
		{
			SetLocalUserInfo();
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Body is type (2), ID length (2), ID bytes, inventory list length (2), inventory bytes, then
	/// the current CashManager.GameEnchant value. The size formula reserves 4 bytes for that
	/// trailing value on top of the two length prefixes.
	/// </summary>
	public void EnchantEquipment(ushort _nType, string _partsID, string _invenIDs, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			// The callback is only stored here; this method never calls it on the online path. A
			// second call before it is used replaces the earlier one.
			SetEquipEnchantCallback = _callback;

            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			ushort stLen = (ushort)_invenIDs.Length;
			proheader.size = (uint)(4 + sIDSize + 2 + stLen + 2 + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_ENCHANT;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
            // For "A1" and "x,y,z", this logs data 7 and header 4 + 2 + 2 + 5 + 2 + 2 = 17.
            Debug.Log("Size : " + packetData.Length + ", data : " + (sIDSize + stLen) + ", header : " + proheader.size);

			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_nType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			writer.Write(stLen);
			byte[] invenIDs = new byte[stLen];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, stLen, invenIDs, 0);
			writer.Write(invenIDs);

			writer.Write(CashManager.GameEnchant);

            Debug.Log("Size : " + ms.Capacity);

			Send(packetData);						
		}	
		else
		{
			// The offline order is user info, then the callback, then equipment info, so the
			// callback sees refreshed user info but not yet refreshed equipment info.
			SetLocalUserInfo();

			if (_callback != null)
			{
				_callback();
			}
			SetLocalEquipInfo();
		}
	}
			
	/// <summary>
	/// Same layout and size formula as EnchantEquipment, but under PRO_EQUIP_COLOR and with a ruby
	/// count as the trailing field instead of the enchant count.
	/// </summary>
	public void SetEquipColor (ushort _nType, string _partsID, string _invenIDs, int _cost, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetEquipColorCallback = _callback;

            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			ushort stLen = (ushort)_invenIDs.Length;
			proheader.size = (uint)(4 + sIDSize + 2 + stLen + 2 + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_COLOR;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			Debug.Log ("Size : " + packetData.Length + ", data : " + (sIDSize + stLen) + ", header : " + proheader.size);

			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_nType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			writer.Write(stLen);
			byte[] invenIDs = new byte[stLen];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, stLen, invenIDs, 0);
			writer.Write(invenIDs);

            // The value written is the ruby balance after paying _cost, passed through
            // setRubyCount; with GameDiamond 120 and _cost 30, it is 90.
            writer.Write(setRubyCount((ushort)(CashManager.GameDiamond - _cost)));
			
			Debug.Log ("Size : " + ms.Capacity);
			Send(packetData);						
		}	
		else
		{
			// The offline order is the reverse of EnchantEquipment: equipment info first, then the
			// callback, then user info.
			SetLocalEquipInfo();

			if (_callback != null)
			{
				_callback();
			}
			SetLocalUserInfo();
		}
	}

	/// <summary>
	/// Body is one ushort per card count, then type (2), ID length (2) and the ID bytes.
	/// </summary>
	public void LotteryEquipment(ushort[] _cardCount, ushort _nType, string _partsID)
	{
		if (isLogin)
		{
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			// With three card counts and ID "AB", the size is 2 * 3 + 2 + 2 + 2 = 12.
			proheader.size = (uint)(2 * _cardCount.Length + 2 + 2 + sIDSize);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_LOTTERY;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			// Card counts are written in array order with no count prefix, so the receiver gets
			// only the total size to tell how many there are.
			for (int i = 0; i < _cardCount.Length; i++)
			{
				writer.Write(_cardCount[i]);
			}
			writer.Write(_nType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			Send(packetData);						
		}	
		else
		{
			// The two lottery overloads log different labels so the offline paths can be told
			// apart; both reload equipment and card info.
			Debug.Log ("Lottery1");
			SetLocalEquipInfo();
			SetLocalCardInfo();
		}
	}

	/// <summary>
	/// Item-code variant: card counts followed by a single 2-byte item code, sent under
	/// PRO_EQUIP_LOTTERY1.
	/// </summary>
	public void LotteryEquipment(ushort[] _cardCount, ushort _sItemCode)
	{
		if (isLogin)
		{
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			proheader.size = (uint)(2 * _cardCount.Length + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_LOTTERY1;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			for (int i = 0; i < _cardCount.Length; i++)
			{
				writer.Write(_cardCount[i]);
			}
			writer.Write(_sItemCode);

			Send(packetData);						
		}	
		else
		{
			Debug.Log ("Lottery2");
			SetLocalEquipInfo();
			SetLocalCardInfo();
		}
	}


	/// <summary>
	/// Starts the coroutine and returns at once, so the caller must rely on _callback to learn when
	/// both sends have been acknowledged.
	/// </summary>
	public void SetAllPartsInfo (string[] _strBodies, string[] _strWings, string[] _strOption, CallbackSetParts _callback = null)
	{
		StartCoroutine(SetPartsInfo(_strBodies, _strWings, _strOption, _callback));
	}

	/// <summary>
	/// Index 1 of each array carries the full inventory and index 0 the equipped part, so all three
	/// arrays need at least two elements. The inventory is sent first and the current parts second.
	/// </summary>
	public IEnumerator SetPartsInfo (string[] _strBodies, string[] _strWings, string[] _strOption, CallbackSetParts _callback = null)
	{
		MyDebug ("Send All Inven ->\nBody : " + _strBodies [1] + "\nWing : " + _strWings [1] + "\nOption : " + _strOption [1]);
		SetPartsInven(_strBodies[1], _strWings[1], _strOption[1]);
		// Polls once per frame until other code sets _isSendParts; if it is never set, the
		// coroutine stays here and _callback never runs.
		while (!_isSendParts)
		{
			yield return null;
		}
		// The flag is cleared before the second send so that the next wait needs a fresh signal
		// rather than reusing the first one.
		_isSendParts = false;

		MyDebug ("Send Current Inven ->\nBody : " + _strBodies [0] + "\nWing : " + _strWings [0] + "\nOption : " + _strOption [0]);
		SetCurrentParts(_strBodies[0], _strWings[0], _strOption[0], string.Empty);
		while (!_isSendParts)
		{
			yield return null;
		}
		_isSendParts = false;

		// Runs only after both sends have been signalled through _isSendParts.
		if (_callback != null)
			_callback ();
		
		yield return null;
	}

	/// <summary>
	/// Body is type (2), ID length (2), ID bytes, inventory length (2) and inventory bytes; the
	/// size 4 + sIDSize + 2 + stLen matches that exactly.
	/// </summary>
	public void SetPartsInfo (ushort _sType, string _partsID, string _invenIDs, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetPartsInfoCallback = _callback;

            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			ushort stLen = (ushort)_invenIDs.Length;

			Debug.LogWarning("Set parts type" + _sType + ", InvenSize : " + stLen + ", _partsID : " + _partsID + "\n_invenIDs : " + _invenIDs);

			// For the ID "B7" and inventory "B1,B7", the size is 4 + 2 + 2 + 5 = 13.
			proheader.size = (uint)(4 + sIDSize + 2 + stLen + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_CURRENT;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			writer.Write(stLen);
			byte[] invenIDs = new byte[stLen];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, stLen, invenIDs, 0);
			writer.Write(invenIDs);
			Send(packetData);						
		}	
		else
		{
			// The offline path reloads equipment info and then calls the callback; user info is
			// not reloaded here.
			SetLocalEquipInfo();
			if (_callback != null)
			{
				_callback();
			}
		}
	}

	/// <summary>
	/// Extends the SetPartsInfo body with a pay type (2-byte short) and a pay value (4-byte uint),
	/// which adds 6 to the size formula.
	/// </summary>
	public void SetPartsInfo1(ushort _sType, string _partsID, string _invenIDs, short _sPayType, uint _nPayValue, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetPartsInfoCallback = _callback;

            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			ushort stLen = (ushort)_invenIDs.Length;

			Debug.LogWarning("Set parts type" + _sType + ", InvenSize : " + stLen + ", _partsID : " + _partsID + "\n_invenIDs : " + _invenIDs);

			proheader.size = (uint)(4 + sIDSize + 2 + stLen + 2 + 2 + 4);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_CURRENT2;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			writer.Write(stLen);
			byte[] invenIDs = new byte[stLen];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, stLen, invenIDs, 0);
			writer.Write(invenIDs);

			writer.Write(_sPayType);
			writer.Write(_nPayValue);

			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
			if (_callback != null)
			{
				_callback();
			}
		}
	}

	/// <summary>
	/// Shares PRO_EQUIP_CURRENT2 with SetPartsInfo1 but writes the pay value as a 2-byte ushort, so
	/// for the same strings its body is 2 bytes shorter.
	/// </summary>
	public void SetPartsInfo2(ushort _sType, string _partsID, string _invenIDs, short _sPayType, ushort _nPayValue, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetPartsInfoCallback = _callback;

            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;        
			ushort stLen = (ushort)_invenIDs.Length;

			Debug.LogWarning("Set parts type" + _sType + ", InvenSize : " + stLen + ", _partsID : " + _partsID + "\n_invenIDs : " + _invenIDs);

			proheader.size = (uint)(4 + sIDSize + 2 + stLen + 2 + 2 + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_CURRENT2;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);
			writer.Write(stLen);
			byte[] invenIDs = new byte[stLen];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, stLen, invenIDs, 0);
			writer.Write(invenIDs);

			writer.Write(_sPayType);
			writer.Write(_nPayValue);

			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
			if (_callback != null)
			{
				_callback();
			}
		}
	}

	/// <summary>
	/// Body is three length-prefixed strings in the order body, wing, option. _specialId is not
	/// written into the packet.
	/// </summary>
	public void SetCurrentParts(string _bodyId, string _wingId, string _optionId, string _specialId)
	{
    
		if (isLogin)
		{
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

            // cInfo only gathers the lengths and strings before they are written; it is not sent
            // or kept.
            _My_INVEN_INFO cInfo = new _My_INVEN_INFO();

			// For "b1", "w22" and "", the size is 2 + 2 + 2 + 3 + 2 + 0 = 11; an empty string
			// still takes its 2-byte zero length prefix.
			proheader.size = (uint)((2 + _bodyId.Length + 2 + _wingId.Length + 2 + _optionId.Length));
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_APPLY;

			MyDebug ("Current Parts Data Size : " + proheader.size);

			cInfo.m_Body = new _INVEN_INFO();
			cInfo.m_Body.m_sIDSize = (ushort)_bodyId.Length;
			cInfo.m_Body.m_strPartsID = _bodyId;

			cInfo.m_Wing = new _INVEN_INFO();
			cInfo.m_Wing.m_sIDSize = (ushort)_wingId.Length;
			cInfo.m_Wing.m_strPartsID = _wingId;

			cInfo.m_Option = new _INVEN_INFO();
			cInfo.m_Option.m_sIDSize = (ushort)_optionId.Length;
			cInfo.m_Option.m_strPartsID = _optionId;

			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(cInfo.m_Body.m_sIDSize);
			byte[] body = new byte[cInfo.m_Body.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Body.m_strPartsID, 0, cInfo.m_Body.m_sIDSize, body, 0);
			writer.Write(body);
			writer.Write(cInfo.m_Wing.m_sIDSize);
			byte[] wing = new byte[cInfo.m_Wing.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Wing.m_strPartsID, 0, cInfo.m_Wing.m_sIDSize, wing, 0);
			writer.Write(wing);
			writer.Write(cInfo.m_Option.m_sIDSize);
			byte[] option = new byte[cInfo.m_Option.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Option.m_strPartsID, 0, cInfo.m_Option.m_sIDSize, option, 0);
			writer.Write(option);
			
			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Sets a single equipped slot: type (2), ID length (2) and ID bytes, hence 4 + sIDSize.
	/// </summary>
	public void SetCurrentParts(ushort _sType, string _partsID)
	{
		if (isLogin)
		{    
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_partsID.Length;  
			Debug.Log("_partsID : " + _partsID);

			proheader.size = (uint)(4 + sIDSize);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_CURRENT1;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] partsID = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_partsID, 0, sIDSize, partsID, 0);
			writer.Write(partsID);

			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Same three-string layout as SetCurrentParts, but under PRO_EQUIP_MYINVEN, and here each
	/// string holds an inventory list rather than one equipped ID.
	/// </summary>
	public void SetPartsInven (string _bodyIds, string _wingIds, string _optionIds)
	{
		if (isLogin)
		{
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

            _My_INVEN_INFO cInfo = new _My_INVEN_INFO();

			proheader.size = (uint)((2 + _bodyIds.Length + 2 + _wingIds.Length + 2 + _optionIds.Length));
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN;

			MyDebug ("Parts Inven Data Size : " + proheader.size);

			cInfo.m_Body = new _INVEN_INFO();
			cInfo.m_Body.m_sIDSize = (ushort)_bodyIds.Length;
			cInfo.m_Body.m_strPartsID = _bodyIds;
            
			cInfo.m_Wing = new _INVEN_INFO();
			cInfo.m_Wing.m_sIDSize = (ushort)_wingIds.Length;
			cInfo.m_Wing.m_strPartsID = _wingIds;
            
			cInfo.m_Option = new _INVEN_INFO();
			cInfo.m_Option.m_sIDSize = (ushort)_optionIds.Length;
			cInfo.m_Option.m_strPartsID = _optionIds;
			
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(cInfo.m_Body.m_sIDSize);
			byte[] body = new byte[cInfo.m_Body.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Body.m_strPartsID, 0, cInfo.m_Body.m_sIDSize, body, 0);
			writer.Write(body);
			writer.Write(cInfo.m_Wing.m_sIDSize);
			byte[] wing = new byte[cInfo.m_Wing.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Wing.m_strPartsID, 0, cInfo.m_Wing.m_sIDSize, wing, 0);
			writer.Write(wing);
			writer.Write(cInfo.m_Option.m_sIDSize);
			byte[] option = new byte[cInfo.m_Option.m_sIDSize];
			System.Text.Encoding.UTF8.GetBytes(cInfo.m_Option.m_strPartsID, 0, cInfo.m_Option.m_sIDSize, option, 0);
			writer.Write(option);
			
			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
		}
	}
	
	/// <summary>
	/// Single-slot inventory update: type (2), list length (2) and list bytes under
	/// PRO_EQUIP_MYINVEN1.
	/// </summary>
	public void SetPartsInven (ushort _sType, string _invenIDs)
	{
		if (isLogin)
		{
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_invenIDs.Length;  

			proheader.size = (uint)(4 + sIDSize);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN1;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] invenIDs = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, sIDSize, invenIDs, 0);
			writer.Write(invenIDs);
			
			Send(packetData);						
		}	
		else
		{
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Adds a pay type (2) and a 4-byte pay value to the single-slot inventory body. Offline, the
	/// callback runs before equipment info is reloaded, the opposite of the SetPartsInfo variants.
	/// </summary>
	public void SetPartsInven1(ushort _sType, string _invenIDs, short _sPayType, uint _nPayValue, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetInvenCallback = _callback;

			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_invenIDs.Length;  

			proheader.size = (uint)(4 + sIDSize + 2 + 4);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN2;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] invenIDs = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, sIDSize, invenIDs, 0);
			writer.Write(invenIDs);
			writer.Write(_sPayType);
			writer.Write(_nPayValue);
			
			Send(packetData);						
		}	
		else
		{
			if (_callback != null)
			{
				_callback();
			}
			SetLocalEquipInfo();
		}
	}

	/// <summary>
	/// Shares PRO_EQUIP_MYINVEN2 with SetPartsInven1; only the pay value width differs (2 bytes
	/// here), so the body size differs by 2.
	/// </summary>
	public void SetPartsInven2 (ushort _sType, string _invenIDs, short _sPayType, ushort _nPayValue, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			SetInvenCallback = _callback;

			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			ushort sIDSize = (ushort)_invenIDs.Length;  

			proheader.size = (uint)(4 + sIDSize + 2 + 2);
			proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_MYINVEN2;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(sIDSize);
			byte[] invenIDs = new byte[sIDSize];
			System.Text.Encoding.UTF8.GetBytes(_invenIDs, 0, sIDSize, invenIDs, 0);
			writer.Write(invenIDs);
			writer.Write(_sPayType);
			writer.Write(_nPayValue);
			
			Send(packetData);						
		}	
		else
		{
			if (_callback != null)
			{
				_callback();
			}
			SetLocalEquipInfo();
		}
	}

///////// Parts info End /////////////
	
	public void SetCargoInfo (ushort[] _cargoInfo)
	{
		
		// Offline, the argument is ignored entirely and hangar info is reloaded from local data.
		if (isLogin)
		{
			// The null check only guards the online path.
			if (_cargoInfo == null) return;
			
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
			
			// Two bytes per entry with no count prefix; an empty array produces a header-only
			// packet with body size 0.
			proheader.size = (uint)(2 * _cargoInfo.Length);
			proheader.protocol = (ushort)PGAMEPRO.PRO_HANGARINFO_SET;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			for (int i = 0; i < _cargoInfo.Length; i++)
			{
				writer.Write(_cargoInfo[i]);
			}
			
			Send(packetData);					
		}	
		else
		{
			SetLocalHangarInfo();
		}
	}
	
	/// <summary>
	/// Fixed 10-byte body: type (2), status (2), ruby (2) and gold (4).
	/// </summary>
	public void BuyCargo (ushort _sType, ushort _sStatus, ushort _sRuby, uint _nGold, ReceiveCallback _callback = null)
	{
		if (isLogin)
		{
			// Stored for later use online; offline the callback is called after user and hangar
			// info are reloaded.
			BuyCargoCallback = _callback;
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
			
			proheader.size = 10;
			proheader.protocol = (ushort)PGAMEPRO.PRO_HANGARINFO_BUY;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(_sType);
			writer.Write(_sStatus);
			writer.Write(_sRuby);
			writer.Write(_nGold);
			
			Send(packetData);		
		}	
		else
		{
			SetLocalUserInfo();
			SetLocalHangarInfo();
			if (_callback != null)
			{
				_callback();
			}
		}
	}
	
	/// <summary>
	/// Not gated on isLogin, so the request is sent regardless of login state; the body is empty.
	/// </summary>
	public void GetBannerInfo (ReceiveBoolean _callback = null)
	{
            BannerInfoCallback = _callback;
            _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
            
            proheader.size = 0;
            proheader.protocol = (ushort)PGAMEPRO.PRO_BANNERINFO_REQ;
            
            byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
            MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);

            writer.Write(proheader.size);
            writer.Write(proheader.protocol);

            Send(packetData);		
	}

	public void SetBannerInfo(bool isShow, ReceiveBoolean _callback = null)
	{
		BannerInfoCallback = _callback;
		_PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
		
		// A bool is written by BinaryWriter as a single byte, hence the body size of 1.
		proheader.size = 1;
		proheader.protocol = (ushort)PGAMEPRO.PRO_BANNERINFO_SET;
		
		byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
		
		MemoryStream ms = new MemoryStream (packetData, true);
		BinaryWriter writer = new BinaryWriter (ms);
		
		writer.Write(proheader.size);
		writer.Write(proheader.protocol);
		writer.Write(isShow);
		
		Send(packetData);		
	}


	public void GetCouponEvent()
	{
			 // Header-only request with an empty body and no callback registered.
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

			proheader.size = 0;
			proheader.protocol = (ushort)PGAMEPRO.PRO_PENALTY_GETCOUPON;
            
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);

			writer.Write(proheader.size);
			writer.Write(proheader.protocol);

			Send(packetData);		
	}

	public void SendCoupon(string coupon, ReceiveCouponItems callback = null)
	{
		CouponCallback = callback;
		// Unlike the other senders, the length comes from the encoded byte array, so the size
		// prefix matches the actual bytes for any coupon text. Encoding.Default is platform
		// dependent.
		byte[] id = System.Text.Encoding.Default.GetBytes(coupon);

		 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

		proheader.size = (uint)(2 + id.Length);
		proheader.protocol = (ushort)PGAMEPRO.PRO_EQUIP_SENDCOUPON;
            
		byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];

		MemoryStream ms = new MemoryStream (packetData, true);
		BinaryWriter writer = new BinaryWriter (ms);

		writer.Write(proheader.size);
		writer.Write(proheader.protocol);

		// The length prefix is written as a signed 2-byte short; with "ABC12" encoded as 5 bytes,
		// the body size is 2 + 5 = 7.
		writer.Write((short)id.Length);
		writer.Write(id);

		Send(packetData);		
	}

	public void GetOptionSetting(ReceiveBoolean callback = null)
	{
		GetOptionCallback = callback;
		 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

		proheader.size = 0;
		// Versions up to PGAMECONFIG.VERSION use PRO_OPTIONDATA_GET; any newer m_sVersion switches
		// to PRO_OPTIONDATA_GET1. Both send an empty body.
		if(m_sVersion <= (ushort)PGAMECONFIG.VERSION)
			proheader.protocol = (ushort)PGAMEPRO.PRO_OPTIONDATA_GET;
		else
			proheader.protocol = (ushort)PGAMEPRO.PRO_OPTIONDATA_GET1;

		byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];

		MemoryStream ms = new MemoryStream (packetData, true);
		BinaryWriter writer = new BinaryWriter (ms);

		writer.Write(proheader.size);
		writer.Write(proheader.protocol);
		Send(packetData);		
	}

	public void RewardADsSend(ReceiveBoolean callback = null)
	{
		// The callback is stored before the header-only request is sent.
		RewardADsCallback = callback;
		 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();

		proheader.size = 0;
		proheader.protocol = (ushort)PGAMEPRO.PRO_OPTIONDATA_SEND;

		byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];

		MemoryStream ms = new MemoryStream (packetData, true);
		BinaryWriter writer = new BinaryWriter (ms);

		writer.Write(proheader.size);
		writer.Write(proheader.protocol);
		Send(packetData);		
	}
// MissionInfo //
	public void SetMissionInfo()
	{
		// Does nothing, silently, when no MissionManager instance exists.
		if(MissionManager.Instance != null )
		{
			 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
			
			// The body size is fixed at 15 regardless of what GetTotalMissionInfo returns; the
			// writer overload is chosen by that return type.
			proheader.size = 15;
			proheader.protocol = (ushort)PGAMEPRO.PRO_MISSIONINFO_SET;
			
			byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
			
			MemoryStream ms = new MemoryStream (packetData, true);
            BinaryWriter writer = new BinaryWriter (ms);
			
			writer.Write(proheader.size);
			writer.Write(proheader.protocol);
			writer.Write(MissionManager.Instance.GetTotalMissionInfo());

			Send(packetData);
		}
	}

	public void GetMissionInfo()
	{
		 // Header-only request with an empty body.
		 _PROTOCOL_HEADER proheader = new _PROTOCOL_HEADER();
		
		proheader.size = 0;
		proheader.protocol = (ushort)PGAMEPRO.PRO_MISSIONINFO_GET;
		
		byte [] packetData = new byte[proheader.size + HEADER_SIZE + HEADER_LENGTH];
		
		MemoryStream ms = new MemoryStream (packetData, true);
        BinaryWriter writer = new BinaryWriter (ms);
		
		writer.Write(proheader.size);
		writer.Write(proheader.protocol);

		Send(packetData);		
	}

////////REWARD ITEM /////////////
	public static void AddItem(int _nType, int _nCount)
	{
		// Each reward kind accepts a code from either CARDITEM or REWARD_ITEM. When the manager
		// instance exists, its Earn or Add method is used; otherwise the matching static counter
		// is increased directly, so rewards still count before the managers are created. Types not
		// listed are ignored.
		switch (_nType)
		{

		case (int)CARDITEM.ICT_RANDOMCARD:
		case (int)REWARD_ITEM.RIT_RANDOMCARD:
			// Random card rewards become play counts through TicketCheck rather than going through
			// CashManager.
			TicketCheck.AddPlayCount(_nCount);
			break;
		case (int)CARDITEM.ICT_RUBY:
		case (int)REWARD_ITEM.RIT_RUBY:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnDiamond(_nCount);
			else
				CashManager.GameDiamond += _nCount;
			break;
		case (int)CARDITEM.ICT_GOLD:
		case (int)REWARD_ITEM.RIT_GOLD:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCoin(_nCount);
			else
				CashManager.GameCoin += _nCount;
			break;
		case (int)CARDITEM.ICT_BONUS:
		case (int)REWARD_ITEM.RIT_BONUS:
			if(BonusManager.Instance!= null)
				BonusManager.Instance.AddBonus(_nCount, true);
			else
			    BonusManager.BonusCount += _nCount;
			break;
			
		case (int)CARDITEM.ICT_ENCHANT:
		case (int)REWARD_ITEM.RIT_ENCHANT:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnEnchant(_nCount);
			else
				CashManager.GameEnchant += _nCount;
			break;

		case (int)CARDITEM.ICT_CARDCOMPOSE:
		case (int)REWARD_ITEM.RIT_RANDOMCARD_COMPOSE:
		// EarnCard takes a card slot index: 0 random, 1 body, 2 wing, 3 option, and 4 to 7 for the
		// A versions in the same order, each matching its static fallback field.
		if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(0, _nCount);
		else
			CashManager.RandomCard += _nCount;
		break;
		case (int)CARDITEM.ICT_BODYCOMPOSE:
		case (int)REWARD_ITEM.RIT_BODY_COMPOSE:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(1, _nCount);
			else
				CashManager.BodyCard += _nCount;
			break;
		case (int)CARDITEM.ICT_WINGCOMPOSE:
		case (int)REWARD_ITEM.RIT_WING_COMPOSE:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(2, _nCount);
			else
				CashManager.WingCard += _nCount;
			break;
		case (int)CARDITEM.ICT_OPTIONCOMPOSE:
		case (int)REWARD_ITEM.RIT_OPTION_COMPOSE:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(3, _nCount);
			else
				CashManager.OptionCard += _nCount;
			break;
		// The A card kinds have only CARDITEM codes, so a REWARD_ITEM code never reaches these
		// cases.
		case (int)CARDITEM.ICT_RANDOMCARD_A:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(4, _nCount);
			else
				CashManager.RandomCardA += _nCount;
			break;
		case (int)CARDITEM.ICT_BODYCOMPOSE_A:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(5, _nCount);
			else
				CashManager.BodyCardA += _nCount;
			break;
		case (int)CARDITEM.ICT_WINGCOMPOSE_A:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(6, _nCount);
			else
				CashManager.WingCardA += _nCount;
			break;
		case (int)CARDITEM.ICT_OPTIONCOMPOSE_A:
			if(CashManager.Instance!= null)
				CashManager.Instance.EarnCard(7, _nCount);
			else
				CashManager.OptionCardA += _nCount;
			break;

		default:
			break;
		}
	}
}
