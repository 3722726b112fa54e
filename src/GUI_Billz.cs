/*
 * Runs the in-game currency shop screen, which lists purchasable packs and drives purchases and
 * the recovery of pending transactions through the network manager. Requests name a callback
 * method on this object, and the answers come back to OnPacksPricesResponse,
 * OnTestConnexionForBuy, OnTestConnexionForRecover, OnResponseFromBillReceived and OnBillzUpdated.
 * Each request opens the waiter with Wait(true), and its answer closes it with Wait(false).
 * Outcomes are shown in lblError, and the screen is left by raising evtBtnGoBackFromBillzCliked.
 */
using UnityEngine;

public class GUI_Billz : GUI_Base
{
    public event ButtonHandler evtBtnGoBackFromBillzCliked;
    public event ButtonHandler evtConnexionError;

    public GameObject goRecoverButton;

    public UILabel lblError;
    /// <summary>
    /// Set while a balance refresh started on resume is in flight, so repeated resumes do not stack
    /// requests; OnBillzUpdated clears it.
    /// </summary>
    private bool bIsUpdatingBillz;
    /// <summary>
    /// Product identifier of the pack being bought, kept between the click and the connection-test
    /// answer that starts the purchase.
    /// </summary>
    private string sCurItemToBuyName;
	
    public GameObject[] goBtnPack;
    public GUI_ButtonBillz[] tscrptBtnBillz;
    public UILabel[] lblPrices;
    public UILabel[] lblBillzAmount;
    
