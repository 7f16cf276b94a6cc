/*
 * Tracks a free gift in one of two modes chosen by GetFreeRubyType: mode 1 is a cooldown deadline
 * kept as a date string, and mode 2 is a claim counter checked against a cap from getRubyCount.
 * RemainFreeGift reads the saved state from PlayerPrefs and builds display text. UpdateFreeGift
 * records a claim, either pushing the deadline forward or raising the counter, and saves it. The
 * rest is a review-popup flag, delegate signatures and a Language enum with fixed numeric values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LoginManager : MonoBehaviour
{
    #region Event Handler.

    public string[] RemainFreeGift(string readyName = "READY")
    {
        string[] info = null;

        // Any mode other than 1 or 2 leaves info null, so callers get null back.
        if (GetFreeRubyType == 1)
        {
            if (string.IsNullOrEmpty(freeRubyTime))
            {
                // With nothing saved, the deadline falls back to the current time, so the
                // remaining ticks come out at about zero or below and the gift shows as ready.
                freeRubyTime = PlayerPrefs.GetString("Free Ruby", System.DateTime.Now.ToString());
            }
            long remainTicks = DateTime.Parse(freeRubyTime).Ticks - DateTime.Now.Ticks;

            if (remainTicks > 0)
            {
                TimeSpan remainSpan = TimeSpan.FromTicks(remainTicks);
                info = new string[2];
                // For example, 1h 5m 9s left gives "01:05:09" with "09" in the second slot; only
                // the Hours field is used, so whole days in the span are not shown.
                info[0] = string.Format("{0:00}:{1:00}:{2:00}", remainSpan.Hours, remainSpan.Minutes, remainSpan.Seconds);
                info[1] = remainSpan.Seconds.ToString("00");
            }
            else
            {
                info = new string[] { readyName };
            }
        }
        else if (GetFreeRubyType == 2)
        {
            nFreeRubyCount = PlayerPrefs.GetInt("Free Ruby2", 0);
            // The cap comes from getRubyCount(repeatCount); for example, a cap of 5 with 3 saved
            // claims gives "Remain : 2".
            int remain = Instance.getRubyCount((ushort)repeatCount) - nFreeRubyCount;

            if (remain > 0)
            {
                info = new string[2];
                info[0] = string.Format("Remain : {0}", remain);
                info[1] = string.Empty;
            }
            else
            {
                info = new string[] { "No More" };
            }
        }

        return info;
    }

    public void UpdateFreeGift()
    {
        if (GetFreeRubyType == 1)
        {
            // The cooldown is 6 hours unless getRubyCount(repeatTime) returns a value from 1 to
            // 24.
            int remainTime = 6;

            if (repeatTime != 0)
            {
                int outTime = Instance.getRubyCount((ushort)repeatTime);

                if (outTime > 0 && outTime <= 24)
                {
                    remainTime = outTime;
                }
            }

            DateTime free = DateTime.Now.AddHours(remainTime);
            freeRubyTime = free.ToString();
            PlayerPrefs.SetString("Free Ruby", freeRubyTime);
            PlayerPrefs.Save();

            if (Application.platform != RuntimePlatform.IPhonePlayer && nativePlugins != null)
            {
                // The delay is in milliseconds, so 6 hours becomes 21,600,000.
                nativePlugins.SetLocalNotification(remainTime * 60 * 60 * 1000, Localization.instance.Get("AD_GIFT_TITLE"), Localization.instance.Get("AD_GIFT_MESSAGE"));
            }
        }
        else if (GetFreeRubyType == 2)
        {
            // This adds one to the value the field already holds, which RemainFreeGift reloads
            // from PlayerPrefs, and stores the result.
            nFreeRubyCount++;
            PlayerPrefs.SetInt("Free Ruby2", nFreeRubyCount);
            PlayerPrefs.Save();
        }
    }
    #endregion Event Handler.

    public void ClearBadgeNumber()
    {
    }

    public void SetReviewPopup(bool bShow)
    {
        isReviewPopupShow = bShow;
    }

    public bool GetReviewPopup()
    {
        return isReviewPopupShow;
    }

    public delegate void AttendDayCallback(ushort _sDaily, string _strDate);
    public delegate void AttendResult(ushort _sDaily, ushort _sRuby, ushort _sRewardType, uint _nCount);
    public delegate void CallbackSetParts();

    public enum Language
    {
        Korean = 0,
        English = 1,
        Japanese = 2,
        ChineseCN = 3,
        ChineseTW = 4,
        Portuguese = 5,
        French = 6,
        Italian = 7,
        Spain = 8,
        Russian = 9,
        German = 10,
        Indonesian = 11,
    }

    public delegate void PayCallback(bool _isFirst);
    public delegate void PayPackageCallback(bool _isFirst, int[] cards);
    public delegate void ReceiveBoolean(bool _flag);
    public delegate void ReceiveCallback();
    public delegate void ReceiveCouponItems(short resultCode, _COUPON_ITEM[] items);
    public delegate void ReceiveFriendReqCallback(List<_FRIENDSHIP_INFO> _info);
    public delegate void ReceiveFriendReqCallback2(List<_FRIENDSHIP_INFO_2> _info);
    public delegate void ReceiveGTCallback(List<_GAME_GT_INFO> _info);
    public delegate void ReceiveGameFriendCallback(List<FriendInfo> _info);
    public delegate void ReceiveInt(params int[] _flag);
    public delegate void ReceiveIntCallback(int value);
    public delegate void ReceiveShortCallback(short _sInfo);
    public delegate void ReceiveString(string _strInfo);
    public delegate void ReceiveUserCallback(_USER_INFO _info);
}
