using System;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The shop screens, each run from its button against the server, billing and ad stand-ins.
public class ShopTests
{
	const string UID = "shop0001";

	static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A guest logged in to the server stand-in, which holds the given balances (the store lists the packs);
	// the home scene is loaded.
	static LoginManager LogIn(GameServer server, int ruby, uint gold, params InAppInfo[] packs)
	{
		PlayerPrefs.SetString("MyUID", UID);
		server.Record(UID).Ruby = ruby;
		server.Record(UID).Gold = gold;
		GameObject go = new GameObject("LoginManager");
		LoginManager login = go.AddComponent<LoginManager>();
		login.m_strServerHost = "127.0.0.1";
		login.m_nServerPort = server.Port;
		login.m_objCenter = new GameObject("Center");
		login.m_objLoading = new GameObject("Loading");
		login.nativePlugins = go.AddComponent<VoxelBusters.NativePlugins.NativePlugins>();
		login.googleAnalytics = go.AddComponent<GoogleAnalytics>();
		login.m_strFBIABkey = GoogleIAB.StorePublicKey;
		login.m_InAppList.AddRange(packs);
		new GameObject("FacebookManager").AddComponent<FacebookManager>();
		login.GuestLogin();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_home"));
		return login;
	}

	// The home scene's CashManager with its balance labels, and the cash shop window as a prefab.
	static CashManager MakeCash()
	{
		CashManager cash = Add<CashManager>("CashManager");
		cash.m_uiDiamondLabel = Add<UILabel>("Diamond");
		cash.m_uiCoinLabel = Add<UILabel>("Coin");
		cash.m_uiEnchantLabel = Add<UILabel>("Enchant");
		cash.m_objPopupRoot = new GameObject("PopupRoot");
		GameObject root = new GameObject("CashPopup");
		root.SetActive(false);
		CashPopup pop = root.AddComponent<CashPopup>();
		pop.m_objRootWindow = root;
		pop.m_uiDragPanel = Add<UIPanel>("Panel", root);
		pop.uiPackageButton = new GameObject("Package");
		pop.uiPackageButton.transform.parent = root.transform;
		pop.ui20RubyButton = new GameObject("Ruby20");
		pop.ui20RubyButton.transform.parent = root.transform;
		DiaButton noAD = Add<DiaButton>("NoAD", root);
		noAD.m_bNoADItemType = true;
		noAD.buttonNoAD = noAD.gameObject.AddComponent<UIButton>();
		pop.uiNoADButton = noAD.gameObject;
		pop.uiCardButton5 = FreeCard(root, 5);
		pop.uiCardButton6 = FreeCard(root, 6);
		pop.uiCardButton7 = FreeCard(root, 7);
		pop.uiCardButton8 = FreeCard(root, 8);
		cash.m_CashPopupPrefab = FrameLoop.Prefab(root);
		return cash;
	}

	static GameObject FreeCard(GameObject shop, int n)
	{
		CardButton card = Add<CardButton>("FreeCard" + n, shop);
		card.m_nFreeAD = n;
		card.m_eType = (CardButton.eCardType)(n - 1);
		card.m_objCashShop = shop;
		card.buttonFree = card.gameObject.AddComponent<UIButton>();
		card.freeImage = Add<UISprite>("Free", card.gameObject);
		card.cardImage = Add<UISprite>("Card", card.gameObject);
		card.checktimeLabel = Add<UILabel>("Time", card.gameObject);
		return card.gameObject;
	}

	static CashPopup Shop(CashManager cash)
	{
		return cash.m_objPopupRoot.GetComponentInChildren<CashPopup>();
	}

	// Checks the open popup's text and presses OK or Cancel on it.
	static void Answer(GameObject root, string code, bool ok, params string[] values)
	{
		MyPopupDialog pop = root.GetComponentInChildren<MyPopupDialog>();
		Assert.NotNull(pop);
		Assert.Equal(string.Format(Localization.instance.Get(code + "_TEXT"), values), pop.m_uiText.text);
		Assert.True(UICamera.Click(ok ? pop.m_objOK : pop.m_objCancel));
		FrameLoop.Step();
	}

