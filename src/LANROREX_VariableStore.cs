using UnityEngine;

/// <summary>
/// The level's references, set in the scene.
/// </summary>
public class LANROREX_VariableStore : MonoBehaviour
{
	#region Variables
	public LANROREX_BlockPlacer						scrptBlockPlacer;
	public LANROREX_Camera							scrptCamera;
	public LANROREX_InGameMenu						scrptInGameMenu;
	public AI_Player								scrptPlayer;
	public LANROREX_PoolManager						scrptPoolManager;
	public LANROREX_Tutorial						scrptTutorial;
	#endregion
}
