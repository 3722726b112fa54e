using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays pooled blocks end to end along +z from the spawner, fills them with malus and pickups for
/// the current difficulty, and recycles the blocks the player has left behind.
/// </summary>
public class LANROREX_BlockPlacer : MonoBehaviour
{
	#region Variables
	public LANROREX_MalusStore				scrptMalusStore;
	public LANROREX_DifficultyManager		scrptDifficultyManager;
	public string							sSpawnerTag		= "Spawner";
	public int								iNbBlocksAhead	= 6;
	public float							fLaneWidth		= 2;
	public string							sCoinName;
	public string							sNonosName;
	/// <summary>Chance [0, 1] that a pickup is a nonos instead of a coin.</summary>
	public float							fNonosChance;

	private const int						iNbFreeBlocks	= 2;
	private const float						fPickupGap		= 1.5f;

	private delegate void FState();
	private FState							StateMethod;

	private List<AI_Block>					lBlocks			= new List<AI_Block>();
	private LANROREX_PoolManager			scrptPoolManager;
	private Vector3							vNextPos;
	private int								iNbPlaced;
	#endregion

	#region Callbacks
	void Awake()
	{
		StateMethod = EnterIdle;
	}

	void Update()
	{
		StateMethod();
	}
	#endregion

	#region Functions
	public void ReInitBlockPlacer()
	{
		CleanBlockPlacer();

		scrptPoolManager	= LANROREX_StaticFunctions.GetVariableStore().scrptPoolManager;
		vNextPos			= GameObject.FindGameObjectWithTag(sSpawnerTag).transform.position;
		iNbPlaced			= 0;

		for (int i = 0; i < iNbBlocksAhead; ++i)
			PlaceBlock();

		StateMethod = EnterPlace;
	}

	public void CleanBlockPlacer()
	{
		foreach (AI_Block scrptBlock in lBlocks)
			FreeBlock(scrptBlock);
		lBlocks.Clear();

		StateMethod = EnterIdle;
	}

	/// <summary>Frees a picked-up element and takes it off its block's list.</summary>
	public void FreeElement(AI_GameElement _scrptElement)
	{
		foreach (AI_Block scrptBlock in lBlocks)
			scrptBlock.lElements.Remove(_scrptElement);
		Free(_scrptElement);
	}

	private void Free(AI_GameElement _scrptElement)
	{
		if (_scrptElement.spawnedByPoolManager)
			scrptPoolManager.FreeObject(_scrptElement);
		_scrptElement.gameObject.SetActiveRecursively(false);
	}

	private void FreeBlock(AI_Block _scrptBlock)
	{
		foreach (AI_GameElement scrptElement in _scrptBlock.lElements)
			Free(scrptElement);
		_scrptBlock.lElements.Clear();
		Free(_scrptBlock);
	}

	private void PlaceBlock()
	{
		AI_Block scrptBlock = scrptPoolManager.GetObject(LANROREX_PoolManager.eObjectInPool.BLOCK) as AI_Block;
		scrptBlock.transform.position = vNextPos;
		scrptBlock.gameObject.SetActiveRecursively(true);

		// The first blocks leave the player time to settle in.
		if (iNbPlaced >= iNbFreeBlocks)
			FillBlock(scrptBlock);

		vNextPos += new Vector3(0, 0, scrptBlock.fLength);
		lBlocks.Add(scrptBlock);
		iNbPlaced++;
	}

	/// <summary>
	/// One row per entry of the malus list, evenly spaced along the block: the malus on the lanes it
	/// fits, and a line of three pickups (coins, sometimes nonos) on one of the free lanes.
	/// </summary>
	private void FillBlock(AI_Block _scrptBlock)
	{
		int iDifficulty = Mathf.Clamp(scrptDifficultyManager.GetDifficulty(LANROREX_StaticFunctions.GetGameManager().GetTotalDistance()), 0, scrptMalusStore.fDifficulty.Length - 1);
		AI_Malus[] tscrptMalus = scrptMalusStore.GetMalusListByDifficulty(iDifficulty);
		int iNbLanes = _scrptBlock.tscrptSplines.Length;
		float fRowLength = _scrptBlock.fLength / tscrptMalus.Length;

		for (int iRow = 0; iRow < tscrptMalus.Length; ++iRow)
		{
			float fZ = (iRow + 0.5f) * fRowLength;
			AI_Malus scrptMalus = tscrptMalus[iRow];
			int iFirst = 0;
			int iSize = 0;

			if (scrptMalus != null && scrptMalus.iCellSize <= iNbLanes)
			{
				iSize	= scrptMalus.iCellSize;
				iFirst	= Random.Range(0, iNbLanes - iSize + 1);
				AddElement(_scrptBlock, scrptPoolManager.GetObject(scrptMalus.name), iFirst + (iSize - 1) * 0.5f, fZ);
			}

			if (iSize >= iNbLanes)
				continue;

			int iLane = Random.Range(0, iNbLanes - iSize);
			if (iLane >= iFirst)
				iLane += iSize;

			for (int i = -1; i <= 1; ++i)
				AddElement(_scrptBlock, scrptPoolManager.GetObject(Random.value < fNonosChance ? sNonosName : sCoinName), iLane, fZ + i * fPickupGap);
		}
	}

	private void AddElement(AI_Block _scrptBlock, AI_GameElement _scrptElement, float _fLane, float _fZ)
	{
		float fX = (_fLane - (_scrptBlock.tscrptSplines.Length - 1) * 0.5f) * fLaneWidth;
		_scrptElement.transform.position = _scrptBlock.transform.position + new Vector3(fX, 0, _fZ);
		_scrptElement.gameObject.SetActiveRecursively(true);
		_scrptBlock.lElements.Add(_scrptElement);
	}
	#endregion

	#region States
	void EnterIdle()
	{
		StateMethod = Idle;
	}

	void Idle()
	{
	}

	void EnterPlace()
	{
		StateMethod = Place;
	}

	/// <summary>Recycles the oldest block once the player is a block length past its end.</summary>
	void Place()
	{
		AI_Player scrptPlayer = LANROREX_StaticFunctions.GetVariableStore().scrptPlayer;
		if (scrptPlayer == null)
			return;

		float fPlayerZ = scrptPlayer.transform.position.z;
		while (fPlayerZ > lBlocks[0].transform.position.z + 2 * lBlocks[0].fLength)
		{
			FreeBlock(lBlocks[0]);
			lBlocks.RemoveAt(0);
			PlaceBlock();
		}
	}
	#endregion
}
