/*
 * LANROREX_StoreKit attaches its handlers to the plug-in's static events in Start, then
 * initialises the plug-in with sPublicKey. Purchases and inventory queries wait on bMarketFound,
 * which only the billing-support event sets, so requests made before it arrives answer
 * noMarketFound at once. A purchase runs in two rounds: BuyProduct ends in
 * productPurchaseAwaitingConfirmationEvent, and once the caller has had it credited,
 * PurchaseConfirmationFromServer consumes it and answers purchaseSuccessful or purchaseFailed.
 * Purchase and inventory answers share one callback slot and consume answers use another, so a
 * newer request on the same slot redirects the answers of an older one still running.
 */
using System.Collections.Generic;
using UnityEngine;
using StoreKitCollection;

/// <summary>
/// Wraps the Google billing plug-in. Each request keeps its callback target and name until the
/// plug-in answers; the answer goes back as a StoreKitResponse by SendMessage.
/// </summary>
public class LANROREX_StoreKit : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// Sent to queryInventory by FinishAllPendingTransactions; the data manager's SetIAPItems
	/// replaces it with the server's product ids.
	/// </summary>
	public string[]									tsProductIdentifiers = new string[0];
	/// <summary>
	/// Passed to GoogleIAB.init in Start, so it must be set before Start runs.
	/// </summary>
	public string									sPublicKey;

	/// <summary>
	/// Stays false until the plug-in raises billingSupportedEvent, and goes back to false on
	/// billingNotSupportedEvent.
	/// </summary>
	private bool									bMarketFound;
	/// <summary>
	/// Target and method name for purchase answers and inventory answers; the last BuyProduct or
	/// FinishAllPendingTransactions call sets both.
	/// </summary>
	private GameObject								goPurchaseCallback;
	private string									sPurchaseCallback;
	/// <summary>
	/// Target and method name for consume answers; PurchaseConfirmationFromServer sets both.
	/// </summary>
	private GameObject								goConsumeCallback;
	private string									sConsumeCallback;
	#endregion

	#region Callbacks
	void Awake()
	{
		// Kept with the other managers for the next menu visit.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The handlers are attached before init, so the billing-support answer that init leads to
	/// finds OnBillingSupported already attached.
	/// </summary>
	void Start()
	{
		GoogleIABManager.billingSupportedEvent				+= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent			+= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent		+= OnInventory;
		// A failed inventory query is reported through OnPurchaseFailed, so the
		// pending-transactions caller receives purchaseFailed with the plug-in's error text.
		GoogleIABManager.queryInventoryFailedEvent			+= OnPurchaseFailed;
		GoogleIABManager.purchaseSucceededEvent				+= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent				+= OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent		+= OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent			+= OnConsumeFailed;

		GoogleIAB.init(sPublicKey);
	}

	/// <summary>
	/// Removes every handler Start added, so the static events no longer call into this destroyed
	/// object.
	/// </summary>
	void OnDestroy()
	{
		GoogleIABManager.billingSupportedEvent				-= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent			-= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent		-= OnInventory;
		GoogleIABManager.queryInventoryFailedEvent			-= OnPurchaseFailed;
		GoogleIABManager.purchaseSucceededEvent				-= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent				-= OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent		-= OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent			-= OnConsumeFailed;
	}
	#endregion

	#region Requests
	/// <summary>
	/// The answer arrives later through OnPurchaseSucceeded or OnPurchaseFailed, unless no market
	/// has been found yet.
	/// </summary>
	public void BuyProduct(GameObject _goCallback, string _sCallback, string _sProductId, int _iQuantity)
	{
		goPurchaseCallback	= _goCallback;
		sPurchaseCallback	= _sCallback;

		if (!bMarketFound)
			Answer(goPurchaseCallback, sPurchaseCallback, eResponseType.noMarketFound, string.Empty, null);
		else
			GoogleIAB.purchaseProduct(_sProductId);
	}

	/// <summary>
	/// Bought but not consumed purchases come back one productListReceived answer each.
	/// </summary>
	public void FinishAllPendingTransactions(GameObject _goCallback, string _sCallback)
	{
		goPurchaseCallback	= _goCallback;
		sPurchaseCallback	= _sCallback;

		if (!bMarketFound)
			Answer(goPurchaseCallback, sPurchaseCallback, eResponseType.noMarketFound, string.Empty, null);
		else
			GoogleIAB.queryInventory(tsProductIdentifiers);
	}

	/// <summary>
	/// The server credited the purchase: it is consumed so it can be bought again.
	/// </summary>
	public void PurchaseConfirmationFromServer(GameObject _goCallback, string _sCallback, string _sProductId)
	{
		goConsumeCallback	= _goCallback;
		sConsumeCallback	= _sCallback;

		GoogleIAB.consumeProduct(_sProductId);
	}
	#endregion

	#region Plug-in events
	void OnBillingSupported()
	{
		bMarketFound = true;
	}

	void OnBillingNotSupported(string _sError)
	{
		bMarketFound = false;
	}

	/// <summary>
	/// With two unconsumed purchases the callback gets two productListReceived messages, each
	/// carrying its own purchase and both full lists. A null or empty list gives a single
	/// noPendingTransactions.
	/// </summary>
	void OnInventory(List<GooglePurchase> _lPurchases, List<GoogleSkuInfo> _lSkus)
	{
		if (_lPurchases == null || _lPurchases.Count == 0)
		{
			Answer(goPurchaseCallback, sPurchaseCallback, eResponseType.noPendingTransactions, string.Empty, null);
			return;
		}

		foreach (GooglePurchase purchase in _lPurchases)
			Send(goPurchaseCallback, sPurchaseCallback, new StoreKitResponse(eResponseType.productListReceived, string.Empty, purchase, _lPurchases, _lSkus, purchase.originalJson, purchase.signature));
	}

	void OnPurchaseSucceeded(GooglePurchase _purchase)
	{
		Answer(goPurchaseCallback, sPurchaseCallback, eResponseType.productPurchaseAwaitingConfirmationEvent, string.Empty, _purchase);
	}

	void OnPurchaseFailed(string _sError)
	{
		Answer(goPurchaseCallback, sPurchaseCallback, eResponseType.purchaseFailed, _sError, null);
	}

	void OnConsumeSucceeded(GooglePurchase _purchase)
	{
		Answer(goConsumeCallback, sConsumeCallback, eResponseType.purchaseSuccessful, string.Empty, _purchase);
	}

	void OnConsumeFailed(string _sError)
	{
		Answer(goConsumeCallback, sConsumeCallback, eResponseType.purchaseFailed, _sError, null);
	}
	#endregion

	#region Answers
	/// <summary>
	/// Builds a response without lists; originalJson and signature come from the purchase, or are
	/// empty strings when there is none.
	/// </summary>
	private void Answer(GameObject _goCallback, string _sCallback, eResponseType _responseType, string _sText, GooglePurchase _purchase)
	{
		Send(_goCallback, _sCallback, new StoreKitResponse(_responseType, _sText, _purchase, null, null,
			_purchase != null ? _purchase.originalJson : string.Empty, _purchase != null ? _purchase.signature : string.Empty));
	}

	/// <summary>
	/// A null target silently drops the answer; DontRequireReceiver avoids an error when the target
	/// has no such method.
	/// </summary>
	private void Send(GameObject _goCallback, string _sCallback, StoreKitResponse _response)
	{
		if (_goCallback != null)
			_goCallback.SendMessage(_sCallback, _response, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
}
