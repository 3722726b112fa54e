using UnityEngine;

/// <summary>
/// Turns the distance run into a difficulty index.
/// </summary>
public class LANROREX_DifficultyManager : MonoBehaviour
{
	#region Variables
	/// <summary>Ascending distances; each one reached raises the difficulty by one.</summary>
	public int[]							tiDistanceSteps;
	#endregion

	#region Functions
	/// <summary>Number of steps reached; the caller keeps it within the malus store's difficulties.</summary>
	public int GetDifficulty(int _iDistance)
	{
		int iSteps = 0;
		while (iSteps < tiDistanceSteps.Length && _iDistance >= tiDistanceSteps[iSteps])
			iSteps++;
		return iSteps;
	}
	#endregion
}