    protected override void GuiShown()
    {
        base.GuiShown();
        // Buy buttons stay hidden until UpdateGui fills them from the price data, so stale or
        // empty packs cannot be clicked.
        DisableBuyButtons();

        // When not logged in, prices are fetched first and UpdateGui runs from
        // OnPacksPricesResponse; otherwise the data manager already holds them.
        if (!LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
        {
			Wait(true);
			LANROREX_StaticFunctions.GetNetworkManager().GetPacksPrices(gameObject, "OnPacksPricesResponse");
        }
        else
		{			
            UpdateGui();
		}
    }

    public void OnPacksPricesResponse(bool _bError)
    {
        if (!_bError)        
            UpdateGui();
        else
        {
            // On a failed price request the screen asks to close, then the connection error event
            // is raised.
            OnBtnBackClicked();
            if (evtConnexionError != null)
                evtConnexionError(this);
        }

        // Wait(false) runs in both branches, so the waiter is closed even after an error.
        Wait(false);
    }

    private void UpdateGui()
    {
        lblError.text = string.Empty;
        string[] scPrices = LANROREX_StaticFunctions.GetDataManager().GetIAPPrices();
        string[] scIAPBillzAmount = LANROREX_StaticFunctions.GetDataManager().GetIAPBillzAmounts();

        // Index i is shared by the prices, amounts, button scripts and product identifiers, so all
        // must have at least scPrices.Length entries.
        for (int i = 0; i < scPrices.Length; i++)
        {
            lblPrices[i].text = scPrices[i];
            lblBillzAmount[i].text = scIAPBillzAmount[i];
            tscrptBtnBillz[i].sBillzPackName = LANROREX_StaticFunctions.GetStoreKit().tsProductIdentifiers[i];
            NGUITools.SetActive(tscrptBtnBillz[i].gameObject, true);        
        }
        // Pack slots past the received count are hidden up to five; with 3 prices, slots 3 and 4
        // are turned off.
        for (int i = scPrices.Length; i < 5; i++)
            NGUITools.SetActive(goBtnPack[i], false);

    }

    private void DisableBuyButtons()
    {
        for (int i = 0; i < tscrptBtnBillz.Length; i++)        
            NGUITools.SetActive(tscrptBtnBillz[i].gameObject, false);
    }

    private void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {

        }
        else
        {
            // Only on non-mobile web builds is the balance refreshed when the application resumes.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                if (!bIsUpdatingBillz)
                {
                    if (LANROREX_StaticFunctions.GetIsWebVersion())
                    {
						bIsUpdatingBillz = true;
						Wait(true);
                        LANROREX_StaticFunctions.GetNetworkManager().UpdateBillzAmount(gameObject, "OnBillzUpdated");
                    }
                }
            }
        }
    }

    public void OnBillzUpdated()
    {
        bIsUpdatingBillz = false;
        Wait(false);
    }	
	

    public void OnBtnRecoverBillzClicked()
    {        
        // A 30-second timeout is given to the waiter for the recovery flow.
        Wait(true, 30);
        LANROREX_StaticFunctions.GetNetworkManager().TestConnexion(gameObject, "OnTestConnexionForRecover");        
    }

    public void OnTestConnexionForRecover(LitJson.JsonData data)
    {
        if (data["status"].ToString() == "success")
        {
            // After a successful connection test, pending store transactions are finished and
            // their result goes to OnResponseFromBillReceived.
            LANROREX_StaticFunctions.GetNetworkManager().FinishAllPendingTransactions(gameObject, "OnResponseFromBillReceived");
        }
        else
            OnResponseFromBillReceived(StoreKitCollection.eResponseType.ServerCommunicationErrorBeforeConsumme);       
    }


    //------------------------------------------------------------
    // Buy a Product
    //------------------------------------------------------------
    public void OnBtnBillzClicked(GameObject _goBtn)
    {
        lblError.text = string.Empty;
        // Outside Android and iPhone, buying opens a shop page in the browser instead of the store
        // flow.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            Application.ExternalEval("window.open('http://www.game-shop.example/?pa=2')");       
        }
        else
        {
			Wait(true);
			GUI_ButtonBillz scrptButton = _goBtn.GetComponent<GUI_ButtonBillz>();
			// The pack name is read from the clicked button's GUI_ButtonBillz before the
			// asynchronous connection test.
			sCurItemToBuyName = scrptButton.sBillzPackName;
			LANROREX_StaticFunctions.GetNetworkManager().TestConnexion(gameObject, "OnTestConnexionForBuy");
        }
    }

    public void OnTestConnexionForBuy(LitJson.JsonData data)
    {
        if (data["status"].ToString() == "success")
        {
            LANROREX_StaticFunctions.GetNetworkManager().BuyProduct(gameObject, "OnResponseFromBillReceived", sCurItemToBuyName);
        }
        else
            OnResponseFromBillReceived(StoreKitCollection.eResponseType.ServerCommunicationErrorBeforeConsumme);       
    }

    //------------------------------------------------------------
    // request response
    //------------------------------------------------------------
    public void OnResponseFromBillReceived(StoreKitCollection.eResponseType _eResponseType)
    {
        // The waiter is closed first, and the label defaults to red; only success and no-pending
        // results switch it to white.
        Wait(false);
        lblError.color = Color.red;

        switch (_eResponseType)
        {
            case StoreKitCollection.eResponseType.cantMakePaiement:
                lblError.text = Language.Get("MAIN_BILL_CANTMAKEPAIEMENT");            
                break;
            case StoreKitCollection.eResponseType.noMarketFound:
                lblError.text = Language.Get("MAIN_BILL_NOMARKETFOUND");          
                break;
            case StoreKitCollection.eResponseType.purchaseSuccessful:
                                
                // After a purchase succeeds, the balance is refreshed only for a logged-in user;
                // OnBillzUpdated then closes the waiter again.
                if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
                {
                    LANROREX_StaticFunctions.GetNetworkManager().UpdateBillzAmount(gameObject, "OnBillzUpdated");
                }

                lblError.text = Language.Get("MAIN_BILL_PURCHASESUCCESSFULL");
                lblError.color = Color.white;
                break;
            case StoreKitCollection.eResponseType.purchaseFailed:
                lblError.text = Language.Get("MAIN_BILL_PURCHASEFAILED");
                break;
            case StoreKitCollection.eResponseType.ServerCommunicationError:
                lblError.text = Language.Get("MAIN_BILL_ERROR1");
                break;
            case StoreKitCollection.eResponseType.ServerCommunicationErrorBeforeConsumme:
                lblError.text = Language.Get("MAIN_BILL_ERROR2");
                break;
            case StoreKitCollection.eResponseType.purchaseRefused:
                lblError.text = Language.Get("MAIN_BILL_ERROR3");
                break;
            case StoreKitCollection.eResponseType.noPendingTransactions:
                lblError.color = Color.white;
                lblError.text = Language.Get("MAIN_BILL_NOPENDINGPURCHASE");
                break;
            // Unlisted response types leave the label text unchanged.
            default:
                break;
        }


    }


    #region BTN CLICKED
    //-------------------------------------------
    public void OnBtnBackClicked()
    {
        // Listeners are expected to perform the actual screen change; with none attached, nothing
        // happens.
        if (evtBtnGoBackFromBillzCliked != null)
            evtBtnGoBackFromBillzCliked(this);        
    }

    #endregion

    void Update()
    {
        // Escape acts as Back only while buttons are not blocked, which DisableButtons sets during
        // hide tweens.
        if (!bBlockedButton)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBtnBackClicked();
        }
    }
}
