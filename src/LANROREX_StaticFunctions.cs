using UnityEngine;

/// <summary>
/// Global access to the managers (found once, found again after a scene change destroyed them)
/// and platform, screen and rating helpers.
/// </summary>
public static class LANROREX_StaticFunctions
{
	#region Variables
	public static GUI_Base							scrptCurrentGui;
	public static int								iInitScreenWidth;
	public static int								iInitScreenHeight;

	private static LANROREX_DataManager				scrptDataManager;
	private static LANROREX_NetworkManager			scrptNetworkManager;
	private static LANROREX_ShareManager			scrptShareManager;
	private static LANROREX_StoreKit				scrptStoreKit;
	private static LANROREX_VariableStore			scrptVariableStore;
	private static AdvertisingManager				scrptAdvertisingManager;
	private static LANROREX_GameManager				scrptGameManager;
	private static LANROREX_InputManager			scrptInputManager;
	private static LANROREX_Sound					scrptSound;
	#endregion

	#region Managers
	/// <summary>
	/// A destroyed object compares equal to null, so the cache is refreshed after a scene change.
	/// </summary>
	private static T Find<T>(ref T _scrptCache) where T : Object
	{
		if (_scrptCache == null)
			_scrptCache = Object.FindObjectOfType(typeof(T)) as T;
		return _scrptCache;
	}

	public static LANROREX_DataManager		GetDataManager()			{ return Find(ref scrptDataManager); }
	public static LANROREX_NetworkManager	GetNetworkManager()			{ return Find(ref scrptNetworkManager); }
	public static LANROREX_ShareManager		GetShareManager()			{ return Find(ref scrptShareManager); }
	public static LANROREX_StoreKit			GetStoreKit()				{ return Find(ref scrptStoreKit); }
	public static LANROREX_VariableStore	GetVariableStore()			{ return Find(ref scrptVariableStore); }
	public static AdvertisingManager		GetAdvertisingManager()		{ return Find(ref scrptAdvertisingManager); }
	public static LANROREX_GameManager		GetGameManager()			{ return Find(ref scrptGameManager); }
	public static LANROREX_InputManager		GetInputManager()			{ return Find(ref scrptInputManager); }
	public static LANROREX_Sound			GetSound()					{ return Find(ref scrptSound); }
	#endregion

	#region Platform
	public static bool GetIsWebVersion()
	{
		return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
	}

	public static bool GetIsStandAloneVersion()
	{
		return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer;
	}

	public static bool GetIsMobileDevice()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static bool GetIsGClusterVersion()
	{
#if GCLUSTER
		return true;
#else
		return false;
#endif
	}

	public static void ComputeScreenInitSize()
	{
		iInitScreenWidth	= Screen.width;
		iInitScreenHeight	= Screen.height;
	}
	#endregion

	#region Rating
	/// <summary>
	/// Mobile only, and only until the player rated or refused ("bRated" = 1).
	/// </summary>
	public static bool GetCanBeRated()
	{
		return GetIsMobileDevice() && PlayerPrefs.GetInt("bRated", 0) == 0;
	}

	/// <summary>
	/// Counts the launches and asks for a rating on every third one.
	/// </summary>
	public static bool GetNeedToBeRated()
	{
		if (!GetCanBeRated())
			return false;

		int iLaunches = PlayerPrefs.GetInt("iRateMeLaunches", 0) + 1;
		PlayerPrefs.SetInt("iRateMeLaunches", iLaunches);
		return iLaunches % 3 == 0;
	}
	#endregion
}
