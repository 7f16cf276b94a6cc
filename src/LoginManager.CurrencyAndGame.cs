/*
 * Builds the game's requests for currency changes, card and item purchases, daily rewards,
 * inventory growth and game start, skip, end and give-up, then either sends them or applies them
 * locally. Most public methods branch on isLogin. When logged in, a method stores the caller's
 * callback in a field kept for that request kind, writes the payload size, the protocol number and
 * the fields in a fixed order into a buffer, and passes it to Send. When not logged in, it saves
 * state through the SetLocal* methods and runs the callback at once. TicketCheck's wing count and
 * charging time, and ItemManager's item values, are read and updated along the game start and end
 * paths, and outcomes are passed on to MainMenu when one exists.
 */
using System;
using System.IO;

using UnityEngine;

using Protocol;


public partial class LoginManager : MonoBehaviour
{
    // 카드 구매 ( 증가시킬 카드의 종류 개수 , _ushort : 종류 , _byte : 개수
    public void setC(ushort _sType, ushort _count, ReceiveCallback _callback = null)
    {
        // Two 2-byte fields, type then count, make a 4-byte payload under protocol 2160. Offline,
        // only local card data is saved before the callback runs; user info is left as it is.
        if (isLogin)
        {
            // Each request kind has one callback field. Assigning it here replaces any callback an
            // earlier call of the same kind left there.
            SetCoinCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            req.size = 2 * 2;
            req.protocol = 2160;

            // The buffer length is the payload size plus the two header constants. A MemoryStream
            // over a fixed array cannot grow, so writing past this length throws
            // NotSupportedException, and any bytes the writer never reaches stay zero.
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            // BinaryWriter writes each integer little-endian at its declared width: a ushort or
            // short takes 2 bytes, a uint 4 and a bool 1. So each argument's C# type sets how many
            // bytes it uses in the payload.
            BinaryWriter bw = new BinaryWriter(ms);

            // The payload size goes first, then the protocol number, then the payload fields.
            // Every request in this class repeats this sequence.
            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sType);
            bw.Write(_count);

            Send(buf);
        }
        else
        {
            // Offline there is no reply to wait for, so the callback runs synchronously right
            // after the local save.
            SetLocalCardInfo();
            if (_callback != null)
                _callback();
        }
    }

    // 25.02. 하트, 골드, 날개 업데이트 ( 변경후 요청, 하트 - 5 , 골드 - 10 ,  그리고 날개는 도달했는지 여부만 확인 -> 1손실 -> 서버는 아무것도 안함)
    public void setRGW(ushort _sRuby, uint _nGold, ushort _sWing, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetRGWCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Ruby is a ushort (2 bytes), gold a uint (4) and wing a ushort (2), giving an 8-byte
            // payload.
            req.size =
                (2 +
                4 +
                2 );

            req.protocol = 2060;

            // _RGW_INFO only groups the three values here. Its fields are written one by one below
            // in ruby, gold, wing order, and that order must match the size sum above.
            _RGW_INFO rgw = new _RGW_INFO();
            rgw.m_sRubyCount = _sRuby;
            rgw.m_nGoldCount = _nGold;
            rgw.m_sWingCount = _sWing;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(rgw.m_sRubyCount);
            bw.Write(rgw.m_nGoldCount);
            bw.Write(rgw.m_sWingCount);
            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }

    public void getRGW()
    {
        if (isLogin)
        {
            // The payload is empty (size 0), so the packet is the header alone. No callback field
            // is set, and the offline branch does nothing, so without a login this call has no
            // effect.
            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            req.size = 0;
            req.protocol = 2062;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            Send(buf);
        }
        else
        {

        }
    }


    // 강화석 업데이트 ( 강화후 요청 )
    public void SetEnchant(ushort _sEnchant, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetEnchantCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The payload is one 2-byte enchant count, sent under protocol 2100.
            req.size = 2;
            req.protocol = 2100;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sEnchant);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }

    // 25.02. 하트 , 골드 업데이트 ( 변경 후 요청 , 하트 - 5 , 골드 - 10 )
    public void SetRG(ushort _sRuby, uint _nGold, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetRGCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // A 2-byte ruby plus a 4-byte gold value gives a 6-byte payload under protocol 2140.
            req.size = 2 + 4;
            req.protocol = 2140;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sRuby);
            bw.Write(_nGold);

            Send(buf);
        }
        else
        {
            // Offline, the callback runs before SetLocalUserInfo here, which is the reverse of the
            // order in setRGW and SetEnchant. Any code the callback triggers therefore runs before
            // the local save.
            if (_callback != null)
                _callback();
            SetLocalUserInfo();
        }
    }

    // 하트 , 날개 업데이트 ( 변경 후 요청 , 하트 - 5 , 날개 도달 여부 1 손실 )
    public void SetRW(ushort _sRuby, ushort _sWing, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetRWCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Ruby and wing are both ushort, so the payload is 4 bytes under protocol 2152.
            req.size = 2 + 2;
            req.protocol = 2152;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sRuby);
            bw.Write(_sWing);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }

    // 강화석 사용후 재화 업데이트 ( 사용후 요청 )
    // 연습 모드 : 0, 일반모드 :  1, 경복궁 모드 : 2
    // 강화 내역  모두 클라에서 처리후 서버에 요청 및 전달 
    // 강화 내역 ( 강화포인트만 뺀다? , 0 : 강화포인트 뺌 , 1 : 하트만 뺌 , 2 : 골드도 빼야함
    public void SetRB(ushort _sRuby, ushort _sEnchant, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetRBCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Ruby and enchant are both ushort, so the payload is 4 bytes under protocol 2110.
            // SetGB below puts a 4-byte gold value in place of ruby.
            req.size = 2 + 2;
            req.protocol = 2110;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sRuby);
            bw.Write(_sEnchant);

            Send(buf);
        }
        else
        {
            // This is the same callback-before-save order as SetRG, and SetGB below follows it
            // too.
            if (_callback != null)
                _callback();
            SetLocalUserInfo();
        }
    }

    // 강화석 사용후 재화 업데이트 ( 사용후 요청)
    // 강화 내역  모두 클라에서 처리후 서버에 요청 및 전달 
    // 강화 내역 ( 강화포인트만 뺀다? , 0 : 강화포인트 뺌 , 1 : 하트만 뺌 , 2 : 골드도 빼야함
    public void SetGB(uint _nGold, ushort _sEnchant, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetGBCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Gold (4 bytes) then enchant (2) gives 6 bytes. The two writes below must keep this
            // order.
            req.size = 4 + 2;
            req.protocol = 2115;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_nGold);
            bw.Write(_sEnchant);

            Send(buf);
        }
        else
        {
            if (_callback != null)
                _callback();
            SetLocalUserInfo();
        }

    }




    // 재화 전체 업데이트 ( 구매, 또는 보상으로 증가시킬 재화 양 모두 )
    public void SetRGWB(ushort _sRuby, uint _nGold, ushort _sWing, ushort _sEnchant, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SetRGWBCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Ruby 2 + gold 4 + wing 2 + enchant 2 = 10 bytes, written in exactly that order under
            // protocol 2120.
            req.size = 2 + 4 + 2 + 2;
            req.protocol = 2120;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sRuby);
            bw.Write(_nGold);
            bw.Write(_sWing);
            bw.Write(_sEnchant);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }

    // 아이템 구매(교환)
    public void SetRGWC(int _sType, uint _nCount)
    {
        // The int type is narrowed by an unchecked cast, so values outside 0–65535 wrap; for
        // example, 70000 becomes 4464. Because _nCount is a uint, overload resolution picks the
        // (ushort, uint) form below, with no callback.
        SetRGWC((ushort)_sType, _nCount, null);
    }
    public void SetRGWC(ushort _sType, uint _nCount, ReceiveCallback _callback = null)
    {
        // The count is logged first, in both modes.
        Debug.Log("Item Type : " + _sType + ", Count : " + _nCount);
        if (isLogin)
        {
            SetRGWCCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The payload is declared as 10 bytes whatever the count's form. The type takes 2
            // bytes, and the rest depends on what MyUtils.ChangeINT returns; any bytes left
            // unwritten stay zero.
            req.size = 10;
            req.protocol = 2130;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sType);
            bw.Write(MyUtils.ChangeINT(_nCount));

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }
    public void SetRGWC(int _sType, ushort _nCount)
    {
        // The cast is the same as in the int/uint forwarder, but a ushort count routes to the
        // overload that converts the count with MyUtils.ChangeSHORT.
        SetRGWC((ushort)_sType, _nCount, null);
    }
    public void SetRGWC(ushort _sType, ushort _nCount, ReceiveCallback _callback = null)
    {
        Debug.Log("Item Type : " + _sType + ", Count : " + _nCount);
        if (isLogin)
        {
            // Both SetRGWC overloads share SetRGWCCallback and protocol 2130, and both declare the
            // same 10-byte payload.
            SetRGWCCallback = _callback; 

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            req.size = 10;
            req.protocol = 2130;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_sType);
            // This converted count follows the 2-byte type. Whatever width it has, it must fit
            // within the remaining 8 bytes of the declared payload.
            bw.Write(MyUtils.ChangeSHORT(_nCount));

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }


    // 카드 구매
    public void BuyCard(ushort[] _cardCount, ushort _sRuby, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            BuyCardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The payload is fixed at 10 bytes. Four ushort card counts (8 bytes) plus the 2-byte
            // ruby fill it exactly, so _cardCount must hold at most four entries or the writes run
            // past the buffer. With fewer entries, ruby is written earlier and the tail stays
            // zero.
            req.size = 10;
            req.protocol = 2470;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            for (int i = 0; i < _cardCount.Length; i++)
                bw.Write(_cardCount[i]);
            bw.Write(_sRuby);

            Send(buf);
        }
        else
        {
            // Offline, this overload saves only user info, while the single-card overload below
            // also saves card info.
            SetLocalUserInfo();
            if (_callback != null)
                _callback();
        }
    }

    public void BuyCard(ushort _cardType, ushort _sRuby, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            BuyCardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The card type and ruby make 4 bytes under protocol 2474. This overload shares
            // BuyCardCallback with the array overload, so a pending call of either kind is
            // replaced.
            req.size = 4;
            req.protocol = 2474;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_cardType);
            bw.Write(_sRuby);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();
            if (_callback != null)
                _callback();
        }
    }

    public void AttendCard(ushort _cardType, ushort _sRuby, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            AttendCardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The layout matches the single-card BuyCard (type then ruby, 4 bytes), but it uses
            // protocol 2510 and its own AttendCardCallback.
            req.size = 4;
            req.protocol = 2510;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_cardType);
            bw.Write(_sRuby);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();
            if (_callback != null)
                _callback();
        }
    }

    // 일별 리워드 주사위 를 끝까지 돌린 후 받은 리워드
    public void SaveDiceReward(ushort _diceCount, ushort[] _itemsCount, ushort _sRuby, uint _nGold, ushort _sEnchant, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SaveDiceCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // 20 bytes = dice 2 + item counts + ruby 2 + gold 4 + enchant 2. That leaves exactly
            // 10 bytes for items, so five ushort counts are expected, the same five slots that
            // GameStart and GiveUpGame build.
            req.size = 20;
            req.protocol = 2480;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_diceCount);
            for (int i = 0; i < _itemsCount.Length; i++)
                bw.Write(_itemsCount[i]);

            bw.Write(_sRuby);
            bw.Write(_nGold);
            bw.Write(_sEnchant);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            // Offline, the item counts are saved as passed, alongside user info.
            SetLocalAllItemInfo(_itemsCount);
            if (_callback != null)
                _callback();
        }
    }

    // 일별 리워드 주사위 중 카드인 경우 받은 보상
    public void SaveDiceCardReward(ushort _diceCount, ushort _sCardType, ushort _sCardCount, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SaveDiceCardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Three ushorts (dice count, card type and card count) make 6 bytes under protocol
            // 2485.
            req.size = 2 + 4;
            req.protocol = 2485;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(_diceCount);
            bw.Write(_sCardType);
            bw.Write(_sCardCount);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();

            if (_callback != null)
                _callback();
        }
    }

    public void DailyDiceCount(ushort _diceCount , ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            SaveDayDiceCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // A single 2-byte dice count is sent under protocol 2660. Offline, user and card info
            // are saved instead.
            req.size = 2;
            req.protocol = 2660;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            bw.Write(_diceCount);
            Debug.LogError("_diceCount: " + _diceCount);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();
            
            if (_callback != null)
                _callback();
        }
    }

    public void GetDailyReward(short _missionStatus, short _rewardType, uint _valueTotal, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            DayMissionRewardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Two shorts plus the 4-byte uint total make 8 bytes. The ushort overload below reuses
            // protocol 2650 with a 2-byte total and a 6-byte payload. The static type of the third
            // argument picks the overload; for example, passing a uint variable selects this one.
            req.size = 8;
            req.protocol = 2650;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            bw.Write(_missionStatus);
            bw.Write(_rewardType);            
            bw.Write(_valueTotal);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();

            if (_callback != null)
                _callback();
        }
    }
    /// <summary>
    /// This is the 6-byte form of the request above: status, reward type and total are each 2
    /// bytes. Both overloads share DayMissionRewardCallback.
    /// </summary>
    public void GetDailyReward(short _missionStatus, short _rewardType, ushort _valueTotal, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            DayMissionRewardCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            req.size = 6;
            req.protocol = 2650;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            bw.Write(_missionStatus);
            bw.Write(_rewardType);
            bw.Write(_valueTotal);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();

            if (_callback != null)
                _callback();
        }
    }

    
    // 인벤토리 확장
    public void ExpandInventory(short _sType , short sCount ,ushort sRuby , ReceiveCallback _callback = null)
    {
        if (isLogin)
        {
            ExpandInvenCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Two shorts (type and count) plus the ushort ruby make 6 bytes under protocol 2795.
            req.size = 4 + 2;
            req.protocol = 2795;

            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            bw.Write(_sType);
            bw.Write(sCount);
            bw.Write(sRuby);

            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            SetLocalCardInfo();

            if (_callback != null)
                _callback();
        }
    }

    public void GameStart()
    {
        Log.log(string.Format("Start Game - (Wing {0}, Charging Time {1}) -", TicketCheck.getTicket, TicketCheck.g_nSecond),"L");
        // Five ushort slots are filled from ItemManager's items. The same array is either sent or
        // saved locally, so its length sets the payload size below.
        ushort[] itemCount = new ushort[5];
        for (int i = 0; i < itemCount.Length; i++)
        {
            // If ItemManager has fewer than five items, the loop breaks, and the remaining slots
            // keep their default 0.
            if (i < ItemManager.Instance.items.Length)
            {
                // An item with a positive value that is marked used and is not a special skill is
                // sent as value minus one; for example, value 3 becomes 2. The continue skips the
                // log line below for that slot.
                if (ItemManager.Instance.items[i].value > 0 && ItemManager.Instance.items[i]._isUsed && ItemManager.Instance.items[i]._type != eItemType.SpecialSkill)
                {
                    itemCount[i] = (ushort)(ItemManager.Instance.items[i].value - 1);
                    if (itemCount[i] < 0) itemCount[i] = 0;
                    continue;
                }
                else
                {
                    // Every other item, including special skills and unused items, is sent with
                    // its value unchanged.
                    itemCount[i] = (ushort)ItemManager.Instance.items[i].value;
                    if (itemCount[i] < 0) itemCount[i] = 0;
                }
            }
            else
                break;

            // This line is reached only for slots filled by the else branch above.
            Log.log(string.Format("Item Count - (Item Type : {0} , Count : {1}) -", ItemManager.Instance.items[i]._type.ToString(), ItemManager.Instance.items[i]._value),"L");
        }

        if (isLogin)
        {
            Log.log(string.Format("Send Data - Game Start Protocol : {0}({1}) -", eProtocol.PID_GAMESTARTA2_REQ.ToString(), (ushort)eProtocol.PID_GAMESTARTA2_REQ),"L");
            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Five slots × 2 bytes = a 10-byte payload under protocol 2017.
            req.size = (uint)(itemCount.Length * 2);
            req.protocol = 2017;

            MyDebug("Game Start Protocol : " + req.protocol + ", Data Size : " + req.size);
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);

            for (int i = 0; i < itemCount.Length; i++)
                bw.Write(itemCount[i]);

            Send(buf);
        }
        else
        {
            // Offline, the adjusted counts are saved locally, and onGameStartComplete is called
            // directly with one wing less than the current ticket count and the current charging
            // time.
            SetLocalUserInfo();
            SetLocalAllItemInfo(itemCount);
            onGameStartComplete((ushort)(TicketCheck.getTicket - 1), (ushort)TicketCheck.g_nSecond);
        }
    }

    public void onGameStartComplete(ushort _nWingCount, ushort _nChargingTime)
    {
        // When logged in, the wing count passes through getWingCount before it is stored. Offline,
        // the value is used as given.
        if (isLogin)
        {
            TicketCheck.getTicket = getWingCount(_nWingCount);
        }
        else
        {
            TicketCheck.getTicket = _nWingCount;
        }

        // The charging time is stored in both modes. Then MainMenu, if one exists, is told the
        // start has finished.
        TicketCheck.g_nSecond = _nChargingTime;
        Log.log(string.Format("Start Game Get Server - (Wing {0}, Charging Time {1}) -", TicketCheck.getTicket, TicketCheck.g_nSecond),"L");

        if (MainMenu.Instance != null)
            MainMenu.Instance.GameStartComplete();
    }

    public void onGameStartFailed()
    {
        // Only forwards the failure to MainMenu when an instance exists. No ticket or item state
        // is changed.
        if (MainMenu.Instance != null)
            MainMenu.Instance.GameStartFailed();
    }

    public void ShmupGameStart(ushort sNeedWing, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {

            // The mode is the first payload field. A normal start writes 0, and ShmupGameSkip
            // writes 1 in the same position.
            ushort iPlayMode = 0; //일반, 스토리는 0, 경복궁은 2
            Log.log("Start Game (Shmup mode)","L");
            // Each null check guards only the logging. The request below is built whether or not
            // ItemManager or its items exist.
            if (ItemManager.Instance != null)
                if (ItemManager.Instance.items != null)
                    for (int i = 0; i < ItemManager.Instance.items.Length; i++)
                        Log.log(string.Format("Item Count - (Item Type : {0} , Count : {1}) -", ItemManager.Instance.items[i]._type.ToString(), ItemManager.Instance.items[i]._value),"L");

            StartShmupGameCallback = _callback;
            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Mode and wing cost, two ushorts, make 4 bytes under protocol 2754.
            req.size = 4;
            req.protocol = 2754;

            MyDebug("Shmup Start Protocol : " + req.protocol + ", Data Size : " + req.size);
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(iPlayMode);
            bw.Write(sNeedWing);
            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            // Offline, the wing cost is taken straight off TicketCheck.getTicket before the
            // callback runs.
            TicketCheck.getTicket -= sNeedWing;
            if (_callback != null)
                _callback();
        }
    }

    public void ShmupGameSkip(ushort sNeedWing, uint nGold, ReceiveCallback _callback = null)
    {
        if (isLogin)
        {

            ushort iPlayMode = 1;
            Log.log("Start Game (Shmup mode) - Skip", "L");
            if (ItemManager.Instance != null)
                if (ItemManager.Instance.items != null)
                    for (int i = 0; i < ItemManager.Instance.items.Length; i++)
                        Log.log(string.Format("Item Count - (Item Type : {0} , Count : {1}) -", ItemManager.Instance.items[i]._type.ToString(), ItemManager.Instance.items[i]._value), "L");

            StartShmupGameCallback = _callback;
            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Mode 2 + wing 2 + gold 4 = 8 bytes under the same protocol 2754 as ShmupGameStart.
            // Both share StartShmupGameCallback, so only the latest callback is kept.
            req.size = 8;
            req.protocol = 2754;

            MyDebug("Shmup Start Protocol : " + req.protocol + ", Data Size : " + req.size);
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            bw.Write(iPlayMode);
            bw.Write(sNeedWing);
            bw.Write(nGold);
            Send(buf);
        }
        else
        {
            SetLocalUserInfo();
            // Offline, only the wing cost is deducted here; the gold argument is used only in the
            // logged-in request.
            TicketCheck.getTicket -= sNeedWing;
            if (_callback != null)
                _callback();
        }
    }


    public void GameEnd(_GAMEEND_REQ _req)
    {
        if (isLogin)
        {
            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // The size sums every field written below at its wire width, so it must change
            // together with the write sequence. The fixed fields total 101 bytes; for example, 5
            // item counts, 3 maps and 4 card counts give 101 + 10 + 6 + 8 = 125.
            req.size = (uint)(
                4 +     // Score
                2 +     // Ruby
                4 +     // Gold
                2 +     // Wing
                2 +     // Week Kill Count
                2 +     // Enchant
                2 +     // Use Dice Count
                2 +     // Use Stone Count
                2 +     // Kill Count
                2 +     // Use Dice Item
                2 +     // Death
                2 +     // Magnet
                2 +     // Nitro
                2 +     // Laser
                2 +     // Boss
                2 +     // SpecialSkill
                4 +     // Total Distance
                2 +  // 편의점 미니게임 총 횟수
                (2 * _req.m_sItemCount.Length) +    // Items
                2 +     // Current Character
                8 +     // Current Character EXP
                2 +     // StartMap
                2 +     // Map Count
                (2 * _req.m_sMapCount) +    // MapOpenStatus
                2 +     // Current Map
                30 +    // Mission(15*2)
                4 +     // Distance
                2 +     // Meteo
                2 +     // Enemy
                2 +     // Boss
                2 +     // Combo 
                1 +     // bool ChangeCard
                (2 * _req.m_sCardCount.Length));    // CardCount
            req.protocol = 1980;

            MyDebug("Game End Protocol : " + req.protocol + ", Data Size : " + req.size);
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);             // Order Matters! Do NOT change order.
            bw.Write(req.protocol);
            // Score, ruby, gold and wing are passed through setMyScore, setRubyCount, setGoldCount
            // and setWingCount, and their return values are what gets written.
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

            for (int i = 0; i < _req.m_sItemCount.Length; i++)
                bw.Write(_req.m_sItemCount[i]);

            bw.Write(_req.m_sCurCharacter);
            bw.Write(_req.m_sCharacterEXP);
            bw.Write(_req.m_sStartMap);

            // The map count is written even when it is zero. The loop then writes m_sMapCount open
            // statuses, so m_sMapInfo must hold at least that many entries.
            bw.Write(_req.m_sMapCount);
            if (_req.m_sMapCount > 0)
            {
                Debug.Log("[Socket] Game End : Map Count -> " + _req.m_sMapCount + ", Map Info Count : " + _req.m_sMapInfo.Length);
                for (int i = 0; i < _req.m_sMapCount; i++)
                    bw.Write(_req.m_sMapInfo[i].m_sOpenStatus);
            }
            bw.Write(_req.m_sMapCurrent);
            Debug.LogError("Send Mission Info : " + _req.m_szMission.Length);
            // This loop only logs each mission entry as a byte and leaves the data unchanged.
            for (int i = 0; i < _req.m_szMission.Length; i++)
            {
                Debug.LogError("Send : " + Convert.ToByte(_req.m_szMission[i]));
            }
            // The size reserves 30 bytes for the mission block. The bytes this write emits must
            // total 30 for the fields after it to land where the size expects.
            bw.Write(_req.m_szMission);
            bw.Write(_req.m_nDistance);
            bw.Write(_req.m_sMeteo);
            bw.Write(_req.m_sEnemy);
            bw.Write(_req.m_sBoss);
            bw.Write(_req.m_sCombo);
            // The bool takes 1 byte, the only odd-width field, so the total size can be odd.
            bw.Write(_req.m_bChangeCard);
            for (int i = 0; i < _req.m_sCardCount.Length; i++)
                bw.Write(_req.m_sCardCount[i]);
            Log.log("Send End Data : " + ((eProtocol)req.protocol).ToString(), "L");
            Send(buf);
        }
        else
        {
            // Offline, every local store is refreshed. Item counts are taken as they are, without
            // the minus-one adjustment GameStart applies, and onLocalGameEndComplete receives the
            // current wing count and charging time.
            SetLocalUserInfo();
            SetLocalCardInfo();
            SetLocalCharacterInfo(MyCharacterManager.Instance.m_nID, MyCharacterManager.Instance.m_CharacterInfo._exp);
            ushort[] itemCount = new ushort[5];
            for (int i = 0; i < itemCount.Length; i++)
            {
                if (i < ItemManager.Instance.items.Length)
                {
                    itemCount[i] = (ushort)ItemManager.Instance.items[i].value;
                }
                else
                    break;
            }
            SetLocalAllItemInfo(itemCount);
            SetLocalRecordInfo();
            SetLocalMapInfo();
            onLocalGameEndComplete((ushort)TicketCheck.getTicket, (ushort)TicketCheck.g_nSecond);
        }
    }
    public void GiveUpGame(ReceiveCallback _callback = null)
    {
        // The item counts come straight from ItemManager values. Slots beyond the end of the item
        // list stay 0.
        ushort[] itemCount = new ushort[5];
        for (int i = 0; i < itemCount.Length; i++)
        {
            if (i < ItemManager.Instance.items.Length)
            {
                itemCount[i] = (ushort)ItemManager.Instance.items[i].value;
            }
            else
                break;
        }

        if (isLogin)
        {
            GiveupCallback = _callback;

            _PROTOCOL_HEADER req = new _PROTOCOL_HEADER();
            // Five slots × 2 bytes = 10 bytes under protocol 1910.
            req.size = (uint)(2 * itemCount.Length);
            req.protocol = 1910;

            MyDebug("Game End Protocol : " + req.protocol + ", Data Size : " + req.size);
            byte[] buf = new byte[req.size + HEADER_SIZE + HEADER_LENGTH];

            MemoryStream ms = new MemoryStream(buf, true);
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(req.size);
            bw.Write(req.protocol);
            for (int i = 0; i < itemCount.Length; i++)
                bw.Write(itemCount[i]);

            Send(buf);
        }
        else
        {

            // Offline, this saves the same local data as GameEnd, then runs the callback before
            // onLocalGameEndComplete.
            SetLocalUserInfo();
            SetLocalCardInfo();
            SetLocalCharacterInfo(MyCharacterManager.Instance.m_nID, MyCharacterManager.Instance.m_CharacterInfo._exp);
            SetLocalAllItemInfo(itemCount);
            SetLocalRecordInfo();
            SetLocalMapInfo();
            if (_callback != null)
                _callback();
            onLocalGameEndComplete((ushort)TicketCheck.getTicket, (ushort)TicketCheck.g_nSecond);
        }
    }

}
