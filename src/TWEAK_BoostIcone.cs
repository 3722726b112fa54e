using UnityEngine;

/// <summary>
/// HUD icon of a bought boost; its UIButtonMessage calls OnBtnBoostClicked, which uses the boost
/// once.
/// </summary>
public class TWEAK_BoostIcone : MonoBehaviour
{
	#region Variables
	public AI_Boost									scrptBoost;
	public UISprite									sprtIcone;

	private bool									bUsed;
	#endregion

	#region Functions
	public void Setup()
	{
		sprtIcone.spriteName = (scrptBoost.boostType == AdditionnalCollection.eBoostType.BillzX2) ? "boost_billz" : "boost_nonos";
	}

	public void Unused()
	{
		bUsed = false;
		sprtIcone.color = Color.white;
	}

	public void OnBtnBoostClicked()
	{
		if (bUsed)
			return;

		bUsed = true;
		sprtIcone.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		LANROREX_StaticFunctions.GetGameManager().BoostUsed();
	}

	public void DestroyIcone()
	{
		Destroy(gameObject);
	}
	#endregion
}
