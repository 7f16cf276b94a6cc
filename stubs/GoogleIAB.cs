// Stand-in for the Prime31 Google Play billing plug-in: GoogleIAB, its IABListener events,
// GooglePurchase, GoogleSkuInfo and Prime31.Utils.
// Answers unpaid: every purchase fails unless a test's own call (GoogleIAB.TestSetNextPurchaseSucceeds)
// pays for the next one. A paid purchase carries purchase data signed with the store's key pair; its
// public half is GoogleIAB.StorePublicKey (base64), which the game's billing key must be for the
// signature to verify.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class GooglePurchase
{
	public string orderId;
	public string productId;
	public string purchaseToken;

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseToken: {2}", productId, orderId, purchaseToken);
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;

	public override string ToString()
	{
		return string.Format("<GoogleSkuInfo> productId: {0}, price: {1}", productId, price);
	}
}

/// <summary>The billing callbacks; GoogleIAB raises them on the listener it holds.</summary>
public class IABListener
{
	public event Action billingSupportedEvent;
	public event Action<string> billingNotSupportedEvent;
	public event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public event Action<string> queryInventoryFailedEvent;
	public event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public event Action<GooglePurchase> purchaseSucceededEvent;
	public event Action<string, int> purchaseFailedEvent;
	public event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public event Action<string> consumePurchaseFailedEvent;

	internal void BillingSupported() { billingSupportedEvent?.Invoke(); }
	internal void InventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
	internal void InventoryQueried(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
	internal void AwaitingVerification(string data, string sig) { purchaseCompleteAwaitingVerificationEvent?.Invoke(data, sig); }
	internal void PurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
	internal void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
	internal void ConsumeSucceeded(GooglePurchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
	internal void ConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}

public static class GoogleIAB
{
	// Google Play billing response codes the stand-in answers with.
	const int RESULT_USER_CANCELED = 1;
	const int RESULT_BILLING_UNAVAILABLE = 3;
	const int RESULT_ERROR = 6;

	public static IABListener listener { get; set; }

	/// <summary>The store's catalogue: sku → price text. queryInventory answers the asked skus found here.</summary>
	public static readonly Dictionary<string, string> SkuPrices = new Dictionary<string, string>();
	/// <summary>Paid purchases not consumed yet (queryInventory reports them; consumeProduct removes them).</summary>
	public static readonly List<GooglePurchase> OwnedPurchases = new List<GooglePurchase>();
	/// <summary>Every sku asked for with purchaseProduct, and every consumed purchase, in order.</summary>
	public static readonly List<string> PurchaseRequests = new List<string>();
	public static readonly List<GooglePurchase> Consumed = new List<GooglePurchase>();

	static string InitKey;
	static bool AutoVerifySignatures, IsBound;

	static bool nextPurchasePaid;
	static int orderCount;
	static RSA storeKey;

	/// <summary>Base64 (X.509 SubjectPublicKeyInfo) of the store's signing key; a run that wants
	/// verified purchases gives the game this as its billing key.</summary>
	public static string StorePublicKey
	{
		get { return Convert.ToBase64String(StoreKey.ExportSubjectPublicKeyInfo()); }
	}

	static RSA StoreKey
	{
		get
		{
			if (storeKey == null)
				storeKey = RSA.Create(2048);
			return storeKey;
		}
	}

	/// <summary>Test-only: the next purchaseProduct is paid for.</summary>
	public static void TestSetNextPurchaseSucceeds()
	{
		nextPurchasePaid = true;
	}

	public static void init(string publicKey)
	{
		InitKey = publicKey;
		IsBound = true;
		if (listener == null)
			return;
		listener.BillingSupported();
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		AutoVerifySignatures = shouldVerify;
	}

	public static void unbindService()
	{
		IsBound = false;
	}

	public static void queryInventory(string[] skus)
	{
		if (listener == null)
			return;
		if (!IsBound)
		{
			listener.InventoryFailed("Billing service is not bound");
			return;
		}
		List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			string price;
			if (SkuPrices.TryGetValue(sku, out price))
				found.Add(new GoogleSkuInfo { productId = sku, price = price });
		}
		listener.InventoryQueried(new List<GooglePurchase>(OwnedPurchases), found);
	}

	public static void purchaseProduct(string sku)
	{
		PurchaseRequests.Add(sku);
		bool paid = nextPurchasePaid;
		nextPurchasePaid = false;
		if (listener == null)
			return;
		if (!IsBound)
		{
			listener.PurchaseFailed("Billing service is not bound", RESULT_BILLING_UNAVAILABLE);
			return;
		}
		if (!paid)
		{
			listener.PurchaseFailed("Purchase was not paid for", RESULT_USER_CANCELED);
			return;
		}
		GooglePurchase purchase = new GooglePurchase();
		purchase.orderId = "GPA.0000-0000-" + (++orderCount).ToString("0000");
		purchase.productId = sku;
		purchase.purchaseToken = Guid.NewGuid().ToString("N");
		string json = JsonSerializer.Serialize(new { purchase.orderId, purchase.productId, purchase.purchaseToken });
		string signature = Convert.ToBase64String(StoreKey.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
		listener.AwaitingVerification(json, signature);
		if (AutoVerifySignatures && !VerifySignature(InitKey, json, signature))
		{
			listener.PurchaseFailed("Signature verification failed for sku " + sku, RESULT_ERROR);
			return;
		}
		OwnedPurchases.Add(purchase);
		listener.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase owned = OwnedPurchases.Find(p => p.productId == sku);
		if (owned != null)
		{
			OwnedPurchases.Remove(owned);
			Consumed.Add(owned);
		}
		if (listener == null)
			return;
		if (owned == null)
			listener.ConsumeFailed("Item not owned: " + sku);
		else
			listener.ConsumeSucceeded(owned);
	}

	/// <summary>Checks a base64 SHA1withRSA signature of signedData against a base64 X.509 public key.</summary>
	public static bool VerifySignature(string base64PublicKey, string signedData, string signature)
	{
		if (string.IsNullOrEmpty(base64PublicKey) || signedData == null || string.IsNullOrEmpty(signature))
			return false;
		try
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(base64PublicKey), out _);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>Back to a fresh device: no listener, unbound, nothing owned or recorded, purchases unpaid.</summary>
	internal static void ResetState()
	{
		listener = null;
		SkuPrices.Clear();
		OwnedPurchases.Clear();
		PurchaseRequests.Clear();
		Consumed.Clear();
		InitKey = null;
		AutoVerifySignatures = false;
		IsBound = false;
		nextPurchasePaid = false;
	}
}

namespace Prime31
{
	public static class Utils
	{
		/// <summary>Logs each element of a list in readable form.</summary>
		public static void logObject(System.Collections.IEnumerable list)
		{
			foreach (object item in list)
				Debug.Log(item);
		}
	}
}
