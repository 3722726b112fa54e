/// <summary>
/// A pickup (coin or nonos) handed to LANROREX_GameManager.AddBonus by the player.
/// </summary>
public class AI_Bonus : AI_GameElement
{
	#region Variables
	public AdditionnalCollection.eBonusType	bonusType;
	public int								iBonusValue	= 1;
	#endregion
}
