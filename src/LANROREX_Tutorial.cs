using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guides the driven player along the tutorial track: each AI_TutorialStep reached shows the hint
/// of its move and lets only that move through; the End step hands back to the game manager.
/// </summary>
public class LANROREX_Tutorial : MonoBehaviour
{
	#region Variables
	private static readonly string[]							tsHintKeys	= { "TUTORIAL_LEFT", "TUTORIAL_RIGHT", "TUTORIAL_JUMP", "TUTORIAL_SLIDE" };
	private static readonly AdditionnalCollection.eGesture[]	tGestures	= { AdditionnalCollection.eGesture.Left, AdditionnalCollection.eGesture.Right, AdditionnalCollection.eGesture.Up, AdditionnalCollection.eGesture.Down };

	private List<AI_TutorialStep>			lPassedSteps	= new List<AI_TutorialStep>();
	private AI_TutorialStep					scrptCurStep;
	private bool							bRunning;
	#endregion

	#region Functions
	public void InitTutorial()
	{
		lPassedSteps.Clear();
		scrptCurStep	= null;
		bRunning		= true;

		LANROREX_StaticFunctions.GetVariableStore().scrptPlayer.SetDriven(true);
		ShowStep(AdditionnalCollection.eTutorialStep.Left);
	}

	/// <summary>Steps already passed, and calls outside a tutorial run, are ignored.</summary>
	public void PlayerReachAStep(AI_TutorialStep _scrptStep)
	{
		if (!bRunning || lPassedSteps.Contains(_scrptStep))
			return;

		lPassedSteps.Add(_scrptStep);
		scrptCurStep = _scrptStep;

		if (_scrptStep.tutorialStep == AdditionnalCollection.eTutorialStep.End)
		{
			bRunning = false;
			LANROREX_StaticFunctions.GetGameManager().TutorialEnded();
		}
		else
		{
			ShowStep(_scrptStep.tutorialStep);
		}
	}

	public void PlayerExitAStep(AI_TutorialStep _scrptStep)
	{
		if (bRunning && _scrptStep == scrptCurStep)
			SetHint("");
	}

	private void ShowStep(AdditionnalCollection.eTutorialStep _step)
	{
		SetHint(tsHintKeys[(int)_step]);
		LANROREX_StaticFunctions.GetVariableStore().scrptPlayer.SetExpectedGesture(tGestures[(int)_step]);
	}

	private void SetHint(string _sKey)
	{
		LANROREX_StaticFunctions.GetVariableStore().scrptInGameMenu.SetTutorialHint(_sKey);
	}
	#endregion
}
