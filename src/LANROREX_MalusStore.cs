/*
 * Builds, once at Start, a flat table of pre-rolled malus sets. For each difficulty it makes
 * iNbCombinationPerDifficulty sets of iNbMalusPerDifficulty entries, drawn at random from three
 * size classes in the proportions given by that difficulty's three fractions.
 * GetMalusListByDifficulty then returns one of that difficulty's sets at random, so it only has
 * data to return after Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using AdditionnalCollection;

public class LANROREX_MalusStore : MonoBehaviour
{
	public AdditionnalCollection.MalusStoreArray[] tMalusList;
	
	public AI_Malus[] tMalus;
	public AdditionnalCollection.DifficultyStore[] fDifficulty;
	public int iNbMalusPerDifficulty;
	public int iNbCombinationPerDifficulty;
	
	void Start()
	{
		ComputeMalusArray();
	}

	void ComputeMalusArray()
	{
		// The set for difficulty d and combination i sits at index d * iNbCombinationPerDifficulty
		// + i, filled in that order through iFlattenIndex below.
		tMalusList = new AdditionnalCollection.MalusStoreArray[iNbCombinationPerDifficulty * fDifficulty.Length];
		
		// Size classes 1, 2 and 3 each accept heights 0 to 2, bounds inclusive; a class needs at
		// least one malus whenever its count below is above zero.
		List<AI_Malus> lTypeAMalus = GetMalusByWidthAndHeight(1,1,0,2);
		List<AI_Malus> lTypeBMalus = GetMalusByWidthAndHeight(2,2,0,2);
		List<AI_Malus> lTypeCMalus = GetMalusByWidthAndHeight(3,3,0,2);
		
		
		int iALength = lTypeAMalus.Count;
		int iBLength = lTypeBMalus.Count;
		int iCLength = lTypeCMalus.Count;
		
		int iNbMalusA=0;
		int iNbMalusB =0;
		int iNbMalusC =0;
	
	
		int iNbDifficulty = fDifficulty.Length;
		int iFlattenIndex = 0;
		for(int iDifficulty=0; iDifficulty < iNbDifficulty ;iDifficulty++)
		{
			// Counts are rounded at the running totals of the fractions, so fractions that sum to
			// one fill every slot of the malus array.
			iNbMalusA = Mathf.RoundToInt(fDifficulty[iDifficulty].element[0] * iNbMalusPerDifficulty);
			// Example with fractions 0.5, 0.3, 0.2 and 10 slots: A = 5, B = round(8) - 5 = 3, C =
			// round(10) - 8 = 2.
			iNbMalusB = Mathf.RoundToInt((fDifficulty[iDifficulty].element[0] + fDifficulty[iDifficulty].element[1]) * iNbMalusPerDifficulty) - iNbMalusA;
			iNbMalusC = Mathf.RoundToInt((fDifficulty[iDifficulty].element[0] + fDifficulty[iDifficulty].element[1] + fDifficulty[iDifficulty].element[2]) * iNbMalusPerDifficulty) - iNbMalusA - iNbMalusB;
		
			for(int i=0; i<iNbCombinationPerDifficulty ; i++)
			{
				tMalusList[iFlattenIndex] = new AdditionnalCollection.MalusStoreArray();
				tMalusList[iFlattenIndex].iDifficulty = iDifficulty;
				tMalusList[iFlattenIndex].malus = new AI_Malus[iNbMalusPerDifficulty];
				
				int idx=0;
				for(int j=0; j<iNbMalusA ; j++)
				{
					// Random.Range with int bounds excludes the maximum, so every entry of the
					// class can be picked, and repeats are allowed.
					tMalusList[iFlattenIndex].malus[idx] = lTypeAMalus[Random.Range(0,iALength)];
					idx++;
				}
				for(int j=0; j<iNbMalusB ; j++)
				{
					tMalusList[iFlattenIndex].malus[idx] = lTypeBMalus[Random.Range(0,iBLength)];
					idx++;
				}
				for(int j=0; j<iNbMalusC ; j++)
				{
					tMalusList[iFlattenIndex].malus[idx] = lTypeCMalus[Random.Range(0,iCLength)];
					idx++;
				}
				
				iFlattenIndex++;
			}
		}
	}
	
	public AI_Malus[] GetMalusListByDifficulty(int _iDifficulty)
	{
		// Random.Range(1, N+1) yields 1 to N, so the index stays inside the block of the asked
		// difficulty; with N = 4 and difficulty 2 it is 12 minus 1..4, giving 8 to 11.
		int iIndex = (_iDifficulty+1) * iNbCombinationPerDifficulty - Random.Range(1,iNbCombinationPerDifficulty+1);
		return tMalusList[iIndex].malus;
	}
	
	
	
	List<AI_Malus> GetMalusByWidthAndHeight(int _iCellSizeMin, int _iCellSizeMax, int _iCellHeightMin, int _iCellHeightMax)
	{
		List<AI_Malus> lMalus = new List<AI_Malus>();
		
		foreach(AI_Malus m in tMalus)
		{
			if(m.iCellSize >= _iCellSizeMin && m.iCellSize <= _iCellSizeMax && m.iCellHeight >= _iCellHeightMin && m.iCellHeight <= _iCellHeightMax)
			{
				lMalus.Add(m);
			}
		}
		return lMalus;
	}
}
