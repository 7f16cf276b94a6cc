using System;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static TestScene;

// The shop screens, each run from its button against the server, billing and ad stand-ins.
public class ShopTests
{
	/// <summary>
	/// One record id for every test; LogIn writes balances into this record and all server-side
	/// asserts read Record(UID) back.
	/// </summary>
	const string UID = "shop0001";

	// A guest logged in to the server stand-in, which holds the given balances (the scene set up first, if asked);
	// the home scene is loaded.
	static LoginManager LogIn(GameServer server, int ruby, uint gold, Action<LoginManager> setUp = null)
	{
		// Written before GuestLogin so the login sees them; Ruby is an int and Gold a uint, hence
		// the u suffixes in the server-side asserts.
		server.Record(UID).Ruby = ruby;
		server.Record(UID).Gold = gold;
		// The LoginManager is returned so a test can look for popups under its m_objCenter, as the
		// billing test does.
		return TestScene.GuestLogin(server, UID, setUp);
	}

	// The home scene's CashManager with its balance labels, and the cash shop window as a prefab.
	static CashManager MakeCash()
	{
		// The three labels are what the asserts compare with the static balances after each
		// purchase.
		CashManager cash = Make<CashManager>("CashManager");
		cash.m_uiDiamondLabel = Make<UILabel>("Diamond");
		cash.m_uiCoinLabel = Make<UILabel>("Coin");
		cash.m_uiEnchantLabel = Make<UILabel>("Enchant");
		// Answer searches this root for the open MyPopupDialog, and Shop searches it for the open
		// CashPopup.
		cash.m_objPopupRoot = new GameObject("PopupRoot");
		GameObject root = new GameObject("CashPopup");
		// Kept inactive, so the components added below are not awakened until an instance is
		// activated.
		root.SetActive(false);
		CashPopup pop = root.AddComponent<CashPopup>();
		// The window root is the popup's own object; after CloseButton the tests expect the
		// CashPopup itself to be gone.
		pop.m_objRootWindow = root;
		pop.m_uiDragPanel = Make<UIPanel>("Panel", root);
		pop.uiPackageButton = new GameObject("Package");
		pop.uiPackageButton.transform.parent = root.transform;
		pop.ui20RubyButton = new GameObject("Ruby20");
		pop.ui20RubyButton.transform.parent = root.transform;
		// The no-ad item is a DiaButton flagged by m_bNoADItemType, with its own UIButton instead
		// of a price label.
		DiaButton noAD = Make<DiaButton>("NoAD", root);
		noAD.m_bNoADItemType = true;
		noAD.buttonNoAD = noAD.gameObject.AddComponent<UIButton>();
		pop.uiNoADButton = noAD.gameObject;
		// Four free-card buttons numbered 5 to 8; the number is the ad slot, and the number minus
		// one is the card type, so slot 5 credits card index 4 in the card test.
		pop.uiCardButton5 = FreeCard(root, 5);
		pop.uiCardButton6 = FreeCard(root, 6);
		pop.uiCardButton7 = FreeCard(root, 7);
		pop.uiCardButton8 = FreeCard(root, 8);
		// The shop window reaches the manager only as this prefab; the window a test inspects is
		// whatever Shop finds under m_objPopupRoot.
		cash.m_CashPopupPrefab = FrameLoop.Prefab(root);
		return cash;
	}

	/// <summary>
	/// For n = 6 the card type is (eCardType)5, which the lottery test checks as server Cards[5];
	/// m_objCashShop points back at the window the card sits in.
	/// </summary>
	static GameObject FreeCard(GameObject shop, int n)
	{
		CardButton card = Make<CardButton>("FreeCard" + n, shop);
		card.m_nFreeAD = n;
		// Slot 5 maps to type 4 and slot 8 to type 7.
		card.m_eType = (CardButton.eCardType)(n - 1);
		card.m_objCashShop = shop;
		card.buttonFree = card.gameObject.AddComponent<UIButton>();
		card.freeImage = Make<UISprite>("Free", card.gameObject);
		card.cardImage = Make<UISprite>("Card", card.gameObject);
		card.checktimeLabel = Make<UILabel>("Time", card.gameObject);
		return card.gameObject;
	}

