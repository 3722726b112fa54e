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
		tMalusList = new AdditionnalCollection.MalusStoreArray[iNbCombinationPerDifficulty * fDifficulty.Length];
		
		List<AI_Malus> lTypeABonus = GetMalusByWidthAndHeight(1,1,0,2);
		List<AI_Malus> lTypeBBonus = GetMalusByWidthAndHeight(2,2,0,2);
		List<AI_Malus> lTypeCBonus = GetMalusByWidthAndHeight(3,3,0,2);
		
		
		int iALength = lTypeABonus.Count;
		int iBLength = lTypeBBonus.Count;
		int iCLength = lTypeCBonus.Count;
		
		int iNbBonusA=0;
		int iNbBonusB =0;
		int iNbBonusC =0;
	
	
		int iNbDifficulty = fDifficulty.Length;
		int iFlattenIndex = 0;
		for(int iDifficutly=0; iDifficutly < iNbDifficulty ;iDifficutly++)
		{
			// Counts are rounded at the running totals of the fractions, so fractions that sum to
			// one fill every slot of the malus array.
			iNbBonusA = Mathf.RoundToInt(fDifficulty[iDifficutly].element[0] * iNbMalusPerDifficulty);
			iNbBonusB = Mathf.RoundToInt((fDifficulty[iDifficutly].element[0] + fDifficulty[iDifficutly].element[1]) * iNbMalusPerDifficulty) - iNbBonusA;
			iNbBonusC = Mathf.RoundToInt((fDifficulty[iDifficutly].element[0] + fDifficulty[iDifficutly].element[1] + fDifficulty[iDifficutly].element[2]) * iNbMalusPerDifficulty) - iNbBonusA - iNbBonusB;
		
			for(int i=0; i<iNbCombinationPerDifficulty ; i++)
			{
				tMalusList[iFlattenIndex] = new AdditionnalCollection.MalusStoreArray();
				tMalusList[iFlattenIndex].iDifficulty = iDifficutly;
				tMalusList[iFlattenIndex].malus = new AI_Malus[iNbMalusPerDifficulty];
				
				int idx=0;
				for(int j=0; j<iNbBonusA ; j++)
				{
					tMalusList[iFlattenIndex].malus[idx] = lTypeABonus[Random.Range(0,iALength)];
					idx++;
				}
				for(int j=0; j<iNbBonusB ; j++)
				{
					tMalusList[iFlattenIndex].malus[idx] = lTypeBBonus[Random.Range(0,iBLength)];
					idx++;
				}
				for(int j=0; j<iNbBonusC ; j++)
				{
					tMalusList[iFlattenIndex].malus[idx] = lTypeCBonus[Random.Range(0,iCLength)];
					idx++;
				}
				
				iFlattenIndex++;
			}
		}
	}
	
	public AI_Malus[] GetMalusListByDifficulty(int _iDifficulty)
	{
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
