/*
 * Wraps in-app purchasing behind a lazily created singleton that reports outcomes through public
 * delegate fields. The constructor subscribes to Android billing events and to the app restart
 * notice. Dispose unsubscribes and clears the singleton, so the next Instance access builds a
 * fresh one. The nested IAPDelegate turns CInAppPurchase buy results into the same events, while
 * the private handlers take the Android callbacks. A small restore state and the purchasingProduct
 * field link a restore to a pending purchase.
 */
using UnityEngine;
using System.Collections.Generic;


public class RemotePurchase {
	
	public class IAPDelegate : ICInAppPurchaseDelegate
	{
 						
		public override void SyncTransactionsComplete( ICInAppPurchaseDelegate.SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions )
		{
		}
		
		public override void RequestProductDataComplete( ICInAppPurchaseDelegate.RequestProductDataState state, ICInAppPurchaseProduct[] validProducts )
		{
		}
		
		public override void SubscriptionReceived( string receipt )
		{
		}
		
		
		public override void BuyProductComplete( ICInAppPurchaseDelegate.BuyProductState state, ICInAppPurchaseTransaction transaction )
		{
			// Failures are reported as fixed keys, purchase.cancelled or purchase.failed, and any
			// unrecognized state is treated as a failure.
			switch( state )
			{
				case BuyProductState.BuyProductStateSucceeded:
				
					if(transaction != null)
					{	
						// Without a success listener, the product is handed to
						// GameManager.HandleAsyncIAP, so a purchase that completes with no
						// listener attached is still passed on.
						if(RemotePurchase.Instance.EventPurchaseSucessfull != null)
						{
							RemotePurchase.Instance.EventPurchaseSucessfull(transaction.GetProductIdentifier(), 1);	
						}
						else
						{
							
							GameManager.Instance.HandleAsyncIAP(transaction.GetProductIdentifier());	
						}
								
						Debug.Log("BuyProduct() succedded, productIdentifier: " + transaction.GetProductIdentifier());
					}
					else
					{
						Debug.Log("Internal IAP error? BuyProduct() succedded, but there is NOT transaction actually");	
					}
				break;
				
				case ICInAppPurchaseDelegate.BuyProductState.BuyProductStateCancelled:
					if(RemotePurchase.Instance.EventPurchaseFail != null)
						RemotePurchase.Instance.EventPurchaseFail("purchase.cancelled");	
				break;
				
				case ICInAppPurchaseDelegate.BuyProductState.BuyProductStateFailed:
					if(RemotePurchase.Instance.EventPurchaseFail != null)
						RemotePurchase.Instance.EventPurchaseFail("purchase.failed");
				break;
				
				
				default:
					if(RemotePurchase.Instance.EventPurchaseFail != null)
						RemotePurchase.Instance.EventPurchaseFail("purchase.failed");
					Debug.Log("BuyProduct() returns weird code");
				break;
			}
		}
			
	}
	
	private bool billingSupported;
	
	/// <summary>
	/// Receives the product identifier and a quantity, which every caller here passes as 1.
	/// </summary>
	public System.Action<string, int> EventPurchaseSucessfull;
	public System.Action<string> EventPurchaseFail;
	public System.Action<bool> EventCanMakePaiments;
	public System.Action<List<ProductData>> EventProductDataReceived;
	public System.Action<string> EventProductDataFail;
	public string purchasingProduct = null; //product who is currently buying

	private bool billingChecked;

	enum RestoreState { PurchaseNotRestored = 0, PurchasedRestoring = 1, PurchasedRestored = 2 }

	/// <summary>
	/// Starts as PurchasedRestored. Only while it is PurchasedRestoring are success reports
	/// collected into restoredProducts instead of being forwarded.
	/// </summary>
	private RestoreState restoreState = RestoreState.PurchasedRestored;
	private HashSet<string> restoredProducts = new HashSet<string>();
	
	public class ProductData
	{
		public string Identifier {get; set;}
		public string Title{get; set;}
		public string Description {get; set;}
		public string Price {get; set;}
		public string CurrencySymbol {get; set;}
	}
	
	public RemotePurchase()
	{
		IABAndroidManager.purchaseSucceededEvent += IABAndroidPurchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent += IABAndroidPurchaseCancelled;
		IABAndroidManager.purchaseFailedEvent += IABAndroidPurchaseFail;
		IABAndroidManager.billingSupportedEvent += IABAndroidEventCanMakePaiments;
		IABAndroidManager.pendingRequestEvent += IABAndroidEventPendingRequest;

		IABAndroidManager.transactionsRestoredEvent += IABAndroidPurchaseRestored;
		IABAndroidManager.transactionRestoreFailedEvent += IABAndroidPurchaseFail;
		
		if(AppManager.Instance != null)
		{
			AppManager.Instance.AppWillRestart += AppWillRestart;
		}
	}

	private static RemotePurchase _instance = null;
	