	static CashPopup Shop(CashManager cash)
	{
		// GetComponentInChildren skips inactive objects by default, so this yields null once the
		// shop is closed or destroyed.
		return cash.m_objPopupRoot.GetComponentInChildren<CashPopup>();
	}

	// Checks the open popup's text and presses OK or Cancel on it.
	static void Answer(GameObject root, string code, bool ok, params string[] values)
	{
		// The first dialog under root is taken; the test fails here if none is open.
		MyPopupDialog pop = root.GetComponentInChildren<MyPopupDialog>();
		Assert.NotNull(pop);
		// The expected text is the localized code + "_TEXT" template filled with values in order,
		// for example PURCHASE_COIN with "5" and "1000" for a 5-ruby, 1000-gold pack.
		Assert.Equal(string.Format(Localization.instance.Get(code + "_TEXT"), values), pop.m_uiText.text);
		Assert.True(UICamera.Click(ok ? pop.m_objOK : pop.m_objCancel));
		// One frame is stepped so the answer takes effect before the caller's next check.
		FrameLoop.Step();
	}

	static void WithServer(Action<GameServer> run)
	{
		// Reset comes before Start so the server begins on a fresh frame loop.
		FrameLoop.Reset();
		GameServer server = GameServer.Start(0);
		try
		{
			run(server);
			// Exceptions caught during frames are checked here, only after run returns normally.
			Assert.Empty(FrameLoop.Exceptions);
		}
		finally
		{
			// Stop runs on success or failure, so a failed assertion does not leave this server
			// running.
			server.Stop();
		}
	}

	[Fact]
	public void EachShopTabOpensTheOneCashShopOnItsPanel()
	{
		// No server is needed just to open the window, so the frame loop is reset here directly.
		FrameLoop.Reset();
		CashManager cash = MakeCash();
		// Each tab type is paired with the panel x it should move to; Coin and Card share -1560.
		var tabs = new[] {
			(CashShopButton.eShopType.Coin, -1560f), (CashShopButton.eShopType.Ticket, 0f), (CashShopButton.eShopType.Diamond, -2600f),
			(CashShopButton.eShopType.Enchant, -780f), (CashShopButton.eShopType.Card, -1560f) };
		CashPopup first = null;
		foreach (var (type, x) in tabs)
		{
			CashShopButton tab = Make<CashShopButton>("Tab" + type);
			tab.m_eType = type;
			Assert.True(UICamera.Click(tab.gameObject));
			FrameLoop.Step();
			CashPopup shop = Shop(cash);
			// The first click opens the shop; every later tab must reuse that same window.
			first = first ?? shop;
			Assert.Same(first, shop);
			Assert.Equal(x, shop.m_uiDragPanel.transform.localPosition.x);
			// The clip range moves opposite the panel: for x = -2600 the clip centre is at 2600.
			Assert.Equal(-x, shop.m_uiDragPanel.clipRange.x);
		}
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void GoldForRubiesIsCreditedWhenTheServerAgrees_TooFewRubiesBuyNothing()
	{
		WithServer(server =>
		{
			// 7 rubies and 100 gold, against a pack costing 5 rubies for 1000 gold.
			LogIn(server, 7, 100);
			CashManager cash = MakeCash();
			CoinButton coin = Make<CoinButton>("Coin");
			coin.m_nPrice = 5;
			coin.m_nCoins = 1000;

			UICamera.Click(coin.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_COIN", true, "5", "1000");
			// The purchase completes over frames: gold becomes 100 + 1000 = 1100 and rubies 7 - 5
			// = 2, on the labels and on the server.
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameCoin == 1100));
			Assert.Equal((2, "2", "1100"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text, cash.m_uiCoinLabel.text));
			Assert.Equal((2, 1100u), (server.Record(UID).Ruby, server.Record(UID).Gold));

			// 2 rubies left: the shortfall is told and nothing is bought.
			UICamera.Click(coin.gameObject);
			// With 2 rubies against a price of 5, the shortfall notice appears instead of the
			// purchase prompt, and OK only dismisses it.
			Answer(cash.m_objPopupRoot, "NOT_ENOUGH_DIAMOND", true);
			FrameLoop.Run(30);
			Assert.Equal((2, 1100), (CashManager.GameDiamond, CashManager.GameCoin));
			Assert.Equal((2, 1100u), (server.Record(UID).Ruby, server.Record(UID).Gold));
			// The static purchase flag must be clear after a refused purchase too.
			Assert.False(CashPopup.isPurchasing);
		});
	}