	static void WithServer(Action<GameServer> run)
	{
		FrameLoop.Reset();
		// Card counts are static: other tests' cards outlive FrameLoop.Reset.
		CashManager.BodyCard = CashManager.RandomCardA = 0;
		GameServer server = GameServer.Start(0);
		try
		{
			run(server);
			Assert.Empty(FrameLoop.Exceptions);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void EachShopTabOpensTheOneCashShopOnItsPanel()
	{
		FrameLoop.Reset();
		CashManager cash = MakeCash();
		var tabs = new[] {
			(CashShopButton.eShopType.Coin, -1560f), (CashShopButton.eShopType.Ticket, 0f), (CashShopButton.eShopType.Diamond, -2600f),
			(CashShopButton.eShopType.Enchant, -780f), (CashShopButton.eShopType.Card, -1560f) };
		CashPopup first = null;
		foreach (var (type, x) in tabs)
		{
			CashShopButton tab = Add<CashShopButton>("Tab" + type);
			tab.m_eType = type;
			Assert.True(UICamera.Click(tab.gameObject));
			FrameLoop.Step();
			CashPopup shop = Shop(cash);
			first = first ?? shop;
			Assert.Same(first, shop);
			Assert.Equal(x, shop.m_uiDragPanel.transform.localPosition.x);
			Assert.Equal(-x, shop.m_uiDragPanel.clipRange.x);
		}
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void GoldForRubiesIsCreditedWhenTheServerAgrees_TooFewRubiesBuyNothing()
	{
		WithServer(server =>
		{
			LogIn(server, 12, 100);
			CashManager cash = MakeCash();
			CoinButton coin = Add<CoinButton>("Coin");
			coin.m_nPrice = 5;
			coin.m_nCoins = 1000;

			UICamera.Click(coin.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_COIN", true, "5", "1000");
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameCoin == 1100));
			Assert.Equal((7, "7", "1100"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text, cash.m_uiCoinLabel.text));
			Assert.Equal((7, 1100u), (server.Record(UID).Ruby, server.Record(UID).Gold));

			UICamera.Click(coin.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_COIN", true, "5", "1000");
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameCoin == 2100));

			// 2 rubies left: the shortfall is told and nothing is bought.
			UICamera.Click(coin.gameObject);
			Answer(cash.m_objPopupRoot, "NOT_ENOUGH_DIAMOND", true);
			FrameLoop.Run(30);
			Assert.Equal((2, 2100), (CashManager.GameDiamond, CashManager.GameCoin));
			Assert.Equal((2, 2100u), (server.Record(UID).Ruby, server.Record(UID).Gold));
			Assert.False(CashPopup.isPurchasing);
		});
	}

	[Fact]
	public void EnchantStonesForRubiesAndForGold()
	{
		WithServer(server =>
		{
			LogIn(server, 10, 1000);
			CashManager cash = MakeCash();
			int enchant = CashManager.GameEnchant;
			EnchantPurchase byRuby = Add<EnchantPurchase>("ByRuby");
			byRuby.m_ePayType = EnchantPurchase.ePayType.Ruby;
			byRuby.m_nPrice = 4;
			byRuby.m_nEnchants = 10;
			EnchantPurchase byGold = Add<EnchantPurchase>("ByGold");
			byGold.m_nPrice = 300;
			byGold.m_nEnchants = 5;

			UICamera.Click(byRuby.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_ENCHANT", true, "4", "10");
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameEnchant == enchant + 10));
			Assert.Equal((6, "6", (enchant + 10).ToString()), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text, cash.m_uiEnchantLabel.text));
			Assert.Equal((6, enchant + 10), (server.Record(UID).Ruby, server.Record(UID).Enchant));

			UICamera.Click(byGold.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_ENCHANT", true, "300", "5");
			Assert.True(FrameLoop.RunUntil(() => CashManager.GameEnchant == enchant + 15));
			Assert.Equal((700, "700", 6), (CashManager.GameCoin, cash.m_uiCoinLabel.text, CashManager.GameDiamond));
			Assert.Equal((700u, enchant + 15), (server.Record(UID).Gold, server.Record(UID).Enchant));
		});
	}

