using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of track fLength long along +z with one spline per lane (left to right).
/// Expected layout: lane splines on children at x = (lane - middle) × lane width, running from
/// z 0 to z fLength; a trigger BoxCollider at the block's start (e.g. center (0, 1, 0.5), size
/// (3 × lane width, 2, 1)) that the player meets when it reaches the block.
/// </summary>
public class AI_Block : AI_GameElement
{
	#region Variables
	public BezierSplineComponent[]			tscrptSplines;
	public float							fLength;
	/// <summary>Malus and bonus the block placer put on this block; freed with it.</summary>
	public List<AI_GameElement>				lElements	= new List<AI_GameElement>();
	#endregion

	#region Functions
	/// <summary>The spline in the lane _scrptPrev had in its own block, else the middle lane.</summary>
	public BezierSplineComponent GetSpline(BezierSplineComponent _scrptPrev)
	{
		int iLane = tscrptSplines.Length / 2;
		if (_scrptPrev != null)
		{
			for (Transform trsf = _scrptPrev.transform; trsf != null; trsf = trsf.parent)
			{
				AI_Block scrptBlock = trsf.GetComponent<AI_Block>();
				if (scrptBlock != null)
				{
					int iPrevLane = Array.IndexOf(scrptBlock.tscrptSplines, _scrptPrev);
					if (iPrevLane >= 0)
						iLane = Mathf.Min(iPrevLane, tscrptSplines.Length - 1);
					break;
				}
			}
		}
		return tscrptSplines[iLane];
	}

	/// <summary>The neighbour lane for a left/right gesture; else, or at an edge, _scrptCur.</summary>
	public BezierSplineComponent SwitchSpline(BezierSplineComponent _scrptCur, AdditionnalCollection.eGesture _gesture)
	{
		int iLane = Array.IndexOf(tscrptSplines, _scrptCur);
		if (iLane < 0)
			return _scrptCur;

		int iDir = 0;
		switch (_gesture)
		{
		case AdditionnalCollection.eGesture.Left:
			iDir = -1;
			break;
		case AdditionnalCollection.eGesture.Right:
			iDir = 1;
			break;
		}
		return tscrptSplines[Mathf.Clamp(iLane + iDir, 0, tscrptSplines.Length - 1)];
	}
	#endregion
}
