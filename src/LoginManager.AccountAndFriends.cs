/*
 * Saves per-user item, map and shmup progress into a local SQLite database and builds the binary
 * request packets for account linking, profile, ranking, friend and currency messages. Each save
 * method first makes sure its table can be read, seeding default data when the table is empty,
 * then runs an UPDATE on the row whose _id is 'localUser'. The request methods mostly follow one
 * pattern: they store the caller's callback in a class field rather than passing it to Send, size
 * a byte array as payload plus HEADER_SIZE and HEADER_LENGTH, write size, protocol and payload
 * with a BinaryWriter, and call Send. Because the callback sits in a field, calling the same
 * request again overwrites the callback stored by the earlier call. LoadFriendInfo turns a server
 * friend array into FriendManager entries, and LoadServerData spaces out the startup requests with
 * fixed one-second waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using Mono.Data.Sqlite;
using System.Security.Cryptography;
using Debug = UnityEngine.Debug;

using Network;
using LitJson;

public partial class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Writes one item count into the local item table. The target column is built from the
    /// zero-based _index, and the row is always the one with _id 'localUser'.
    /// </summary>
    public void SetLocalItemInfo(int _index, int _count)
    {
        // Any non-null reader from this query goes straight to the UPDATE. The read-table fallback
        // and default-row seeding below run only when this query returns null.
        SqliteDataReader reader = DBManager.ExecuteQuery("SELECT * FROM _itemInfo");

        if (reader == null)
        {
            try
            {
                reader = DBManager.ReadFullTable(LoginManager.DB_ITEM_INFO_TABLE);
                Debug.Log("Read table : _itemInfo");
            }
            catch (Exception ex)
            {
                Debug.Log("Read failed : " + ex.Message);
            }

            // A readable but empty table is seeded with itemTableData, so the UPDATE below has a
            // 'localUser' row to change.
            if (reader != null && !(reader.HasRows))
            {
                Debug.Log("Item info is empty. -> insert default data.");
                reader = DBManager.InsertInto(DB_ITEM_INFO_TABLE, itemTableData);
            }
        }


        if (reader != null)
        {
            // The column name is _index + 1 padded to two digits. For example, _index 4 and _count
            // 7 give "SET _item_05=7". The values are formatted straight into the SQL text, not
            // bound as parameters.
            DBManager.ExecuteQuery(string.Format("UPDATE {0} SET _item_{1:00}={2} where _id='localUser'",
                DB_ITEM_INFO_TABLE, _index + 1, _count));

            Debug.Log("Saved Character Info data in 'LocalDB.db'.");
        }
    }

    /// <summary>
    /// Save map info
    /// </summary>
    public void SetLocalMapInfo()
    {
        // Writes the open and boss-clear state of every map in MapManager into the local map table
        // as 0, 1 or 2. It uses one parameterised UPDATE over all map columns.
        SqliteDataReader reader = DBManager.ExecuteQuery("SELECT * FROM _mapInfo");

        if (reader == null)
        {
            try
            {
                reader = DBManager.ReadFullTable(LoginManager.DB_MAP_INFO_TABLE);
                Debug.Log("Read table : _mapInfo");
            }
            catch (Exception ex)
            {
                Debug.Log("Read failed : " + ex.Message);
            }

            if (reader != null && !(reader.HasRows))
            {
                Debug.Log("Map info is empty. -> insert default data.");
                reader = DBManager.InsertInto(DB_MAP_INFO_TABLE, mapTableData);
            }
        }

        if (reader != null)
        {
            string strQuery = string.Empty;

            // Starts at 1 to skip the first mapTable entry. The first name gets no leading comma,
            // so a table of {id, a, b} yields "a=@a, b=@b".
            for (int i = 1; i < mapTable.Length; i++)
            {
                if (i == 1)
                {
                    strQuery += string.Format("{0}=@{0}", mapTable[i]);
                }
                else
                {
                    strQuery += string.Format(", {0}=@{0}", mapTable[i]);
                }
            }

            string _query = string.Format("UPDATE {0} SET {1} WHERE _id={2}", DB_MAP_INFO_TABLE, strQuery, "'localUser'");
            // Each mapTable name must read _map_NN for its position. The parameters added below
            // are named "@_map_" plus the column index in two digits, and they only bind when
            // those names match the placeholders built above.
            SqliteCommand cmd = new SqliteCommand(_query, DBManager.getConnection);

            // Column i of the reader pairs with m_Maps[i - 1]. For example, i = 3 reads m_Maps[2]
            // and binds @_map_03. The loop bound comes from the table's field count, not from the
            // map list.
            for (int i = 1; i < reader.FieldCount; i++)
            {
                // Columns past the end of m_Maps are still bound, with 0, so every placeholder in
                // the SET clause has a value.
                if ((i - 1) < MapManager.Instance.m_Maps.Count)
                {
                    // The stored value is 2 for an open map whose boss is cleared, 1 for an open
                    // map whose boss is not cleared, and 0 for a closed map.
                    if (MapManager.Instance.m_Maps[i - 1]._bOpen)
                    {
                        if (MapManager.Instance.m_Maps[i - 1]._bBossClear)
                        {
                            cmd.Parameters.Add(string.Format("@_map_{0:00}", i), DbType.Int32).Value = 2;
                        }
                        else
                        {
                            cmd.Parameters.Add(string.Format("@_map_{0:00}", i), DbType.Int32).Value = 1;
                        }
                    }
                    else
                    {
                        cmd.Parameters.Add(string.Format("@_map_{0:00}", i), DbType.Int32).Value = 0;
                    }
                }
                else
                {
                    cmd.Parameters.Add(string.Format("@_map_{0:00}", i), DbType.Int32).Value = 0;
                }
            }
            // Runs on DBManager's shared connection. The reader obtained above is used only for
            // its FieldCount.
            cmd.ExecuteNonQuery();

            Debug.Log("Saved Equipment data in 'LocalDB.db'.");
        }
    }

    /// <summary>
    /// Save shmup info
    /// </summary>
    public void SetLocalShmupInfo(int _index, int Count)
    {
        // Stores one shmup count in the column named by mapShmupTable[_index + 1]. It uses the
        // same read, seed and update steps as the item table.
        SqliteDataReader reader = DBManager.ExecuteQuery("SELECT * FROM _mapShmupInfo");

        if (reader == null)
        {
            try
            {
                reader = DBManager.ReadFullTable(LoginManager.DB_SHMUP_INFO_TABLE);
                Debug.Log("Read table : _mapShmupInfo");
            }
            catch (Exception ex)
            {
                Debug.Log("Read failed : " + ex.Message);
            }

            if (reader != null && !(reader.HasRows))
            {
                Debug.Log("Map info is empty. -> insert default data.");
                reader = DBManager.InsertInto(DB_SHMUP_INFO_TABLE, mapShmupTableData);
            }
        }

        if (reader != null)
        {
            // The + 1 offset skips the first mapShmupTable entry, as the map save does. For
            // example, _index 0 writes the column held in mapShmupTable[1].
            reader = DBManager.ExecuteQuery(string.Format("UPDATE {0} set {1}={2} where _id='localUser'", DB_SHMUP_INFO_TABLE, mapShmupTable[_index + 1], Count));

            Debug.Log("Saved Shmup data in 'LocalDB.db'. -> Count : " + Count);
        }
    }

    /// <summary>
    /// A coroutine that must be started with StartCoroutine. Each request is followed by a fixed
    /// one-second wait instead of waiting for its reply, so the order is kept only by timing.
    /// </summary>
    public IEnumerator LoadServerData()
    {
        ReqMyInfo();
        yield return new WaitForSeconds(1.0f);

        // The friend list is requested in multiplayer mode or in test mode. Its reply goes to
        // GetFriendResult.
        if (!isSingle || isTest)
        {
            GetGameFriends(GetFriendResult);
        }
        yield return new WaitForSeconds(1.0f);

        ReqMyRuby();
    }

    /// <summary>
    /// Only hides the loading object, if there is one. It suits a callback that needs no other
    /// handling.
    /// </summary>
    public void nothing()
    {
        if (m_objLoading != null)
            m_objLoading.SetActive(false);
    }

    // A new day (reply 2793, or the connect reply's first game of the day): the daily board shows
    // again, the ad counters and coupon popup flag are reset, and initDailyData runs.
    void StartDailyData()
    {
        PlayerPrefs.SetInt("checkDailyFlag", 1);
        PlayerPrefs.SetInt("CouponPopup", 0);
        PlayerPrefs.SetInt("GameCountForAD", 0);
        PlayerPrefs.SetInt("GameCountForWAD", 0);
        PlayerPrefs.SetInt("GameCountForRAD", 0);
        // Save writes the reset flags to disk before initDailyData touches the in-memory mission
        // data.
        PlayerPrefs.Save();
        initDailyData();
    }

    /// <summary>
    /// Clears every daily mission counter on the daily manager and the play count of each special
    /// map. Each part is skipped when its manager is null.
    /// </summary>
    public void initDailyData()
    {
        Debug.LogError("Init Daily Data");
        if (MissionManager.Instance._DailyManager != null)
        {
            MissionManager.Instance._DailyManager.PlayCount = 0;
            MissionManager.Instance._DailyManager.SendWing = 0;
            MissionManager.Instance._DailyManager.GiftBox = 0;
            MissionManager.Instance._DailyManager.Distance = 0;
            MissionManager.Instance._DailyManager.Meteo = 0;
            MissionManager.Instance._DailyManager.Enemy = 0;
            MissionManager.Instance._DailyManager.Boss = 0;
            MissionManager.Instance._DailyManager.Enchant = 0;
            MissionManager.Instance._DailyManager.Combo = 0;
            MissionManager.Instance._DailyManager.Dice = 0;

            // BitConverter turns the short 0 into two zero bytes. MissionUpdate receives these as
            // an all-clear mission state, and the log line reads them back as 0.
            byte[] data = System.BitConverter.GetBytes((short)0);
            MissionManager.Instance._DailyManager.MissionUpdate(data);

            Debug.LogWarning("Daily Mission Data (Byte) ->" + System.BitConverter.ToInt16(data, 0));
        }

        if (MapManager.Instance != null)
        {
            // Every special map's PlayCount goes back to 0, so the daily play limits start fresh.
            for (int i = 0; i < MapManager.Instance.m_SpecialMaps.Count; i++)
            {
                Debug.LogWarning(string.Format("Special Map ({0}) Play Count : {1}", i, 0));
                MapManager.Instance.m_SpecialMaps[i].PlayCount = 0;
            }
        }
    }

    /// <summary>
    /// Marks the invite list as received and saves it straight away.
    /// </summary>
    public void GetInviteResult()
    {
        Debug.Log("Adadadada");
        _isGetInvite = true;
        SaveInviteList();
    }
   
    /// <summary>
    /// Returns the URL unchanged, or an empty string for null or empty input, so callers never get
    /// null.
    /// </summary>
    public string SetProfileURL(string _profileURL)
    {
        if (!string.IsNullOrEmpty(_profileURL))
            return _profileURL;
        else
            return string.Empty;
    }

    public string GetProfileURL(string _profileURL)
    {
        if (!string.IsNullOrEmpty(_profileURL) && _profileURL.Length > 7)
            return _profileURL;
        else
            return string.Empty;
    }

    /// <summary>
    /// Rebuilds FriendManager's friend list from the server array. An entry whose ID contains
    /// m_strMyId becomes the local player's own entry. On a device outside test mode, other entries
    /// must match an app friend or they are dropped. In the editor or test mode they become
    /// placeholder entries. Nothing happens when FriendManager.Instance is null.
    /// </summary>
    public void LoadFriendInfo(_FRIEND_INFO[] _friendList)
    {
        // Initilor Friend List
        if (FriendManager.Instance != null)
        {
            // Cleared before adding, so a null or empty array leaves an empty list that is still
            // reordered and refreshed below.
            FriendManager.Instance.m_listFriends.Clear();
            
            if (_friendList != null)
            {
                MyDebug("Add Friend. -> Count : " + _friendList.Length.ToString() + ", My ID : " + m_strMyId);

                for (int i = 0; i < _friendList.Length; i++)
                {
                    MyDebug("Friend " + i + " id : " + _friendList[i].m_strFriendID + ", Word Count : " + _friendList[i].m_strFriendID.Length);

                    // Contains is used rather than Equals, so the match still holds when the
                    // server ID carries extra trailing characters such as '\0'. The branch for app
                    // friends removes those with Trim.
                    if (_friendList[i].m_strFriendID.Contains(m_strMyId))
                    {
                        FriendInfo friend1 = new FriendInfo();
                        
                        // The gift-receive flag of the player's own entry is also kept in the
                        // class field isReceiveState.
                        isReceiveState = _friendList[i].recvGiftOn;

                        // On a device outside test mode, the multiplayer profile comes from
                        // FacebookManager. Single mode and the editor use the stored nickname and
                        // profile URL.
                        if (!Application.isEditor && !isTest)
                        {
                            if (!isSingle)
                            {
                                friend1._strName = FacebookManager.Instance._userName;
                                friend1._strID = m_strMyId;
                                friend1._strSubID = FacebookManager.Instance._userId;
                                friend1._strImageURL = FacebookManager.Instance._profileImageUrl;
                            }
                            else
                            {
                                friend1._strName = m_strMyNickName;
                                friend1._strID = m_strMyId;
                                friend1._strImageURL = m_strMyProfileURL;
                            }

                            // A player who has turned off receiving gifts is shown with messages
                            // blocked.
                            if (!isReceiveState)
                                friend1._bBlockedMessage = true;
                            else
                                friend1._bBlockedMessage = false;
                        }
                        else
                        {
                            friend1._strName = m_strMyNickName;
                            friend1._strID = m_strMyId;
                            friend1._strImageURL = m_strMyProfileURL;

                            if (!isReceiveState)
                                friend1._bBlockedMessage = true;
                            else
                                friend1._bBlockedMessage = false;
                        }
                       
                        Debug.Log("Image URL : " + friend1._strImageURL);

                        // Wire scores pass through getMyScore and are then cast to int, the same
                        // as for every other friend entry.
                        friend1.score = (int)getMyScore(_friendList[i].m_nScore);
                        friend1._nTotalHighScore = (int)getMyScore(_friendList[i].m_nMaxScore);
                        friend1._nMap = _friendList[i].m_sMapNumber;
                        // The player's own entry is always shown, marked as visited and as the
                        // player, and never marked as having been sent a wing.
                        friend1._isShow = 1;
                        friend1._isVisit = true;
                        friend1._isPlayer = true;
                        friend1._isSentWing = false;

                        FriendManager.Instance.m_listFriends.Add(friend1);

                        MyDebug("Added : " + friend1._strName);
                    }
                    else if (!Application.isEditor && !isTest)
                    {
                        // The server ID is trimmed of '\0' padding before it is compared with each
                        // app friend's uID.
                        FacebookManager.Friend friend = FacebookManager.Instance.appFriends.Find(a => _friendList[i].m_strFriendID.Trim('\0').Equals(a.uID));

                        if (friend != null)
                        {
                            FriendInfo friend1 = new FriendInfo();
                            friend1._strName = friend.nickname;
                            friend1._strID = friend.uID;
                            friend1._strSubID = friend.userid;
                            friend1._strImageURL = friend.profileImageUrl;
                            friend1._isShow = 1;

                            Debug.Log(string.Format("Friend ID : {0} Name : {1}", friend1._strID, friend1._strName));
                            if (!_friendList[i].recvGiftOn)
                            {
                                friend1._bBlockedMessage = true;
                                Debug.Log("Block Message : " + friend1._strName);
                            }
                            else
                            {
                                friend1._bBlockedMessage = false;
                                Debug.Log("Non Block Message : " + friend1._strName);
                            }

                            friend1.score = (int)getMyScore(_friendList[i].m_nScore);
                            friend1._nTotalHighScore = (int)getMyScore(_friendList[i].m_nMaxScore);
                            friend1._nMap = _friendList[i].m_sMapNumber;
                            friend1._isVisit = _friendList[i].bVisit;
                            friend1._isPlayer = false;
                            friend1._isSentWing = _friendList[i].sentWingGift;

                            FriendManager.Instance.m_listFriends.Add(friend1);

                            MyDebug("Added1 : " + friend1._strName);
                        }
                        else
                        {
                            // A server friend with no matching app friend is logged and left out
                            // of the list, so the converted count logged below can be lower than
                            // the server count.
                            Debug.Log("Gallafen Friend Error");
                        }
                    }
                    else
                    {
                        // In the editor or test mode there is no app friend data, so the entry is
                        // named "Friend " plus its index and has no image.
                        FriendInfo friend1 = new FriendInfo();
                        friend1._strName = "Friend " + i;
                        friend1._strID = _friendList[i].m_strFriendID;
                        friend1._strImageURL = string.Empty;
                        friend1._isShow = 1;
                        if (!_friendList[i].recvGiftOn)
                        {
                            friend1._bBlockedMessage = true;
                        }
                        else
                            friend1._bBlockedMessage = false;

                        friend1.score = (int)getMyScore(_friendList[i].m_nScore);
                        friend1._nTotalHighScore = (int)getMyScore(_friendList[i].m_nMaxScore);
                        friend1._nMap = _friendList[i].m_sMapNumber;
                        friend1._isVisit = _friendList[i].bVisit;
                        friend1._isPlayer = false;
                        friend1._isSentWing = _friendList[i].sentWingGift;

                        FriendManager.Instance.m_listFriends.Add(friend1);

                        MyDebug("Added : " + friend1._strName);
                    }
                }
            }
            
            // Logs the server count next to the built count, which makes dropped entries visible.
            Log.log(string.Format("Server Friend Count : {0} , Convert Friend Count : {1}",
                _friendList != null ? _friendList.Length : 0, FriendManager.Instance.m_listFriends.Count), "L");

            // Reorders the list and raises RankList.refreshFriend, so the rank view reloads from
            // the new list.
            FriendManager.instance.ListReorder();
            RankList.refreshFriend = true;
        }
    }

    /// <summary>
    /// Converts the wire values for ruby, gold and wing through the get*Count helpers into the
    /// client-side counters. Gold is cast from uint to int.
    /// </summary>
    public void ReceiveRGW(ushort _sRuby, uint _nGold, ushort _sWing)
    {
        CashManager.GameDiamond = getRubyCount(_sRuby);
        CashManager.GameCoin = (int)getGoldCount(_nGold);
        TicketCheck.getTicket = getWingCount(_sWing);
    }

    #region Networking Action
    /// <summary>
    /// Asks the server to restore a session for m_strMyId and shows the loading object while it
    /// waits. The extra _data is passed on to Send together with the packet.
    /// </summary>
    public void ReconnectREQ(byte[] _data, ReceiveCallback _callback = null)
    {
        if (m_objLoading != null)
            m_objLoading.SetActive(true);

        ReconnectCallback = _callback;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        ushort OSCode = GetOSCode();
        
        // The body is a 2-byte OS code plus the user ID in a fixed USER_ID_SIZE field.
        header.size = USER_ID_SIZE + 2;
        header.protocol = (ushort)eProtocol.PID_RECONNECT_REQ;

        // Every request buffer holds the body plus HEADER_SIZE and HEADER_LENGTH, which are the
        // bytes taken by the size and protocol fields written first.
        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        // The field order on the wire is size, then protocol, then the body.
        bw.Write(header.size);
        bw.Write(header.protocol);
        bw.Write(OSCode);

        byte[] uidData = new byte[USER_ID_SIZE];
        // The ID is copied into a zero-filled array of USER_ID_SIZE, so shorter IDs are padded
        // with zero bytes. GetBytes throws if the UTF-8 form does not fit.
        Encoding.UTF8.GetBytes(m_strMyId, 0, m_strMyId.Length, uidData, 0);
        bw.Write(uidData);
        
        Log.log("Send Reconnect Data -> Protocol : " + ((eProtocol)header.protocol), "L");

        Send(packetData, _data);
    }

    /// <summary>
    /// Request to register a facebook's ID
    /// </summary>
    /// <param name="_uid"></param>
    /// <param name="_facebookID"></param>
    public void RegisterFacebook(string _uid, string _facebookID, ReceiveShortCallback _callback = null)
    {
        // Links a user ID to a Facebook ID. The body holds the OS code followed by each string
        // with a ushort length prefix.
        RegisterFacebookCallback = _callback;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        ushort OSCode = GetOSCode();

        // 6 = OS code (2) + two length prefixes (2 each). For example, a 3-character uid and a
        // 5-character ID give 3 + 5 + 6 = 14.
        header.size = (uint)_uid.Length + (uint)_facebookID.Length + 6;
        header.protocol = (ushort)eProtocol.PID_REGIST_FACEBOOK2_REQ;
        
        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];

        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        bw.Write(OSCode);

        bw.Write((ushort)_uid.Length);
        // Lengths are character counts, so both strings must be single-byte in UTF-8. A multi-byte
        // character makes GetBytes throw because the array has no room for it.
        byte[] uidData = new byte[_uid.Length];
        Encoding.UTF8.GetBytes(_uid, 0, _uid.Length, uidData, 0);
        bw.Write(uidData);
        
        bw.Write((ushort)_facebookID.Length);
        byte[] facebookData = new byte[_facebookID.Length];
        Encoding.UTF8.GetBytes(_facebookID, 0, _facebookID.Length, facebookData, 0);
        bw.Write(facebookData);

        Send(packetData, null);
    }

    /// <summary>
    /// Looks up the Facebook ID linked to a user ID. There is no OS code, so the body is only a
    /// length-prefixed uid.
    /// </summary>
    public void FindFacebookID(string _uid, ReceiveString _callback = null)
    {
        FindFacebookCallback = _callback;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();

        // 2 = the ushort length prefix. For example, a 10-character uid gives a body of 12 bytes.
        header.size = (uint)_uid.Length + 2;
        header.protocol = (ushort)eProtocol.PID_FIND_FACEBOOK_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        
        bw.Write((ushort)_uid.Length);
        byte[] uidData = new byte[_uid.Length];
        Encoding.UTF8.GetBytes(_uid, 0, _uid.Length, uidData, 0);
        bw.Write(uidData);

        Send(packetData, null);
    }

    /// <summary>
    /// The reverse of FindFacebookID: it sends a length-prefixed Facebook ID, with no OS code, to
    /// look up the user ID.
    /// </summary>
    public void FindUID(string _facebookID, ReceiveString _callback = null)
    {
        FindUIDCallback = _callback;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();

        header.size = (uint)_facebookID.Length + 2;
        header.protocol = (ushort)eProtocol.PID_FIND_FACEBOOK2UID_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        bw.Write((ushort)_facebookID.Length);
        byte[] facebookData = new byte[_facebookID.Length];
        Encoding.UTF8.GetBytes(_facebookID, 0, _facebookID.Length, facebookData, 0);
        bw.Write(facebookData);

        Send(packetData, null);
    }

    /// <summary>
    /// 새로운 UID 따기
    /// </summary>
    /// <param name="_uid"></param>
    /// <param name="_facebookID"></param>
    /// <param name="_callback"></param>
    public void GetNewUID(string _uid, string _facebookID, ReceiveString _callback = null)
    {
        // Requests a new UID. The packet layout matches RegisterFacebook: OS code, then uid and
        // Facebook ID, each with a ushort length prefix.
        FindNewUIDCallback = _callback;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        ushort OSCode = GetOSCode();

        header.size = (uint)_uid.Length + (uint)_facebookID.Length + 6;
        header.protocol = (ushort)eProtocol.PID_NEW_UID;
        
        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];

        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        bw.Write(OSCode);

        bw.Write((ushort)_uid.Length);
        byte[] uidData = new byte[_uid.Length];
        Encoding.UTF8.GetBytes(_uid, 0, _uid.Length, uidData, 0);
        bw.Write(uidData);

        bw.Write((ushort)_facebookID.Length);
        byte[] facebookData = new byte[_facebookID.Length];
        Encoding.UTF8.GetBytes(_facebookID, 0, _facebookID.Length, facebookData, 0);
        bw.Write(facebookData);

        Send(packetData, null);
    }

    /// <summary>
    /// 중국ID로 UID찾기
    /// </summary>
    /// <param name="_chinaID"></param>
    /// <param name="_callback"></param>
    public void FindChinaID(string _chinaID, string _password, ReceiveIntCallback _callback = null)
    {
        // Looks up an account by the China ID and password pair.
        FindChinaIDCallback = _callback;

        ushort OSCode = GetOSCode();
        // Unlike the Facebook requests, the sizes here come from encoded byte counts, so
        // multi-byte characters are measured correctly.
        byte[] cIDBytes = Encoding.UTF8.GetBytes(_chinaID);
        byte[] pwdBytes = Encoding.UTF8.GetBytes(_password);

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        // 6 = OS code (2) + two ushort length prefixes. For example, a 6-byte ID and an 8-byte
        // password give a body of 20.
        header.size = (uint)cIDBytes.Length + (uint)pwdBytes.Length + 6;
        header.protocol = (ushort)eProtocol.PID_FIND_CHINA_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];

        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        bw.Write(OSCode);

        bw.Write((ushort)cIDBytes.Length);
        bw.Write(cIDBytes);

        bw.Write((ushort)pwdBytes.Length);
        bw.Write(pwdBytes);

        Send(packetData, null);
    }

    public void RegisterChinaID(string _chinaID, string _password, ReceiveIntCallback _callback = null)
    {
        // Links a China ID and password to this device's UID. m_strMyId is refreshed from GetMyUID
        // before the packet is built.
        RegChinaIDCallback = _callback;
        Debug.LogError("PID_REGISTER_CID2_REQ");
        ushort OSCode = GetOSCode();

        //uid : cIDBytes : password
        m_strMyId = GetMyUID();
        byte[] uidBytes = Encoding.UTF8.GetBytes(m_strMyId);

        byte[] cIDBytes = Encoding.UTF8.GetBytes(_chinaID);
        byte[] pwdBytes = Encoding.UTF8.GetBytes(_password);

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        // 8 = OS code (2) + three ushort length prefixes. The fields go in the order uid, China
        // ID, password, and each length is a UTF-8 byte count.
        header.size = (uint)uidBytes.Length + (uint)cIDBytes.Length + (uint)pwdBytes.Length + 8;
        header.protocol = (ushort)eProtocol.PID_REGISTER_CID2_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];

        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        bw.Write(OSCode);

        bw.Write((ushort)uidBytes.Length);
        bw.Write(uidBytes);
        bw.Write((ushort)cIDBytes.Length);
        bw.Write(cIDBytes);
		bw.Write((ushort)pwdBytes.Length);
        bw.Write(pwdBytes);

        Send(packetData, null);
	}

    /// <summary>
    /// Uploads the profile string. Android builds use the Android protocol ID and all other
    /// platforms use the common one. The body is the profile bytes with a ushort length prefix.
    /// </summary>
    public void setProfile(string _profileData, ReceiveCallback _callback = null)
    {
        SetProfileCallback = _callback;
        byte[] profileData = MyUtils.EncodingToBytes(_profileData);

        // The length is carried as a ushort, so the encoded profile must be at most 65535 bytes.
        ushort profileSize = (ushort)profileData.Length;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 2 + (uint)profileSize;

        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDORID_USER_PROFILE_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_USER_PROFILE_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        bw.Write(profileSize);
        bw.Write(profileData);
        Send(packetData, null);
    }

    /// <summary>
    /// A header-only request (size 0) for the full ranking. The protocol ID is chosen by platform.
    /// </summary>
    public void GetTotalRankAll(ReceiveCallback _callback = null)
    {
        SetAllRankCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;

        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDROID_ALLRANK_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_ALL_RANK_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        Send(packetData, null);
    }

    /// <summary>
    /// Requests the ranking for one main and sub map number. The protocol ID is chosen by platform.
    /// </summary>
    public void GetTotalRankPart(int _mainNum, short _subNum, ReceiveCallback _callback = null)
    {
        SetPartRankCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 6; // mapNumber + subNumber

        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDROID_PART_RANK_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_PART_RANK_REQ;
        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];

        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        // _mainNum is an int and _subNum a short, so the 4 + 2 bytes fill the declared body size
        // of 6.
        bw.Write(_mainNum);
        bw.Write(_subNum);

        Send(packetData, null);
    }

    /// <summary>
    /// Request to get my current total rank
    /// </summary>
    /// <param name="_callback"></param>
    public void GetMyTotalRank(ReceiveCallback _callback = null)
    {
        GetMyRankCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;
        // Header only. The server works out the rank for the requesting session.
        header.protocol = (ushort)eProtocol.PID_MY_RANK_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        Send(packetData, null);
    }

    /// <summary>
    /// Sends a friend request with the friend ID in a fixed USER_ID_SIZE field.
    /// </summary>
    public void SendFriendRequest(string _strFriendID, ReceiveCallback _callback = null)
    {
        SendFriendReqCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = USER_ID_SIZE;
        header.protocol = (ushort)eProtocol.PID_SEND_FRIEND_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        byte[] friendIDData = new byte[USER_ID_SIZE];
        // GetBytes reads exactly USER_ID_SIZE characters, so _strFriendID must be at least that
        // long or the call throws.
        Encoding.UTF8.GetBytes(_strFriendID, 0, USER_ID_SIZE, friendIDData, 0);
        bw.Write(friendIDData);
        Send(packetData, null);
    }

    /// <summary>
    /// Sends a friend request that also carries the sender's current character ID, its experience
    /// and the nickname.
    /// </summary>
    public void SendFriendRequest2(string _strFriendID, ReceiveCallback _callback = null)
    {
        SendFriendReqCallback = _callback;
        short friendIDSize = (short)_strFriendID.Length;
        short myCharacterID = (short)MyCharacterManager.Instance.m_nID;
        // The character ID indexes m_Characters directly, and the experience is cast to ushort.
        ushort myCharacterExp = (ushort)MyCharacterManager.Instance.m_Characters[myCharacterID]._exp;

        // The nickname goes through MyUtils.EncodingToBytes, and its byte count is written as a
        // short length prefix before it.
        byte[] nichengByte = MyUtils.EncodingToBytes(m_strMyNickName);
        short nichengSize = (short)nichengByte.Length;

        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = (uint)(10 + friendIDSize + nichengSize);
        header.protocol = (ushort)eProtocol.PID_SEND_FRIEND2_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        bw.Write(friendIDSize);
        byte[] idData = new byte[friendIDSize];
        Encoding.UTF8.GetBytes(_strFriendID, 0, friendIDSize, idData, 0);
        bw.Write(idData);

        bw.Write(myCharacterID);
        bw.Write(myCharacterExp);

        bw.Write(nichengSize);
        bw.Write(nichengByte);

        Send(packetData, null);
    }

    /// <summary>
    /// Header-only request for pending friend requests. Its reply callback is kept apart from the
    /// one used by GetMyFriendshipList2.
    /// </summary>
    public void GetMyFriendshipList(ReceiveFriendReqCallback _callback = null)
    {
        GetFriendReqCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;
        header.protocol = (ushort)eProtocol.PID_FRIEND_REQ_LIST_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        Send(packetData, null);
    }

    /// <summary>
    /// The same request with its own callback field and platform-specific protocol ID.
    /// </summary>
    public void GetMyFriendshipList2(ReceiveFriendReqCallback2 _callback = null)
    {
        GetFriendReqCallback2 = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;
        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDROID_FRIEND_REQ_LIST2_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_FRIEND_REQ_LIST2_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        Send(packetData, null);
    }

    /// <summary>
    /// Answers a friend request. The body is the fixed-width friend ID followed by the short state,
    /// so its size is USER_ID_SIZE + 2.
    /// </summary>
    public void AcceptFriend(string _strFriendID, short _sState, ReceiveShortCallback _callback = null)
    {
        AcceptFriendCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = USER_ID_SIZE + 2;
        header.protocol = (ushort)eProtocol.PID_ACCEPT_FRIEND_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);

        byte[] friendIDData = new byte[USER_ID_SIZE];
        // Like SendFriendRequest, this requires _strFriendID to have at least USER_ID_SIZE
        // characters.
        Encoding.UTF8.GetBytes(_strFriendID, 0, USER_ID_SIZE, friendIDData, 0);
        bw.Write(friendIDData);
        bw.Write(_sState);

        Send(packetData, null);
    }
    /// <summary>
    /// Deletes friends given as one ID-list string. The caller supplies _sSize, and it is used both
    /// as the length prefix and as the number of characters encoded.
    /// </summary>
    public void DeleteGameFriend(ushort _sSize, string _strIDList, ReceiveShortCallback _callback = null)
    {
        DeleteFriendCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 2 + (uint)_sSize;
        header.protocol = (ushort)eProtocol.PID_DELETE_FRIEND_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);
        bw.Write(header.size);
        bw.Write(header.protocol);

        bw.Write(_sSize);
        byte[] idData = new byte[_sSize];
        // _strIDList must hold at least _sSize characters, each single-byte in UTF-8, or GetBytes
        // throws.
        Encoding.UTF8.GetBytes(_strIDList, 0, _sSize, idData, 0);
        bw.Write(idData);
        Send(packetData, null);
    }

    /// <summary>
    /// Header-only request for the game friend list. LoadServerData sends it with GetFriendResult
    /// as the callback.
    /// </summary>
    public void GetGameFriends(ReceiveGameFriendCallback _callback = null)
    {
        GetGameFriendCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;
        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDROID_GAME_FRIEND_LIST_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_GAME_FRIEND_LIST_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        Send(packetData, null);
    }

    /// <summary>
    /// Header-only request for recommended friends. The protocol ID is chosen by platform.
    /// </summary>
    public void GetRecommentFriends(ReceiveGTCallback _callback = null)
    {
        GetGameRecomentCallback = _callback;
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 0;

        if (Application.platform == RuntimePlatform.Android)
        {
            header.protocol = (ushort)eProtocol.PID_ANDROID_GT_REQ;
        }
        else
            header.protocol = (ushort)eProtocol.PID_GT_REQ;

        byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
        MemoryStream stream = new MemoryStream(packetData, true);
        BinaryWriter bw = new BinaryWriter(stream);

        bw.Write(header.size);
        bw.Write(header.protocol);
        Send(packetData, null);
    }

    public void setItemREQ()
    {
        _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
        header.size = 8 * 1;

        // Converts the current diamond, coin and wing counts with the same set*Count helpers that
        // setRGW_ALL uses.
        _ITEM_ALL_INFO info = new _ITEM_ALL_INFO();
        info.m_sRubyCount = setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond));
        info.m_nGoldCount = setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin));
        info.m_sWingCount = setWingCount(MyUtils.ChangeSHORT(TicketCheck.GetCount));
    }

    /// <summary>
    /// Sends the current ruby, gold and wing counts together, with no callback.
    /// </summary>
    public void setRGW_ALL()
    {
        setRGW(setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond)),
                 setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin)),
                 setWingCount(MyUtils.ChangeSHORT(TicketCheck.GetCount)), null);
    }

    /// <summary>
    /// Changes only ruby: the given value is paired with the current gold count and sent through
    /// SetRG.
    /// </summary>
    public void setR(ushort _sRuby, ReceiveCallback _callback = null)
    {
        uint nGold = setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin));

        SetRG(_sRuby, nGold, _callback);
    }

    /// <summary>
    /// When logged in, sends the gold value as a 4-byte body. Otherwise it saves the user info
    /// locally and calls the callback at once, before returning.
    /// </summary>
    public void setG(uint _nGold, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetGoldCallback = _callback;

            _PROTOCOL_HEADER header = new _PROTOCOL_HEADER();
            header.size = 4;
            header.protocol = (ushort)eProtocol.PID_SET_GOLD_REQ;

            byte[] packetData = new byte[header.size + HEADER_SIZE + HEADER_LENGTH];
            MemoryStream stream = new MemoryStream(packetData, true);
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(header.size);
            bw.Write(header.protocol);
            bw.Write(_nGold);
            Send(packetData, null);
        }
        else
        {
            // In the offline path nothing is sent. The local save stands in for the server update.
            SetLocalUserInfo();

            if (_callback != null)
            {
                _callback();
            }
        }
    }

    /// <summary>
    /// Changes only wing: the current ruby and gold counts are re-sent next to the new value
    /// through setRGW.
    /// </summary>
    public void setW(ushort _sWing, ReceiveCallback _callback = null)
    {
        ushort sRuby = setRubyCount(MyUtils.ChangeSHORT(CashManager.GameDiamond));
        uint nGold = setGoldCount(MyUtils.ChangeINT(CashManager.GameCoin));

        setRGW(sRuby, nGold, _sWing, _callback);
    }

    #endregion
}
