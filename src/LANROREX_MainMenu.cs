/*
 * Builds the main-menu screens from prefabs, links each screen's button events to handlers here,
 * and moves between screens with slide tweens. scrptGUICurrentGUI holds the screen the player is
 * treated as being on. Most handlers hide that screen or a fixed one, show the next screen with
 * the previous one passed in, and sometimes reassign the current screen. Start computes the screen
 * size, and InitMenu then builds and wires everything; one second later DelayedShowMenu shows the
 * login screen or the home screen, or starts web sign-in. Pressing Play stores the level name,
 * destroys the screens and loads the Loading scene.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// scrptRoot, camCameraGui, CreateUICamera and CreateAtlases are used here but not declared in this
/// class, so they come from LANROREX_BaseMenu.
/// </summary>
public class LANROREX_MainMenu : LANROREX_BaseMenu
{
	// PREFABS
	public GUI_Home				scrptGUIHomePrefab = null;
	public GUI_Billz			scrptGUIBillzPrefab = null;
	public GUI_Options			scrptGUIOptionsPrefab = null;
	public GUI_Home2			scrptGUIHome2Prefab = null;
	public GUI_Achievements		scrptGUIAchievementsPrefab = null;
	public GUI_Login			scrptGUILoginPrefab = null;
	public GUI_Confirmation		scrptGUIConfirmationPrefab = null;
	public GUI_Loading			scrptGUILoadingPrefab = null;
	public GUI_HighScore		scrptGUIHighScorePrefab = null;
	public GUI_Waiter			scrptGUIWaiterPrefab = null;
	public GUI_Inscription		scrptGUIIncriptionPrefab = null;
	public GUI_Nonos			scrptGUINonosPrefab = null;
	public GUI_Cursor			scrptGUICursorPrefab = null;
	public GUI_RateMe			scrptGUIRateMePrefab = null;
	
	// SCRIPTS
	private GUI_Home			scrptGUIHome = null;
	private GUI_Billz			scrptGUIBillz = null;
	private GUI_Options			scrptGUIOptions = null;
	private GUI_Home2			scrptGUIHome2 = null;
	private GUI_Achievements	scrptGUIAchievements = null;
	private GUI_Login			scrptGUILogin = null;
	private GUI_Confirmation	scrptGUIConfirmation = null;
	private GUI_Loading			scrptGUILoading = null;
	private GUI_HighScore		scrptGUIHighScore = null;
	private GUI_Waiter			scrptGUIWaiter = null;
	private GUI_Inscription 	scrptGUIIncription = null;
	private GUI_Nonos			scrptGUINonos = null;
	private GUI_Cursor			scrptGUICursor = null;
	private GUI_RateMe			scrptGUIRateMe = null;

	/// <summary>
	/// Null until DelayedShowMenu or OnSignInResponse assigns it; the handlers that dereference it
	/// expect it to be set by then.
	/// </summary>
	private GUI_Base			scrptGUICurrentGUI = null;

	//
	// MonoBehaviour Functions
	//
	#region MonoBehaviour Functions
	private void Start()
	{
		LANROREX_StaticFunctions.ComputeScreenInitSize();
		InitMenu();
	}
	#endregion
		
    //
	//	Member Functions
	//
	// PRIVATE --->
	#region Functions
	private void		InitMenu()
	{
		// The camera is created first because every InitGUI call below takes camCameraGui.
		CreateUICamera();

		//	GENERATE AND CENTERED NGUI ATLAS
		CreateAtlases(scrptRoot);

		//	MENUS CLONE
		scrptGUIHome = scrptGUIHomePrefab.CreateGUI(scrptGUIHome) as GUI_Home;
		scrptGUIBillz = scrptGUIBillzPrefab.CreateGUI(scrptGUIBillz) as GUI_Billz;
		scrptGUIHome2 = scrptGUIHome2Prefab.CreateGUI(scrptGUIHome2) as GUI_Home2;
		scrptGUIOptions = scrptGUIOptionsPrefab.CreateGUI(scrptGUIOptions) as GUI_Options;
		scrptGUIAchievements = scrptGUIAchievementsPrefab.CreateGUI(scrptGUIAchievements) as GUI_Achievements;
		scrptGUILogin = scrptGUILoginPrefab.CreateGUI(scrptGUILogin) as GUI_Login;
		scrptGUIConfirmation = scrptGUIConfirmationPrefab.CreateGUI(scrptGUIConfirmation) as GUI_Confirmation;
		scrptGUIHighScore = scrptGUIHighScorePrefab.CreateGUI(scrptGUIHighScore) as GUI_HighScore;
		scrptGUIWaiter = scrptGUIWaiterPrefab.CreateGUI(scrptGUIWaiter) as GUI_Waiter;
		scrptGUIIncription = scrptGUIIncriptionPrefab.CreateGUI(scrptGUIIncription) as GUI_Inscription;
		scrptGUINonos = scrptGUINonosPrefab.CreateGUI(scrptGUINonos) as GUI_Nonos;

		// When an object tagged GUI_Loading already exists, its component is reused without
		// calling InitGUI; otherwise a new loading screen is created and initialised.
		GameObject goLoading = GameObject.FindGameObjectWithTag("GUI_Loading");

		if (goLoading == null)
		{
			scrptGUILoading = scrptGUILoadingPrefab.CreateGUI(scrptGUILoading) as GUI_Loading;
			scrptGUILoading.InitGUI(camCameraGui, true, 1, scrptRoot);
		}
		else
		{
			scrptGUILoading = goLoading.GetComponent<GUI_Loading>();
		}

		// The cursor exists only in GCluster builds that are not standalone, and stays null
		// otherwise; DelayedShowMenu checks the same condition before showing it, and
		// DestroyGuiBeforeSceneChange checks for null.
		if (LANROREX_StaticFunctions.GetIsGClusterVersion() && !LANROREX_StaticFunctions.GetIsStandAloneVersion())
		{
			scrptGUICursor = scrptGUICursorPrefab.CreateGUI(scrptGUICursor) as GUI_Cursor;
			scrptGUICursor.InitGUI(camCameraGui, true, 1, scrptRoot);
		}

		// The rate prompt exists only when GetCanBeRated is true; DelayedCheckRateMe relies on it
		// being built here. All three of its handlers hide it and re-enable the current screen's
		// buttons in the same way.
		if (LANROREX_StaticFunctions.GetCanBeRated())
		{
			scrptGUIRateMe = scrptGUIRateMePrefab.CreateGUI(scrptGUIRateMe) as GUI_RateMe;
			scrptGUIRateMe.InitGUI(camCameraGui, true, 1, scrptRoot);

			scrptGUIRateMe.evtBtnNoCliked += OnBtnYesRateMe;
			scrptGUIRateMe.evtBtnYesCliked += OnBtnNoRateMe;
			scrptGUIRateMe.evtBtnLaterCliked += OnBtnLaterRateMe;

		}

		// The single waiter is initialised before it is handed to several screens through
		// SetGUIWaiter, so they all share one instance.
		scrptGUIWaiter.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIHome.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIHome.evtBtnPlayCliked += OnBtnPlay;
		scrptGUIHome.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIHome.evtBtnNextPageCliked += OnBtnNextPage;
		scrptGUIHome.evtBtnConnectCliked += OnBtnLogin;
		scrptGUIHome.evtBtnNonosClicked += OnBtnNonosHomeClicked;
		scrptGUIHome.evtBtnBackClicked += OnBtnBackFromHomeClicked;

		scrptGUIHome.SetGUIWaiter(scrptGUIWaiter);

		scrptGUIHome2.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIHome2.evtBtnBackCliked += OnBtnBackFromHome2;
		scrptGUIHome2.evtBtnAchievementsCliked += OnBtnAchievements;
		scrptGUIHome2.evtBtnOptionsCliked += OnBtnOptions;
		scrptGUIHome2.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIHome2.evtBtnHighScoreCliked += OnBtnHighScore;
		scrptGUIHome2.evtBtnConnectCliked += OnBtnLogin;
		scrptGUIHome2.evtBtnNonosClicked += OnBtnNonosClicked;

		//	NONOS SCREEN
		scrptGUINonos.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUINonos.evtBtnBackCliked += OnBtnBackFromNonos;
		scrptGUINonos.evtBtnBillzCliked += OnBtnBillz;
		scrptGUINonos.evtBtnConnectCliked += OnBtnLogin;
		// Nonos reports a shortage of billz through this event, which opens the confirmation
		// dialog from the current screen.
		scrptGUINonos.evtNotEnoughBillz += OnNotEnoughMoney;
		scrptGUINonos.SetGUIWaiter(scrptGUIWaiter);

		//	LOGIN SCREEN
		scrptGUILogin.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUILogin.evtBtnGoBackCliked += OnBtnBackFromLogin;
		scrptGUILogin.evtSignedIn += OnUserSignedIn;
		scrptGUILogin.evtBtnSkipCliked += OnUserSkipedAuthentification;
		scrptGUILogin.evtBtnRegisterCliked += OnBtnRegisterClicked;

		scrptGUILogin.SetGUIWaiter(scrptGUIWaiter);

		//	ACHIEVEMENT SCREEN
		scrptGUIAchievements.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIAchievements.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIAchievements.evtBtnBackCliked += OnBtnBackFromAchievements;

		scrptGUIAchievements.SetGUIWaiter(scrptGUIWaiter);


		scrptGUIAchievements.evtBtnConnectCliked += OnBtnLogin;

		//	OPTIONS SCREEN
		scrptGUIOptions.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIOptions.evtBtnBackCliked += OnBtnBackFromOptions;
		scrptGUIOptions.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIOptions.evtBtnConnectCliked += OnBtnLogin;

		scrptGUIOptions.SetGUIWaiter(scrptGUIWaiter);

		//	BILLZ SCREEN
		scrptGUIBillz.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIBillz.evtBtnGoBackFromBillzCliked += OnBtnBackFromBillz;
		scrptGUIBillz.evtConnexionError += OnConnexionError;

		scrptGUIBillz.SetGUIWaiter(scrptGUIWaiter);

		//	CONFIRMATION SCREEN
		scrptGUIConfirmation.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIConfirmation.evtBtnLeftCliked += OnBtnLeftConfirmationClicked;
		scrptGUIConfirmation.evtBtnRightCliked += OnBtnRightConfirmationClicked;

		//	HIGH SCORE SCREEN
		scrptGUIHighScore.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIHighScore.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIHighScore.evtBtnBackCliked += OnBtnBackFromHighScore;

		scrptGUIHighScore.SetGUIWaiter(scrptGUIWaiter);

		scrptGUIHighScore.evtBtnConnectCliked += OnBtnLogin;
		scrptGUIHighScore.evtConnexionError += OnConnexionError;

		//	INSRIPTION SCREEN
		scrptGUIIncription.InitGUI(camCameraGui, true, 1, scrptRoot);
		scrptGUIIncription.evtBtnGoBackCliked += OnBtnBackFromRegisterClicked;
		scrptGUIIncription.evtOnRegisterSuccess += OnRegisterSuccess;
		
		scrptGUIIncription.SetGUIWaiter(scrptGUIWaiter);

		// Building is finished here, but showing the first screen waits for the coroutine's delay.
		StartCoroutine(DelayedShowMenu());
	}

	//
	//	GUI EVENT
	//<

	// GENERAL CATCH EVENTS
	private void OnNotEnoughMoney(object _sender)
	{
		// The current screen slides away; the button pressed in the dialog is later handled by the
		// left and right confirmation handlers, which decide by the confirmation type passed here.
		scrptGUICurrentGUI.HideGUITweenToLeft();

		if (LANROREX_StaticFunctions.GetIsGClusterVersion())
		{
			scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, 1, "", "CONFIRMATION_OK", "CONFIRMATION_NOT_ENOUGH_BILLZ_GCLUSTER", AdditionnalCollection.eConfirmationType.NotEnoughBillzGCluster);
		}
		else
		{
			scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, 1, "CONFIRMATION_YES", "CONFIRMATION_NO", "CONFIRMATION_NOT_ENOUGH_BILLZ", AdditionnalCollection.eConfirmationType.NotEnoughBillz);
		}
	}

	private void OnConnexionError(object _sender)
	{
		// The dialog overlays the current screen without hiding it; for ComunicationError, only
		// the right-button handler acts, by hiding the dialog.
		scrptGUIConfirmation.OffSetGUIForTweenIn();
		scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, 1, "CONFIRMATION_OK", "", "CONFIRMATION_SERVER_ERROR", AdditionnalCollection.eConfirmationType.ComunicationError);
	}

	// RATE ME
	private void OnBtnYesRateMe(object _sender)
	{
		scrptGUIRateMe.HideGUI();
		scrptGUICurrentGUI.EnableButtons();
	}

	private void OnBtnNoRateMe(object _sender)
	{
		scrptGUIRateMe.HideGUI();
		scrptGUICurrentGUI.EnableButtons();
	}

	private void OnBtnLaterRateMe(object _sender)
	{
		scrptGUIRateMe.HideGUI();
		scrptGUICurrentGUI.EnableButtons();
	}

	// INSCRIPTION
	private void OnBtnBackFromRegisterClicked(object _sender)
	{
		// Returns to login; scrptGUICurrentGUI is not changed, so it stays the screen from which
		// login was opened.
		scrptGUIIncription.HideGUITweenToLeft();
		scrptGUILogin.ShowGUITween(scrptGUICurrentGUI);
	}
	
	private void OnRegisterSuccess(object _sender)
	{
		scrptGUIIncription.HideGUITweenToLeft();
		scrptGUILogin.ShowGUITween(scrptGUICurrentGUI);
	}

	// LOGIN
	private void OnUserSignedIn(object _sender)
	{
		// If login was the first screen shown, Home becomes current; otherwise the screen that
		// opened login slides back. Either way the achievements are then filled.
		scrptGUILogin.HideGUITweenToLeft();
		if (scrptGUICurrentGUI == scrptGUILogin)
		{
			scrptGUIHome.ShowGUITween(scrptGUILogin, 1);
			scrptGUICurrentGUI = scrptGUIHome;
		}
		else
		{
			scrptGUICurrentGUI.ShowGUITween(null, 1);
		}

		InitMenuWithLoginDatas();
	}

	/// <summary>
	/// Skipping from a login opened on HighScore or Achievements returns to Home2 instead. Example:
	/// opened from HighScore, skip shows Home2 and makes it current.
	/// </summary>
	private void OnUserSkipedAuthentification(object _sender)
	{
		scrptGUILogin.HideGUITweenToLeft();
		if (scrptGUICurrentGUI == scrptGUILogin)
		{
			scrptGUIHome.ShowGUITween(scrptGUILogin, 1);
			scrptGUICurrentGUI = scrptGUIHome;
		}
		else
		{
			if (scrptGUICurrentGUI == scrptGUIHighScore || scrptGUICurrentGUI == scrptGUIAchievements)
			{
				scrptGUICurrentGUI = scrptGUIHome2;
			}

			scrptGUICurrentGUI.ShowGUITween(null, 1);
		}
	}
	
	private void OnBtnBackFromLogin(object _sender)
	{
		scrptGUILogin.HideGUITweenToLeft();
		scrptGUICurrentGUI.ShowGUITween(null, 1);
	}

	private void OnBtnRegisterClicked(object _sender)
	{
		// Login slides right while registration enters from the left; the current screen is
		// unchanged throughout the register flow.
		scrptGUILogin.HideGUITweenToRight();
		scrptGUIIncription.OffSetGUIForTweenInLeft();
		scrptGUIIncription.ShowGUITween(scrptGUILogin);
	}

	// BILLZ
	private void OnBtnBillz(object _sender)
	{
		// The current screen is not reassigned, so the back button on the billz screen returns
		// there; OnBtnRightConfirmationClicked also calls this with a null sender.
		scrptGUICurrentGUI.HideGUITweenToLeft();
		scrptGUIBillz.ShowGUITween(scrptGUICurrentGUI, 1);
	}
	
	private void OnBtnBackFromBillz(object _sender)
	{
		scrptGUIBillz.HideGUITweenToRight();
		scrptGUICurrentGUI.ShowGUITween(scrptGUIBillz);
	}

	// MAIN MENU 1
	private void OnBtnPlay(object _sender)
	{
		scrptGUIHome.HideGUITweenToLeft();
		// On Home both calls hide the same screen; the loading screen shows while the scene change
		// waits one second.
		scrptGUICurrentGUI.HideGUITweenToLeft();

		scrptGUILoading.ShowGUITween(null, 1);
		scrptGUILoading.StartLoading();

		StartCoroutine(DelayedLoadScene("Level1", 1f));
	}

	private void OnBtnBackFromHomeClicked(object _sender)
	{
		scrptGUIConfirmation.OffSetGUIForTweenIn();
		// The quit dialog overlays Home; its right button quits the application, and its left
		// button only closes the dialog.
		scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, "CONFIRMATION_YES", "", "CONFIRMATION_QUIT_THE_GAME", AdditionnalCollection.eConfirmationType.QuitGame);
	}

	private void OnBtnNextPage(object _sender)
	{
		scrptGUIHome.HideGUITweenToLeft();
		scrptGUIHome2.ShowGUITween(scrptGUIHome, 1);
		scrptGUICurrentGUI = scrptGUIHome2;
	}

	// MAIN MENU 2
	private void OnBtnBackFromHome2(object _sender)
	{
		scrptGUIHome2.HideGUITweenToRight();
		// Back moves hide to the right and mostly pass -1, while forward moves hide to the left
		// and mostly pass 1.
		scrptGUIHome.ShowGUITween(scrptGUIHome2, -1);
		scrptGUICurrentGUI = scrptGUIHome;
	}
	
	private void OnBtnAchievements(object _sender)
	{
		scrptGUIHome2.HideGUITweenToLeft();
		scrptGUIAchievements.ShowGUITween(scrptGUIHome2, 1);
		scrptGUICurrentGUI = scrptGUIAchievements;
	}

	private void OnBtnLogin(object _sender)
	{
		// Login can open over any screen; because the current screen stays unchanged, sign-in,
		// skip and back all return relative to it.
		scrptGUICurrentGUI.HideGUITweenToRight();
		scrptGUILogin.ShowGUITween(scrptGUICurrentGUI, -1);
	}
	
	private void OnBtnOptions(object _sender)
	{
		scrptGUIHome2.HideGUITweenToLeft();
		scrptGUIOptions.ShowGUITween(scrptGUIHome2);
		scrptGUICurrentGUI = scrptGUIOptions;
	}

	private void OnBtnNonosClicked(object _sender)
	{
		scrptGUIHome2.HideGUITweenToLeft();
		scrptGUINonos.ShowGUITween(scrptGUIHome2);
		// Records which home screen opened Nonos, so OnBtnBackFromNonos returns to that one.
		scrptGUINonos.scrptMainPrevious = scrptGUIHome2;
		scrptGUICurrentGUI = scrptGUINonos;
	}

	private void OnBtnNonosHomeClicked(object _sender)
	{
		scrptGUIHome.HideGUITweenToLeft();
		scrptGUINonos.ShowGUITween(scrptGUIHome);
		scrptGUINonos.scrptMainPrevious = scrptGUIHome;
		scrptGUICurrentGUI = scrptGUINonos;
	}

	private void OnBtnHighScore(object _sender)
	{
		scrptGUIHome2.HideGUITweenToLeft();
		scrptGUIHighScore.ShowGUITween(scrptGUIHome2);
		scrptGUICurrentGUI = scrptGUIHighScore;	
	}
	
	private void OnBtnBackFromNonos(object _sender)
	{
		scrptGUINonos.HideGUITweenToRight();
		scrptGUINonos.scrptMainPrevious.ShowGUITween(scrptGUINonos, -1);
		scrptGUICurrentGUI = scrptGUINonos.scrptMainPrevious;
	}

	private void OnBtnBackFromOptions(object _sender)
	{
		scrptGUIOptions.HideGUITweenToRight();
		scrptGUIHome2.ShowGUITween(scrptGUIOptions, -1);
		scrptGUICurrentGUI = scrptGUIHome2;
	}
	
	private void OnBtnBackFromAchievements(object _sender)
	{
		scrptGUIAchievements.HideGUITweenToRight();
		scrptGUIHome2.ShowGUITween(scrptGUIAchievements, -1);
		scrptGUICurrentGUI = scrptGUIHome2;
	}

	// CONFIRMATION
	
	private void OnBtnLeftConfirmationClicked(object _sender)
	{
		// The sender is cast without a check, and any type not listed does nothing. NotEnoughBillz
		// and its GCluster variant bring back the screen that slid away in OnNotEnoughMoney, while
		// the other listed types only close the dialog.
		GUI_Confirmation confirmation = (GUI_Confirmation)_sender;
		
		switch (confirmation.confirmationType)
		{
		case AdditionnalCollection.eConfirmationType.NeedToLoginToBuyBillz:
		{
			scrptGUIConfirmation.HideGUITweenToRight();
		}break;

		case AdditionnalCollection.eConfirmationType.NotEnoughBillzGCluster:
		{
			scrptGUICurrentGUI.ShowGUITween(scrptGUIConfirmation, -1);
			scrptGUIConfirmation.HideGUITweenToRight();
		}break;

		case AdditionnalCollection.eConfirmationType.NotEnoughBillz:
		{
			scrptGUICurrentGUI.ShowGUITween(scrptGUIConfirmation, -1);
			scrptGUIConfirmation.HideGUITweenToRight();
		}break;
			
		case AdditionnalCollection.eConfirmationType.QuitGame:
		{
			scrptGUIConfirmation.HideGUITweenToRight();
		}break;
		}
	}
	
	private void OnBtnRightConfirmationClicked(object _sender)
	{
		GUI_Confirmation confirmation = (GUI_Confirmation)_sender;
		
		switch (confirmation.confirmationType)
		{
		case AdditionnalCollection.eConfirmationType.NeedToLoginToBuyBillz:
		{
			scrptGUIConfirmation.HideGUITweenToRight();
			scrptGUICurrentGUI.HideGUITweenToRight();
			scrptGUILogin.ShowGUITween(scrptGUICurrentGUI, -1);
		}break;
			
		case AdditionnalCollection.eConfirmationType.NotEnoughBillz:
		{
			// When logged in the player goes to the billz screen; otherwise to login, with the
			// current screen kept as the return point.
			if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
			{
				scrptGUIConfirmation.HideGUITweenToLeft();
				OnBtnBillz(null);
			}
			else
			{
				scrptGUIConfirmation.HideGUITweenToRight();
				scrptGUILogin.ShowGUITween(scrptGUICurrentGUI, -1);
			}
		}break;

		case AdditionnalCollection.eConfirmationType.ComunicationError:
		{
			scrptGUIConfirmation.HideGUITweenToRight();
		}break;

		case AdditionnalCollection.eConfirmationType.QuitGame:
		{
			Application.Quit();
		}break;

		}
		
	}

	// HIGH SCORE
	private void OnBtnBackFromHighScore(object _sender)
	{
		scrptGUIHighScore.HideGUITweenToRight();
		scrptGUIHome2.ShowGUITween(scrptGUIHighScore);
		scrptGUICurrentGUI = scrptGUIHome2;
	}


	//
	// COUROUTINES
	//

	private IEnumerator			DelayedShowMenu()
	{
		// All start-up routing waits one second after InitMenu.
		yield return new WaitForSeconds(1.0f);
		
		bool bForceMobile = false;
		
		if (LANROREX_StaticFunctions.GetIsWebVersion() && !LANROREX_StaticFunctions.GetIsGClusterVersion())
		{
			// Web builds outside GCluster send a sign-in request whose reply calls
			// OnSignInResponse by name on this object; the loading screen stays up until then.
			LANROREX_StaticFunctions.GetNetworkManager().WebVersionAltSignIn(gameObject, "OnSignInResponse");
		}
		else if (!LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged() &&
			    !LANROREX_StaticFunctions.GetNetworkManager().GetOffLineMode()
		         && (bForceMobile || LANROREX_StaticFunctions.GetIsMobileDevice()))
		{
			// On mobile, when the player is neither logged in nor offline, login is the first
			// screen and becomes current.
			scrptGUILoading.HideGUITweenToLeft();
			scrptGUILogin.ShowGUITween(null, 1);
			scrptGUICurrentGUI = scrptGUILogin;
		}
		else
		{
			scrptGUILoading.HideGUITweenToLeft();
			
			if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
			{
				InitMenuWithLoginDatas();
			}

			if (LANROREX_StaticFunctions.GetIsGClusterVersion() && !LANROREX_StaticFunctions.GetIsStandAloneVersion())
			{
				scrptGUICursor.ShowGUI(null);
			}
			
			scrptGUICurrentGUI = scrptGUIHome;
			scrptGUIHome.ShowGUITween(null);
		}

		// The rate check runs whichever branch was taken above, and shows the prompt half a second
		// later.
		if (LANROREX_StaticFunctions.GetNeedToBeRated())
		{
			StartCoroutine(DelayedCheckRateMe());
		}
	}

	private IEnumerator			DelayedCheckRateMe()
	{
		yield return new WaitForSeconds(0.5f);

		// The current screen's buttons stay disabled until one of the rate-prompt handlers enables
		// them again.
		scrptGUICurrentGUI.DisableButtons();

		scrptGUIRateMe.ShowGUITween(scrptGUICurrentGUI, 1);
	}

	/// <summary>
	/// Public so that the name-based callback requested in DelayedShowMenu can reach it.
	/// </summary>
	public void					OnSignInResponse(JsonData _data)
	{
		InitMenuWithLoginDatas();
		
		scrptGUICurrentGUI = scrptGUIHome;
		scrptGUILoading.HideGUITweenToLeft();
		scrptGUIHome.ShowGUITween(null, 1);
	}

	private void				InitMenuWithLoginDatas()
	{
		// The only login-dependent data refreshed so far is the achievement list.
		scrptGUIAchievements.FillAchievement();
	}

	private IEnumerator			DelayedLoadScene(string _sScene, float _fDelay)
	{
		yield return new WaitForSeconds(_fDelay);

		DestroyGuiBeforeSceneChange();

		// The target level is stored under "LevelToLoad" before the Loading scene is loaded by
		// name.
		PlayerPrefs.SetString("LevelToLoad", _sScene);
		
		Application.LoadLevel("Loading");
	}

	//	destroy gui that won't be shown again to save memory
	private void				DestroyGuiBeforeSceneChange()
	{
		// The loading screen is not destroyed here; InitMenu reuses an object tagged GUI_Loading
		// whenever one exists.
		Destroy(scrptGUIHome.gameObject);
		if (scrptGUICursor != null)
		{
			Destroy(scrptGUICursor.gameObject);
		}
		if (scrptGUIRateMe != null)
		{
			Destroy(scrptGUIRateMe.gameObject);
		}
		Destroy(scrptGUIBillz.gameObject);
		Destroy(scrptGUIOptions.gameObject);
		Destroy(scrptGUIHome2.gameObject);
		Destroy(scrptGUIAchievements.gameObject);
		Destroy(scrptGUILogin.gameObject);
		Destroy(scrptGUIConfirmation.gameObject);
		Destroy(scrptGUIWaiter.gameObject);
		Destroy(scrptGUIIncription.gameObject);
	}
	#endregion
}