	/// <summary>
	/// Created on first access; after Dispose, the next access creates and subscribes a new
	/// instance.
	/// </summary>
	public static RemotePurchase Instance {

		get{
			
			if(_instance == null)
			{
				_instance = new RemotePurchase();
			}
			
			return _instance;
		}
		
	}
	
	#region OUT - Methods called directly by the game
	
	public void AppWillRestart()
	{
		// Unsubscribing first keeps the restart notice from reaching this instance again after it
		// is disposed.
		AppManager.Instance.AppWillRestart -= AppWillRestart;
		Dispose();
	}

	public void Dispose()
	{
		// Clearing the singleton means any later Instance call builds a new object, and this one
		// stops receiving Android events.
		_instance = null;
		
		IABAndroidManager.purchaseSucceededEvent -= IABAndroidPurchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent -= IABAndroidPurchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= IABAndroidPurchaseFail;
		IABAndroidManager.billingSupportedEvent -= IABAndroidEventCanMakePaiments;
		IABAndroidManager.pendingRequestEvent -= IABAndroidEventPendingRequest;

		IABAndroidManager.transactionsRestoredEvent -= IABAndroidPurchaseRestored;
		IABAndroidManager.transactionRestoreFailedEvent -= IABAndroidPurchaseFail;
	}

	public void EndTransactions()
	{
		Debug.Log("EndTransactions");
	}

	public void Timeout()
	{
		// Reports a timeout as a failure key; purchasingProduct is left as it is.
		if(EventPurchaseFail != null)
			EventPurchaseFail("purchase.timeout");
	}
	
	public void CanMakePaiments()
	{
     	EventCanMakePaiments(CInAppPurchase.IsAvailable());
	}
	
	public void PurchaseProduct(string productIdentifier, int quantity)
	{

		CInAppPurchase.BuyProduct(productIdentifier);
	}

	public void RequestProductData(string productIdentifier)
	{
		Debug.Log("RequestProductData " + productIdentifier);
		
		List<ProductData> products = new List<ProductData>();
		ProductData pdata = new ProductData();
		
		// No store query is made. Listeners synchronously get a one-item list with only Identifier
		// set, leaving title, description, price and currency null.
		pdata.Identifier = productIdentifier;

		products.Add(pdata);
		
		if(EventProductDataReceived != null)
		{
			EventProductDataReceived(products);
		}
	}

	public void RestoreTransactions()
	{
		IABAndroid.restoreTransactions();
	}
	
	#endregion

	#region IN - Delegates that are called when something happens in the native side
	
	private void IABAndroidPurchaseRestored()
	{
		restoreState = RestoreState.PurchasedRestored;
		// If the pending product turned up among the restored ones, it is removed from the set and
		// reported as bought. Otherwise a fresh purchase of it is started.
		if (restoredProducts.Contains(purchasingProduct))
		{
			restoredProducts.Remove(purchasingProduct);
			if (EventPurchaseSucessfull != null)
			{
				EventPurchaseSucessfull(purchasingProduct, 1);
			}
		}
		else
		{
			IABAndroid.purchaseProduct(purchasingProduct);
		}
	}

	
	private void IABAndroidPurchaseSuccessful(string productIdentifier)
	{
		// While restoring, identifiers are only recorded for IABAndroidPurchaseRestored to match
		// against purchasingProduct. With no listener otherwise, the report is dropped and
		// purchasingProduct stays set.
		if (restoreState == RestoreState.PurchasedRestoring)
		{
			Debug.Log("Restoring: " + productIdentifier);
			restoredProducts.Add(productIdentifier);
		}
		else if (EventPurchaseSucessfull != null)
		{
			purchasingProduct = null; //product is not being purchased anymore
			EventPurchaseSucessfull(productIdentifier, 1);
		}
	}
	
	///////////////////////////////////////
	
	private void IABAndroidPurchaseFail(string error)
	{
		purchasingProduct = null; //product is not being purchased anymore
		
		// A failure during a restore, including a restore failure routed here, marks the restore
		// as not done.
		if (restoreState == RestoreState.PurchasedRestoring)
		{
			restoreState = RestoreState.PurchaseNotRestored;
		}
		
		if(EventPurchaseFail != null)
		{
			// The service-unavailable code is mapped to purchase.nonetwork; other error strings
			// are passed through unchanged.
			if(error == "RESULT_SERVICE_UNAVAILABLE")
			{
				EventPurchaseFail("purchase.nonetwork");
			}
			else
			{
				EventPurchaseFail(error);
			}
		}
	}
	
	/////////////////////////////////////////
	
	private void IABAndroidPurchaseCancelled(string error)
	{
		purchasingProduct = null; //product is not being purchased anymore
			
		if(EventPurchaseFail != null)
			EventPurchaseFail("purchase.cancelled");
	}

	private void IABAndroidEventCanMakePaiments(bool isSupported)
	{
		billingSupported = isSupported;
		billingChecked = true;
		
		if(EventCanMakePaiments != null)
			EventCanMakePaiments(isSupported);
	}
	
	private void IABAndroidEventPendingRequest(bool isPending)
	{
		Debug.Log("pending:" + isPending);
	}
	
	#endregion
}
