using UnityEngine;

/// <summary>
/// Base of the elements the pool manager creates and hands out (blocks, malus, bonus).
/// </summary>
public class AI_GameElement : MonoBehaviour
{
	#region Variables
	public int								type;
	public bool								spawnedByPoolManager;
	#endregion

	#region Functions
	public void ActivateObjectByPoolDuringInit(bool _b)
	{
		gameObject.SetActiveRecursively(_b);
	}
	#endregion
}