	[Fact]
	public void CardsForRubiesAtTheServersPrice_AndAFreeCardAfterARewardedAdStartsTheCooldown()
	{
		WithServer(server =>
		{
			server.Settings.CardPrices[1] = 7;
			LogIn(server, 20, 0);
			CashManager cash = MakeCash();
			CardButton card = Add<CardButton>("BodyCard");
			card.m_eType = CardButton.eCardType.Body;
			card.m_strName = "CARD_BODY";
			card.priceLabel = Add<UILabel>("Price", card.gameObject);
			FrameLoop.Step();
			Assert.Equal("7", card.priceLabel.text);

			UICamera.Click(card.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD", true, "7", "CARD_BODY", "1");
			Assert.True(FrameLoop.RunUntil(() => cash.GetCardCount(1) == 1));
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD_OK", true, "CARD_BODY", "1");
			Assert.Equal((13, "13"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text));
			Assert.Equal((13, (ushort)1), (server.Record(UID).Ruby, server.Record(UID).Cards[1]));
			Assert.False(CashPopup.isPurchasing);

			// A free card: an unfinished ad gives nothing; a finished one gives the card for no rubies,
			// and the cooldown starts anew even though an old "checkTime" was left behind.
			PlayerPrefs.SetString("checkTime", DateTime.Now.AddHours(-4).ToString());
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
			Answer(cash.m_objPopupRoot, "PURCHASE_CARD_OK", true, string.Empty, "1");
			FrameLoop.Run(90);
			Assert.Equal((13, (ushort)1), (server.Record(UID).Ruby, server.Record(UID).Cards[4]));
			Assert.False(free.buttonFree.isEnabled);
			Assert.True(Shop(cash).uiCardButton6.GetComponent<CardButton>().buttonFree.isEnabled);
			Assert.Matches("^(02:59:5[0-9]|03:00:00)$", free.checktimeLabel.text);
			Assert.Equal("1", PlayerPrefs.GetString("CardAdOn5"));
		});
	}

	[Fact]
	public void RubyPacksGoThroughBilling_UnpaidGivesNothing_APaidPackIsCheckedAndCredited()
	{
		WithServer(server =>
		{
			GoogleIAB.SkuPrices["ruby_100"] = "$1.99";
			server.Record(UID).Purchased = true;
			LoginManager login = LogIn(server, 3, 0, new InAppInfo { _ItemCode = eItemCode.InApp_Ruby_02, _ItemValue = 100, _InAppValue = 1, _FBSKU = "ruby_100" });
			login.m_objCenter = new GameObject("Center");   // the home scene's popup parent
			CashManager cash = MakeCash();
			DiaButton pack = Add<DiaButton>("Ruby100");
			pack._Code = eItemCode.InApp_Ruby_02;
			pack.m_uiPriceLabel = Add<UILabel>("Price", pack.gameObject);
			FrameLoop.Step();
			Assert.Equal("$1.99", pack.m_uiPriceLabel.text);

			UICamera.Click(pack.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_DIA", true, "100", "$1.99");
			Assert.True(FrameLoop.RunUntil(() => login.m_objCenter.GetComponentInChildren<MyPopupDialog>() != null));
			Assert.Equal(new[] { "ruby_100" }, GoogleIAB.PurchaseRequests);
			Answer(login.m_objCenter, "INAPP_FAILED", true);
			FrameLoop.Run(30);
			Assert.Equal((3, 3), (CashManager.GameDiamond, server.Record(UID).Ruby));

			GoogleIAB.TestSetNextPurchaseSucceeds();
			UICamera.Click(pack.gameObject);
			Answer(cash.m_objPopupRoot, "PURCHASE_DIA", true, "100", "$1.99");
			Assert.True(FrameLoop.RunUntil(() => server.Record(UID).Ruby == 103));
			FrameLoop.Run(30);
			Assert.Equal((103, "103"), (CashManager.GameDiamond, cash.m_uiDiamondLabel.text));
			Assert.Single(GoogleIAB.Consumed);
			Assert.Null(login.m_objCenter.GetComponentInChildren<MyPopupDialog>());
		});
	}
}
