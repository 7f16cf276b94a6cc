/*
 * Turns one reply from the game server into client state. PacketACK reads a six-byte header, then
 * uses the 16-bit protocol value to choose how to read the rest of the buffer. Protocol 100
 * reports a login error and returns early. Values 1440 to 1449 fill the shared _connectACK
 * snapshot and set isServerData. Every other value goes through a run of independent checks that
 * read a success flag and the fields behind it. Results go into shared fields, static holders and
 * manager singletons, and most branches then invoke a one-shot callback field and set it to null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

using System.Net.Sockets;

public partial class LoginManager : MonoBehaviour {
	/// <summary>
	/// Parses one complete packet held in _receive. All reads go through a single BinaryReader,
	/// which moves forward by exactly the width of each call (ReadUInt16 is 2 bytes, ReadUInt32 is
	/// 4, ReadBoolean is 1, all little-endian). Every branch must therefore read the same fields,
	/// in the same order and widths, that the server wrote. One extra or missing read shifts every
	/// value after it. If a read runs past the end of the buffer, BinaryReader throws
	/// EndOfStreamException, and the method leaves before it sets isGetData or closes the reader.
	/// </summary>
	void PacketACK(byte[] _receive)
	{
        MyDebug("Receive data proccessing");

		// Scratch buffer for every fixed or length-prefixed byte field. Each branch fills it with
		// ReadBytes, turns it into a string with MyUtils.ConvertEncoding, and then sets it back to
		// null, so a value from one field is never reused for the next.
		byte[] arrData = null;

		// The stream wraps the received array read-only (the second argument is false). The reader
		// on top of it is closed at the bottom of the method, and closing the reader also closes
		// this stream. The protocol-100 path returns before those lines run.
		System.IO.MemoryStream ms = new System.IO.MemoryStream(_receive, false);
		System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
		
		// Only the protocol value steers the parsing that follows. The size is read so the reader
		// moves past the first four bytes; after that it is only logged, and no read below checks
		// against it.
		_PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
		
		// Header layout is a 4-byte unsigned size followed by a 2-byte protocol number, so the
		// packet body starts at byte offset 6.
		header.size = br.ReadUInt32();
		header.protocol = br.ReadUInt16();
		
		MyDebug("[Socket : Receive] Data Size : " + header.size + ", Header protocol : " + header.protocol);
		
        // 로그인 처리중에 에러가 발생하였을 경우
		if (header.protocol == 100)
		{
            // The string form of StopCoroutine only stops a coroutine that was started with the
            // same string name through StartCoroutine("StartLogin"). It is called first, so a
            // pending login attempt does not keep running after the server has rejected it.
            StopCoroutine("StartLogin");
			_ERROR_ACK recv = new _ERROR_ACK();
			
			// The error body is a 2-byte ErrorSize followed by a fixed 20-byte message. The
			// message width is fixed and does not depend on ErrorSize, which is only logged.
			recv.ErrorSize = br.ReadUInt16();
			
            arrData = br.ReadBytes(20);			
			recv.ErrorMessage = MyUtils.ConvertEncoding(arrData);

			MyDebug("[Socket : Receive] Error Size : " + recv.ErrorSize + ", Error Message : " + recv.ErrorMessage);

            // These two flags record the failed login for other code that reads them. They are set
            // before any popup is shown.
            _bError = true;
            isLogin = false;

            if (m_objLoading != null)
            {
                m_objLoading.SetActive(false);
            }

            // The "er_" test runs on a lower-cased copy, so "ER_5" and "er_5" both match, but
            // Split uses the original string. For "ER_5", Split('_') gives ["ER", "5"], and
            // int.Parse of "5" picks VERSION_ERROR. A message without "er_" shows no popup; the
            // method still hides the loader and returns.
            if (recv.ErrorMessage.ToLower().Contains("er_"))
            {
                string[] strError = recv.ErrorMessage.Split('_');
                // The second part of the split is parsed again in each comparison below. Each
                // parse gives the same integer, so only one of the branches runs.
                Debug.Log("Error Num : " + int.Parse(strError[1]));
                if (int.Parse(strError[1]) == 1)
                {
                    // Codes 1, 5, 7 and 8 each map to their own localization key. Both action
                    // arguments are null, so the popup gets no callbacks from this code.
                    ShowErrorMessage("DB_ERROR", null, null);
                } else if (int.Parse(strError[1]) == 5)
                {
                    ShowErrorMessage("VERSION_ERROR", null, null);
                }
                else if (int.Parse(strError[1]) == 7)
                {
                    ShowErrorMessage("BLACK_USER", null, null);
                }
                else if (int.Parse(strError[1]) == 8)
                {
                    ShowErrorMessage("ID_ERROR", null, null);
                }
                else
                {
                    // Any other code closes the connection first and then opens a popup sized by
                    // the given Vector3. The title is localized, and the body is the localized
                    // m_strEtcError format with the raw code text inserted: for "ER_12",
                    // strError[1] is "12". QuitGame is passed as the first action, so confirming
                    // the popup exits the game.
                    Close();
                    ShowErrorMessage(new Vector3(500, 270, 1), Localization.instance.Get(m_strEtcErrorTitle),
                                                        string.Format(Localization.instance.Get(m_strEtcError), strError[1]),
                                                        QuitGame, null);
                }
            }
            if (m_objLoading != null)
            {
                m_objLoading.SetActive(false);
            }

			// Leaving here skips the isGetData assignment at the end of the method. Code that
			// waits for isGetData does not see error packets. The reader and stream are also left
			// open on this path.
			return;
		}

        // The loading indicator is hidden for every packet that is not an error, before the
        // protocol is inspected any further.
        if (m_objLoading != null)
        {
            m_objLoading.SetActive(false);
        }
				
		// The range includes 1440 and excludes 1450, so ten protocol values share the
		// connect-reply layout below. A new _CONNECT_MULTIV_ACK replaces the previous one in the
		// shared _connectACK field on each such packet, even when the reply reports failure.
		if (header.protocol >= 1440 && header.protocol < 1450)
		{
			_connectACK = new _CONNECT_MULTIV_ACK();
			
			// When the success byte is false, nothing after it is read. The new _connectACK keeps
			// only m_bSuc, and isServerData is left unchanged.
			_connectACK.m_bSuc = br.ReadBoolean();

            Log.log("[Socket : Receive] isSuccess : " + _connectACK.m_bSuc + ", Protocol : " + (eProtocol)header.protocol, "L");

			if (_connectACK.m_bSuc == false)
			{
                Log.log("[Socket : Receive] Connect ACK Error.", "L");				
			}
			else
			{
                Log.log("[Socket : Receive] Connect ACK Success.", "L");								
				
				// The log entry is a 2-byte unsigned size, a 2-byte signed number, and then
				// exactly size bytes of text. A size of 0 makes ReadBytes return an empty array.
				_connectACK.m_sLogSize = br.ReadUInt16();
				_connectACK.m_sLogNum = br.ReadInt16();                
				
				arrData = br.ReadBytes(_connectACK.m_sLogSize);                
				_connectACK.m_strLogContents = MyUtils.ConvertEncoding(arrData);

                Log.log("[Socket : Receive] Log Size : " + _connectACK.m_sLogSize + ", Log Number : " + _connectACK.m_sLogNum + ", Log Contents : " + _connectACK.m_strLogContents, "L");				
				
				arrData = null;
                
				// The event list is a 2-byte count followed by that many records. Each record is a
				// 2-byte number, a 2-byte size and size bytes of text. For a count of 0 nothing
				// more is read, and m_arrEvent is not assigned here.
				_connectACK.m_sEventCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Event Count : " + _connectACK.m_sEventCount, "L");
				if (_connectACK.m_sEventCount > 0)
                {
					_connectACK.m_arrEvent = new _EVENT_INFO[_connectACK.m_sEventCount];
                    Log.log("[Socket : Receive] Event : " + _connectACK.m_arrEvent.Length, "L");

                    // The loop bound is the count read from the wire, so the array allocated just
                    // above always matches the number of records consumed.
                    for (int i = 0; i < _connectACK.m_sEventCount; i++)
                    {
                        _connectACK.m_arrEvent[i] = new _EVENT_INFO();

                        _connectACK.m_arrEvent[i].m_sEventNum = br.ReadUInt16();
                        _connectACK.m_arrEvent[i].m_sEventSize = br.ReadUInt16();
                        arrData = br.ReadBytes(_connectACK.m_arrEvent[i].m_sEventSize);
                        _connectACK.m_arrEvent[i].m_strEventContents = MyUtils.ConvertEncoding(arrData);
                        arrData = null;

                        Log.log("[Socket : Receive] Event Number : " + _connectACK.m_arrEvent[i].m_sEventNum + ", Event Size : " + _connectACK.m_arrEvent[i].m_sEventSize + ", Event Contents : " + _connectACK.m_arrEvent[i].m_strEventContents, "L");

                    }
				}
				
				// Each friend record has a fixed width: USER_ID_SIZE bytes of ID, a 4-byte score,
				// two 1-byte flags, a 2-byte map number and a 1-byte visit flag. That is
				// USER_ID_SIZE + 9 bytes per friend. The same layout is read again in the game-end
				// branch.
				_connectACK.m_sFriendCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Friend Count : " + _connectACK.m_sFriendCount, "L");
				if (_connectACK.m_sFriendCount > 0)
                {
					_connectACK.m_arrFriendInfo = new _FRIEND_INFO[_connectACK.m_sFriendCount];
                    MyDebug("[Socket : Receive] Friend : " + _connectACK.m_arrFriendInfo.Length);

					for (int i = 0; i < _connectACK.m_sFriendCount; i++)
					{
						_connectACK.m_arrFriendInfo[i] = new _FRIEND_INFO();
				
						// IDs are read at the fixed USER_ID_SIZE width, not with a length prefix,
						// so a shorter ID still takes up the full width on the wire.
						arrData = br.ReadBytes(USER_ID_SIZE);
						_connectACK.m_arrFriendInfo[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                        arrData = null;

                        _connectACK.m_arrFriendInfo[i].m_nScore = br.ReadUInt32();

                        _connectACK.m_arrFriendInfo[i].recvGiftOn = br.ReadBoolean();
                        _connectACK.m_arrFriendInfo[i].sentWingGift = br.ReadBoolean();
                        _connectACK.m_arrFriendInfo[i].m_sMapNumber = br.ReadUInt16();
                        _connectACK.m_arrFriendInfo[i].bVisit = br.ReadBoolean();

                        MyDebug("[Socket : Receive] Friend ID : " + _connectACK.m_arrFriendInfo[i].m_strFriendID +
                                                ", Friend Score : " + _connectACK.m_arrFriendInfo[i].m_nScore +
                                                ", Receive Gift : " + _connectACK.m_arrFriendInfo[i].recvGiftOn +
                                                ", Sent Gift : " + _connectACK.m_arrFriendInfo[i].sentWingGift +
                                                ", Current Map : " + _connectACK.m_arrFriendInfo[i].m_sMapNumber);
                    }
				}
				
                // Each gift record is USER_ID_SIZE bytes of sender ID, a 2-byte type, a 2-byte
                // count and DATE_SIZE bytes of date text, which is USER_ID_SIZE + 4 + DATE_SIZE
                // bytes. The shmup-result, game-end and gift-list branches read the identical
                // layout.
                _connectACK.m_sGiftCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Gift Count : " + _connectACK.m_sGiftCount, "L");
				if (_connectACK.m_sGiftCount > 0)
                {
					_connectACK.m_arrGiftInfo = new _GIFT_INFO[_connectACK.m_sGiftCount];
                    MyDebug("[Socket : Receive] Gift : " + _connectACK.m_arrGiftInfo.Length);

					for (int i = 0; i < _connectACK.m_sGiftCount; i++)
					{
                        _connectACK.m_arrGiftInfo[i] = new _GIFT_INFO();

                        arrData = br.ReadBytes(USER_ID_SIZE);
                        _connectACK.m_arrGiftInfo[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                        arrData = null;

						_connectACK.m_arrGiftInfo[i].m_sGiftType = br.ReadUInt16();
                        _connectACK.m_arrGiftInfo[i].m_sGiftNum = br.ReadUInt16();
                    
						arrData = br.ReadBytes(DATE_SIZE);
						_connectACK.m_arrGiftInfo[i].m_strGiftDate = MyUtils.ConvertEncoding(arrData);
                        arrData = null;

                        MyDebug("[Socket : Receive] Sent Friend ID : " + _connectACK.m_arrGiftInfo[i].m_strFriendID +
                                                ", Gift Type : " + _connectACK.m_arrGiftInfo[i].m_sGiftType.ToString() +
                                                ", Gift Count : " + _connectACK.m_arrGiftInfo[i].m_sGiftNum.ToString() +
                                                ", Sent Date : " + _connectACK.m_arrGiftInfo[i].m_strGiftDate);
					}
				}				
				
				// Ruby is 2 bytes, gold is 4 bytes and wing is 2 bytes. The fields store the
				// values exactly as read. The getRubyCount, getGoldCount and getWingCount results
				// are only used in the log text here.
				_connectACK.m_sRubyCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Ruby Count : " + getRubyCount(_connectACK.m_sRubyCount), "L");
				
                _connectACK.m_nGoldCount = br.ReadUInt32();
                Log.log("[Socket : Receive] Gold Count : " + getGoldCount(_connectACK.m_nGoldCount), "L");

                _connectACK.m_sWingCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Wing Count : " + getWingCount(_connectACK.m_sWingCount), "L");
				
                // The last game time is a fixed-width DATE_SIZE text field with no length prefix.
                arrData = br.ReadBytes(DATE_SIZE);
                _connectACK.m_strLastGameTime = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Last Game Time : " + _connectACK.m_strLastGameTime, "L");
				
                _connectACK.m_sChargingTime = br.ReadUInt16();
                Log.log("[Socket : Receive] Charging Time : " + _connectACK.m_sChargingTime, "L");
				
                _connectACK.m_sFirstGameofDay = br.ReadUInt16();
                Log.log("[Socket : Receive] First Game of Day : " + _connectACK.m_sFirstGameofDay, "L");
				
                _connectACK.m_sBoxCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Enchant Box Count : " + _connectACK.m_sBoxCount, "L");
				
                _connectACK.m_sDiceCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Dice Count : " + _connectACK.m_sDiceCount, "L");

                _connectACK.m_sStoneCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Meteo Count : " + _connectACK.m_sStoneCount, "L");

                // The kill count is read as 4 bytes even though its neighbours are 2 bytes, so
                // this width must match the server exactly.
                _connectACK.m_sKillCount = br.ReadUInt32();
                Log.log("[Socket : Receive] Kill Count : " + _connectACK.m_sKillCount, "L");
				
                _connectACK.m_nMaxScore = br.ReadUInt32();
                Log.log("[Socket : Receive] Best Score : " + _connectACK.m_nMaxScore, "L");
				
                _connectACK.m_nUserStatus = br.ReadUInt16();
                Log.log("[Socket : Receive] User Status : " + _connectACK.m_nUserStatus, "L");

                _connectACK.m_sTDiceCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Dice Count : " + _connectACK.m_sTDiceCount, "L");

                _connectACK.m_sTDeathCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Death Count : " + _connectACK.m_sTDeathCount, "L");

                _connectACK.m_sTMagnetCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Get Magnet Count : " + _connectACK.m_sTMagnetCount, "L");

                _connectACK.m_sTNitroCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Get Nitro Count : " + _connectACK.m_sTNitroCount, "L");

                _connectACK.m_sTLaserCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Get Laser Count : " + _connectACK.m_sTLaserCount, "L");

                _connectACK.m_sTBossCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Kill Boss Count : " + _connectACK.m_sTBossCount, "L");

                _connectACK.m_sTSkillCount = br.ReadUInt16();
                Log.log("[Socket : Receive] Total Use Skill Count : " + _connectACK.m_sTSkillCount, "L");

                // Convert.ToUInt32 on a value that is already a uint returns it unchanged. The
                // field receives the 4-byte value as read.
                _connectACK.m_nTotalDistance = Convert.ToUInt32(br.ReadUInt32());
                Log.log("[Socket : Receive] Total Distance : " + _connectACK.m_nTotalDistance, "L");

                _connectACK.m_nTotalGameCount = Convert.ToUInt32(br.ReadUInt32());
                Log.log("[Socket : Receive] Total Play Count : " + _connectACK.m_nTotalGameCount, "L");

                _connectACK.m_nWGameCnt = Convert.ToUInt32(br.ReadUInt32());
                Log.log("[Socket : Receive] Week Play Game Count : " + _connectACK.m_nWGameCnt, "L");

                _connectACK.m_nGameCnt = Convert.ToUInt32(br.ReadUInt32());
                Log.log("[Socket : Receive] Day Play Game Count : " + _connectACK.m_nGameCnt, "L");

                _connectACK.m_sWeekWingSentCnt = br.ReadUInt16();
                Log.log("[Socket : Receive] Week Sent Wing Count : " + _connectACK.m_sWeekWingSentCnt, "L");

                _connectACK.m_sDayWingSentCnt = br.ReadUInt16();
                Log.log("[Socket : Receive] Day Sent Wing Count : " + _connectACK.m_sDayWingSentCnt, "L");

                _connectACK.m_sWeekCargoVisitCnt = br.ReadUInt16();
                Log.log("[Socket : Receive] Week Visit Cargo Count : " + _connectACK.m_sWeekCargoVisitCnt, "L");

                _connectACK.m_sDayCargoVisitCnt = br.ReadUInt16();
                Log.log("[Socket : Receive] Day Visit Cargo Count : " + _connectACK.m_sDayCargoVisitCnt, "L");

                _connectACK.m_nWeekKillCnt = Convert.ToUInt32(br.ReadUInt32());
                Log.log("[Socket : Receive] Week Kill Enemy Count : " + _connectACK.m_nWeekKillCnt, "L");

                // The cross-promotion flag is a single byte. Any non-zero byte reads as true.
                _connectACK.m_bCrossUser = br.ReadBoolean();
                Log.log("[Socket : Receive] Cross Promotion : " + _connectACK.m_bCrossUser, "L");

                // The hangar array is sized by DATE_SIZE and reads that many 2-byte values, so
                // this block takes 2 × DATE_SIZE bytes. The friend-hangar and cargo branches use
                // the same count.
                _connectACK.m_nCargo = new ushort[DATE_SIZE];
				
				for (int i = 0; i < DATE_SIZE; i++)
				{
					_connectACK.m_nCargo[i] = br.ReadUInt16();
					Log.log("[Socket : Receive] Hangar Item Info " + i + " : " + _connectACK.m_nCargo[i], "L");
                }

                // Four signed 2-byte inventory slot values follow, 8 bytes in all.
                _connectACK.m_sInvenSlotNum = new Int16[4];
                
                for (int i = 0; i < 4; i++)
                {
                    _connectACK.m_sInvenSlotNum[i] = br.ReadInt16();
                    Log.log("[Socket : Receive] Inven Max size Info " + i + " : " + _connectACK.m_sInvenSlotNum[i], "L");
                }
                				
                // The four current-equipment IDs (body, wing, option, special) each use the same
                // shape: a 2-byte length followed by that many bytes. The four inventory lists
                // after them repeat this shape. A length of 0 yields an empty string and consumes
                // only the 2-byte prefix.
                _connectACK.m_sCurBodySize = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Body Data Size : " + _connectACK.m_sCurBodySize, "L");
				arrData = br.ReadBytes(_connectACK.m_sCurBodySize);				
				_connectACK.m_strCurBodyID = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Current Body ID : " + _connectACK.m_strCurBodyID, "L");
				arrData = null;					
				
                _connectACK.m_sCurWingSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Wing Data Size : " + _connectACK.m_sCurWingSize, "L");
				arrData = br.ReadBytes(_connectACK.m_sCurWingSize);
				_connectACK.m_strCurWingID = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Current Wing ID : " + _connectACK.m_strCurWingID, "L");
				arrData = null;				
								
                _connectACK.m_sCurOptionSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Option Data Size : " + _connectACK.m_sCurOptionSize, "L");
				arrData = br.ReadBytes(_connectACK.m_sCurOptionSize);
				_connectACK.m_strCurOptionID = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Current Option ID : " + _connectACK.m_strCurOptionID, "L");
				arrData = null;

                _connectACK.m_sCurSpecialSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Special Data Size : " + _connectACK.m_sCurSpecialSize, "L");
                arrData = br.ReadBytes(_connectACK.m_sCurSpecialSize);
                _connectACK.m_strCurSpecialID = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Current Special ID : " + _connectACK.m_strCurSpecialID, "L");
                arrData = null;

                // Each inventory list comes in as one encoded string. It is stored as a whole and
                // is not split into items here.
                _connectACK.m_sBodyInvenSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Body Inven Data Size : " + _connectACK.m_sBodyInvenSize, "L");
                arrData = br.ReadBytes(_connectACK.m_sBodyInvenSize);
                _connectACK.m_strBodyInvenList = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Body Inven List : " + _connectACK.m_strBodyInvenList, "L");
                arrData = null;

                _connectACK.m_sWingInvenSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Wing Inven Data Size : " + _connectACK.m_sWingInvenSize, "L");
                arrData = br.ReadBytes(_connectACK.m_sWingInvenSize);
                _connectACK.m_strWingInvenList = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Wing Inven List : " + _connectACK.m_strWingInvenList, "L");
                arrData = null;

                _connectACK.m_sOptionInvenSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Option Inven Data Size : " + _connectACK.m_sOptionInvenSize, "L");
                arrData = br.ReadBytes(_connectACK.m_sOptionInvenSize);
                _connectACK.m_strOptionInvenList = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Option Inven List : " + _connectACK.m_strOptionInvenList, "L");
                arrData = null;

                _connectACK.m_sSpecialInvenSize = br.ReadUInt16();
                Log.log("[Socket : Receive] Special Inven Data Size : " + _connectACK.m_sSpecialInvenSize, "L");
                arrData = br.ReadBytes(_connectACK.m_sSpecialInvenSize);
                _connectACK.m_strSpecialInvenList = MyUtils.ConvertEncoding(arrData);
                Log.log("[Socket : Receive] Special Inven List : " + _connectACK.m_strSpecialInvenList, "L");
                arrData = null;

                // The character block is a 2-byte current character, then six 2-byte EXP values
                // (12 bytes), five 2-byte item counts (10 bytes) and eight 2-byte card counts (16
                // bytes). The array lengths are fixed in code, not read from the wire.
                _connectACK.m_sCurCharacter = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Character : " + _connectACK.m_sCurCharacter, "L");

                _connectACK.m_sCharacterEXP = new ushort[6];
                for (int i = 0; i < 6; i++)
                {
                    _connectACK.m_sCharacterEXP[i] = br.ReadUInt16();
                    Log.log("[Socket : Receive] Character EXP " + i + " : " + _connectACK.m_sCharacterEXP[i], "L");
                }

                _connectACK.m_sItemCount = new ushort[5];
                for (int i = 0; i < 5; i++)
                {
                    _connectACK.m_sItemCount[i] = br.ReadUInt16();
                    Log.log("[Socket : Receive] Item Count " + i + " : " + _connectACK.m_sItemCount[i], "L");
                }

                _connectACK.m_sCardCount = new ushort[8];
                for (int i = 0; i < 8; i++)
                {
                    _connectACK.m_sCardCount[i] = br.ReadUInt16();
                    Log.log("[Socket : Receive] Card Count " + i + " : " + _connectACK.m_sCardCount[i], "L");
                }

                // The current map is a 2-byte value read just before the map-info block described
                // next.
                _connectACK.m_sCurMap = br.ReadUInt16();
                Log.log("[Socket : Receive] Current Map : " + _connectACK.m_sCurMap, "L");

                // The number of map entries is the value of MAP_INFO_COUNT. Changing that
                // constant changes how many bytes this block consumes.
                _connectACK.m_sMapInfo = new _MAP_INFO[MAP_INFO_COUNT];
                for (int i = 0; i < MAP_INFO_COUNT; i++)
                {
                    _connectACK.m_sMapInfo[i] = new _MAP_INFO();
                    _connectACK.m_sMapInfo[i].m_sOpenStatus = br.ReadUInt16();
                    Log.log("[Socket : Receive] Map Info " + i + ": Open Status -> " + _connectACK.m_sMapInfo[i].m_sOpenStatus, "L");
                }

                // Sixty 2-byte shooting-map counts follow, a fixed 120 bytes.
                _connectACK.m_sShootingMapInfo = new _SHMUP_MAP_INFO[60];
                for (int i = 0; i < 60; i++)
                {
                    _connectACK.m_sShootingMapInfo[i] = new _SHMUP_MAP_INFO();
                    _connectACK.m_sShootingMapInfo[i].m_sCount = br.ReadUInt16();
                    Log.log("[Socket : Receive] Shmup Map Info " + i + ": Count -> " + _connectACK.m_sShootingMapInfo[i].m_sCount, "L");
                }

                // The snapshot tail has a fixed width of 54 bytes. The 15 mission bytes are stored
                // raw, with no string conversion. Then come a 4-byte distance, seven 2-byte signed
                // values (14 bytes), a 1-byte profile flag, a 4-byte and a 2-byte rank number, a
                // 2-byte invite count and three 4-byte shmup counts.
                _connectACK.m_szMission = br.ReadBytes(15);
                _connectACK.m_nDistance = br.ReadInt32();
                _connectACK.m_sMeteo = br.ReadInt16();
                _connectACK.m_sEnemy = br.ReadInt16();
                _connectACK.m_sBoss = br.ReadInt16();
                _connectACK.m_sCombo = br.ReadInt16();
                _connectACK.m_sDice = br.ReadInt16();
                _connectACK.m_sEnchant = br.ReadInt16();
                _connectACK.m_sDayMissionStatus = br.ReadInt16();
                _connectACK.m_bProfile = br.ReadBoolean();
                _connectACK.m_nTotalRankMainNum = br.ReadInt32();
                _connectACK.m_sTotalRankSubNum = br.ReadInt16();
                _connectACK.m_sInviteCount = br.ReadUInt16();
                _connectACK.m_nDayShmupCount = br.ReadInt32();
                _connectACK.m_nTotalShmupCount = br.ReadInt32();
                _connectACK.m_nTotalClearShmupCount = br.ReadInt32();

                // isServerData is only set after the whole snapshot has been read without an
                // exception. A failed connect reply leaves it as it was.
                isServerData = true;
			}
		}
        else
        {
            // The three shmup-start protocols share one layout: a success flag, then a 2-byte wing
            // count and a 2-byte charging time. These update the static TicketCheck values, with
            // the wing count passed through getWingCount. On failure nothing else is read and
            // StartShmupGameCallback stays registered.
            if (header.protocol == 2751 || header.protocol == 2753 || header.protocol == 2755)
            {
                bool isSuccess = br.ReadBoolean();
                if (isSuccess)
                {
                    ushort wingCount = br.ReadUInt16();
                    ushort chargingTime = br.ReadUInt16();
                    TicketCheck.getTicket = getWingCount(wingCount);
                    TicketCheck.g_nSecond = chargingTime;
                    if (StartShmupGameCallback != null)
                    {
                        // The callback field is cleared after the call. A callback that registers
                        // itself again during the call is therefore removed when the call returns.
                        StartShmupGameCallback();
                        StartShmupGameCallback = null;
                    }
                }
            }

            // The shmup-result layout is a success flag, a gift list in the standard gift-record
            // format, and then a 2-byte wing count and a 2-byte charging time. ReceiveGift is only
            // called when the count is above 0. The TicketCheck update and the callback still run
            // for an empty list.
            if (header.protocol == 2761 || header.protocol == 2771 || header.protocol == 2773 || header.protocol == 4301)
            {
                bool isSuccess = br.ReadBoolean();
                if (isSuccess)
                {
                    ushort giftCount = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Gift Count : " + giftCount);
                    if (giftCount > 0)
                    {
                        _GIFT_INFO[] gifts = new _GIFT_INFO[giftCount];
                        MyDebug("[Socket : Receive] Gift : " + gifts.Length);
                        for (int i = 0; i < giftCount; i++)
                        {
                            gifts[i] = new _GIFT_INFO();
                            arrData = br.ReadBytes(USER_ID_SIZE);
                            gifts[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            gifts[i].m_sGiftType = br.ReadUInt16();
                            gifts[i].m_sGiftNum = br.ReadUInt16();
                            arrData = br.ReadBytes(DATE_SIZE);
                            gifts[i].m_strGiftDate = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            MyDebug("[Socket : Receive] Sent Friend ID : " + gifts[i].m_strFriendID +
                                                    ", Gift Type : " + gifts[i].m_sGiftType +
                                                    ", Gift Count : " + gifts[i].m_sGiftNum +
                                                    ", Sent Date : " + gifts[i].m_strGiftDate);
                        }
                        ReceiveGift(gifts);
                    }

                    ushort wingCount = br.ReadUInt16();
                    ushort chargingTime = br.ReadUInt16();
                    Log.log(string.Format("[Socket : Receive] Protocol : {0} , Wing : {1} , Charging Time : {2}", ((eProtocol)header.protocol).ToString(), wingCount, chargingTime), "L");
                    TicketCheck.getTicket = getWingCount(wingCount);
                    TicketCheck.g_nSecond = chargingTime;

                    // Protocol 2761 completes through GiveupShmupGameCallback. The other three
                    // values in this block complete through EndShmupGameCallback. Each callback
                    // runs at most once per registration.
                    if (header.protocol == 2761)
                    {
                        if (GiveupShmupGameCallback != null)
                        {
                            GiveupShmupGameCallback();
                            GiveupShmupGameCallback = null;
                        }
                    }
                    else if (header.protocol == 2771 || header.protocol == 2773 || header.protocol == 4301)
                    {
                        if (EndShmupGameCallback != null)
                        {
                            EndShmupGameCallback();
                            EndShmupGameCallback = null;
                        }
                    }
                }
                else
                {
                    Debug.Log("Shmup result receive data -> failed");
                    // The waiting screen goes on either way; the server kept nothing of it.
                    ReceiveCallback _callback;
                    // The failure path chooses the same callback as the success path but copies it
                    // and clears the field before invoking it. A callback that registers a new
                    // handler during the call therefore keeps it.
                    if (header.protocol == 2761)
                    {
                        _callback = GiveupShmupGameCallback;
                        GiveupShmupGameCallback = null;
                    }
                    else
                    {
                        _callback = EndShmupGameCallback;
                        EndShmupGameCallback = null;
                    }
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            }

            // The game-start reply is a success flag, then on success a 2-byte wing count and a
            // 2-byte charging time. onGameStartComplete receives these values as read, not the
            // getWingCount result used in the logs. A false flag reads nothing more and calls
            // onGameStartFailed.
            if (header.protocol == 2011 || header.protocol == 2016 || header.protocol == 2018)
            {
                _GAMESTART_ACK startAck = new _GAMESTART_ACK();
                startAck.m_bSuccess = br.ReadBoolean();
                MyDebug("[Socket : Receive] isSuccess : " + startAck.m_bSuccess);
                if (startAck.m_bSuccess)
                {
                    startAck.m_sWingCount = br.ReadUInt16();
                    startAck.m_sChargingTime = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Game Start ACK Success.");
                    MyDebug("[Socket : Receive] Wing(Oil) Count : " + getWingCount(startAck.m_sWingCount) + ", Charging Time : " + startAck.m_sChargingTime);
                    Log.log(string.Format("Send Data Success - (Wing {0}, Charging Time {1}) -", getWingCount(startAck.m_sWingCount), startAck.m_sChargingTime), "L");
                    onGameStartComplete(startAck.m_sWingCount, startAck.m_sChargingTime);
                }
                else
                {
                    Log.log(string.Format("Send Data Failed - Game Start Protocol Error : {0}({1}) -", eProtocol.PID_GAMESTARTA2_ACK.ToString(), (ushort)eProtocol.PID_GAMESTARTA2_ACK), "L");
                    MyDebug("[Socket : Receive] Game Start ACK Error.");
                    onGameStartFailed();
                }
            }

            // Nine protocol values share the game-end layout: a success flag, a friend list, a
            // gift list, a 2-byte wing count and a 2-byte charging time. The record layouts match
            // the connect reply.
            if (header.protocol == 1931 || header.protocol == 1936 || header.protocol == 1951 || header.protocol == 1961 ||
                header.protocol == 1971 || header.protocol == 1976 || header.protocol == 1981 || header.protocol == 1911 ||
                header.protocol == 3521)
            {
                _GAMEEND_ACK endAck = new _GAMEEND_ACK();
                endAck.m_bSuccess = br.ReadBoolean();
                if (endAck.m_bSuccess)
                {
                    endAck.m_sFriendCount = br.ReadUInt16();
                    // A zero friend or gift count leaves the matching array unassigned by this
                    // code. onGameEndComplete then gets whatever _GAMEEND_ACK holds for that field
                    // by default.
                    if (endAck.m_sFriendCount > 0)
                    {
                        endAck.m_arrFriendInfo = new _FRIEND_INFO[endAck.m_sFriendCount];
                        MyDebug("[Socket : Receive] Friend : " + endAck.m_arrFriendInfo.Length);
                        for (int i = 0; i < endAck.m_sFriendCount; i++)
                        {
                            endAck.m_arrFriendInfo[i] = new _FRIEND_INFO();
                            arrData = br.ReadBytes(USER_ID_SIZE);
                            endAck.m_arrFriendInfo[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            endAck.m_arrFriendInfo[i].m_nScore = br.ReadUInt32();
                            endAck.m_arrFriendInfo[i].recvGiftOn = br.ReadBoolean();
                            endAck.m_arrFriendInfo[i].sentWingGift = br.ReadBoolean();
                            endAck.m_arrFriendInfo[i].m_sMapNumber = br.ReadUInt16();
                            endAck.m_arrFriendInfo[i].bVisit = br.ReadBoolean();
                            MyDebug("[Socket : Receive] Friend ID : " + endAck.m_arrFriendInfo[i].m_strFriendID +
                                                    ", Friend Score : " + endAck.m_arrFriendInfo[i].m_nScore +
                                                    ", Receive Gift : " + endAck.m_arrFriendInfo[i].recvGiftOn +
                                                    ", Sent Gift : " + endAck.m_arrFriendInfo[i].sentWingGift);
                        }
                    }

                    endAck.m_sGiftCount = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Gift Count : " + endAck.m_sGiftCount);
                    if (endAck.m_sGiftCount > 0)
                    {
                        endAck.m_arrGiftInfo = new _GIFT_INFO[endAck.m_sGiftCount];
                        MyDebug("[Socket : Receive] Gift : " + endAck.m_arrGiftInfo.Length);
                        for (int i = 0; i < endAck.m_sGiftCount; i++)
                        {
                            endAck.m_arrGiftInfo[i] = new _GIFT_INFO();
                            arrData = br.ReadBytes(USER_ID_SIZE);
                            endAck.m_arrGiftInfo[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            endAck.m_arrGiftInfo[i].m_sGiftType = br.ReadUInt16();
                            endAck.m_arrGiftInfo[i].m_sGiftNum = br.ReadUInt16();
                            arrData = br.ReadBytes(DATE_SIZE);
                            endAck.m_arrGiftInfo[i].m_strGiftDate = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            MyDebug("[Socket : Receive] Sent Friend ID : " + endAck.m_arrGiftInfo[i].m_strFriendID +
                                                    ", Gift Type : " + endAck.m_arrGiftInfo[i].m_sGiftType +
                                                    ", Gift Count : " + endAck.m_arrGiftInfo[i].m_sGiftNum +
                                                    ", Sent Date : " + endAck.m_arrGiftInfo[i].m_strGiftDate);
                        }
                    }

                    endAck.m_sWingCount = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Wing Count : " + getWingCount(endAck.m_sWingCount));
                    endAck.m_sChargingTime = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Charging Time : " + endAck.m_sChargingTime);

                    onGameEndComplete(endAck.m_arrFriendInfo, endAck.m_arrGiftInfo, endAck.m_sWingCount, endAck.m_sChargingTime);

                    // GiveupCallback is only for protocol 1911. It runs after onGameEndComplete,
                    // so the end-of-game state has already been applied when it fires.
                    if (header.protocol == 1911 && GiveupCallback != null)
                    {
                        GiveupCallback();
                        GiveupCallback = null;
                    }
                }
                else
                {
                    onGameEndFailed();
                }
            }

            if (header.protocol == 2021)
            {
                // On a true unregister flag, four local PlayerPrefs keys are removed, with a save
                // after each removal. The friend list is then deleted and the application quits. A
                // false flag changes nothing.
                bool isUnregister = br.ReadBoolean();
                MyDebug("[Socket : Receive] Unregister : " + isUnregister);
                if (isUnregister)
                {
                    MyDebug("[Socket : Receive] Unregister : " + isUnregister);
                    if (PlayerPrefs.HasKey("titleTutor"))
                    {
                        PlayerPrefs.DeleteKey("titleTutor");
                        PlayerPrefs.Save();
                    }
                    if (PlayerPrefs.HasKey("gameTutor"))
                    {
                        PlayerPrefs.DeleteKey("gameTutor");
                        PlayerPrefs.Save();
                    }
                    if (PlayerPrefs.HasKey("shopTutor"))
                    {
                        PlayerPrefs.DeleteKey("shopTutor");
                        PlayerPrefs.Save();
                    }
                    if (PlayerPrefs.HasKey("ReviewEvent"))
                    {
                        PlayerPrefs.DeleteKey("ReviewEvent");
                        PlayerPrefs.Save();
                    }
                    DeleteFriendList();
                    // Application.Quit is ignored when running inside the Unity editor. There,
                    // execution carries on to the end of the method.
                    Application.Quit();
                }
            }

            if (header.protocol == 2071)
            {
                // This reply is only logged. No callback or state depends on it.
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Is Send Gift Complete : " + isComplete);
            }

            if (header.protocol == 2075)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Is Receive One Gift Complete : " + isComplete);
                // The callback only runs on success. A false reply leaves ReceiveItemCallback
                // registered, so a later successful reply of the same protocol fires it.
                if (isComplete && ReceiveItemCallback != null)
                {
                    ReceiveItemCallback();
                    ReceiveItemCallback = null;
                }
            }

            if (header.protocol == 2077)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Is Receive All Gift Complete : " + isComplete);
                if (isComplete && ReceiveAllCallback != null)
                {
                    ReceiveAllCallback();
                    ReceiveAllCallback = null;
                }
            }

            // The gift-list reply uses the standard gift-record layout. GiftListCallback fires on
            // any successful reply, including one with zero gifts, while ReceiveGift only runs
            // when there is at least one gift.
            if (header.protocol == 2073)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Is Receive Gift List Complete : " + isComplete);
                if (isComplete)
                {
                    ushort giftCount = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Gift Count : " + giftCount);
                    if (giftCount > 0)
                    {
                        _GIFT_INFO[] gifts = new _GIFT_INFO[giftCount];
                        MyDebug("[Socket : Receive] Gift : " + gifts.Length);
                        for (int i = 0; i < giftCount; i++)
                        {
                            gifts[i] = new _GIFT_INFO();
                            if (arrData != null)
                            {
                                Array.Clear(arrData, 0, arrData.Length);
                            }
                            arrData = br.ReadBytes(USER_ID_SIZE);
                            gifts[i].m_strFriendID = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            gifts[i].m_sGiftType = br.ReadUInt16();
                            gifts[i].m_sGiftNum = br.ReadUInt16();
                            arrData = br.ReadBytes(DATE_SIZE);
                            gifts[i].m_strGiftDate = MyUtils.ConvertEncoding(arrData);
                            arrData = null;
                            MyDebug("[Socket : Receive]  Gift Type : " + gifts[i].m_sGiftType +
                                                    ", Gift Count : " + gifts[i].m_sGiftNum +
                                                    ", Sent Date : " + gifts[i].m_strGiftDate);
                        }
                        ReceiveGift(gifts);
                    }
                    if (GiftListCallback != null)
                    {
                        GiftListCallback();
                        GiftListCallback = null;
                    }
                }
            }

            if (header.protocol == 2061)
            {
                // Protocols 2061, 2131, 2511, 2106 and 2161 each carry only a success flag. Each
                // fires its own callback on success and otherwise leaves it registered.
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete && SetRGWCallback != null)
                {
                    SetRGWCallback();
                    SetRGWCallback = null;
                }
            }

            if (header.protocol == 2131)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete && SetRGWCCallback != null)
                {
                    SetRGWCCallback();
                    SetRGWCCallback = null;
                }
            }

            if (header.protocol == 2511)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete && AttendCardCallback != null)
                {
                    AttendCardCallback();
                    AttendCardCallback = null;
                }
            }

            if (header.protocol == 2106)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete && SetGoldCallback != null)
                {
                    SetGoldCallback();
                    SetGoldCallback = null;
                }
            }

            if (header.protocol == 2161)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete && SetCoinCallback != null)
                {
                    SetCoinCallback();
                    SetCoinCallback = null;
                }
            }

            if (header.protocol == 2063)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGW Complete : " + isComplete);
                if (isComplete)
                {
                    // The body is a 2-byte ruby count, a 4-byte gold count and a 2-byte wing
                    // count, 8 bytes in all. ReceiveRGW receives the raw values, with no
                    // getRubyCount, getGoldCount or getWingCount applied.
                    ushort rubyCount = br.ReadUInt16();
                    uint goldCount = br.ReadUInt32();
                    ushort wingCount = br.ReadUInt16();
                    Log.log(string.Format("[Socket : Receive] Protocol : {0} , Wing : {1}", ((eProtocol)header.protocol).ToString(), wingCount), "L");
                    ReceiveRGW(rubyCount, goldCount, wingCount);
                }
            }

            if (header.protocol == 2101)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Enchant Box Count Complete : " + isComplete);
                if (isComplete)
                {
                    // Currency labels are refreshed before the callback runs, so the callback sees
                    // updated labels. Each refresh is guarded by its own null check on
                    // CashManager.Instance.
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateEnchantLabel(true);
                    }
                    if (SetEnchantCallback != null)
                    {
                        SetEnchantCallback();
                        SetEnchantCallback = null;
                    }
                }
            }

            if (header.protocol == 2111)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RB Complete : " + isComplete);
                if (isComplete)
                {
                    // 2111 refreshes the diamond and enchant labels; 2141 refreshes diamond and
                    // coin; 2153 refreshes diamond only; 2116 refreshes coin and enchant; 2121
                    // refreshes all three. In every case the refresh happens before the callback.
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateDiamondLabel(true);
                    }
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateEnchantLabel(true);
                    }
                    if (SetRBCallback != null)
                    {
                        SetRBCallback();
                        SetRBCallback = null;
                    }
                }
            }

            if (header.protocol == 2141)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RG Complete : " + isComplete);
                if (isComplete)
                {
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateDiamondLabel(true);
                    }
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateCoinLabel(true);
                    }
                    if (SetRGCallback != null)
                    {
                        SetRGCallback();
                        SetRGCallback = null;
                    }
                }
            }

            if (header.protocol == 2153)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RW Complete : " + isComplete);
                if (isComplete)
                {
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateDiamondLabel(true);
                    }
                    if (SetRWCallback != null)
                    {
                        SetRWCallback();
                        SetRWCallback = null;
                    }
                }
            }

            if (header.protocol == 2116)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set GB Complete : " + isComplete);
                if (isComplete)
                {
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateCoinLabel(true);
                    }
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateEnchantLabel(true);
                    }
                    if (SetGBCallback != null)
                    {
                        SetGBCallback();
                        SetGBCallback = null;
                    }
                }
            }

            if (header.protocol == 2121)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set RGWB Complete : " + isComplete);
                if (isComplete)
                {
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateDiamondLabel(true);
                    }
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateCoinLabel(true);
                    }
                    if (CashManager.Instance != null)
                    {
                        CashManager.Instance.UpdateEnchantLabel(true);
                    }
                    if (SetRGWBCallback != null)
                    {
                        SetRGWBCallback();
                        SetRGWBCallback = null;
                    }
                }
            }

            if (header.protocol == 2435)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Enchant Complete : " + isComplete);
                if (isComplete && SetEquipEnchantCallback != null)
                {
                    SetEquipEnchantCallback();
                    SetEquipEnchantCallback = null;
                }
            }

            if (header.protocol == 2471 || header.protocol == 2475)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Buy Card Complete : " + isComplete);
                if (isComplete && BuyCardCallback != null)
                {
                    BuyCardCallback();
                    BuyCardCallback = null;
                }
            }

            // Equipment-break replies register no callback. A false flag only writes a debug log.
            if (header.protocol == 2423)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Break equipment Complete : " + isComplete);
                if (!isComplete)
                {
                    Debug.Log("break equipment error");
                }
            }

            if (header.protocol == 2401 || header.protocol == 2521)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Current Inven Complete : " + isComplete);
                if (isComplete)
                {
                    // _isSendParts is only ever set to true here and in the next block. Nothing in
                    // this method sets it back to false.
                    _isSendParts = true;
                }
            }

            if (header.protocol == 2403 || header.protocol == 2523 || header.protocol == 2671)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set All Inven Complete : " + isComplete);
                if (isComplete)
                {
                    // The all-inventory replies also set _isSendParts, and in addition fire
                    // SetInvenCallback. The current-inventory replies above do not fire a
                    // callback.
                    _isSendParts = true;
                    if (SetInvenCallback != null)
                    {
                        SetInvenCallback();
                        SetInvenCallback = null;
                    }
                }
            }

            // The inventory-purchase replies are read and logged only.
            if (header.protocol == 2421 || header.protocol == 2425)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Buy Inven Complete : " + isComplete);
            }

            if (header.protocol == 2525 || header.protocol == 2673)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set All Inven Complete : " + isComplete);
                if (isComplete && SetPartsInfoCallback != null)
                {
                    SetPartsInfoCallback();
                    SetPartsInfoCallback = null;
                }
            }

            if (header.protocol == 2081)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Receive State On Complete : " + isComplete);
                if (isComplete)
                {
                    // isReceiveState follows the server's confirmation. 2081 sets it to true and
                    // 2083 sets it to false, and a failed reply leaves it unchanged.
                    isReceiveState = true;
                }
            }

            if (header.protocol == 2083)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Receive State Off Complete : " + isComplete);
                if (isComplete)
                {
                    isReceiveState = false;
                }
            }

            if (header.protocol == 2391)
            {
                bool isComplete = br.ReadBoolean();
                // The dice, visit and mission-reward replies below share one pattern: a success
                // flag, then a one-shot callback. 2651 also writes a debug line for both outcomes.
                if (isComplete && VisitCountCallback != null)
                {
                    VisitCountCallback();
                    VisitCountCallback = null;
                }
            }

            if (header.protocol == 2481)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && SaveDiceCallback != null)
                {
                    SaveDiceCallback();
                    SaveDiceCallback = null;
                }
            }

            if (header.protocol == 2486)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && SaveDiceCardCallback != null)
                {
                    SaveDiceCardCallback();
                    SaveDiceCardCallback = null;
                }
            }

            if (header.protocol == 2661)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && SaveDayDiceCallback != null)
                {
                    SaveDayDiceCallback();
                    SaveDayDiceCallback = null;
                }
            }

            if (header.protocol == 2651)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    Debug.Log("Daily Mission Reward Success.");
                    if (DayMissionRewardCallback != null)
                    {
                        DayMissionRewardCallback();
                        DayMissionRewardCallback = null;
                    }
                }
                else
                {
                    Debug.Log("Daily Mission Reward Failed.");
                }
            }

            if (header.protocol == 2381 || header.protocol == 2383)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && SetVisitCallback != null)
                {
                    SetVisitCallback();
                    SetVisitCallback = null;
                }
            }

            if (header.protocol == 2221)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Daily Check Complete : " + isComplete);
                if (isComplete)
                {
                    // The attendance count is read so the stream position stays correct, but it is
                    // only logged.
                    ushort attendCount = br.ReadUInt16();
                    Debug.Log("Attend Count : " + attendCount);
                }
            }

            if (header.protocol == 2259)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Daily Check Complete : " + isComplete);
                if (isComplete)
                {
                    // The attendance reward body is a 2-byte count, a 2-byte ruby value passed
                    // through getRubyCount, a 2-byte reward type, and then a reward value whose
                    // width depends on the type. Types 1, 2 and other values read 2 bytes, and
                    // type 3 reads 4 bytes. So type 3 gives a 12-byte body, and the other types
                    // give 10 bytes.
                    ushort attendCount = br.ReadUInt16();
                    ushort rubyCount = getRubyCount(br.ReadUInt16());
                    ushort rewardType = br.ReadUInt16();
                    // Type 1 is passed through getWingCount, type 2 through getRubyCount and type
                    // 3 through getGoldCount. Any other type goes to attendResult unconverted.
                    if (rewardType == 1)
                    {
                        ushort rewardWing = getWingCount(br.ReadUInt16());
                        if (attendResult != null)
                        {
                            attendResult(attendCount, rubyCount, rewardType, rewardWing);
                        }
                    }
                    else if (rewardType == 2)
                    {
                        ushort rewardRuby = getRubyCount(br.ReadUInt16());
                        if (attendResult != null)
                        {
                            attendResult(attendCount, rubyCount, rewardType, rewardRuby);
                        }
                    }
                    else if (rewardType == 3)
                    {
                        uint rewardGold = getGoldCount(br.ReadUInt32());
                        if (attendResult != null)
                        {
                            attendResult(attendCount, rubyCount, rewardType, rewardGold);
                        }
                    }
                    else
                    {
                        ushort rewardValue = br.ReadUInt16();
                        if (attendResult != null)
                        {
                            attendResult(attendCount, rubyCount, rewardType, rewardValue);
                        }
                    }
                }
            }

            if (header.protocol == 2223)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Daily Check Complete : " + isComplete);
                if (isComplete)
                {
                    ushort attendCount = br.ReadUInt16();
                    if (attendCountCallback != null)
                    {
                        // This reply carries no date, so the callback receives string.Empty in the
                        // date argument.
                        attendCountCallback(attendCount, string.Empty);
                    }
                }
            }

            if (header.protocol == 2243)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Daily Check Complete : " + isComplete);
                if (isComplete)
                {
                    ushort attendCount = br.ReadUInt16();
                    // The date is a fixed 6 bytes. Trailing '\0' characters are trimmed only for
                    // the callback; the log line above shows the untrimmed text.
                    arrData = br.ReadBytes(6);
                    string lastDate = MyUtils.ConvertEncoding(arrData);
                    arrData = null;
                    MyDebug("[Socket : Receive] Get Daily Count : " + attendCount + ", Last Date : " + lastDate);
                    if (attendCountCallback != null)
                    {
                        attendCountCallback(attendCount, lastDate.Trim('\0'));
                    }
                }
            }

            if (header.protocol == 2781)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Receive Friend Hangar Info Complete : " + isComplete);
                if (isComplete)
                {
                    _USER_INFO userInfo = new _USER_INFO();

                    // The friend-hangar body is a 4-byte best distance, a 4-byte best score,
                    // DATE_SIZE 2-byte hangar values, four length-prefixed equipment IDs, a 2-byte
                    // current character, six 2-byte EXP values and 15 raw mission bytes.
                    userInfo.m_nMaxDistance = br.ReadUInt32();
                    MyDebug("[Socket : Receive] Best Distance : " + userInfo.m_nMaxDistance);

                    userInfo.m_nMaxScore = br.ReadUInt32();
                    MyDebug("[Socket : Receive] Best Score : " + userInfo.m_nMaxScore);

                    userInfo.m_nCargo = new ushort[DATE_SIZE];
                    for (int i = 0; i < DATE_SIZE; i++)
                    {
                        userInfo.m_nCargo[i] = br.ReadUInt16();
                        MyDebug("[Socket : Receive] Hangar Item Info " + i + " : " + userInfo.m_nCargo[i]);
                    }

                    userInfo.m_sCurBodySize = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Current Body Data Size : " + userInfo.m_sCurBodySize);
                    arrData = br.ReadBytes(userInfo.m_sCurBodySize);
                    userInfo.m_strCurBodyID = MyUtils.ConvertEncoding(arrData);
                    MyDebug("[Socket : Receive] Current Body ID : " + userInfo.m_strCurBodyID);
                    arrData = null;

                    userInfo.m_sCurWingSize = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Current Wing Data Size : " + userInfo.m_sCurWingSize);
                    arrData = br.ReadBytes(userInfo.m_sCurWingSize);
                    userInfo.m_strCurWingID = MyUtils.ConvertEncoding(arrData);
                    MyDebug("[Socket : Receive] Current Wing ID : " + userInfo.m_strCurWingID);
                    arrData = null;

                    userInfo.m_sCurOptionSize = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Current Option Data Size : " + userInfo.m_sCurOptionSize);
                    arrData = br.ReadBytes(userInfo.m_sCurOptionSize);
                    userInfo.m_strCurOptionID = MyUtils.ConvertEncoding(arrData);
                    MyDebug("[Socket : Receive] Current Option ID : " + userInfo.m_strCurOptionID);
                    arrData = null;

                    userInfo.m_sCurSpecialSize = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Current Special Data Size : " + userInfo.m_sCurSpecialSize);
                    arrData = br.ReadBytes(userInfo.m_sCurSpecialSize);
                    userInfo.m_strCurSpecialID = MyUtils.ConvertEncoding(arrData);
                    MyDebug("[Socket : Receive] Current Special ID : " + userInfo.m_strCurSpecialID);
                    arrData = null;

                    userInfo.m_sCurCharacter = br.ReadUInt16();
                    MyDebug("[Socket : Receive] Current Character : " + userInfo.m_sCurCharacter);

                    userInfo.m_sCharacterEXP = new ushort[6];
                    for (int i = 0; i < 6; i++)
                    {
                        userInfo.m_sCharacterEXP[i] = br.ReadUInt16();
                        MyDebug("[Socket : Receive] Character EXP " + i + " : " + userInfo.m_sCharacterEXP[i]);
                    }

                    userInfo.m_Mission = br.ReadBytes(15);

                    // Without a registered GetVisitCallback, the data still gets used: an error is
                    // logged and VisitFriendACK receives the same userInfo.
                    if (GetVisitCallback != null)
                    {
                        GetVisitCallback(userInfo);
                        GetVisitCallback = null;
                    }
                    else
                    {
                        Debug.LogError("No delegate -> Get User Info");
                        VisitFriendACK(userInfo);
                    }
                }
            }

            if (header.protocol == 2411)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Cargo info Complete : " + isComplete);
            }

            if (header.protocol == 2413)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Cargo info Complete : " + isComplete);
                if (isComplete)
                {
                    // The cargo values are read whether or not DataManager.Instance exists, so the
                    // stream is consumed either way. They are only handed over when the instance
                    // exists.
                    ushort[] cargo = new ushort[DATE_SIZE];
                    for (int i = 0; i < DATE_SIZE; i++)
                    {
                        cargo[i] = br.ReadUInt16();
                    }
                    if (DataManager.Instance != null)
                    {
                        DataManager.Instance.GetHangar(cargo);
                    }
                }
            }

            if (header.protocol == 2051)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Pay Complete : " + isComplete);
            }

            if (header.protocol == 2053)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Pay Complete : " + isComplete);
                if (isComplete)
                {
                    // One 2-byte value is read and discarded so that the payment flag after it is
                    // read from the right offset.
                    br.ReadUInt16();
                    bool isPaid = br.ReadBoolean();
                    if (_payCallback != null)
                    {
                        _payCallback(isPaid);
                        _payCallback = null;
                    }
                }
            }

            // For this protocol the pay callback is reported as false whenever the reply's flag is
            // true. Close() runs whatever the flag, after the callback.
            if (header.protocol == 2056)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Pay Complete : " + isComplete);
                if (isComplete && _payCallback != null)
                {
                    _payCallback(false);
                    _payCallback = null;
                }
                Close();
            }

            if (header.protocol == 2631)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Pay Complete : " + isComplete);
                if (isComplete)
                {
                    br.ReadUInt16();
                    bool isPaid = br.ReadBoolean();
                    if (_payPackageCallback != null)
                    {
                        // The single-item payment passes null for the package items. Callers of
                        // _payPackageCallback therefore see null for a plain purchase and a
                        // four-element array for a package.
                        _payPackageCallback(isPaid, null);
                        _payPackageCallback = null;
                    }
                }
            }

            if (header.protocol == 2637)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Pay Package Complete : " + isComplete);
                if (isComplete)
                {
                    // After the skipped 2-byte value and the paid flag come four signed 2-byte
                    // item values, widened to int. PackageItemCallback receives nPackageRuby,
                    // which is then reset to 0, so a later package starts from 0.
                    br.ReadUInt16();
                    bool isPaid = br.ReadBoolean();
                    int[] packageItems = new int[4];
                    for (int i = 0; i < packageItems.Length; i++)
                    {
                        packageItems[i] = br.ReadInt16();
                    }
                    if (_payPackageCallback != null)
                    {
                        _payPackageCallback(isPaid, packageItems);
                        _payPackageCallback = null;
                    }
                    if (PackageItemCallback != null)
                    {
                        PackageItemCallback(nPackageRuby);
                        PackageItemCallback = null;
                        nPackageRuby = 0;
                    }
                }
            }

            if (header.protocol == 1941)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Mission Save Complete : " + isComplete);
            }

            if (header.protocol == 1943)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Mission Load Complete : " + isComplete);
                // The 15 mission bytes are only read when MissionManager.Instance exists. Without
                // it the bytes stay unread, but no later read in this method uses them.
                if (isComplete && MissionManager.Instance != null)
                {
                    MissionManager.Instance.SetTotalMissionInfo(br.ReadBytes(15));
                }
            }

            // These card-use replies are read and logged only.
            if (header.protocol == 2431 || header.protocol == 2531 || header.protocol == 2533 || header.protocol == 2535)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Use Card -> Get Inven state : " + isComplete);
            }

            if (header.protocol == 2461)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && SetEquipColorCallback != null)
                {
                    SetEquipColorCallback();
                    SetEquipColorCallback = null;
                }
            }

            if (header.protocol == 2451)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Buy Character -> " + isComplete);
                if (isComplete && BuyCharCallback != null)
                {
                    BuyCharCallback();
                    BuyCharCallback = null;
                }
            }

            if (header.protocol == 2441)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Set Select Character -> " + isComplete);
                if (isComplete && ChangeCharCallback != null)
                {
                    ChangeCharCallback();
                    ChangeCharCallback = null;
                }
            }

            if (header.protocol == 2491)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Buy Item -> " + isComplete);
                if (isComplete && BuyItemCallback != null)
                {
                    BuyItemCallback();
                    BuyItemCallback = null;
                }
            }

            if (header.protocol == 2211 || header.protocol == 2216)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Add Invite List Item -> " + isComplete);
                if (isComplete && InviteFriendCallback != null)
                {
                    InviteFriendCallback();
                    InviteFriendCallback = null;
                }
            }

            if (header.protocol == 2213)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Invite List -> " + isComplete);
                if (isComplete)
                {
                    // The invite list starts with a 2-byte count. m_InviteList is replaced by a
                    // new list each time, so earlier entries are dropped. Each ID is a fixed
                    // USER_ID_SIZE bytes. After the list come a 1-byte event flag and a 2-byte
                    // invite count, stored in static InviteManager fields.
                    int inviteCount = br.ReadUInt16();
                    m_InviteList = new List<string>();
                    for (int i = 0; i < inviteCount; i++)
                    {
                        arrData = br.ReadBytes(USER_ID_SIZE);
                        m_InviteList.Add(MyUtils.ConvertEncoding(arrData));
                        MyDebug("Invited Freind : " + m_InviteList[i]);
                    }
                    InviteManager.isInviteEvent = br.ReadBoolean();
                    InviteManager.m_nInviteCount = br.ReadUInt16();
                    // The list is saved and handed to GetInviteList before InviteListCallback
                    // runs, so the callback sees the stored list.
                    SaveInviteList();
                    GetInviteList(m_InviteList);
                    if (InviteListCallback != null)
                    {
                        InviteListCallback();
                        InviteListCallback = null;
                    }
                }
            }

            if (header.protocol == 2501)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && BuyCargoCallback != null)
                {
                    BuyCargoCallback();
                    BuyCargoCallback = null;
                }
            }

            // Six reconnect-type protocols share a success flag, a 2-byte wing count and a 2-byte
            // charging time, which update TicketCheck just like the shmup replies. Only 2793
            // carries one more 2-byte daily flag.
            if (header.protocol == 2331 || header.protocol == 2341 || header.protocol == 2346 ||
                header.protocol == 2776 || header.protocol == 2791 || header.protocol == 2793)
            {
                bool isSuccess = br.ReadBoolean();
                MyDebug("[Socket : Receive] Reconnect Success ? -> " + isSuccess);
                if (isSuccess)
                {
                    ushort wingCount = br.ReadUInt16();
                    ushort chargingTime = br.ReadUInt16();
                    Log.log(string.Format("[Socket : Receive] Protocol : {0} , Wing : {1} , Charging Time : {2}", ((eProtocol)header.protocol).ToString(), wingCount, chargingTime), "L");
                    TicketCheck.getTicket = getWingCount(wingCount);
                    TicketCheck.g_nSecond = chargingTime;

                    if (header.protocol == 2793)
                    {
                        ushort dailyFlag = br.ReadUInt16();
                        // Only a daily flag of exactly 1 sets isDaily and starts the daily data.
                        // For example, 0 or 2 leave isDaily false.
                        isDaily = dailyFlag == 1;
                        if (isDaily)
                        {
                            StartDailyData();
                        }
                    }

                    MyDebug("Wing Update -> Count : " + wingCount.ToString() + ", Second : " + chargingTime.ToString());
                    if (ReconnectCallback != null)
                    {
                        Debug.Log("ReconnectCallback");
                        ReconnectCallback();
                        ReconnectCallback = null;
                    }
                    else
                    {
                        Debug.Log("ReconnectCallback is not found.");
                    }
                }
                else
                {
                    // A failed reconnect shows RECONNECT_ERROR, and both popup actions close the
                    // connection and quit. Either choice ends the game.
                    ShowErrorMessage("RECONNECT_ERROR",
                                     () =>
                                     {
                                         Close();
                                         QuitGame();
                                     },
                                     () =>
                                     {
                                         Close();
                                         QuitGame();
                                     });
                }
            }

            if (header.protocol == 2541)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Cross Promotion On Complete : " + isComplete);
                if (isComplete)
                {
                    // The promotion flag is read so the stream stays in order, but it is only
                    // logged. It is not passed on or stored.
                    bool isPromotion = br.ReadBoolean();
                    MyDebug("[Socket : Receive] Cross Promotion On Complete : " + isPromotion);
                    if (SetPromotionCallback != null)
                    {
                        SetPromotionCallback();
                        SetPromotionCallback = null;
                    }
                }
            }

            if (header.protocol == 4023 || header.protocol == 2571)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] SetProfile Complete : " + isComplete);
                if (isComplete && SetProfileCallback != null)
                {
                    SetProfileCallback();
                    SetProfileCallback = null;
                }
            }

            if (header.protocol == 4013 || header.protocol == 2583)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Rank Complete : " + isComplete);
                if (isComplete)
                {
                    // The previous main rank number is saved before it is overwritten. The
                    // comparison below uses it to choose between rebuilding the top-rank list and
                    // updating its entries.
                    int prevRankMainNum = FriendManager.Instance.m_nTotalRankMainNum;
                    FriendManager.Instance.m_nTotalRankMainNum = br.ReadInt32();
                    FriendManager.Instance.m_sTotalRankSubNum = br.ReadInt16();
                    // The rank count is a signed 2-byte value widened to int. A count of 0 or less
                    // reads no entries and leaves m_listTopRank untouched. SetPartRankCallback
                    // still fires.
                    int rankCount = br.ReadInt16();
                    if (rankCount > 0)
                    {
                        if (FriendManager.Instance.m_listTopRank == null)
                        {
                            FriendManager.Instance.m_listTopRank = new List<TopRankInfo>();
                        }

                        short infoSize = -1;
                        byte[] infoData = null;
                        string info = string.Empty;
                        string[] infoParts = null;
                        TopRankInfo rankInfo = null;

                        // When the main rank number has changed, the list is cleared and rebuilt
                        // from the reply in the received order.
                        if (prevRankMainNum != FriendManager.Instance.m_nTotalRankMainNum)
                        {
                            FriendManager.Instance.m_listTopRank.Clear();
                            for (int i = 0; i < rankCount; i++)
                            {
                                rankInfo = new TopRankInfo();
                                rankInfo._strID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                                rankInfo._nScore = getMyScore(br.ReadUInt32());
                                // Each rank entry carries a 2-byte length and then that many
                                // characters of Base64 text. Base64 uses only ASCII characters, so
                                // ReadChars consumes exactly infoSize bytes. The decoded text is
                                // split on ';' into nickname, image URL and show flag. For
                                // example, "Ann;img;1" gives nickname "Ann", image "img" and show
                                // 1.
                                infoSize = br.ReadInt16();
                                infoData = Convert.FromBase64CharArray(br.ReadChars(infoSize), 0, infoSize);
                                info = MyUtils.ConvertEncoding(infoData);
                                Debug.Log(info);
                                infoParts = info.Split(';');
                                rankInfo._strNickName = infoParts[0];
                                rankInfo._strImageURL = infoParts[1];
                                rankInfo._sShow = short.Parse(infoParts[2]);
                                FriendManager.Instance.m_listTopRank.Add(rankInfo);
                                infoData = null;
                                info = string.Empty;
                                infoParts = null;
                            }
                        }
                        else
                        {
                            // When the main rank number is unchanged, entries are matched rather
                            // than rebuilt. An existing entry matches when the received ID string
                            // contains its stored ID. Unmatched entries are read fully, to keep
                            // the stream in step, and then ignored, so new IDs are not added in
                            // this path.
                            string strID = string.Empty;
                            for (int i = 0; i < rankCount; i++)
                            {
                                strID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                                rankInfo = FriendManager.Instance.m_listTopRank.Find(a => strID.Contains(a._strID));
                                uint score = getMyScore(br.ReadUInt32());
                                infoSize = br.ReadInt16();
                                infoData = Convert.FromBase64CharArray(br.ReadChars(infoSize), 0, infoSize);
                                info = MyUtils.ConvertEncoding(infoData);
                                Debug.Log(info);
                                infoParts = info.Split(';');
                                if (rankInfo != null)
                                {
                                    rankInfo._nScore = score;
                                    rankInfo._strNickName = infoParts[0];
                                    rankInfo._strImageURL = infoParts[1];
                                    rankInfo._sShow = short.Parse(infoParts[2]);
                                }
                                infoData = null;
                                info = string.Empty;
                                infoParts = null;
                                rankInfo = null;
                            }
                        }
                    }
                    if (SetPartRankCallback != null)
                    {
                        SetPartRankCallback();
                        SetPartRankCallback = null;
                    }
                }
            }

            if (header.protocol == 4011 || header.protocol == 2581)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get Rank Complete : " + isComplete);
                if (isComplete)
                {
                    // The full-rank reply uses the same entry layout. It does not compare rank
                    // numbers: whenever the count is above 0, the list is cleared and rebuilt.
                    FriendManager.Instance.m_nTotalRankMainNum = br.ReadInt32();
                    FriendManager.Instance.m_sTotalRankSubNum = br.ReadInt16();
                    int rankCount = br.ReadInt16();
                    if (rankCount > 0)
                    {
                        if (FriendManager.Instance.m_listTopRank == null)
                        {
                            FriendManager.Instance.m_listTopRank = new List<TopRankInfo>();
                        }

                        short infoSize = -1;
                        byte[] infoData = null;
                        string info = string.Empty;
                        string[] infoParts = null;
                        TopRankInfo rankInfo = null;

                        FriendManager.Instance.m_listTopRank.Clear();
                        for (int i = 0; i < rankCount; i++)
                        {
                            rankInfo = new TopRankInfo();
                            rankInfo._strID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                            rankInfo._nScore = getMyScore(br.ReadUInt32());
                            infoSize = br.ReadInt16();
                            infoData = Convert.FromBase64CharArray(br.ReadChars(infoSize), 0, infoSize);
                            info = MyUtils.ConvertEncoding(infoData);
                            Debug.Log(info);
                            infoParts = info.Split(';');
                            rankInfo._strNickName = infoParts[0];
                            rankInfo._strImageURL = infoParts[1];
                            rankInfo._sShow = short.Parse(infoParts[2]);
                            FriendManager.Instance.m_listTopRank.Add(rankInfo);
                            infoData = null;
                            info = string.Empty;
                            infoParts = null;
                        }
                    }
                    if (SetAllRankCallback != null)
                    {
                        SetAllRankCallback();
                        SetAllRankCallback = null;
                    }
                }
            }

            if (header.protocol == 2591)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get My Rank Complete : " + isComplete);
                if (isComplete)
                {
                    // My rank is a 4-byte rank followed by a 4-byte score. The score is
                    // reinterpreted as unsigned for getMyScore and the result is cast back to int.
                    FriendManager.Instance.m_nMyTotalRank = br.ReadInt32();
                    FriendManager.Instance.m_nMyScore = (int)getMyScore((uint)br.ReadInt32());
                    if (GetMyRankCallback != null)
                    {
                        GetMyRankCallback();
                        GetMyRankCallback = null;
                    }
                }
            }

            if (header.protocol == 2603)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get My Request Friend List Complete : " + isComplete);
                if (isComplete)
                {
                    // Each request entry is a fixed USER_ID_SIZE-byte ID, a length-prefixed
                    // nickname, a length-prefixed image string and a 2-byte state. The
                    // requestCount entries come first, then three 2-byte friend counts.
                    short requestCount = br.ReadInt16();
                    _FRIENDSHIP_INFO[] requests = new _FRIENDSHIP_INFO[requestCount];
                    for (int i = 0; i < requestCount; i++)
                    {
                        requests[i] = new _FRIENDSHIP_INFO();
                        requests[i].strFriendID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                        requests[i].sNickSize = br.ReadInt16();
                        requests[i].strNick = MyUtils.ConvertEncoding(br.ReadBytes(requests[i].sNickSize));
                        requests[i].sImageSize = br.ReadInt16();
                        requests[i].m_strImage = MyUtils.ConvertEncoding(br.ReadBytes(requests[i].sImageSize));
                        requests[i].sState = br.ReadInt16();
                    }
                    // The three counts are only read when FriendManager.Instance exists. The
                    // callback receives a new List built from the array.
                    if (FriendManager.Instance != null)
                    {
                        FriendManager.Instance.m_sGameFriendCount = br.ReadInt16();
                        FriendManager.Instance.m_sRequestFriendCount = br.ReadInt16();
                        FriendManager.Instance.m_sDeleteFriendCount = br.ReadInt16();
                    }
                    if (GetFriendReqCallback != null)
                    {
                        GetFriendReqCallback(new List<_FRIENDSHIP_INFO>(requests));
                        GetFriendReqCallback = null;
                    }
                }
            }

            if (header.protocol == 4031 || header.protocol == 2623)
            {
                bool isComplete = br.ReadBoolean();
                MyDebug("[Socket : Receive] Get My Request Friend List Complete : " + isComplete);
                if (isComplete)
                {
                    short requestCount = br.ReadInt16();
                    // The second request format replaces the image and state fields with a 2-byte
                    // current character and a 2-byte level. The same three trailing counts follow.
                    _FRIENDSHIP_INFO_2[] requests = new _FRIENDSHIP_INFO_2[requestCount];
                    for (int i = 0; i < requestCount; i++)
                    {
                        requests[i] = new _FRIENDSHIP_INFO_2();
                        requests[i].strFriendID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                        requests[i].sNickSize = br.ReadInt16();
                        requests[i].strNick = MyUtils.ConvertEncoding(br.ReadBytes(requests[i].sNickSize));
                        requests[i].sCurChar = br.ReadInt16();
                        requests[i].sCharLevel = br.ReadUInt16();
                    }
                    if (FriendManager.Instance != null)
                    {
                        FriendManager.Instance.m_sGameFriendCount = br.ReadInt16();
                        FriendManager.Instance.m_sRequestFriendCount = br.ReadInt16();
                        FriendManager.Instance.m_sDeleteFriendCount = br.ReadInt16();
                    }
                    if (GetFriendReqCallback2 != null)
                    {
                        GetFriendReqCallback2(new List<_FRIENDSHIP_INFO_2>(requests));
                        GetFriendReqCallback2 = null;
                    }
                }
            }

            if (header.protocol == 2601 || header.protocol == 2621)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // Only 2621 carries a request-friend count after the flag. 2601 goes straight
                    // to the callback.
                    if (header.protocol == 2621)
                    {
                        FriendManager.Instance.m_sRequestFriendCount = br.ReadInt16();
                    }
                    if (SendFriendReqCallback != null)
                    {
                        SendFriendReqCallback();
                        SendFriendReqCallback = null;
                    }
                }
            }

            if (header.protocol == 2605)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short friendCount = br.ReadInt16();
                    // A count of -1 is not stored in FriendManager, but AcceptFriendCallback still
                    // receives it as read.
                    if (FriendManager.Instance != null && friendCount > -1)
                    {
                        FriendManager.Instance.m_sGameFriendCount = friendCount;
                    }
                    if (AcceptFriendCallback != null)
                    {
                        AcceptFriendCallback(friendCount);
                        AcceptFriendCallback = null;
                    }
                }
            }

            if (header.protocol == 2613)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // The game-friend count is stored before the 2-byte delete status is read. The
                    // status is logged and passed to DeleteFriendCallback.
                    short gameFriendCount = br.ReadInt16();
                    if (FriendManager.Instance != null)
                    {
                        FriendManager.Instance.m_sGameFriendCount = gameFriendCount;
                    }
                    short deleteStatus = br.ReadInt16();
                    Debug.Log("Delete Friend Status : " + deleteStatus);
                    if (DeleteFriendCallback != null)
                    {
                        DeleteFriendCallback(deleteStatus);
                        DeleteFriendCallback = null;
                    }
                }
            }

            if (header.protocol == 4003 || header.protocol == 2615)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short friendCount = br.ReadInt16();
                    // The stored game-friend count is only replaced by a positive value. A count
                    // of 0 leaves the previous value in place and reads no entries.
                    if (friendCount > 0)
                    {
                        FriendManager.instance.m_sGameFriendCount = friendCount;
                    }
                    Debug.Log("Game Friend : " + friendCount);

                    List<FriendInfo> gameFriends = new List<FriendInfo>();
                    short nameSize = -1;
                    short imageSize = -1;
                    for (int i = 0; i < friendCount; i++)
                    {
                        FriendInfo tmpInfo = new FriendInfo();
                        // Each game-friend entry is a fixed USER_ID_SIZE-byte ID, a 4-byte score
                        // passed through getMyScore, three 1-byte flags around a 2-byte map
                        // number, a length-prefixed name, a length-prefixed image string passed
                        // through GetProfileURL, and a 2-byte show value.
                        tmpInfo._strID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                        tmpInfo.score = (int)getMyScore(br.ReadUInt32());
                        tmpInfo._bBlockedMessage = br.ReadBoolean();
                        tmpInfo._isSentWing = br.ReadBoolean();
                        tmpInfo._nMap = br.ReadUInt16();
                        tmpInfo._isVisit = br.ReadBoolean();
                        nameSize = br.ReadInt16();
                        tmpInfo._strName = MyUtils.ConvertEncoding(br.ReadBytes(nameSize));
                        imageSize = br.ReadInt16();
                        tmpInfo._strImageURL = GetProfileURL(MyUtils.ConvertEncoding(br.ReadBytes(imageSize)));
                        tmpInfo._isShow = br.ReadInt16();

                        // A friend whose ID, by the same containment match as the rank list, is
                        // already in m_listFriends is read but left out of the callback list. When
                        // m_listFriends is null, every entry is kept.
                        if (FriendManager.Instance.m_listFriends == null ||
                            FriendManager.Instance.m_listFriends.Find(a => tmpInfo._strID.Contains(a._strID)) == null)
                        {
                            gameFriends.Add(tmpInfo);
                        }
                    }
                    if (GetGameFriendCallback != null)
                    {
                        GetGameFriendCallback(new List<FriendInfo>(gameFriends));
                        GetGameFriendCallback = null;
                    }
                }
            }

            if (header.protocol == 4001 || header.protocol == 2617)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short recommendCount = br.ReadInt16();
                    List<_GAME_GT_INFO> recommends = new List<_GAME_GT_INFO>();
                    string strFriendID = string.Empty;
                    string strNick = string.Empty;
                    short nickSize = 0;
                    short curChar = 0;
                    ushort charLevel = 0;
                    for (int i = 0; i < recommendCount; i++)
                    {
                        // Each recommendation is a fixed USER_ID_SIZE-byte ID, a length-prefixed
                        // nickname, a 2-byte character and a 2-byte level. Every entry is read in
                        // full before the filter below decides whether it is kept.
                        strFriendID = MyUtils.ConvertEncoding(br.ReadBytes(USER_ID_SIZE));
                        nickSize = br.ReadInt16();
                        strNick = MyUtils.ConvertEncoding(br.ReadBytes(nickSize));
                        curChar = br.ReadInt16();
                        charLevel = br.ReadUInt16();

                        // A recommendation is dropped when its ID contains the ID of someone
                        // already in the game-friend list or the friend list. Only entries found
                        // in neither list become _GAME_GT_INFO items.
                        if (FriendManager.Instance.m_listGameFriends != null &&
                            FriendManager.Instance.m_listGameFriends.Find(a => strFriendID.Contains(a._strID)) != null)
                        {
                            strFriendID = string.Empty;
                            nickSize = 0;
                            strNick = string.Empty;
                            curChar = 0;
                        }
                        else if (FriendManager.Instance.m_listFriends != null &&
                                 FriendManager.Instance.m_listFriends.Find(a => strFriendID.Contains(a._strID)) != null)
                        {
                            strFriendID = string.Empty;
                            nickSize = 0;
                            strNick = string.Empty;
                            curChar = 0;
                        }
                        else
                        {
                            _GAME_GT_INFO recommend = new _GAME_GT_INFO();
                            recommend.strFriendID = strFriendID;
                            recommend.sNickSize = nickSize;
                            recommend.strNick = strNick;
                            recommend.sCurChar = curChar;
                            recommend.sCharLevel = charLevel;
                            recommends.Add(recommend);
                        }
                    }
                    if (GetGameRecomentCallback != null)
                    {
                        GetGameRecomentCallback(new List<_GAME_GT_INFO>(recommends));
                        GetGameRecomentCallback = null;
                    }
                }
            }

            if (header.protocol == 2641)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // The receive state is read as a 2-byte value after the success flag and
                    // handed over unchanged.
                    short receiveState = br.ReadInt16();
                    if (CheckReceiveStateCallback != null)
                    {
                        CheckReceiveStateCallback(receiveState);
                        CheckReceiveStateCallback = null;
                    }
                }
            }

            if (header.protocol == 2786)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && PayGiftCallback != null)
                {
                    PayGiftCallback();
                    PayGiftCallback = null;
                }
            }

            if (header.protocol == 2796)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && ExpandInvenCallback != null)
                {
                    ExpandInvenCallback();
                    ExpandInvenCallback = null;
                }
            }

            if (header.protocol == 3501)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short result = br.ReadInt16();
                    if (RegisterFacebookCallback != null)
                    {
                        RegisterFacebookCallback(result);
                        RegisterFacebookCallback = null;
                    }
                }
            }

            if (header.protocol == 3511)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // The found ID is length-prefixed, and a length of 0 or less yields
                    // string.Empty. This protocol passes the converted text without trimming. 3516
                    // and 4201 below trim trailing '\0' characters.
                    short idSize = br.ReadInt16();
                    string foundID = string.Empty;
                    if (idSize > 0)
                    {
                        byte[] idData = br.ReadBytes(idSize);
                        foundID = MyUtils.ConvertEncoding(idData);
                    }
                    if (FindFacebookCallback != null)
                    {
                        FindFacebookCallback(foundID);
                        FindFacebookCallback = null;
                    }
                }
            }

            if (header.protocol == 3516)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short idSize = br.ReadInt16();
                    string foundID = string.Empty;
                    if (idSize > 0)
                    {
                        byte[] idData = br.ReadBytes(idSize);
                        foundID = MyUtils.ConvertEncoding(idData).Trim('\0');
                    }
                    if (FindUIDCallback != null)
                    {
                        FindUIDCallback(foundID);
                        FindUIDCallback = null;
                    }
                }
            }

            if (header.protocol == 4201)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short idSize = br.ReadInt16();
                    string foundID = string.Empty;
                    if (idSize > 0)
                    {
                        byte[] idData = br.ReadBytes(idSize);
                        foundID = MyUtils.ConvertEncoding(idData).Trim('\0');
                    }
                    if (FindNewUIDCallback != null)
                    {
                        FindNewUIDCallback(foundID);
                        FindNewUIDCallback = null;
                    }
                }
            }

            if (header.protocol == 4103)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short result = br.ReadInt16();
                    if (FindChinaIDCallback != null)
                    {
                        FindChinaIDCallback(result);
                        FindChinaIDCallback = null;
                    }
                }
            }

            if (header.protocol == 4101)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // 4101 and 4105 both report through RegChinaIDCallback with the same 2-byte
                    // result. Whichever reply arrives first clears the field.
                    short result = br.ReadInt16();
                    if (RegChinaIDCallback != null)
                    {
                        RegChinaIDCallback(result);
                        RegChinaIDCallback = null;
                    }
                }
            }

            if (header.protocol == 4105)
            {
                Debug.LogError("PID_REGISTER_CID2_ACK 수신");
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short result = br.ReadInt16();
                    if (RegChinaIDCallback != null)
                    {
                        RegChinaIDCallback(result);
                        RegChinaIDCallback = null;
                    }
                }
            }

            if (header.protocol == 3533)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    bool isShowBanner = br.ReadBoolean();
                    Debug.Log("Get Show Banner : " + isShowBanner);
                    if (BannerInfoCallback != null)
                    {
                        // 3533 passes the server's banner flag. 3531 below fires the same callback
                        // with false and reads no flag.
                        BannerInfoCallback(isShowBanner);
                        BannerInfoCallback = null;
                    }
                }
            }

            if (header.protocol == 3531)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete && BannerInfoCallback != null)
                {
                    BannerInfoCallback(false);
                    BannerInfoCallback = null;
                }
            }

            if (header.protocol == 3601)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // The static coupon-event flag takes the server's value. isCouponEvent becomes
                    // true whatever that value is, recording that the reply arrived.
                    StartManager.g_bCouponEvent = br.ReadBoolean();
                    isCouponEvent = true;
                    Debug.Log("Get Coupon Event : " + StartManager.g_bCouponEvent);
                }
            }

            if (header.protocol == 3611)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short couponResult = br.ReadInt16();
                    _COUPON_ITEM[] couponItems = null;
                    // Item data only follows when the result is exactly 1: a 2-byte count and then
                    // two 2-byte values per item. For any other result the callback receives a
                    // null item array.
                    if (couponResult == 1)
                    {
                        int itemCount = br.ReadInt16();
                        couponItems = new _COUPON_ITEM[itemCount];
                        for (int i = 0; i < itemCount; i++)
                        {
                            couponItems[i] = new _COUPON_ITEM();
                            couponItems[i].ItemCode = br.ReadInt16();
                            couponItems[i].ItemCount = br.ReadInt16();
                        }
                    }
                    if (CouponCallback != null)
                    {
                        CouponCallback(couponResult, couponItems);
                        CouponCallback = null;
                    }
                }
            }

            if (header.protocol == 3701)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short receiptResult = br.ReadInt16();
                    if (_receiptCallback != null)
                    {
                        _receiptCallback(receiptResult);
                        _receiptCallback = null;
                    }
                }
            }

            if (header.protocol == 3711)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    short rootResult = br.ReadInt16();
                    if (RootCheckCallback != null)
                    {
                        RootCheckCallback(rootResult);
                        RootCheckCallback = null;
                    }
                }
            }

            if (header.protocol == 3721 || header.protocol == 3723)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    // These protocols fill ten shared 2-byte option fields, 20 bytes in all.
                    // GetOptionCallback runs on both outcomes and receives the success flag.
                    normalRandom = br.ReadInt16();
                    normalBody = br.ReadInt16();
                    normalWing = br.ReadInt16();
                    normalOption = br.ReadInt16();
                    advanceRandom = br.ReadInt16();
                    advanceBody = br.ReadInt16();
                    advanceWing = br.ReadInt16();
                    advanceOption = br.ReadInt16();
                    repeatTime = br.ReadInt16();
                    rewardValue = br.ReadInt16();
                }
                if (GetOptionCallback != null)
                {
                    GetOptionCallback(isComplete);
                    GetOptionCallback = null;
                }
            }

            if (header.protocol == 3727)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    normalRandom = br.ReadInt16();
                    normalBody = br.ReadInt16();
                    normalWing = br.ReadInt16();
                    normalOption = br.ReadInt16();
                    advanceRandom = br.ReadInt16();
                    advanceBody = br.ReadInt16();
                    advanceWing = br.ReadInt16();
                    advanceOption = br.ReadInt16();
                    // 3727 reads repeatType instead of repeatTime. Its two ad values are cast from
                    // signed to ushort before getRubyCount, so a wire value of -1 becomes 65535
                    // first. Both results are persisted through PlayerPrefs.
                    repeatType = br.ReadInt16();
                    AdInterval = (ushort)br.ReadInt16();
                    AdMaxCnt = (ushort)br.ReadInt16();
                    AdInterval = getRubyCount(AdInterval);
                    AdMaxCnt = getRubyCount(AdMaxCnt);
                    Debug.Log("repeatType : " + repeatType + ", AdMob Interval : " + AdInterval + ", AdMob MaxCount : " + AdMaxCnt);
                    PlayerPrefs.SetInt("DayAdInterval", AdInterval);
                    PlayerPrefs.SetInt("DayAdMaxCnt", AdMaxCnt);
                    PlayerPrefs.Save();
                }
                if (GetOptionCallback != null)
                {
                    GetOptionCallback(isComplete);
                    GetOptionCallback = null;
                }
            }

            if (header.protocol == 3729)
            {
                bool isComplete = br.ReadBoolean();
                if (isComplete)
                {
                    normalRandom = br.ReadInt16();
                    normalBody = br.ReadInt16();
                    normalWing = br.ReadInt16();
                    normalOption = br.ReadInt16();
                    advanceRandom = br.ReadInt16();
                    advanceBody = br.ReadInt16();
                    advanceWing = br.ReadInt16();
                    advanceOption = br.ReadInt16();
                    repeatType = br.ReadInt16();
                    AdInterval = (ushort)br.ReadInt16();
                    AdMaxCnt = (ushort)br.ReadInt16();
                    // 3729 adds two more ad limits, converted the same way. All four values are
                    // written to PlayerPrefs with a single save.
                    MaxForWAD = (ushort)br.ReadInt16();
                    MaxForRAD = (ushort)br.ReadInt16();
                    AdInterval = getRubyCount(AdInterval);
                    AdMaxCnt = getRubyCount(AdMaxCnt);
                    MaxForWAD = getRubyCount(MaxForWAD);
                    MaxForRAD = getRubyCount(MaxForRAD);
                    Debug.LogError("repeatType : " + repeatType + ", AdMob Interval : " + AdInterval + ", AdMob MaxCount : " + AdMaxCnt);
                    Debug.LogError("MaxForWAD : " + MaxForWAD + ", MaxForRAD : " + MaxForRAD);
                    PlayerPrefs.SetInt("DayAdInterval", AdInterval);
                    PlayerPrefs.SetInt("DayAdMaxCnt", AdMaxCnt);
                    PlayerPrefs.SetInt("MaxForWAD", MaxForWAD);
                    PlayerPrefs.SetInt("MaxForRAD", MaxForRAD);
                    PlayerPrefs.Save();
                }
                if (GetOptionCallback != null)
                {
                    GetOptionCallback(isComplete);
                    GetOptionCallback = null;
                }
            }

            if (header.protocol == 3731)
            {
                bool isComplete = br.ReadBoolean();
                // The reward-ad callback receives the flag whatever its value, so the caller gets
                // an answer for both outcomes.
                if (RewardADsCallback != null)
                {
                    RewardADsCallback(isComplete);
                    RewardADsCallback = null;
                }
            }
        }

        // isGetData is set after every non-error packet. That includes protocols that match no
        // block above, where nothing past the header was read.
        isGetData = true;

        // Closing the BinaryReader also closes the MemoryStream under it, so the ms.Close() after
        // it has no further effect.
        br.Close();
        ms.Close();
	}
}
