/*
 * Keeps reusable instances of each prefab in tObjects, with tiNbObjectInPool giving the starting
 * count at the same index. Each type index has an available list and an in-use list; GetObject
 * moves the first available instance to in-use, instantiating more when none are left, and
 * FreeObject moves it back. The lists are built by CreatePool, invoked 0.7 seconds after Awake, so
 * GetObject and FreeObject need that call to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LANROREX_PoolManager : MonoBehaviour
{
	// Attrbutes
	public enum eObjectInPool
	{
		BLOCKI,
		BLOCK,
	}
	
	#region Members	
	public AI_GameElement[]			tObjects;
	public int[]					tiNbObjectInPool;
	
	
	private	List<List<AI_GameElement>>	lAllListsAvailableObjects;
	private	List<List<AI_GameElement>>	lAllListsUnAvailableObjects;
	/// <summary>
	/// Prefab name to type index, used by the string overload of GetObject.
	/// </summary>
	private Hashtable                   hshTagId;
	private int                         iCpt;
	#endregion
	
  #region Accessors
	public int GetNbObjectToPool()
	{
		return tObjects.Length;
	}
  #endregion
	
	
	#region Events
	void Awake()
	{
		Invoke("CreatePool", 0.7f);
	}
  #endregion

  #region Functions
	public void CreatePool()
	{
		hshTagId  = new Hashtable();
		lAllListsAvailableObjects   = new List<List<AI_GameElement>>();
		lAllListsUnAvailableObjects = new List<List<AI_GameElement>>();
		
		int iLength = tObjects.Length;
		List<AI_GameElement> lList = null;
		List<AI_GameElement> lListUnAvailable = null;
		for(int i = 0; i < iLength; ++i)
		{
			lList            = new List<AI_GameElement>();
			lListUnAvailable = new List<AI_GameElement>();
			FillArrayList(lList, lListUnAvailable, tiNbObjectInPool[i], tObjects[i], i);
		}
	}
	
	
	private void FillArrayList(List<AI_GameElement> _lListToFill, List<AI_GameElement> _lListUnvailable, int _iNbObj, AI_GameElement _goObjToInstantiate , int _iType)
	{
		lAllListsAvailableObjects.Add(_lListToFill);
		lAllListsUnAvailableObjects.Add(_lListUnvailable);
		FillAvailableList(_lListToFill, _iNbObj, _goObjToInstantiate , _iType , false);
	}
	
	
	private void FillAvailableList(List<AI_GameElement> _lListToFill, int _iNbObj, AI_GameElement _goObjToInstantiate, int _iType, bool bReFill)
	{
		AI_GameElement goObject = null;
		
		if(!bReFill)
		{
			// Added only on the first fill, so every prefab in tObjects needs a distinct name or
			// Hashtable.Add throws.
			hshTagId.Add(_goObjToInstantiate.name,_iType);
		}
		
		for(int i = 0; i < _iNbObj; ++i)
		{
			goObject = Instantiate(_goObjToInstantiate) as AI_GameElement;
			_lListToFill.Add(goObject);
			
			
			// The suffix is the running total for the type, counted after the Add: the first
			// instance gets "_1", and a refill with 5 in use and none available names its two new
			// ones "_6" and "_7".
			goObject.name = _goObjToInstantiate.name + "_" + (_lListToFill.Count + lAllListsUnAvailableObjects[_iType].Count);
			goObject.type = _iType;
			goObject.spawnedByPoolManager = true;
			goObject.ActivateObjectByPoolDuringInit(false);
		}
	}
	
	
	private AI_GameElement GetObject(List<AI_GameElement> _ListAvailable, List<AI_GameElement> _ListUnAvailable)
	{
		AI_GameElement goObj = _ListAvailable[0];
		_ListAvailable.Remove(goObj);
		_ListUnAvailable.Add(goObj);
		return goObj;
	}
	
	
	public AI_GameElement GetObject(eObjectInPool _eType)
	{
		int iType = (int)_eType;
		if(lAllListsAvailableObjects[iType].Count == 0)
		{
			// Refill size is a quarter of the starting count, at least 1: a count of 10 gives 2,
			// and 3 gives 0, raised to 1.
			FillAvailableList(lAllListsAvailableObjects[iType], Mathf.Clamp(tiNbObjectInPool[iType]/4, 1, tiNbObjectInPool[iType]), tObjects[iType], iType, true);
		}
		
		AI_GameElement goObj = lAllListsAvailableObjects[iType][0];
		lAllListsAvailableObjects[iType].Remove(goObj);
		lAllListsUnAvailableObjects[iType].Add(goObj);
		return goObj;
	}
	
	public AI_GameElement GetObject(int _iType)
	{
		if(lAllListsAvailableObjects[_iType].Count == 0)
		{
			FillAvailableList(lAllListsAvailableObjects[_iType], Mathf.Clamp(tiNbObjectInPool[_iType]/4, 1, tiNbObjectInPool[_iType]), tObjects[_iType], _iType, true);
		}
		
		AI_GameElement goObj = lAllListsAvailableObjects[_iType][0];
		lAllListsAvailableObjects[_iType].Remove(goObj);
		lAllListsUnAvailableObjects[_iType].Add(goObj);
		return goObj;
	}
	
	public AI_GameElement GetObject(string sType)
	{
		int iType = (int)hshTagId[sType];
		
		if(lAllListsAvailableObjects[iType].Count == 0)
		{
			// This overload refills one instance at a time.
			FillAvailableList(lAllListsAvailableObjects[iType], 1, tObjects[iType], iType, true);
		}
		
		AI_GameElement goObj = lAllListsAvailableObjects[iType][0];
		lAllListsAvailableObjects[iType].Remove(goObj);
		lAllListsUnAvailableObjects[iType].Add(goObj);
		return goObj;
	}
	
	public void FreeObject(AI_GameElement _goObj)
	{
		// Remove returns false for an object not in use, so freeing the same object twice adds it
		// back only once.
		if(lAllListsUnAvailableObjects[_goObj.type].Remove(_goObj))
			lAllListsAvailableObjects[_goObj.type].Add(_goObj);
	}
  #endregion
}
