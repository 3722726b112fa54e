/*
 * Keeps one persistent component that talks to the game web service and relays each answer to the
 * GameObject that asked. Each public request stores a caller object and method name in the slot
 * pair for its kind of call, sends a named action with a JSON body through the static
 * WebServiceExchange naming one of this class's methods as the reply, and that reply method
 * forwards the data with SendMessage. Slots are shared within a kind, so a second request of the
 * same kind redirects replies to the newer caller; boosts, pack prices and high scores share the
 * generic slot, and game start and end share one. Login results set bIsLogged, bOffLineMode, the
 * profile names and bNewProfil, which later requests read to pick logged-in or guest actions.
 * Purchases go store kit, server check, store confirmation, then billz update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using ThreadingForUnity;
using RestKit.Network;
using P31RestKit;



using Webservice;




public class LANROREX_NetworkManager : MonoBehaviour
{
	// Class Attributes
	//------------------
	#region Variables
	// Local objects
	public static WebServiceExchange scrptWebService;
	/// <summary>
	/// Each GameObject and method-name pair below is written by a request method and read by its
	/// reply handler; a null object means the reply is not forwarded.
	/// </summary>
	GameObject goObjectCallBackInitialise = null;
	string sCallBackInitialise = string.Empty;
	
	GameObject goObjectCallEndGameDatas = null;
	string sCallBackEndGameDatas = string.Empty;
	
	GameObject goObjectCallGeneric = null;
	string sCallBackNameGeneric = string.Empty;
	
	GameObject goObjectCallIAP = null;
	string sCallBackNameIAP = string.Empty;
	
	GameObject goObjectCallFacebookShare = null;
	string sCallBackNameFacebookShare = string.Empty;
	
	GameObject goObjectCallRegister = null;
	string sCallBackNameRegister = string.Empty;
	
	GameObject goObjectCallBillzUpdate = null;
	string sCallBackNameBillzUpdate = string.Empty;
	
	GameObject goObjectCallTestConnexion = null;
	string sCallBackNameTestConnexion = string.Empty;
	
	// Class Attribute
	string sPort;
	
	string sUserId;
	string sUserPseudo;
	string sSecurityKey;
	bool bIsLogged;
	bool bOffLineMode;
	
	/// <summary>
	/// Login name of the previous successful sign-in; PlayerLoggedIn compares the current name with
	/// it to decide whether this is a new profile.
	/// </summary>
	string sPrevLoggedName;
	string sCurLoggedName;
	
	bool bNewProfil;
	
	bool bIsInit = false;
	
	
	//----------Android dico----------//
	Dictionary<string , string> dBillzDicoValues;
	#endregion
	
	// Accesseurs
	#region Getters
	public bool GetOffLineMode()
	{
		return bOffLineMode;
	}
	
	public bool GetIsNewProfil()
	{
		return bNewProfil;
	}
	
	public bool GetIsLogged()
	{
		return bIsLogged;
	}
	
	public string GetUserPseudo()
	{
		return sUserPseudo;
	}
	
	public bool GetIsInit()
	{
		return bIsInit;
	}
	#endregion
	
	/// <summary>
	/// User-supplied strings pass through this quote helper before being spliced into a JSON body.
	/// </summary>
	private static string JsonString(string _sValue)
	{
		return WebServiceExchange.Quote(_sValue);
	}
	
	/// <summary>
	/// The object is kept across scene loads; when GetIsGClusterVersion is true the manager is
	/// switched to offline and not logged, after the network has been set up.
	/// </summary>
	public void Awake()
	{
		dBillzDicoValues = new Dictionary<string, string>();	
		DontDestroyOnLoad(this.gameObject);
		InitNetwork();
		
		if(LANROREX_StaticFunctions.GetIsGClusterVersion() == true)
		{
			bOffLineMode = true;
			bIsLogged = false;
		}
	}
	
	/// <summary>
	/// Clearing the previous name makes the next successful sign-in count as a new profile; game
	/// data is then loaded from local storage.
	/// </summary>
	public void SkipAuthentification()
	{
		sPrevLoggedName = string.Empty;
		bNewProfil = true;
		bOffLineMode = true;
		bIsLogged = false;
		
		LANROREX_StaticFunctions.GetDataManager().UpdateDataFromLocal();
	}
	
	/// <summary>
	/// Adds a new WebServiceExchange on each call and replaces the static reference.
	/// </summary>
	public void InitNetwork ()
	{
		bIsInit = true;		
		scrptWebService = this.gameObject.AddComponent<WebServiceExchange>();

		// Reads as (not either web player) or standalone, so web player builds skip init here and
		// get it in jsSignIn, which supplies the port.
		if(Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer || LANROREX_StaticFunctions.GetIsStandAloneVersion())
		{
			scrptWebService.init( "https://game-server.example" + sPort + "/webservice" , "YOUR_WEBSERVICE_KEY");		
		}
	}
	
	public void ReInitNetwork()
	{
		bIsInit = true;	
		scrptWebService.init( "https://game-server.example" + sPort + "/webservice" , "YOUR_WEBSERVICE_KEY");
		
		
	}
	
	#region Webplayer Functions
	/// <summary>
	/// Stores the sign-in callback so PlayerLoggedIn can answer it, then tells the hosting page
	/// through ExternalCall that loading has finished.
	/// </summary>
	public void WebVersionAltSignIn(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallBackInitialise = _objCallback;
		sCallBackInitialise = _sCallbackName;
		Application.ExternalCall( "UnityFinishLoading", string.Empty);	
	}
	
	/// <summary>
	/// Expects JSON with "p", the port, and "i", the id used for the alternate sign-in; the service
	/// is re-initialised with that port before signing in.
	/// </summary>
	public void jsSignIn( string param )
    {
        JsonData info = JsonMapper.ToObject( param );
		
		
		scrptWebService.init( "https://game-server.example" + info["p"].ToString() + "/webservice" , "YOUR_WEBSERVICE_KEY");		

		sPort = info["p"].ToString();
		
        scrptWebService.altSignIn( info["i"].ToString(), this, "PlayerLoggedIn" );
    }
	
	public void jsSignIn(string _sId , string _sPort)
	{
		scrptWebService.init( "https://game-server.example" + _sPort + "/webservice" , "YOUR_WEBSERVICE_KEY");
		sPort = _sPort;
		scrptWebService.altSignIn( _sId, this, "PlayerLoggedIn" );
	}
	
	public void UpdateBillzAmount(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallBillzUpdate = _objCallback;
		sCallBackNameBillzUpdate = _sCallbackName;
		
		scrptWebService.sendRequestCustom("GetBillzAction", "{\"username\": " + JsonString(sCurLoggedName) + "}", this, "OnBillzUpdatedResponse",  20);
	}
	
	public void OnBillzUpdatedResponse(JsonData data)
	{
		int iBillz = 0;
		// TryParse leaves 0 on a non-numeric value, so a reply of "abc" sets the billz to 0.
		int.TryParse(data["data"]["billz"].ToString() , out iBillz);
		LANROREX_StaticFunctions.GetDataManager().SetBillz(iBillz);
		
		if(goObjectCallBillzUpdate != null)
			goObjectCallBillzUpdate.SendMessage(sCallBackNameBillzUpdate, data, SendMessageOptions.DontRequireReceiver);
	}
	#endregion 
	
  #region Authentification Functions
	/// <summary>
	/// The typed login is stored before the reply arrives so PlayerLoggedIn can compare it with the
	/// previous one.
	/// </summary>
	public void SignIn(string _sLogin, string _sPassword, GameObject _objCallback, string _sCallbackName)
	{
		sCurLoggedName = _sLogin;
		
		goObjectCallBackInitialise = _objCallback;
		sUserPseudo = sCurLoggedName;
		sCallBackInitialise = _sCallbackName;
		scrptWebService.signIn(_sLogin, _sPassword, this, "PlayerLoggedIn");
	}
	
	public void Register(string _sMail,string _sLogin, string _sPassword, string _sPassword2, string _sDateYear, string _sDateMonth, string _sDateDay, string _sParrain, string _sSex, GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallRegister = _objCallback;
		sCallBackNameRegister = _sCallbackName;
		// Each value is quoted separately, and the birth date goes out as three fields for year,
		// month and day.
		scrptWebService.sendRequestCustom("SignUpAction", "{\"name\": " + JsonString(_sLogin) + 
		", \"email\": "+JsonString(_sMail)+
		", \"password\": "+JsonString(_sPassword)+
		", \"password_confirmation\": "+JsonString(_sPassword2)+
		", \"date_of_birth(1i)\": "+JsonString(_sDateYear)+
		", \"date_of_birth(2i)\": "+JsonString(_sDateMonth)+
		", \"date_of_birth(3i)\": "+JsonString(_sDateDay)+
		", \"civ\": "+JsonString(_sSex) +"}", this, "RegisterResponseFromServer", 20);
	}
	
	public void RegisterResponseFromServer(JsonData data)
	{
		if(goObjectCallRegister != null)
			goObjectCallRegister.SendMessage(sCallBackNameRegister, data, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Example: a first sign-in as "bob" finds sPrevLoggedName unset and marks a new profile;
	/// signing in as "bob" again compares equal names and keeps the profile. On failure only
	/// bIsLogged is cleared and the same callback gets the error data.
	/// </summary>
	public void PlayerLoggedIn(JsonData data)
	{
		if(data["status"].ToString() == "success")
		{
			bNewProfil = sCurLoggedName != sPrevLoggedName;
			
			// The data manager is reset before achievements, packs and game data are loaded, so a
			// new profile does not inherit the previous one's state.
			if(bNewProfil == true)
			{
				LANROREX_StaticFunctions.GetDataManager().NewProfil();
			}
			
			LANROREX_StaticFunctions.GetDataManager().SetAchievements(data["data"]["game_achievements"], data["data"]["user_data"]["user_achievements"]);
			LANROREX_StaticFunctions.GetDataManager().SetIAPItems(data["data"]["user_data"]["pack"]);
			sUserPseudo = data["data"]["user_data"]["name"].ToString();
			// The previous name keeps the typed login while the current name becomes the server's
			// name for the user, which later requests send as username.
			sPrevLoggedName = sCurLoggedName;
			sCurLoggedName = sUserPseudo;
			bIsLogged = true;
			
			bOffLineMode = false;
			
			LANROREX_StaticFunctions.GetDataManager().SetGameData(data);
			
			if(goObjectCallBackInitialise != null)
				goObjectCallBackInitialise.SendMessage(sCallBackInitialise, data, SendMessageOptions.DontRequireReceiver);
			
		}
		else
		{
			bIsLogged = false;
			if(goObjectCallBackInitialise != null)
				goObjectCallBackInitialise.SendMessage(sCallBackInitialise, data, SendMessageOptions.DontRequireReceiver);
		}
	}
	
  #endregion	
	
	#region Game Send Datas
	/// <summary>
	/// Shares its callback slot with EndGameDatas.
	/// </summary>
	public void StartGameDatas(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallEndGameDatas = _objCallback;
		sCallBackEndGameDatas = _sCallbackName;
		
		scrptWebService.sendRequestCustom("StartGameAction", "{}", this, "StartGameResponse", 20);
	}
	
	public void StartGameResponse(JsonData data)
	{
		if(goObjectCallEndGameDatas != null)
			goObjectCallEndGameDatas.SendMessage(sCallBackEndGameDatas, data, SendMessageOptions.DontRequireReceiver);
	}
	
	public void EndGameDatas(GameObject _objCallback, string _sCallbackName, int _iNbCoins, int _iTotalDistance, int _iNbNonos, int _iNbUsedBoost, int _iScore)
	{
		goObjectCallEndGameDatas = _objCallback;
		sCallBackEndGameDatas = _sCallbackName;
		
		// Numbers are sent as quoted strings, and play_id is read from the data manager at send
		// time.
		scrptWebService.sendRequestCustom("EndGameAction",
		"{\"play_id\": \"" + LANROREX_StaticFunctions.GetDataManager().sCurGameId +
		"\", \"_iNbCoins\": \"" + _iNbCoins +
		"\", \"_iTotalDistance\": \"" + _iTotalDistance +
		"\", \"_iNbNonos\": \"" + _iNbNonos +
		"\", \"_iScore\": \"" + _iScore +
		"\", \"_iNbUsedBoost\": \"" + _iNbUsedBoost + "\"}", this, "EndGameResponse",  20);
	}
	
	public void EndCleanResponse(JsonData data)
	{
	}
	
	public void EndGameResponse(JsonData data)
	{
		if(goObjectCallEndGameDatas != null)
			goObjectCallEndGameDatas.SendMessage(sCallBackEndGameDatas, data, SendMessageOptions.DontRequireReceiver);
	}
	#endregion 
	
	#region Gen Game Datas
	public void BuyBoost(GameObject _objCallback, string _sCallbackName, AI_Boost _scrptBoost)
	{
		goObjectCallGeneric= _objCallback;
		sCallBackNameGeneric = _sCallbackName;
		
		// The boost id is placed between quotes as it stands, without going through JsonString.
		scrptWebService.sendRequestCustom("BuyBoostAction", "{\"item\": \"" + _scrptBoost.sId + "\"}", this, "BoostBought",  20);
	}
	
	public void BoostBought(JsonData data)
	{
		if(goObjectCallGeneric != null)
			goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
	}
	
	public void PayBackBoost(GameObject _objCallback, string _sCallbackName, AI_Boost _scrptBoost)
	{
		goObjectCallGeneric= _objCallback;
		sCallBackNameGeneric = _sCallbackName;
		
		scrptWebService.sendRequestCustom("RemoveBoostAction", "{\"item\": \"" + _scrptBoost.sId + "\"}", this, "BoostPayBackResponse", 20);
	}
	
	public void BoostPayBackResponse(JsonData data)
	{
		if(goObjectCallGeneric != null)
			goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
	}
	
	public void GetPacksPrices(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallGeneric= _objCallback;
		sCallBackNameGeneric = _sCallbackName;
		// Sets up the network first when bIsInit is still false.
		if(!bIsInit)
			InitNetwork();
		
		scrptWebService.sendRequestCustom("GetPackAction", "{}", this, "PacksPricesResponse",  20);
	}
	
	public void PacksPricesResponse(JsonData data)
	{
		// The callback receives a bool: false when the packs were stored, true when the status was
		// anything other than success.
		if(data["status"].ToString() == "success")
		{
			LANROREX_StaticFunctions.GetDataManager().SetIAPItems(data["data"]["pack"]);
			
			if(goObjectCallGeneric != null)
				goObjectCallGeneric.SendMessage(sCallBackNameGeneric, false, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			if(goObjectCallGeneric != null)
				goObjectCallGeneric.SendMessage(sCallBackNameGeneric, true, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void GameSharedOnFacebook(GameObject _objCallback, string _sCallbackName, string _sId)
	{
		goObjectCallFacebookShare = _objCallback;
		sCallBackNameFacebookShare = _sCallbackName;
		
		// Asks the server whether the current login name has already shared; the reply is
		// forwarded unchanged.
		scrptWebService.sendRequestCustom("HasAlreadyShareAction", "{\"username\": " + JsonString(sCurLoggedName) + "}", this, "ResponseGameSharedOnFacebook", 20);
	}
	
	public void ResponseGameSharedOnFacebook(JsonData data)
	{
		if(goObjectCallFacebookShare != null)
			goObjectCallFacebookShare.SendMessage(sCallBackNameFacebookShare, data, SendMessageOptions.DontRequireReceiver);
	}
	
	public void TestConnexion(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallTestConnexion = _objCallback;
		sCallBackNameTestConnexion = _sCallbackName;
		
		scrptWebService.sendRequestCustom("GetStateServerAction", "{}", this, "OnTestConnexionResponse", 20);
	}
	
	public void OnTestConnexionResponse(JsonData data)
	{			
		if(goObjectCallTestConnexion != null)
			goObjectCallTestConnexion.SendMessage(sCallBackNameTestConnexion, data, SendMessageOptions.DontRequireReceiver);	
	}
	#endregion
	
	#region InAppPurchase
	public void FinishAllPendingTransactions(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallIAP = _objCallback;
		sCallBackNameIAP = _sCallbackName;
		// Store kit replies go to OnPendingPurchaseResponse, the same handler as a new purchase,
		// so pending transactions are checked with the server the same way.
		LANROREX_StaticFunctions.GetStoreKit().FinishAllPendingTransactions(this.gameObject, "OnPendingPurchaseResponse");
	}
	
	/// <summary>
	/// Only records the IAP callback.
	/// </summary>
	public void ResumeAllPendingTransactions(GameObject _goCallback, string _sCallBackName)
	{
		goObjectCallIAP = _goCallback;
		sCallBackNameIAP = _sCallBackName;
	}
	
	public void OnProductListForResmueAllPendingTransactionsReceived(StoreKitCollection.StoreKitResponse _response)
	{
	}
	
	public void BuyProduct(GameObject _objCallback, string _sCallbackName, string _sProductIdentifier)
	{
		goObjectCallIAP = _objCallback;
		sCallBackNameIAP = _sCallbackName;
		
		LANROREX_StaticFunctions.GetStoreKit().BuyProduct(this.gameObject, "OnPendingPurchaseResponse", _sProductIdentifier, 1);
	}
	
	public void OnPendingPurchaseResponse(StoreKitCollection.StoreKitResponse _response)
	{
		// Purchases awaiting confirmation and product lists are sent to the server for checking;
		// every other store response type goes straight to the IAP caller.
		if(_response.responseType == StoreKitCollection.eResponseType.productPurchaseAwaitingConfirmationEvent ||
		   _response.responseType == StoreKitCollection.eResponseType.productListReceived)
		{
			// Logged-in players use BuyByAndroidAction and guests the Hs variant;
			// transactionReceipt is spliced without quotes, so sData must already be JSON text.
			if(bIsLogged)
			{
				scrptWebService.sendRequestCustom("BuyByAndroidAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"orderId\": \"" + _response.storeKitTransaction.orderId + "\", \"signature\": \"" + _response.sSignature + "\", \"productId\": \"" + _response.storeKitTransaction.productId + "\", \"transactionReceipt\": " + _response.sData +"}", this, "OnPurchaseResponseFromServer", 20);
			}
			else
			{
				scrptWebService.sendRequestCustom("BuyByAndroidHsAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"orderId\": \"" + _response.storeKitTransaction.orderId + "\", \"signature\": \"" + _response.sSignature + "\", \"productId\": \"" + _response.storeKitTransaction.productId + "\", \"transactionReceipt\": " + _response.sData +"}", this, "OnPurchaseResponseFromServer", 20);
			}
		}
		else
		{
			goObjectCallIAP.SendMessage(sCallBackNameIAP, _response.responseType, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnPurchaseResponseFromServer(JsonData data)
	{
		if(data["status"].ToString() == "success")
		{
			// A status_buy of "True" or "-1" accepts the purchase; any other value reports
			// purchaseRefused, and a request without success status reports
			// ServerCommunicationErrorBeforeConsumme.
			if(data["data"]["status_buy"].ToString() == "True" || data["data"]["status_buy"].ToString() == "-1")
			{
				// The ContainsKey check keeps Dictionary.Add from throwing when a guest buys the
				// same product again.
				if(!bIsLogged && !dBillzDicoValues.ContainsKey(data["data"]["productId"].ToString()))
				{
					dBillzDicoValues.Add(data["data"]["productId"].ToString(), data["data"]["pack"].ToString());
				}
				
				// The store is told to confirm only after the server accepts, and it answers in
				// OnPurchaseResponseFromMarket.
				LANROREX_StaticFunctions.GetStoreKit().PurchaseConfirmationFromServer(this.gameObject, "OnPurchaseResponseFromMarket", data["data"]["productId"].ToString());
			}else{
				goObjectCallIAP.SendMessage(sCallBackNameIAP, StoreKitCollection.eResponseType.purchaseRefused, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			goObjectCallIAP.SendMessage(sCallBackNameIAP, StoreKitCollection.eResponseType.ServerCommunicationErrorBeforeConsumme, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnPurchaseResponseFromMarket(StoreKitCollection.StoreKitResponse _response)
	{
		if(goObjectCallIAP != null)
		{	
			// Logged-in players reload the billz total from the server; guests add the stored pack
			// quantity locally, e.g. pack "500" with 200 billz gives 700. The dictionary lookup
			// needs the entry written in OnPurchaseResponseFromServer.
			if(bIsLogged)
			{
				scrptWebService.sendRequestCustom("GetBillzAction", "{\"username\": " + JsonString(sCurLoggedName) + "}", this, "OnBillzUpdatedResponse",  20);
			}
			else
			{
				int iQuantity = 0;
				int.TryParse(dBillzDicoValues[_response.storeKitTransaction.productId] , out iQuantity);
				
				LANROREX_StaticFunctions.GetDataManager().SetBillz(LANROREX_StaticFunctions.GetDataManager().GetNbBillz()  + iQuantity);
			}
			goObjectCallIAP.SendMessage(sCallBackNameIAP, _response.responseType, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
	
	#region HighScore
	
	public void GetHighScores(GameObject _goCallBack, string _sCallBackName , string _sort)
	{
		goObjectCallGeneric = _goCallBack;
		sCallBackNameGeneric = _sCallBackName;

		if(bIsLogged)
		{
			
			// Only "score", "billz" and "distance" send a request; any other sort sends nothing
			// and the callback is not called.
			switch(_sort)
			{
			
			case "score":
			 scrptWebService.sendRequestCustom("HighscoreByScoreAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"type\": " + JsonString(_sort) +"}", this, "HighScoreReceived", 20);
				break;
			case "billz":
			 scrptWebService.sendRequestCustom("HighscoreByBillzAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"type\": " + JsonString(_sort) +"}", this, "HighScoreReceived", 20);
				break;
			
			case "distance":
			 scrptWebService.sendRequestCustom("HighscoreByDistanceAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"type\": " + JsonString(_sort) +"}", this, "HighScoreReceived", 20);
				break;
			}
		}
		else
		{
			// Guests use one action for every sort, passing the sort as type.
			scrptWebService.sendRequestCustom("HighscoreHsAction", "{\"username\": " + JsonString(sCurLoggedName) + ", \"type\": " + JsonString(_sort) +"}", this, "HighScoreReceived", 20);
		}
		
	}
	
	public void HighScoreReceived(JsonData data)
	{
		if(goObjectCallGeneric != null)
			goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
}
