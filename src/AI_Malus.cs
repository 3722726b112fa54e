/// <summary>
/// An obstacle: iCellSize lanes wide (1 to 3); iCellHeight 0 low (jump over), 1 high (slide under),
/// 2 full (only a lane change avoids it).
/// </summary>
public class AI_Malus : AI_GameElement
{
	#region Variables
	public int								iCellSize	= 1;
	public int								iCellHeight;
	#endregion
}
