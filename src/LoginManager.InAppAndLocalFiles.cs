/*
 * Handles in-app purchases for LoginManager and keeps per-user data files on the device. A
 * purchase starts in PurchaseItem, which runs PurchaseInAppItem. In the editor or test mode the
 * item is granted at once; otherwise GoogleIAB.purchaseProduct is called and the coroutine waits
 * for _isInapp to turn true. The billing events then chain: verification sets _isPurchaseOK,
 * purchaseSucceeded waits for it and consumes the product, and PurchaseSuccessIAB turns the order
 * ID into a receipt, credits the item and passes it to InAppResult or InAppResultBand. The file
 * methods write friend, invite, profile and rank data under persistentDataPath, named by the user
 * ID plus a suffix, mostly as one Base64-encoded UTF-8 line per value.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using LitJson;


public partial class LoginManager : MonoBehaviour {

    #region InApp
    /// <summary>
    /// Confirms a purchase with the server and applies its rewards. The receipt goes to
    /// PayReceiptCheck first. Only result code 1 leads on to SetPayREQ with receiptFull; any other
    /// code shows INAPP_VERIFY_ERROR with the code as text. Item code and _InAppValue are cast to
    /// ushort, so values above 65535 wrap: for example 70000 becomes 4464.
    /// </summary>
    public void InAppResultBand(string receipt, string receiptFull, InAppInfo _inApp)
    {
        Log.log("InApp Result (BAND) -> Try send Pay Log (" + _inApp._Name + ")", "L");
        PayReceiptCheck(receipt, (resultCode) =>
        {
            Log.log(string.Format("Check Receipt result {0}", resultCode), "L");
            if (resultCode == 1)
            {
                // SetPayREQ answers with whether this is the first grant and an optional
                // card-count array. The diamond switch below runs only when _isFirst is true.
                // Cards, the hangar result and the ad step run on every answer.
                SetPayREQ(
                receiptFull
                , (ushort)_inApp._ItemCode
                , (ushort)_inApp._InAppValue
                , (_isFirst, cardCount) =>
                {
                    if (_isFirst)
                    {
                        switch (_inApp._ItemCode)
                        {
                            case eItemCode.Wing:
                                break;
                            case eItemCode.Gold:
                                break;
                            case eItemCode.InApp_Ruby_01:
                                break;
                            case eItemCode.InApp_Ruby_02:
                            case eItemCode.InApp_Ruby_03:
                            case eItemCode.InApp_Ruby_04:
                            case eItemCode.InApp_Ruby_05:
                            case eItemCode.InApp_Ruby_06:
                                // With a live CashManager the diamonds are added only inside the
                                // callback passed to ShowPopup; with no instance they go straight
                                // to the static CashManager.GameDiamond.
                                if (CashManager.Instance != null)
                                {
                                    //다이아 팝업
                                    CashManager.Instance.ShowPopup("INAPP_EVENT", null, () =>
                                    {
                                        CashManager.Instance.EarnDiamond(_inApp._ItemValue);
                                    }, null);
                                }
                                else
                                {
                                    CashManager.GameDiamond += _inApp._ItemValue;
                                }
                                break;
                            case eItemCode.InApp_Heart_01:
                                break;
                        }
                    }
                    if (cardCount != null)
                    {
                        // Card kinds are numbered from 4, so cardCount[0] is earned as kind 4,
                        // cardCount[1] as kind 5, and so on. Without an instance, indexes 0 to 3
                        // go into the four static counters, so the array needs at least four
                        // entries on that path.
                        if (CashManager.Instance != null)
                        {
                            // 카드 팝업
                            for (int i = 0; i < cardCount.Length; i++)
                            {
                                CashManager.Instance.EarnCard((i + 4), cardCount[i]);
                            }
                        }
                        else
                        {
                            CashManager.RandomCardA += cardCount[0];
                            CashManager.BodyCardA += cardCount[1];
                            CashManager.WingCardA += cardCount[2];
                            CashManager.OptionCardA += cardCount[3];
                        }
                    }
                    // Heart purchases report success to DataManager whether or not this was the
                    // first grant.
                    if (_inApp._ItemCode == eItemCode.InApp_Heart_01)
                    {
                        DataManager.Instance.OnPurchaseHangarCashResult(true);
                    }

                    if (!isLogin)
                    {
                        // 로컬 1회 구입시 취소 불가 처리
                        SetLocalUserInfo();
                        //동영상 광고 보여주기
                        SetBannerAD();
                    }
                    else
                    {
                        // When logged in, Ruby_05 and Ruby_06 only write a log line and skip
                        // SetBannerAD; every other item calls it.
                        if (_inApp._ItemCode == eItemCode.InApp_Ruby_05) // 50000
                        {
                            UnityEngine.Debug.Log("50000");
                        }
                        else if (_inApp._ItemCode == eItemCode.InApp_Ruby_06)// 100000
                        {
                            UnityEngine.Debug.Log("100000");
                        }
                        else
                        {
                            SetBannerAD();
                        }
                    }
                    Log.log("InApp Result (BAND) -> Send pay log success (" + _inApp._Name + ")", "L");
                }
                );
            }
            else
            {
                // When not logged in, the close-and-quit callback deletes the guest account first,
                // the same steps VerifyError takes.
                ShowErrorMessage("INAPP_VERIFY_ERROR", () =>
                {
                    Close();
                    if (!isLogin)
                        DeleteGuest();
                    QuitGame();
                }, null, resultCode.ToString()
                );
            }
        });
    }
    #endregion
    #region IAB
    /// <summary>
    /// PackageItemCallback is a single slot, so a second call replaces the stored callback. The
    /// purchase itself runs as the PurchaseInAppItem coroutine, started by name.
    /// </summary>
    public void PurchaseItem(eItemCode _item, ReceiveIntCallback callback = null)
    {
        PackageItemCallback = callback;
        StartCoroutine("PurchaseInAppItem", _item);
    }
    /// <summary>
    /// Drives one purchase of _item. In the editor or test mode no store is contacted: after
    /// connecting, the item is credited locally and passed on with an empty receipt. Otherwise the
    /// SKU of the matching InAppInfo is bought through GoogleIAB. The coroutine then yields every
    /// frame until a handler sets _isInapp, clears that flag and hides the loading object. If no
    /// entry in m_InAppList has this item code, nothing is bought.
    /// </summary>
    public IEnumerator PurchaseInAppItem(eItemCode _item)
    {
        // isPurchasing is raised here and lowered by the billing event handlers and
        // PurchaseSuccessIAB.
        isPurchasing = true;
        if (Application.isEditor || isTest)
        {
            // When neither test mode nor login is active, the grant waits for isConnect. Otherwise
            // ConnectCheck makes sure the connection is live first.
            if (!isTest && !isLogin)
            {
                if (isConnect) Connect();
                while (!isConnect)
                {
                    yield return null;
                }
            }
            else
            {
                yield return StartCoroutine("ConnectCheck");
            }
            _isInapp = true;

            nPackageRuby = 0;
            Debug.LogError("인앱구매1");
            foreach (InAppInfo _inapp in m_InAppList)
            {
                if (_inapp._ItemCode == _item)
                {
                    switch (_inapp._ItemCode)
                    {
                        case eItemCode.Wing:
                            break;
                        case eItemCode.Gold:
                            break;
                        case eItemCode.InApp_Ruby_01:
                            break;
                        case eItemCode.InApp_Ruby_02:
                        case eItemCode.InApp_Ruby_03:
                        case eItemCode.InApp_Ruby_04:
                        case eItemCode.InApp_Ruby_05:
                        case eItemCode.InApp_Ruby_06:
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(_inapp._ItemValue);
                            }
                            else
                            {
                                CashManager.GameDiamond += _inapp._ItemValue;
                            }
                            break;
                        case eItemCode.Package_01:
                            // UnityEngine.Random.Range with int arguments excludes the maximum, so
                            // Package_01 grants 20 to 99 diamonds and Package_02 grants 100 to
                            // 199. The amount is kept in nPackageRuby.
                            nPackageRuby = UnityEngine.Random.Range(20, 100);
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(nPackageRuby);
                            }
                            else
                            {
                                CashManager.GameDiamond += nPackageRuby;
                            }
                            break;
                        case eItemCode.Package_02:
                            nPackageRuby = UnityEngine.Random.Range(100, 200);
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(nPackageRuby);
                            }
                            else
                            {
                                CashManager.GameDiamond += nPackageRuby;
                            }
                            break;
                        case eItemCode.Package_03:
                            break;
                        case eItemCode.Package_04:
                            break;
                        case eItemCode.Package_05:
                            break;
                        case eItemCode.Package_06:
                            break;
                        case eItemCode.Package_07:
                            break;
                        case eItemCode.InApp_Heart_01:
                            Debug.LogError("Heart");
                            break;
                        case eItemCode.Ruby:
                            break;
                    }

                    Debug.LogError("Inapp Result!!");
                    // Item codes of 2000 and above go to InAppResultBand when logged in. Lower
                    // codes, and any code while not logged in, go to InAppResult.
                    if ((int)_item >= 2000)
                    {
                        if (isLogin)
                        {
                            InAppResultBand(string.Empty, string.Empty, _inapp);
                        }
                        else
                        {
                            InAppResult(string.Empty, _inapp);
                        }
                    }
                    else
                    {
                        InAppResult(string.Empty, _inapp);
                    }

                    break;
                }
            }
        }
        else
        {
            // _isPurchaseOK is cleared so that only a verification for this purchase can let
            // purchaseSucceeded continue.
            _isPurchaseOK = false;
            foreach (InAppInfo _inapp in m_InAppList)
            {
                if (_inapp._ItemCode == _item)
                {
                    if (isIndoVersion)
                    {
                        if (m_objLoading != null)
                            m_objLoading.SetActive(true);
                        Log.log("Try In app purchase -> " + _inapp._Name, "L");
                        if (!string.IsNullOrEmpty(_inapp._FBINDOSKU))
                        {
                            GoogleIAB.purchaseProduct(_inapp._FBINDOSKU);
                        }
                        while (!_isInapp)
                        {
                            yield return null;
                        }
                        _isInapp = false;
                        if (m_objLoading != null)
                            m_objLoading.SetActive(false);
                        break;
                    }
                    if (m_objLoading != null)
                        m_objLoading.SetActive(true);
                    Debug.LogError("Try In app purchase -> " + _inapp._Name);
                    if (isIndoVersion)
                    {
                        if (!string.IsNullOrEmpty(_inapp._FBINDOSKU))
                        {
                            GoogleIAB.purchaseProduct(_inapp._FBINDOSKU);
                        }
                    }
                    else
                    {
                        // Non-Indo builds buy by _FBSKU. PurchaseSuccessIAB later matches the
                        // returned productId against the same field to find the item.
                        if (!string.IsNullOrEmpty(_inapp._FBSKU))
                        {
                            GoogleIAB.purchaseProduct(_inapp._FBSKU);
                        }
                    }
                    // _isInapp is the handshake flag. purchaseFailedEvent,
                    // consumePurchaseFailedEvent, a failed wait in purchaseSucceeded and
                    // PurchaseSuccessIAB all set it, and this loop clears it so the next purchase
                    // waits again.
                    while (!_isInapp)
                    {
                        yield return null;
                    }
                    _isInapp = false;
                    if (m_objLoading != null)
                        m_objLoading.SetActive(false);
                    break;
                }
            }
        }
        yield return null;
    }
    #region In App Event
    /// <summary>
    /// isInitInApp marks that billing setup has answered either way; isNotSupportIAB records which
    /// answer came.
    /// </summary>
    void billingSupportedEvent()
    {
        isInitInApp = true;
        isNotSupportIAB = false;
        Debug.Log("billingSupportedEvent");
    }


    void billingNotSupportedEvent(string error)
    {
        isInitInApp = true;
        isNotSupportIAB = true;
        Debug.Log("billingNotSupportedEvent: " + error);
    }


    /// <summary>
    /// Keeps the SKU list for GetPriceWithItem. Purchases still owned are consumed by QueryCheck,
    /// which sets isQueryInventory when done; with none, the flag is set at once.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        mySkus = skus;
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

        if (purchases.Count > 0)
        {
            StartCoroutine("QueryCheck", purchases);
        }
        else
        {
            isQueryInventory = true;
        }
    }
    /// <summary>
    /// Consumes owned purchases that have a purchase token, one at a time, and skips those without
    /// one. _isPurchaseOK is set so that PurchaseSuccessIAB credits each purchase when its consume
    /// event arrives.
    /// </summary>
    public IEnumerator QueryCheck(List<GooglePurchase> purchases)
    {
        foreach (GooglePurchase _item in purchases)
        {
            if (!string.IsNullOrEmpty(_item.purchaseToken))
            {
                _isPurchaseOK = true;
                // consumeProduct answers through consumePurchaseSucceededEvent, which runs
                // PurchaseSuccessIAB and sets _isInapp to release this loop. A failed consume sets
                // the flag through consumePurchaseFailedEvent.
                GoogleIAB.consumeProduct(_item.productId);
                while (!_isInapp)
                {
                    yield return null;
                }
                _isInapp = false;
            }
        }
        yield return null;
        isQueryInventory = true;
    }
    /// <summary>
    /// A failed query still sets isQueryInventory, so whatever waits on that flag is released.
    /// </summary>
    void queryInventoryFailedEvent(string error)
    {
        isQueryInventory = true;
        Debug.LogError("queryInventoryFailedEvent: " + error);
    }

    /// <summary>
    /// The verify result lands in _isPurchaseOK, which purchaseSucceeded polls. The key passed in
    /// depends on isIndoVersion.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        isPurchasing = false;
        // need to verify the purchase first
        if (isIndoVersion)
        {
            verifyPurchase(m_strFBIndoIABkey, purchaseData, signature);
        }
        else
        {
            verifyPurchase(m_strFBIABkey, purchaseData, signature);
        }
        Log.log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature, "L");
    }
    public void verifyPurchase(string base64PublicKey, string signedData, string signature)
    {
        // Whatever nativePlugins.verifyPurchase returns replaces any earlier _isPurchaseOK value.
        _isPurchaseOK = nativePlugins.verifyPurchase(base64PublicKey, signedData, signature);
        Debug.Log("Verify result : " + _isPurchaseOK);
    }
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        StartCoroutine("purchaseSucceeded", purchase);
    }
    /// <summary>
    /// Waits up to 3 seconds of real time for _isPurchaseOK, so a verification result that arrives
    /// within that time is still seen. Time.realtimeSinceStartup is not affected by timeScale. If
    /// the flag turns true, the product is consumed and crediting goes on in
    /// consumePurchaseSucceededEvent. If not, _isInapp is set to release PurchaseInAppItem and
    /// INAPP_FAILED is shown.
    /// </summary>
    IEnumerator purchaseSucceeded(GooglePurchase purchase)
    {
        float wait = 0f;
        float oldTime = Time.realtimeSinceStartup;
        while (wait < 3f)
        {
            if (_isPurchaseOK)
            {
                break;
            }
            wait = Time.realtimeSinceStartup - oldTime;
            yield return null;
        }

        isPurchasing = false;
        if (_isPurchaseOK)
        {
            if (m_objLoading != null)
                m_objLoading.SetActive(true);
            // Crediting waits until the consume succeeds. The loading object stays visible until
            // PurchaseInAppItem's wait ends and hides it.
            GoogleIAB.consumeProduct(purchase.productId);
            Log.log("purchaseSucceededEvent: " + purchase, "L");
        }
        else
        {
            _isInapp = true;
            ShowErrorMessage("INAPP_FAILED", InAppFinish, InAppFinish, null);
            yield break;
        }
        yield return null;
    }

    /// <summary>
    /// Releases the waiting purchase coroutine and clears isPurchasing before showing INAPP_FAILED;
    /// both buttons run InAppFinish.
    /// </summary>
    void purchaseFailedEvent(string error, int response)
    {
        _isInapp = true;
        isPurchasing = false;
        ShowErrorMessage("INAPP_FAILED", InAppFinish, InAppFinish, null);
        Log.log("purchaseFailedEvent: " + error, "L");
    }
    /// <summary>
    /// Makes sure the server link is up before a grant is sent. When not logged in, or logged in
    /// without a ClientSocket, it calls Connect and yields until isConnect. With a socket it asks
    /// CheckSocket and yields until the callback fires. If the result is false, it calls
    /// ReconnectREQ and yields until that call's second callback runs.
    /// </summary>
    public IEnumerator ConnectCheck()
    {
        if (!isLogin)
        {
            Connect();
            while (!isConnect)
            {
                yield return null;
            }
        }
        else
        {
            if (ClientSocket == null)
            {
                Connect();
                while (!isConnect)
                {
                    yield return null;
                }
            }
            else
            {
                bool isCheck = false;
                bool isConnected = false;
                ClientSocket.CheckSocket(delegate (bool result)
                {
                    isConnected = result;
                    isCheck = true;
                });
                while (!isCheck)
                {
                    yield return null;
                }
                if (!isConnected)
                {
                    bool isReconnected = false;
                    ReconnectREQ(null, () =>
                    {
                        isReconnected = true;
                    });
                    while (!isReconnected)
                    {
                        yield return null;
                    }
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Runs after the store reports the product consumed. It reconnects first and, unless
    /// _isPurchaseOK is true, shows INAPP_FAILED and stops. The receipt is taken from
    /// purchase.orderId. With no order ID it is the literal text test serial. Otherwise the ID is
    /// split on dots; when the first part matches one of the two accepted prefixes, the second part
    /// becomes the receipt, so GPA.1234-5678 gives 1234-5678. An unknown prefix ends with
    /// VerifyError, which quits.
    /// </summary>
    public IEnumerator PurchaseSuccessIAB(GooglePurchase purchase)
    {
        yield return StartCoroutine("ConnectCheck");
        // _isInapp is set before the _isPurchaseOK check, so PurchaseInAppItem is released on both
        // outcomes.
        _isInapp = true;
        isPurchasing = false;
        if (!_isPurchaseOK)
        {
            ShowErrorMessage("INAPP_FAILED", InAppFinish, InAppFinish, null);
            yield break;
        }

        string convertReceipt = string.Empty;
        if (string.IsNullOrEmpty(purchase.orderId))
        {
            convertReceipt = "test serial";
        }
        else
        {
            // Only orderId[1] is used, so with more dots the rest is dropped: GPA.11.22 gives 11.
            string[] orderId = purchase.orderId.Split('.');
            if (orderId.Length > 1)
            {
                if (orderId[0] == "12999763169054705758" || orderId[0].ToLower() == "gpa")
                {
                    convertReceipt = orderId[1];
                }
                else
                {
                    ShowErrorMessage("INAPP_VERIFY_ERROR", VerifyError, VerifyError, "APP ID");
                    yield break;
                }
            }
            else
            {
                // An order ID with no dot still goes on as test serial, after a notice whose
                // buttons run nothing.
                ShowErrorMessage("INAPP_VERIFY_ERROR", nothing, nothing, "test serial");
                convertReceipt = "test serial";
            }
        }

        nPackageRuby = 0;
        // Finds the InAppInfo whose SKU for this build equals purchase.productId. It credits the
        // item as the test path of PurchaseInAppItem does, routes it by the 2000 item-code
        // threshold and stops at the first match.
        foreach (InAppInfo _inapp in m_InAppList)
        {
            MyDebug(purchase.ToString());
            string _itemID = string.Empty;
            if (isIndoVersion)
            {
                _itemID = _inapp._FBINDOSKU;
            }
            else
            {
                _itemID = _inapp._FBSKU;
            }

            if (!string.IsNullOrEmpty(_itemID))
            {
                if (purchase.productId.Equals(_itemID))
                {
                    switch (_inapp._ItemCode)
                    {
                        case eItemCode.Wing:
                            break;
                        case eItemCode.Gold:
                            break;
                        case eItemCode.InApp_Ruby_01:
                            break;
                        case eItemCode.InApp_Ruby_02:
                        case eItemCode.InApp_Ruby_03:
                        case eItemCode.InApp_Ruby_04:
                        case eItemCode.InApp_Ruby_05:
                        case eItemCode.InApp_Ruby_06:
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(_inapp._ItemValue);
                            }
                            else
                            {
                                CashManager.GameDiamond += _inapp._ItemValue;
                            }
                            break;
                        case eItemCode.Package_01:
                            nPackageRuby = UnityEngine.Random.Range(20, 100);
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(nPackageRuby);
                            }
                            else
                            {
                                CashManager.GameDiamond += nPackageRuby;
                            }
                            break;
                        case eItemCode.Package_02:
                            nPackageRuby = UnityEngine.Random.Range(100, 200);
                            if (CashManager.Instance != null)
                            {
                                CashManager.Instance.EarnDiamond(nPackageRuby);
                            }
                            else
                            {
                                CashManager.GameDiamond += nPackageRuby;
                            }
                            break;
                        case eItemCode.Package_03:
                            break;
                        case eItemCode.Package_04:
                            break;
                        case eItemCode.Package_05:
                            break;
                        case eItemCode.Package_06:
                            break;
                        case eItemCode.Package_07:
                            break;
                        case eItemCode.InApp_Heart_01:
                            break;
                        case eItemCode.Ruby:
                            break;
                    }

                    if ((int)_inapp._ItemCode >= 2000)
                    {
                        if (isLogin)
                        {
                            InAppResultBand(convertReceipt, string.Empty, _inapp);
                        }
                        else
                        {
                            InAppResult(convertReceipt, _inapp);
                        }
                    }
                    else
                    {
                        InAppResult(convertReceipt, _inapp);
                    }
                    break;
                }
            }
            else
            {
                ShowErrorMessage("INAPP_VERIFY_ERROR", nothing, nothing, "test serial -string.IsNullOrEmpty (_itemI");
            }
        }

        Log.log("consumePurchaseSucceededEvent: " + purchase, "L");
        yield return null;
        // _isPurchaseOK is cleared only after crediting, so the next purchase has to be verified
        // again.
        _isPurchaseOK = false;
    }
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        StartCoroutine("PurchaseSuccessIAB", purchase);
    }

    /// <summary>
    /// Releases the waiting purchase coroutine, clears isPurchasing and shows the error text from
    /// the store in a plain popup.
    /// </summary>
    void consumePurchaseFailedEvent(string error)
    {
        _isInapp = true;
        isPurchasing = false;
        ShowErrorMessage(new Vector3(450, 350, 1), "Error", error, null, null);
        Debug.LogError("consumePurchaseFailedEvent: " + error);
    }
    /// <summary>
    /// Prefers the store's price string from the SKU list saved by queryInventorySucceededEvent,
    /// matched by this build's SKU. If that list is missing or has no match, it falls back to a
    /// localized price key: _Price_1 on Android and _Price_2 elsewhere. A null item gives an empty
    /// string.
    /// </summary>
    public string GetPriceWithItem(InAppInfo item)
    {
        if (item != null && mySkus != null)
        {
            string sku = string.Empty;
            if (isIndoVersion)
            {
                sku = item._FBINDOSKU;
            }
            else
            {
                sku = item._FBSKU;
            }
            GoogleSkuInfo info = mySkus.Find((skuInfo) =>
            {
                return skuInfo.productId.Equals(sku);
            });
            if (info != null)
            {
                Debug.LogError("info.price:" + info.price);
                return info.price;
            }
        }
        if (item != null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Localization.instance.Get(item._Price_1);
            }
            else
            {
                return Localization.instance.Get(item._Price_2);
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Both buttons of the INAPP_FAILED popup run this to lower the static purchasing flag of
    /// CashPopup.
    /// </summary>
    private void InAppFinish()
    {
        CashPopup.isPurchasing = false;
    }
    /// <summary>
    /// The same shutdown as a failed receipt check in InAppResultBand: close, delete the guest
    /// account if not logged in, then quit.
    /// </summary>
    private void VerifyError()
    {
        Close();
        if (!isLogin)
            DeleteGuest();
        QuitGame();
    }
    #endregion
    #endregion

    #region Local - Friend
    /// <summary>
    /// Overwrites the user's F file with one line per friend, the ID as UTF-8 bytes encoded in
    /// Base64; for example 12 becomes MTI=. IDs that contain m_strMyId as a substring are left out.
    /// A null array still creates an empty file, which LoadFriendList then reads as an empty list
    /// rather than null.
    /// </summary>
    public void SaveFriendList(_FRIEND_INFO[] friends)
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "F.selrarex";

        StreamWriter file = new StreamWriter(filePath);
        if (friends != null)
        {
            foreach (_FRIEND_INFO f in friends)
            {
                if (!f.m_strFriendID.Contains(m_strMyId))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(f.m_strFriendID);
                    string value = System.Convert.ToBase64String(bytes);
                    file.WriteLine(value);
                }
            }
        }
        file.Flush();
        file.Close();
        file.Dispose();
    }

    /// <summary>
    /// Returns null when the file is missing, which callers can tell apart from an empty list. Each
    /// line is Base64-decoded back to UTF-8 and NUL characters are trimmed from both ends. The
    /// user's own ID is filtered out again. A line that is not valid Base64 makes
    /// Convert.FromBase64String throw FormatException.
    /// </summary>
    public List<string> LoadFriendList()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "F.selrarex";
        if (!File.Exists(filePath))
        {
            Debug.Log(filePath + " : File is not found.");
            return null;
        }

        List<string> friendIDs = new List<string>();
        StreamReader reader = new StreamReader(filePath);
        string data = string.Empty;
        Debug.Log("-------------- Load Friend --------------");
        string friendID = string.Empty;
        while (!reader.EndOfStream)
        {
            data = reader.ReadLine();
            Debug.Log("Data : " + data);
            byte[] encodedStr = System.Convert.FromBase64String(data);
            friendID = System.Text.Encoding.UTF8.GetString(encodedStr).Trim('\0');
            if (!friendID.Contains(m_strMyId))
            {
                friendIDs.Add(friendID);
            }
        }
        Debug.Log("--------------------------------------------");
        reader.Close();
        reader.Dispose();
        return friendIDs;
    }
    /// <summary>
    /// Deletes the F file if present; a missing file is skipped without error.
    /// </summary>
    public void DeleteFriendList()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "F.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }
    public void DeleteInviteList()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "I.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }
    /// <summary>
    /// Deletes the F, I, DM, WM, E and SM files of the current user where they exist. The PF
    /// profile file and the TR rank file are not in this set.
    /// </summary>
    public void DeleteAllFile()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "F.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "I.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "DM.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "WM.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "E.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "SM.selrarex";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    public void SaveInviteList()
    {
        if (m_InviteList != null)
        {
            string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "I.selrarex";
            StreamWriter file = new StreamWriter(filePath);
            string sCount = InviteManager.m_nInviteCount.ToString();
            string sEvent = InviteManager.isInviteEvent ? "1" : "-1";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sCount);
            string value = System.Convert.ToBase64String(bytes);
            file.WriteLine(value);
            bytes = System.Text.Encoding.UTF8.GetBytes(sEvent);
            value = System.Convert.ToBase64String(bytes);
            file.WriteLine(value);
            foreach (string id in m_InviteList)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(id);
                value = System.Convert.ToBase64String(bytes);
                file.WriteLine(value);
            }
            file.Flush();
            file.Close();
            file.Dispose();
        }
    }

    /// <summary>
    /// Reads back the layout written by SaveInviteList. The first two lines go into the static
    /// fields of InviteManager, and the remaining IDs are returned. The event flag is true only
    /// when the second value parses to exactly 1. Both lines must be present and numeric, or
    /// FromBase64String or int.Parse throws. Returns null when the file is missing.
    /// </summary>
    public List<string> LoadInviteList()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "I.selrarex";
        if (!File.Exists(filePath))
        {
            Debug.Log(filePath + " : File is not found.");
            return null;
        }

        List<string> friendIDs = new List<string>();
        StreamReader reader = new StreamReader(filePath);
        string data = string.Empty;
        data = reader.ReadLine();
        byte[] encodedStr = System.Convert.FromBase64String(data);
        InviteManager.m_nInviteCount = int.Parse(System.Text.Encoding.UTF8.GetString(encodedStr));
        data = reader.ReadLine();
        encodedStr = System.Convert.FromBase64String(data);
        InviteManager.isInviteEvent = int.Parse(System.Text.Encoding.UTF8.GetString(encodedStr)) == 1;

        Debug.Log("-------------- Load Invite Friend --------------");
        while (!reader.EndOfStream)
        {
            data = reader.ReadLine();
            Debug.Log("Data : " + data);
            encodedStr = System.Convert.FromBase64String(data);
            // Unlike LoadFriendList, invite IDs are neither trimmed of NUL characters nor filtered
            // against the user's own ID.
            friendIDs.Add(System.Text.Encoding.UTF8.GetString(encodedStr));
        }
        Debug.Log("--------------------------------------------");
        reader.Close();
        reader.Dispose();
        return friendIDs;
    }

    /// <summary>
    /// A null profile writes nothing. The output of GetStringALL is written as-is, on a single
    /// line. LoadProfile decodes that line as Base64, so the output is expected to be Base64 text.
    /// </summary>
    public void SaveProfile(ProfileData _data)
    {
        if (_data == null)
            return;
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "PF.selrarex";
        StreamWriter file = new StreamWriter(filePath);
        file.WriteLine(_data.GetStringALL());
        file.Flush();
        file.Close();
        file.Dispose();
    }
    /// <summary>
    /// Reads only the first line, Base64-decodes it and turns the bytes into text with
    /// MyUtils.ConvertEncoding rather than the UTF8 decoder the other loaders use. A ProfileData is
    /// then built from that text. Returns null if the PF file is missing.
    /// </summary>
    public ProfileData LoadProfile()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "PF.selrarex";
        if (!File.Exists(filePath))
        {
            Debug.Log(filePath + " : File is not found.");
            return null;
        }

        StreamReader reader = new StreamReader(filePath);
        string data = string.Empty;
        data = reader.ReadLine();
        byte[] encodedStr = System.Convert.FromBase64String(data);
        string _value = MyUtils.ConvertEncoding(encodedStr);
        reader.Close();
        reader.Dispose();
        return new ProfileData(_value);
    }

    /// <summary>
    /// Overwrites the TR file from FriendManager: the main rank as an int, the sub rank as a short,
    /// then one line per TopRankInfo.GetString(), each Base64 of UTF-8. m_listTopRank has to be
    /// non-null here because it is enumerated directly.
    /// </summary>
    public void SaveRank()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "TR.selrarex";
        StreamWriter file = new StreamWriter(filePath);

        int nMainRank = FriendManager.Instance.m_nTotalRankMainNum;
        short nSubRank = FriendManager.Instance.m_sTotalRankSubNum;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(nMainRank.ToString());
        string value = System.Convert.ToBase64String(bytes);
        file.WriteLine(value);
        bytes = System.Text.Encoding.UTF8.GetBytes(nSubRank.ToString());
        value = System.Convert.ToBase64String(bytes);
        file.WriteLine(value);
        foreach (TopRankInfo rank in FriendManager.Instance.m_listTopRank)
        {
            bytes = System.Text.Encoding.UTF8.GetBytes(rank.GetString());
            value = System.Convert.ToBase64String(bytes);
            file.WriteLine(value);
        }
        file.Flush();
        file.Close();
        file.Dispose();
    }
    /// <summary>
    /// Restores FriendManager's rank fields and top-rank list from the TR file and returns the main
    /// rank, or -1 when the file is missing. An existing list is cleared and reused, otherwise a
    /// new one is created, so old entries never mix with loaded ones. Each remaining line becomes a
    /// new TopRankInfo filled by SetData.
    /// </summary>
    public int LoadRank()
    {
        string filePath = Application.persistentDataPath + "/" + FacebookManager.Instance._userId + "TR.selrarex";
        if (!File.Exists(filePath))
        {
            Debug.Log(filePath + " : File is not found.");
            return -1;
        }
        int rank = -1;

        string data = string.Empty;
        StreamReader reader = new StreamReader(filePath);
        data = reader.ReadLine();
        byte[] encodedStr = System.Convert.FromBase64String(data);
        FriendManager.Instance.m_nTotalRankMainNum = int.Parse(System.Text.Encoding.UTF8.GetString(encodedStr));
        data = reader.ReadLine();
        encodedStr = System.Convert.FromBase64String(data);
        FriendManager.Instance.m_sTotalRankSubNum = short.Parse(System.Text.Encoding.UTF8.GetString(encodedStr));
        rank = FriendManager.Instance.m_nTotalRankMainNum;
        if (FriendManager.Instance.m_listTopRank == null)
        {
            FriendManager.Instance.m_listTopRank = new List<TopRankInfo>();
        }
        else
        {
            FriendManager.Instance.m_listTopRank.Clear();
        }

        TopRankInfo info = null;
        while (!reader.EndOfStream)
        {
            data = reader.ReadLine();
            Debug.Log("Data : " + data);
            info = new TopRankInfo();
            encodedStr = System.Convert.FromBase64String(data);
            info.SetData(System.Text.Encoding.UTF8.GetString(encodedStr));
            FriendManager.Instance.m_listTopRank.Add(info);
            info = null;
        }
        reader.Close();
        reader.Dispose();
        return rank;
    }
    #endregion

}
