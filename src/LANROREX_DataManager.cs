using System.Collections.Generic;
using UnityEngine;
using LitJson;
using AdditionnalCollection;

/// <summary>
/// The player's data, kept across scenes: billz and nonos (also saved locally while not logged
/// in, for the offline mode), bought boosts, IAP packs and achievements.
/// </summary>
public class LANROREX_DataManager : MonoBehaviour
{
	#region Variables
	public string									sCurGameId = string.Empty;

	private int										iNbBillz;
	private int										iNbNonos;
	private List<AI_Boost>							lBoughtBoost = new List<AI_Boost>();
	private string[]								tsIAPPrices = new string[0];
	private string[]								tsIAPBillzAmounts = new string[0];
	private List<Achievement>						lAchievements = new List<Achievement>();
	private List<string>							lPendingAchievements = new List<string>();
	#endregion

	#region Callbacks
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	#endregion

	#region Billz and Nonos
	public int GetNbBillz()
	{
		return iNbBillz;
	}

	public int GetNbNonos()
	{
		return iNbNonos;
	}

	public void SetBillz(int _iBillz)
	{
		iNbBillz = _iBillz;
		if (GetIsLocal())
			PlayerPrefs.SetInt("iLocalBillz", _iBillz);
	}

	public void SetNbNonos(int _iNonos)
	{
		iNbNonos = _iNonos;
		if (GetIsLocal())
			PlayerPrefs.SetInt("iLocalNonos", _iNonos);
	}

	private bool GetIsLocal()
	{
		LANROREX_NetworkManager scrptNetwork = LANROREX_StaticFunctions.GetNetworkManager();
		return scrptNetwork == null || !scrptNetwork.GetIsLogged();
	}

	public void UpdateDataFromLocal()
	{
		iNbBillz = PlayerPrefs.GetInt("iLocalBillz", 0);
		iNbNonos = PlayerPrefs.GetInt("iLocalNonos", 0);
	}

	/// <summary>
	/// Reads the amounts of a sign-in answer (data.user_data.billz / nonos).
	/// </summary>
	public void SetGameData(JsonData _data)
	{
		JsonData jsUser = _data["data"]["user_data"];
		int.TryParse(jsUser["billz"].ToString(), out iNbBillz);
		int.TryParse(jsUser["nonos"].ToString(), out iNbNonos);
	}

	/// <summary>
	/// A new player on this device: local amounts, boosts and pending achievements are cleared
	/// and the tutorial is asked for.
	/// </summary>
	public void NewProfil()
	{
		PlayerPrefs.DeleteKey("iLocalBillz");
		PlayerPrefs.DeleteKey("iLocalNonos");
		iNbBillz = 0;
		iNbNonos = 0;
		lBoughtBoost.Clear();
		lPendingAchievements.Clear();
		PlayerPrefs.SetInt("bNeedTutorial", 1);
	}
	#endregion

	#region Boosts
	public void AddBoost(AI_Boost _scrptBoost)
	{
		if (!lBoughtBoost.Contains(_scrptBoost))
			lBoughtBoost.Add(_scrptBoost);
	}

	public void RemoveBoost(AI_Boost _scrptBoost)
	{
		lBoughtBoost.Remove(_scrptBoost);
	}

	public AI_Boost GetBoost(eBoostType _boostType)
	{
		return lBoughtBoost.Find(b => b.boostType == _boostType);
	}

	public List<AI_Boost> GetAllBoughtBoost()
	{
		return new List<AI_Boost>(lBoughtBoost);
	}

	public void DeleteAllBoost()
	{
		lBoughtBoost.Clear();
	}
	#endregion

	#region In App Purchase
	public string[] GetIAPPrices()
	{
		return tsIAPPrices;
	}

	public string[] GetIAPBillzAmounts()
	{
		return tsIAPBillzAmounts;
	}

	/// <summary>
	/// Server pack list [{productId, price, billz}]: prices, amounts and the store kit's product
	/// identifiers, all in the same order.
	/// </summary>
	public void SetIAPItems(JsonData _pack)
	{
		int iCount = _pack.Count;
		string[] tsIds = new string[iCount];
		tsIAPPrices = new string[iCount];
		tsIAPBillzAmounts = new string[iCount];
		for (int i = 0; i < iCount; ++i)
		{
			tsIds[i] = _pack[i]["productId"].ToString();
			tsIAPPrices[i] = _pack[i]["price"].ToString();
			tsIAPBillzAmounts[i] = _pack[i]["billz"].ToString();
		}
		LANROREX_StaticFunctions.GetStoreKit().tsProductIdentifiers = tsIds;
	}
	#endregion

	#region Achievements
	/// <summary>
	/// _gameList: [{_id, name, description}] of the game; _userList: ids the player unlocked.
	/// </summary>
	public void SetAchievements(JsonData _gameList, JsonData _userList)
	{
		lAchievements.Clear();
		for (int i = 0; i < _gameList.Count; ++i)
		{
			Achievement achievement = new Achievement();
			achievement.sId = _gameList[i]["_id"].ToString();
			achievement.sName = _gameList[i]["name"].ToString();
			achievement.sDescription = _gameList[i]["description"].ToString();
			lAchievements.Add(achievement);
		}
		for (int i = 0; i < _userList.Count; ++i)
		{
			Achievement achievement = GetAchievement(_userList[i].ToString());
			if (achievement != null)
				achievement.bUnlocked = true;
		}
	}

	private Achievement GetAchievement(string _sId)
	{
		return lAchievements.Find(a => a.sId == _sId);
	}

	public List<Achievement> GetAchievements()
	{
		return lAchievements;
	}

	/// <summary>
	/// Marks a known achievement unlocked and queues it for its popup.
	/// </summary>
	public void AchievementUnlocked(string _sId)
	{
		Achievement achievement = GetAchievement(_sId);
		if (achievement == null)
			return;
		achievement.bUnlocked = true;
		if (!lPendingAchievements.Contains(_sId))
			lPendingAchievements.Add(_sId);
	}

	public string GetPendingAchievement()
	{
		return lPendingAchievements.Count > 0 ? lPendingAchievements[0] : string.Empty;
	}

	public Achievement ConsumeAchievement(string _sId)
	{
		lPendingAchievements.Remove(_sId);
		return GetAchievement(_sId);
	}
	#endregion

	#region HighScores
	public void GetHighScores(GameObject _goCallBack, string _sCallBackName, string _sSort)
	{
		LANROREX_StaticFunctions.GetNetworkManager().GetHighScores(_goCallBack, _sCallBackName, _sSort);
	}
	#endregion
}