	[Fact]
	public void GoldNearTheLimitFillsUpToTheLimit_ThenTheLimitIsTold()
	{
		WithServer(server =>
		{
			// Gold starts 647 below int.MaxValue (2147483647 - 2147483000 = 647), so a 1000-gold
			// pack would overflow the client's int GameCoin.
			LogIn(server, 10, 2147483000);
			CashManager cash = MakeCash();
			CoinButton coin = Make<CoinButton>("Coin");
			coin.m_nPrice = 5;
			coin.m_nCoins = 1000;
			UICamera.Click(coin.gameObject);
			// The limit notice names the 647 that still fit; Cancel buys nothing, and the second
			// click's OK goes through.
			Answer(cash.m_objPopupRoot, "LIMIT_COUNT", false, "647");
			UICamera.Click(coin.gameObject);
			Answer(cash.m_objPopupRoot, "LIMIT_COUNT", true, "647");
			// Rubies fall 10 - 5 = 5 while gold stops exactly at int.MaxValue, on the server and
			// the client.
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameDiamond == 5));
			Assert.Equal(((uint)int.MaxValue, int.MaxValue), (server.Record(UID).Gold, CashManager.GameCoin));
			UICamera.Click(coin.gameObject);
			// With no room left, a third click shows MAX_COUNT instead of LIMIT_COUNT.
			Answer(cash.m_objPopupRoot, "MAX_COUNT", true);
			Assert.False(CashPopup.isPurchasing);
		});
	}

	[Fact]
	public void EnchantStonesForRubiesAndForGold()
	{
		WithServer(server =>
		{
			// Set before LogIn, since LogIn writes only Ruby and Gold.
			server.Record(UID).Enchant = 25;
			LogIn(server, 10, 1000);
			CashManager cash = MakeCash();
			EnchantPurchase byRuby = Make<EnchantPurchase>("ByRuby");
			byRuby.m_ePayType = EnchantPurchase.ePayType.Ruby;
			byRuby.m_nPrice = 4;
			byRuby.m_nEnchants = 10;
			// byGold keeps the default pay type, which this test expects to spend gold.
			EnchantPurchase byGold = Make<EnchantPurchase>("ByGold");
			byGold.m_nPrice = 300;
			byGold.m_nEnchants = 5;

			UICamera.Click(byRuby.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_ENCHANT", true, "4", "10");
			// 25 + 10 = 35 stones and 10 - 4 = 6 rubies.
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameEnchant == 35));
			Assert.Equal((6, "6", "35"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text, cash.m_uiEnchantLabel.text));
			Assert.Equal((6, 35), (server.Record(UID).Ruby, server.Record(UID).Enchant));

			UICamera.Click(byGold.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_ENCHANT", true, "300", "5");
			// 35 + 5 = 40 stones and 1000 - 300 = 700 gold, while rubies stay at 6.
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameEnchant == 40));
			Assert.Equal((700, "700", 6), (CashManager.GameCoin, cash.m_uiCoinLabel.text, CashManager.GameDiamond));
			Assert.Equal((700u, 40), (server.Record(UID).Gold, server.Record(UID).Enchant));
		});
	}

	[Fact]
	public void CardsForRubiesAtTheServersPrice_AndAFreeCardAfterARewardedAdStartsTheCooldown()
	{
		WithServer(server =>
		{
			// The price comes from server settings, not from the button; after one frame the label
			// must show 7.
			server.Settings.CardPrices[1] = 7;
			server.Record(UID).Cards[1] = 2;
			LogIn(server, 20, 0);
			CashManager cash = MakeCash();
			CardButton card = Make<CardButton>("BodyCard");
			card.m_eType = CardButton.eCardType.Body;
			card.m_strName = "CARD_BODY";
			card.priceLabel = Make<UILabel>("Price", card.gameObject);
			FrameLoop.Step();
			Assert.Equal("7", card.priceLabel.text);

			UICamera.Click(card.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD", true, "7", "CARD_BODY", "1");
			// 2 owned + 1 = 3 once the server answers, and only then is the success popup
			// answered.
			Assert.True(FrameLoop.RunUntil(() => cash.GetCardCount(1) == 3));
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD_OK", true, "CARD_BODY", "1");
			// 20 - 7 = 13 rubies on the client and the label.
			Assert.Equal((13, "13"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text));
			Assert.Equal((13, (ushort)3), (server.Record(UID).Ruby, server.Record(UID).Cards[1]));
			Assert.False(CashPopup.isPurchasing);

			// A free card: an unfinished ad gives nothing; a finished one gives the card for no rubies,
			// and the cooldown starts anew even though an old "checkTime" was left behind.
			PlayerPrefs.SetString("checkTime", DateTime.Now.AddHours(-4).ToString());
			// -1560 is the panel x the Card tab uses in the first test.
			cash.ShowCardShop(-1560f);
			FrameLoop.Run(5);
			CardButton free = Shop(cash).uiCardButton5.GetComponent<CardButton>();
			Advertisement.TestAdReady = true;
			Advertisement.TestAdResult = ShowResult.Skipped;
			UICamera.Click(free.gameObject);
			FrameLoop.Run(30);
			Assert.Equal(0, cash.GetCardCount(4));
			Assert.False(CashPopup.isPurchasing);

			Advertisement.TestAdResult = ShowResult.Finished;
			UICamera.Click(free.gameObject);
			Assert.True(FrameLoop.RunUntil(() => cash.GetCardCount(4) == 1));
			// The card name is empty in the success text, since this free-card button has no
			// m_strName.
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD_OK", true, string.Empty, "1");
			// Frames run so the cooldown label has time to refresh.
			FrameLoop.Run(90);
			// The free card costs no rubies: the balance stays at 13.
			Assert.Equal((13, (ushort)1), (server.Record(UID).Ruby, server.Record(UID).Cards[4]));
			Assert.False(free.buttonFree.isEnabled);
			Assert.True(Shop(cash).uiCardButton6.GetComponent<CardButton>().buttonFree.isEnabled);
			// The cooldown counts three hours from the finished ad, not from the checkTime left
			// four hours back; the pattern allows ten seconds of elapsed frames.
			Assert.Matches("^(02:59:5[0-9]|03:00:00)$", free.checktimeLabel.text);
			// Only slot 5 is marked used, so slot 6 stays enabled.
			Assert.Equal("1", PlayerPrefs.GetString("CardAdOn5"));
		});
	}

	[Fact]
	public void RubyPacksGoThroughBilling_UnpaidGivesNothing_APaidPackIsCheckedAndCredited()
	{
		WithServer(server =>
		{
			GoogleIAB.SkuPrices["ruby_100"] = "$1.99";
			// The store lists the pack; the game's billing key is the store's, for the paid purchase below.
			LoginManager login = LogIn(server, 3, 0, m =>
			{
				m.m_InAppList.Add(new InAppInfo { _ItemCode = eItemCode.InApp_Ruby_02, _ItemValue = 100, _InAppValue = 1, _FBSKU = "ruby_100" });
				// With the store's own public key, the paid purchase below gets through the
				// billing check.
				m.m_strFBIABkey = GoogleIAB.StorePublicKey;
			});
			CashManager cash = MakeCash();
			DiaButton pack = Make<DiaButton>("Ruby100");
			pack._Code = eItemCode.InApp_Ruby_02;
			pack.m_uiPriceLabel = Make<UILabel>("Price", pack.gameObject);
			FrameLoop.Step();
			Assert.Equal("$1.99", pack.m_uiPriceLabel.text);

			UICamera.Click(pack.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_DIA", true, "100", "$1.99");
			// The failure popup opens under the login manager's m_objCenter, not under the cash
			// popup root.
			Assert.True(FrameLoop.RunUntil(() => login.m_objCenter.GetComponentInChildren<MyPopupDialog>() != null));
			// Exactly one purchase request, for the pack's SKU.
			Assert.Equal(new[] { "ruby_100" }, GoogleIAB.PurchaseRequests);
			Answer(login.m_objCenter, "INAPP_FAILED", true);
			FrameLoop.Run(30);
			// An unpaid purchase leaves 3 rubies on both sides.
			Assert.Equal((3, 3), (CashManager.GameDiamond, server.Record(UID).Ruby));

			GoogleIAB.TestSetNextPurchaseSucceeds();
			UICamera.Click(pack.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_DIA", true, "100", "$1.99");
			// The server record reaching 203 rubies from 3 marks the paid pack as credited.
			Assert.True(FrameLoop.RunUntil(() => server.Record(UID).Ruby == 203));
			FrameLoop.Run(30);
			Answer(cash.m_objPopupRoot, "INAPP_EVENT", true);
			Assert.Equal((203, "203"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text));
			// Exactly one purchase is consumed.
			Assert.Single(GoogleIAB.Consumed);
			// No failure popup is left under the login centre after the paid purchase.
			Assert.Null(login.m_objCenter.GetComponentInChildren<MyPopupDialog>());
		});
	}

	static MyItemShopInfo Slot(int id)
	{
		GameObject go = new GameObject("Slot" + id);
		// Built inactive so every field is set before the slot wakes; activating it last lets the
		// slot read its item, and the asserts check it right after.
		go.SetActive(false);
		MyItemShopInfo slot = go.AddComponent<MyItemShopInfo>();
		slot._ID = id;
		slot.ItemIcon = Make<UISprite>("Icon", go);
		slot.CountLabel = Make<UILabel>("Count", go);
		slot.PriceLabel = Make<UILabel>("Price", go);
		slot.m_objPurchase = Make<UIButton>("Buy", go);
		slot.m_objPurchaseAD = Make<UIButton>("BuyAD", go);
		slot.m_objUse = Make<UIButton>("Use", go);
		slot.m_objEquiped = Make<UIButton>("Equipped", go);
		go.SetActive(true);
		return slot;
	}

	[Fact]
	public void ItemShopSlotsShowTheirState_BuyUseReplaceAndBuyAfterARewardedAd()
	{
		WithServer(server =>
		{
			LogIn(server, 0, 1000);
			MakeCash();
			ItemManager items = Make<ItemManager>("ItemManager");
			// Indexed by slot id: item 1 costs 200, items 2 and 3 are special skills capped at 2
			// (_MaxValue), and item 3 already owns one.
			items.items = new[] {
				new EffectItem { _type = 0, _price = 100 },
				new EffectItem { _type = (eItemType)1, _price = 200 },
				new EffectItem { _type = eItemType.SpecialSkill, _price = 300, _MaxValue = 2 },
				new EffectItem { _type = eItemType.SpecialSkill, _price = 300, _MaxValue = 2, _value = 1 } };
			MyItemShopInfo boost = Slot(1), skill = Slot(2);
			Slot(3);
			// An unowned item shows its price and both buy buttons, hides Use, and dims its icon
			// (red below 0.5).
			Assert.Equal(("200", true, true, false), (boost.PriceLabel.text, boost.m_objPurchase.gameObject.activeSelf, boost.m_objPurchaseAD.gameObject.activeSelf, boost.m_objUse.gameObject.activeSelf));
			Assert.True(boost.ItemIcon.color.r < 0.5f);
			// Slot 0's purchase button is expected to stay hidden.
			Assert.False(Slot(0).m_objPurchase.gameObject.activeSelf);

			// The client updates at once (1000 - 200 = 800 gold, count 1); the server catches up
			// over frames.
			boost.PurchaseItem();
			Assert.Equal((800, 1, "1"), (CashManager.GameCoin, items.items[1].value, boost.CountLabel.text));
			Assert.Equal((false, true, 1f), (boost.m_objPurchase.gameObject.activeSelf, boost.m_objUse.gameObject.activeSelf, boost.ItemIcon.color.r));
			Assert.True(FrameLoop.RunUntil(() => server.Record(UID).Items[1] == 1));
			Assert.Equal(800u, server.Record(UID).Gold);

			// Using selects the item: Use hides, Equipped shows, and the count label is hidden.
			boost.UseItem();
			Assert.True(items.SelectedCheck(1));
			Assert.Equal((false, true, false), (boost.m_objUse.gameObject.activeSelf, boost.m_objEquiped.gameObject.activeSelf, boost.CountLabel.gameObject.activeSelf));
			// Shown again with three (one is the equipped one): two are counted.
			items.items[1].value = 3;
			boost.gameObject.SetActive(false);
			boost.gameObject.SetActive(true);
			Assert.Equal(("2", true), (boost.CountLabel.text, boost.CountLabel.gameObject.activeSelf));

			// The special skill's slot (AdMob reward): a skipped ad gives nothing, a finished one gives one.
			Advertisement.TestAdReady = true;
			Advertisement.TestAdResult = ShowResult.Skipped;
			// A skipped ad adds nothing; a finished one adds one without spending gold.
			skill.PurchaseItemWithAD();
			Assert.Equal(0, items.items[2].value);
			Advertisement.TestAdResult = ShowResult.Finished;
			skill.PurchaseItemWithAD();
			Assert.Equal((1, "1", true), (items.items[2].value, skill.CountLabel.text, skill.m_objPurchase.isEnabled));
			// The second skill reaches _MaxValue 2, costs 800 - 300 = 500 gold, and disables both
			// buy buttons.
			skill.PurchaseItem();
			Assert.Equal((2, 500), (items.items[2].value, CashManager.GameCoin));
			Assert.False(skill.m_objPurchase.isEnabled || skill.m_objPurchaseAD.isEnabled);
			Assert.True(FrameLoop.RunUntil(() => server.Record(UID).Items[2] == 2));

			// One special skill is chosen for the game (the one owned first); Replace swaps it.
			Assert.True(items.SelectedCheck(3) && !items.SelectedCheck(2));
			// ReplaceItem moves the selection from item 3 to item 2.
			skill.ReplaceItem();
			Assert.True(items.SelectedCheck(2) && !items.SelectedCheck(3));
		});
	}

	[Fact]
	public void LotteryButtonShowsThePriceThenTheCount_AndBuysACardBehindTheMenusCover()
	{
		WithServer(server =>
		{
			// The body card costs 9 rubies, so the lottery button shows 9 until one is owned.
			server.Settings.CardPrices[1] = 9;
			LogIn(server, 20, 0);
			CashManager cash = MakeCash();
			myLotteryMenu menu = Make<myLotteryMenu>("LotteryMenu");
			menu.m_objPopupCover = new GameObject("Cover");
			menu.m_objPopupCover.SetActive(false);
			GameObject go = new GameObject("BodyLottery");
			go.SetActive(false);
			go.transform.parent = menu.transform;
			MyLotteryButton button = go.AddComponent<MyLotteryButton>();
			button.eType = MyLotteryButton.eCardType.BodyCard;
			button.m_strCardName = "CARD_BODY";
			button.uiCountLabel = Make<UILabel>("Count", go);
			button.uiSprite = Make<UISprite>("Sprite", go);
			button.uiButtonLabel = Make<UILabel>("Text", go);
			button.NormalSprite = "btn_draw";
			button.ButtonSprite = "btn_buy";
			button.uiPurchaseButton = Make<UIButton>("Buy", go);
			button.uiLotteryButton = Make<UIButton>("Draw", go);
			go.SetActive(true);
			FrameLoop.Step();
			// With none owned, the button offers to buy: the price sits in the count label, the
			// buy sprite shows, and only Purchase is enabled.
			Assert.Equal(("9", "btn_buy", true, false), (button.uiCountLabel.text, button.uiSprite.spriteName, button.uiPurchaseButton.isEnabled, button.uiLotteryButton.isEnabled));

			UICamera.Click(go);
			// The menu's cover is up while the confirmation popup shows, and answering takes it
			// down.
			Assert.True(menu.m_objPopupCover.activeSelf);
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD", true, "9", "CARD_BODY", "1");
			Assert.False(menu.m_objPopupCover.activeSelf);
			Assert.True(FrameLoop.RunUntil(() => cash.GetCardCount(1) == 1));
			// 20 - 9 = 11 rubies; with one card owned the button flips to draw, showing the count
			// and the draw sprite.
			Assert.Equal(("1", "btn_draw", false, true), (button.uiCountLabel.text, button.uiSprite.spriteName, button.uiPurchaseButton.isEnabled, button.uiLotteryButton.isEnabled));
			Assert.Equal((11, 11, (ushort)1), (CashManager.GameDiamond, server.Record(UID).Ruby, server.Record(UID).Cards[1]));
		});
	}

	[Fact]
	public void LotteryMenusFreeCardCoolsDownAfterItsAd_AndStaysGreyInTheMenuOpenedAgain()
	{
		WithServer(server =>
		{
			LogIn(server, 0, 0);
			MakeCash();
			GameObject prefab = new GameObject("LotteryMenu");
			prefab.SetActive(false);
			myLotteryMenu menu = prefab.AddComponent<myLotteryMenu>();
			MyLotteryButton draw = Make<MyLotteryButton>("Draw", prefab);
			// Slot 6 is card type 5, which the server record checks below.
			CardButton free = FreeCard(prefab, 6).GetComponent<CardButton>();
			free.m_bShop = true;
			free.m_objMyLotteryMenu = prefab;
			free.m_objPurchseButton = draw.gameObject;
			menu.m_FreeCards = new[] { free };
			FrameLoop.Prefab(prefab);

			// Each opening is a fresh instance of the registered prefab.
			GameObject open = NGUITools.AddChild(null, prefab);
			open.SetActive(true);
			FrameLoop.Step();
			CardButton card = open.GetComponentInChildren<CardButton>();
			Advertisement.TestAdReady = true;
			Advertisement.TestAdResult = ShowResult.Finished;
			UICamera.Click(card.gameObject);
			Assert.True(FrameLoop.RunUntil(() => CashManager.BodyCardA == 1));
			FrameLoop.Run(90);
			Assert.False(card.buttonFree.isEnabled);
			// The cooldown starts at three hours after the finished ad.
			Assert.Matches("^(02:59:5[0-9]|03:00:00)$", card.checktimeLabel.text);
			Assert.Equal((ushort)1, server.Record(UID).Cards[5]);

			// The menu is destroyed and reopened from the same prefab, so the grey button and
			// timer must come from stored state.
			UnityEngine.Object.Destroy(open);
			FrameLoop.Step();
			open = NGUITools.AddChild(null, prefab);
			open.SetActive(true);
			FrameLoop.Run(45);
			card = open.GetComponentInChildren<CardButton>();
			Assert.False(card.buttonFree.isEnabled);
			// Forty-five frames have passed, so the pattern accepts any second within the last
			// minute.
			Assert.Matches("^(02:59:[0-5][0-9]|03:00:00)$", card.checktimeLabel.text);
		});
	}

	[Fact]
	public void FirstGameLotteriesSkipEveryEquippedSlot_OpenInTurn_AndTheListClosesAfterTheLast()
	{
		WithServer(server =>
		{
			// The day's first login; the server holds a body and an option part, which the parts table has.
			server.Record(UID).Inven = new[] { "1", "", "1", "" };
			DataManager data = Make<DataManager>("DataManager");
			// Five categories, each holding item code 1, in the parts table and an empty inventory
			// category for each.
			for (int i = 0; i < 5; i++)
			{
				data.AllEquipments.Add(new BaseEquipCategory { Equipments = { new BaseEquipment { _ITEMCODE = 1 } } });
				data.MyEquipInventory.Add(new BaseEquipCategory());
			}
			LogIn(server, 0, 0);
			Make<StartManager>("StartManager");
			GameObject go = new GameObject("LotteryList");
			go.SetActive(false);
			MyLotteryList list = go.AddComponent<MyLotteryList>();
			list.m_bFirstGame = true;
			list.m_Parent = new GameObject("Parent");
			// Three lottery prefabs, of which only Lottery1 is expected to open.
			list.m_Lottery = new MyLottery[3];
			for (int i = 0; i < 3; i++)
			{
				list.m_Lottery[i] = Make<MyLottery>("Lottery" + i);
				FrameLoop.Prefab(list.m_Lottery[i].gameObject);
			}
			go.SetActive(true);
			FrameLoop.Step();
			// Only one lottery is placed under the parent.
			Assert.Equal(1, list.m_Parent.transform.childCount);
			GameObject lottery = list.m_Parent.transform.GetChild(0).gameObject;
			Assert.Equal("Lottery1", lottery.name.Replace("(Clone)", ""));

			UICamera.Click(lottery);
			FrameLoop.Step();
			// Clicking the lottery removes it from the parent.
			Assert.Equal(0, list.m_Parent.transform.childCount);
			// The list is then destroyed; Unity's == null sees the destroyed object.
			Assert.True(list == null);
		});
	}

	[Fact]
	public void CashShopReadsTheAdKeys_ClosesByButtonOrEscapeUnlessBuying_AndShowsPackagesOnlyWhenLoggedIn()
	{
		WithServer(server =>
		{
			// A free card taken an hour ago is still cooling down when the shop opens.
			PlayerPrefs.SetString("CardAdOn6", "1");
			// Taken an hour ago, the card on slot 6 still has two hours to wait, while slot 5,
			// never marked, stays enabled.
			PlayerPrefs.SetString("checkTime", DateTime.Now.AddHours(-1).ToString());
			CashManager cash = MakeCash();
			cash.ShowEnchantShop(-780f);
			FrameLoop.Run(45);
			CashPopup shop = Shop(cash);
			CardButton card6 = shop.uiCardButton6.GetComponent<CardButton>();
			Assert.False(card6.buttonFree.isEnabled);
			Assert.True(shop.uiCardButton5.GetComponent<CardButton>().buttonFree.isEnabled);
			Assert.Matches("^(01:59:5[0-9]|02:00:00)$", card6.checktimeLabel.text);
			// No login yet, so the package button stays hidden.
			Assert.False(shop.uiPackageButton.activeSelf);
			// The open shop marks the Android back key inactive, and closing it restores the key.
			Assert.True(MyAndroidBackKey.isInactive);
			shop.CloseButton();
			FrameLoop.Step();
			Assert.True(shop == null);
			Assert.False(MyAndroidBackKey.isInactive);

			// Logged in with a MainMenu present, a newly opened shop shows the package button.
			LogIn(server, 10, 0);
			cash = MakeCash();
			Make<MainMenu>("MainMenu");
			cash.ShowEnchantShop(-780f);
			FrameLoop.Step();
			shop = Shop(cash);
			Assert.True(shop.uiPackageButton.activeSelf);

			// Escape does nothing while a purchase popup is up; after Cancel it closes the shop.
			EnchantPurchase byRuby = Make<EnchantPurchase>("ByRuby");
			byRuby.m_ePayType = EnchantPurchase.ePayType.Ruby;
			UICamera.Click(byRuby.gameObject);
			Input.PressKey(KeyCode.Escape);
			FrameLoop.Run(2);
			Assert.True(shop != null);
			// byRuby's price and count are not set here, yet the prompt is expected to read 5 and
			// 1.
			Answer(cash.m_objPopupRoot, "PURCHASE_ENCHANT", false, "5", "1");
			Input.PressKey(KeyCode.Escape);
			FrameLoop.Run(2);
			// Once the prompt is cancelled, Escape closes the shop.
			Assert.True(shop == null);
		});
	}
}
