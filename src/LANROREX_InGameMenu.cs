/*
 * Creates every in-game screen once under the UI camera and connects their button events to
 * handlers here. The game manager then calls in to drive the HUD, the tutorial hint and the end of
 * a run. scrptGUICurrentGUI holds the screen that sub-screens, dialogs and confirmations return
 * to: the end screen after a run, or the boost shop after a restart. Screens change by sliding: a
 * forward slide sends the old screen left, a backward slide sends it right. One pause flag toggles
 * the game manager's pause, Time.timeScale, the sounds and the pause label together.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// In-game menu: builds the level's screens, drives the HUD for the game manager and runs the end
/// screen. Sub-screens return to the current GUI (End or the boost shop).
/// </summary>
public class LANROREX_InGameMenu : LANROREX_BaseMenu
{
	// PREFABS
	public GUI_HUD				scrptGUIHUDPrefab = null;
	public GUI_End				scrptGUIEndPrefab = null;
	public GUI_Waiter			scrptGUIWaiterPrefab = null;
	public GUI_Confirmation		scrptGUIConfirmationPrefab = null;
	public GUI_Billz			scrptGUIBillzPrefab = null;
	public GUI_HighScore		scrptGUIHighScorePrefab = null;
	public GUI_Options			scrptGUIOptionsPrefab = null;
	public GUI_Login			scrptGUILoginPrefab = null;
	public GUI_Inscription		scrptGUIInscriptionPrefab = null;
	public GUI_Nonos			scrptGUINonosPrefab = null;

	// SCENE LABELS (shown over the HUD)
	public UILabel				lblTutorialHint = null;
	public UILabel				lblPause = null;

	// SCRIPTS
	private GUI_HUD				scrptGUIHUD = null;
	private GUI_End				scrptGUIEnd = null;
	private GUI_Waiter			scrptGUIWaiter = null;
	private GUI_Confirmation	scrptGUIConfirmation = null;
	private GUI_Billz			scrptGUIBillz = null;
	private GUI_HighScore		scrptGUIHighScore = null;
	private GUI_Options			scrptGUIOptions = null;
	private GUI_Login			scrptGUILogin = null;
	private GUI_Inscription		scrptGUIInscription = null;
	private GUI_Nonos			scrptGUINonos = null;

	/// <summary>
	/// Null until ShowMenuEnd first sets it to the end screen; OnBtnRestart switches it to the
	/// boost shop and OnBtnBackFromNonos switches it back.
	/// </summary>
	private GUI_Base			scrptGUICurrentGUI = null;
	/// <summary>
	/// Every screen made by CreateScreen, so OnBtnGoBackToMenu can destroy them all in one loop.
	/// </summary>
	private List<GUI_Base>		lScreens = new List<GUI_Base>();
	private bool				bIsPaused = false;

	#region MonoBehaviour Functions
	private void Start()
	{
		// Must run before any CreateScreen call, because each new screen is handed camCameraGui
		// and scrptRoot.
		CreateUICamera();
		CreateAtlases(scrptRoot);

		// The waiter comes first: every later screen gets it.
		scrptGUIWaiter = CreateScreen(scrptGUIWaiterPrefab) as GUI_Waiter;
		scrptGUIHUD = CreateScreen(scrptGUIHUDPrefab) as GUI_HUD;
		scrptGUIEnd = CreateScreen(scrptGUIEndPrefab) as GUI_End;
		scrptGUIConfirmation = CreateScreen(scrptGUIConfirmationPrefab) as GUI_Confirmation;
		scrptGUIBillz = CreateScreen(scrptGUIBillzPrefab) as GUI_Billz;
		scrptGUIHighScore = CreateScreen(scrptGUIHighScorePrefab) as GUI_HighScore;
		scrptGUIOptions = CreateScreen(scrptGUIOptionsPrefab) as GUI_Options;
		scrptGUILogin = CreateScreen(scrptGUILoginPrefab) as GUI_Login;
		scrptGUIInscription = CreateScreen(scrptGUIInscriptionPrefab) as GUI_Inscription;
		scrptGUINonos = CreateScreen(scrptGUINonosPrefab) as GUI_Nonos;

		// The pause button is the only HUD event handled here.
		scrptGUIHUD.evtBtnPauseCliked += OnBtnPause;

		//	END SCREEN
		scrptGUIEnd.evtBtnRestartCliked += OnBtnRestart;
		// The nonos button and the restart button share one handler, so both stop the run and open
		// the boost shop.
		scrptGUIEnd.evtBtnNonosClicked += OnBtnRestart;
		scrptGUIEnd.evtBtnGoBackToMenuCliked += OnBtnGoBackToMenu;
		scrptGUIEnd.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIEnd.evtBtnHighScoreCliked += OnBtnHighScore;
		scrptGUIEnd.evtBtnOptionsCliked += OnBtnOptions;
		scrptGUIEnd.evtBtnConnectCliked += OnBtnLogin;
		scrptGUIEnd.evtConnexionError += OnConnexionError;

		//	SCREENS OPENED OVER THE CURRENT ONE
		scrptGUIBillz.evtBtnGoBackFromBillzCliked += OnBtnBackToCurrent;
		scrptGUIBillz.evtConnexionError += OnConnexionError;

		scrptGUIHighScore.evtBtnBackCliked += OnBtnBackToCurrent;
		scrptGUIHighScore.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIHighScore.evtBtnConnectCliked += OnBtnLogin;
		scrptGUIHighScore.evtConnexionError += OnConnexionError;

		scrptGUIOptions.evtBtnBackCliked += OnBtnBackToCurrent;
		scrptGUIOptions.evtBtnBillzCliked += OnBtnBillz;
		scrptGUIOptions.evtBtnConnectCliked += OnBtnLogin;

		scrptGUILogin.evtBtnGoBackCliked += OnBtnBackToCurrent;
		// Going back, signing in and skipping all slide back to the current GUI. The sender is the
		// login screen, so that is the screen that slides out.
		scrptGUILogin.evtSignedIn += OnBtnBackToCurrent;
		scrptGUILogin.evtBtnSkipCliked += OnBtnBackToCurrent;
		scrptGUILogin.evtBtnRegisterCliked += OnBtnRegister;

		// Registration always returns to the login screen, never straight to the current GUI.
		scrptGUIInscription.evtBtnGoBackCliked += OnBtnBackFromRegister;
		scrptGUIInscription.evtOnRegisterSuccess += OnBtnBackFromRegister;

		//	BOOST SHOP
		scrptGUINonos.evtBtnBackCliked += OnBtnBackFromNonos;
		scrptGUINonos.evtBtnBillzCliked += OnBtnBillz;
		scrptGUINonos.evtBtnConnectCliked += OnBtnLogin;
		scrptGUINonos.evtNotEnoughBillz += OnNotEnoughMoney;

		//	CONFIRMATION SCREEN
		scrptGUIConfirmation.evtBtnLeftCliked += OnBtnLeftConfirmationClicked;
		scrptGUIConfirmation.evtBtnRightCliked += OnBtnRightConfirmationClicked;

		// The pause label stays hidden until the first pause, and an empty key hides the tutorial
		// hint.
		lblPause.text = Language.Get("INGAME_PAUSE");
		NGUITools.SetActive(lblPause.gameObject, false);
		SetTutorialHint(string.Empty);
	}
	#endregion

	#region Called by the game manager
	public void GameIsReady()
	{
		// Only loading screens still active in the hierarchy are slid away; inactive ones are left
		// alone.
		foreach (GUI_Loading scrptLoading in FindObjectsOfType(typeof(GUI_Loading)))
			if (scrptLoading.gameObject.activeInHierarchy)
				scrptLoading.HideGUITweenToLeft();

		// The game manager goes idle right after this call, so the run is chosen on the next frame.
		StartCoroutine(DelayedBoostSelected());
	}

	private IEnumerator DelayedBoostSelected()
	{
		// Yields one frame, so BoostSelected runs only after the game manager has gone idle.
		yield return null;
		LANROREX_StaticFunctions.GetGameManager().BoostSelected();
	}

	public void ReInitHudValues()
	{
		scrptGUIHUD.SetScore(0);
		scrptGUIHUD.SetCoins(0);
		scrptGUIHUD.SetDistance(0);
	}

	public void GameStarted()
	{
		ShowHud();
		scrptGUIHUD.CreateBoostIcons();

		// The server is told about the run only when logged in. Its reply comes back by name to
		// OnStartGameResponse on this object.
		if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
			LANROREX_StaticFunctions.GetNetworkManager().StartGameDatas(gameObject, "OnStartGameResponse");
	}

	public void OnStartGameResponse(JsonData _data)
	{
		// The play id is stored only on "success"; any other status leaves sCurGameId unchanged.
		if (_data["status"].ToString() == "success")
			LANROREX_StaticFunctions.GetDataManager().sCurGameId = _data["data"]["play_id"].ToString();
	}

	public void TutorialStarted()
	{
		ShowHud();
	}

	public void TutorialEnded()
	{
		SetTutorialHint(string.Empty);
	}

	/// <summary>
	/// Shows the text of a language key over the HUD; "" hides it.
	/// </summary>
	public void SetTutorialHint(string _sKey)
	{
		// A null or empty key both hide the label and clear its text.
		bool bShown = !string.IsNullOrEmpty(_sKey);
		lblTutorialHint.text = bShown ? Language.Get(_sKey) : string.Empty;
		NGUITools.SetActive(lblTutorialHint.gameObject, bShown);
	}

	public void SetScore(int _iScore)				{ scrptGUIHUD.SetScore(_iScore); }
	public void SetTotalDistance(int _iDistance)	{ scrptGUIHUD.SetDistance(_iDistance); }
	public void SetCoinsAmount(int _iCoins)			{ scrptGUIHUD.SetCoins(_iCoins); }
	public void ShowButtonPause()					{ scrptGUIHUD.ShowButtonPause(); }
	public void HideButtonPause()					{ scrptGUIHUD.HideButtonPause(); }

	// The run's coins and nonos are added before the end screen reads the totals.
	public void ShowMenuEnd(int _iCoins, int _iDistance, int _iScore, int _iNonos, int _iNbUsedBoost)
	{
		LANROREX_DataManager scrptData = LANROREX_StaticFunctions.GetDataManager();
		// The run's coins are added to the stored billz; for example, 120 billz plus 35 coins
		// stores 155.
		scrptData.SetBillz(scrptData.GetNbBillz() + _iCoins);
		scrptData.SetNbNonos(scrptData.GetNbNonos() + _iNonos);

		scrptGUIHUD.HideGUI();
		// From here on, sub-screens opened from the end screen return to it.
		scrptGUICurrentGUI = scrptGUIEnd;
		scrptGUIEnd.ShowGUITween(null, 1);
		scrptGUIEnd.SetValues(_iCoins, _iDistance, _iScore);

		// When logged in, the end screen gets the server reply through "DataReceivedFromServer".
		// Otherwise it is marked ready at once.
		if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
			LANROREX_StaticFunctions.GetNetworkManager().EndGameDatas(scrptGUIEnd.gameObject, "DataReceivedFromServer", _iCoins, _iDistance, _iNonos, _iNbUsedBoost, _iScore);
		else
			scrptGUIEnd.ForceIsReady();
	}
	#endregion

	#region Functions
	private GUI_Base CreateScreen(GUI_Base _scrptPrefab)
	{
		GUI_Base scrptGUI = _scrptPrefab.CreateGUI(null);
		scrptGUI.InitGUI(camCameraGui, true, 1, scrptRoot);
		// When the waiter itself is created, scrptGUIWaiter is still null, so the waiter receives
		// null here.
		scrptGUI.SetGUIWaiter(scrptGUIWaiter);
		lScreens.Add(scrptGUI);
		return scrptGUI;
	}

	// The pause button stays hidden until the game manager shows it when the play starts.
	private void ShowHud()
	{
		// Clears the pause state, so the next press of the pause button pauses rather than
		// resumes.
		bIsPaused = false;
		NGUITools.SetActive(lblPause.gameObject, false);
		scrptGUIHUD.ShowGUI(null);
		scrptGUIHUD.HideButtonPause();
	}

	/// <summary>
	/// Forward: _scrptFrom leaves to the left and _scrptTo comes from the right; backward the reverse.
	/// </summary>
	private void Slide(GUI_Base _scrptFrom, GUI_Base _scrptTo, bool _bForward)
	{
		if (_bForward)
			_scrptFrom.HideGUITweenToLeft();
		else
			_scrptFrom.HideGUITweenToRight();
		// Passes the old screen and a direction of 1 for forward or -1 for backward.
		_scrptTo.ShowGUITween(_scrptFrom, _bForward ? 1 : -1);
	}
	#endregion

	#region GUI EVENT
	// HUD
	private void OnBtnPause(object _sender)
	{
		// The first press sets the flag to true: the game manager pauses, timeScale becomes 0,
		// sounds pause and the label shows. The next press reverses all four.
		bIsPaused = !bIsPaused;
		LANROREX_StaticFunctions.GetGameManager().SetPause(bIsPaused);
		Time.timeScale = bIsPaused ? 0 : 1;
		if (bIsPaused)
			LANROREX_StaticFunctions.GetSound().PauseAllSound();
		else
			LANROREX_StaticFunctions.GetSound().UnpauseAllSound();
		NGUITools.SetActive(lblPause.gameObject, bIsPaused);
	}

	// END
	private void OnBtnRestart(object _sender)
	{
		// The player is stopped and the level cleared before the boost shop opens. The shop then
		// becomes the current GUI, so screens opened from it return to it.
		LANROREX_StaticFunctions.GetGameManager().StopPlayer();
		LANROREX_StaticFunctions.GetGameManager().ClearForRestart();
		Slide(scrptGUIEnd, scrptGUINonos, true);
		scrptGUICurrentGUI = scrptGUINonos;
	}

	private void OnBtnGoBackToMenu(object _sender)
	{
		// Time.timeScale is global and outlives the scene, so it is set back to 1 in case the
		// player left from pause.
		Time.timeScale = 1;
		PlayerPrefs.SetString("LevelToLoad", "MainMenu");
		// The screens hang under the persistent GUI camera, so they must go before the scene does.
		foreach (GUI_Base scrptGUI in lScreens)
			Destroy(scrptGUI.gameObject);
		Application.LoadLevel("Loading");
	}

	// SUB-SCREENS: each opens from the screen that asked and returns to the current GUI
	private void OnBtnBillz(object _sender)		{ Slide((GUI_Base)_sender, scrptGUIBillz, true); }
	private void OnBtnHighScore(object _sender)	{ Slide((GUI_Base)_sender, scrptGUIHighScore, true); }
	private void OnBtnOptions(object _sender)		{ Slide((GUI_Base)_sender, scrptGUIOptions, true); }
	private void OnBtnLogin(object _sender)		{ Slide((GUI_Base)_sender, scrptGUILogin, true); }

	private void OnBtnBackToCurrent(object _sender)
	{
		Slide((GUI_Base)_sender, scrptGUICurrentGUI, false);
	}

	private void OnBtnRegister(object _sender)			{ Slide(scrptGUILogin, scrptGUIInscription, true); }
	private void OnBtnBackFromRegister(object _sender)	{ Slide(scrptGUIInscription, scrptGUILogin, false); }

	// BOOST SHOP: leaving it starts the next run
	private void OnBtnBackFromNonos(object _sender)
	{
		// The shop has no screen to slide to; it only leaves to the right. The game manager then
		// takes over through BoostSelected.
		scrptGUINonos.HideGUITweenToRight();
		scrptGUICurrentGUI = scrptGUIEnd;
		LANROREX_StaticFunctions.GetGameManager().BoostSelected();
	}

	private void OnNotEnoughMoney(object _sender)
	{
		// The current screen leaves left and the confirmation comes in from the right; the left
		// confirmation button later slides it back.
		scrptGUICurrentGUI.HideGUITweenToLeft();
		scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, 1, "CONFIRMATION_YES", "CONFIRMATION_NO", "CONFIRMATION_NOT_ENOUGH_BILLZ", AdditionnalCollection.eConfirmationType.NotEnoughBillz);
	}

	// The error dialog lays over the current screen without hiding it.
	private void OnConnexionError(object _sender)
	{
		// Unlike OnNotEnoughMoney, the current screen is not hidden, and the second button label
		// is empty.
		scrptGUIConfirmation.OffSetGUIForTweenIn();
		scrptGUIConfirmation.ShowGUITween(scrptGUICurrentGUI, 1, "CONFIRMATION_OK", "", "CONFIRMATION_SERVER_ERROR", AdditionnalCollection.eConfirmationType.ComunicationError);
	}

	// CONFIRMATION: only the not-enough-billz dialog has a left button here
	private void OnBtnLeftConfirmationClicked(object _sender)
	{
		// Slides backward to whichever screen is current.
		Slide(scrptGUIConfirmation, scrptGUICurrentGUI, false);
	}

	private void OnBtnRightConfirmationClicked(object _sender)
	{
		// A communication error only hides the dialog. Otherwise a logged-in player goes forward
		// to the billz screen, and a logged-out player goes backward to the login screen.
		if (scrptGUIConfirmation.confirmationType == AdditionnalCollection.eConfirmationType.ComunicationError)
			scrptGUIConfirmation.HideGUITweenToRight();
		else if (LANROREX_StaticFunctions.GetNetworkManager().GetIsLogged())
			Slide(scrptGUIConfirmation, scrptGUIBillz, true);
		else
			Slide(scrptGUIConfirmation, scrptGUILogin, false);
	}
	#endregion
}
