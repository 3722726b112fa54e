using UnityEngine;
/*
DETAILS CLASS:
	Classe permettant la detection des bonds de la grille des tutos
VERSION FICHIER:
	1.0, initial file version
VERSION PLATEFORMES:
	iPhone 1.0 & Android 2.1
*/
public class AI_TutorialStep : MonoBehaviour
{	
	public AdditionnalCollection.eTutorialStep tutorialStep;
	LANROREX_Tutorial scrptTutorial;
	
	
	/// <summary>
	/// Tutorial trigger zone; any collider entering or leaving reports this step to the shared
	/// tutorial.
	/// </summary>
	void Start()
	{
		scrptTutorial = LANROREX_StaticFunctions.GetVariableStore().scrptTutorial;
	}
	
	void OnTriggerEnter(Collider other)
	{
		scrptTutorial.PlayerReachAStep(this);
	}
	
	void OnTriggerExit(Collider other)
	{
		scrptTutorial.PlayerExitAStep(this);
	}
}
