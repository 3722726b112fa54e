using System;
using UnityEngine;

/// <summary>
/// Moves the object along the current block's spline through a small state machine run from Update;
/// Init must be preceded by SetParent, since Init calls scrptPlayer.SpeedChanged.
/// </summary>
public class AI_SplineFollower : MonoBehaviour {
	//Fonction contenu dans la state machine
	delegate void FState();
	
	Transform trsfCur;
	AI_Block scrptCurBlock;
	BezierSplineComponent scrptCurSpline;

	//Largeur du spline
	public float fSplineWidth;

	//Vitesse initiale
	public float fInitialSpeed;
	//Vitesse du joueur
	public float fSpeed;

	float fCurPosition;
	float fPrevPosition;
	float fTotalDistance;
	float fDistanceThird;
	float fDistanceTwoThirds;
	Vector3 vUp = Vector3.up;

	//Iterateur des courbes de beziers
	BaseSpline.SplineIterator splineIterator;

	//Easing utilisé pour la rotation
	public Ease.Easing easing;
	Vector3 vPrevDiffNext;

	//Longueur du spline precedent
	float fPrevSplineLength;

	//Facteur de traversé des split [0, 1]
	float fSplineWayFactor;

	GameObject goSpawner;
	AI_Player scrptPlayer;

	FState StateMethod;

	LANROREX_DifficultyManager scrptDifficultyManager;

	float fPrevSeconds;
	bool bCheckSeconds;
	float fDeltaSeconds;
	bool bIsCheating;
	/*
	DETAILS FONCTION:
		Initialise
	PARAMETRES: 
		_sSpawnerName = Tag du spawner
	VALEUR RENVOYEE:
		Aucune
	*/
	public void Init(string _sSpawnerName)
	{
		StateMethod = new FState(EnterIdle);
		gameObject.collider.enabled = false;
		fSpeed = fInitialSpeed;
		fSplineWayFactor = 1.0f;
		trsfCur = transform;
		goSpawner = GameObject.FindGameObjectWithTag(_sSpawnerName);
		trsfCur.position = goSpawner.transform.position;
		trsfCur.rotation = goSpawner.transform.rotation;
		scrptCurSpline = null;
		gameObject.collider.enabled = false;
		scrptPlayer.SpeedChanged(fSpeed);
	}

	/*
	DETAILS FONCTION:
		Demarre le suivi du spline
	PARAMETRES: 
		_bNewGame = Nouvelle partie, remet la distance a zero
	VALEUR RENVOYEE:
		Aucune
	*/
	public void StartSpline(bool _bNewGame)
	{
		if(_bNewGame)
		{
			fTotalDistance = 0;
			// fDistanceThird and fDistanceTwoThirds always split fTotalDistance one third and two
			// thirds, so their sum must equal it; Follow resets the distance when that pairing breaks.
			fDistanceThird = fTotalDistance/3.0f;
			fDistanceTwoThirds = 2.0f * (fTotalDistance/3.0f);
		}

		gameObject.collider.enabled = true;
		gameObject.collider.isTrigger = true;
		StateMethod = new FState(EnterFollow);
		StateMethod();
	}

	public void OffSetSpline(float _fMeter)
	{
		float tmpSplineLength = scrptCurSpline.Spline.Length;
		// The length cancels out, so the offset is _fMeter itself, e.g. 12 m on a 40 m spline
		// gives 12.
		fCurPosition = (_fMeter * tmpSplineLength)/tmpSplineLength;
		fPrevPosition = fCurPosition;
	}

	public void SetSpline(BezierSplineComponent tmpSplineComponent)
	{
		if(tmpSplineComponent != scrptCurSpline)
		{
			scrptCurSpline = tmpSplineComponent;
			splineIterator = scrptCurSpline.Spline.GetIterator();
			splineIterator.SetTransform(scrptCurSpline.transform);
		}
	}

	public void SetParent(AI_Player _scrptPlayer)
	{
		scrptPlayer = _scrptPlayer;
	}

	public void StopSpline()
	{
		StateMethod = new FState(EnterIdle);
	}

	public float GetTotalDistance()
	{
		// fTotalDistance is halved on read, so callers get half of the accumulated spline metres.
		return fTotalDistance / 2.0f;
	}
	/*
	DETAILS FONCTION:
		Switch de spline
	PARAMETRES: 
		Gesture fait
	VALEUR RENVOYEE:
		Le spline proposé si ce spline peut être switché, sinon null
	*/
	public BezierSplineComponent SwitchSpline(AdditionnalCollection.eGesture _gesture)
	{
		//Recuperation du spline
		BezierSplineComponent tmpScriptCurSpline = scrptCurBlock.SwitchSpline(scrptCurSpline, _gesture);
		//Si il y a un spline qui s'offre a nous au block
		if(tmpScriptCurSpline != scrptCurSpline)
		{
			//Recuperation de l'iterateur du spline et initialisation
			BaseSpline.SplineIterator tmpSplineIterator = tmpScriptCurSpline.Spline.GetIterator();
			tmpSplineIterator.SetTransform(tmpScriptCurSpline.transform);
		
			float tmpNewSplineLength = tmpScriptCurSpline.Spline.Length;
			// Keeps the same fraction of travel on the new spline: 10 of 40 m becomes 15 on a 60 m
			// spline. fPrevSplineLength is only set by Follow, so a switch needs at least one
			// followed frame.
			float tmpPosOnCurPos = (fCurPosition / fPrevSplineLength) * tmpScriptCurSpline.Spline.Length;
		
			tmpSplineIterator.SetOffset(Ease.EaseByType(Ease.Easing.Linear, 0, tmpNewSplineLength, tmpPosOnCurPos / tmpNewSplineLength));
		
			//Test de la distance en fonction de la largeur du spline
			if(Vector3.SqrMagnitude(trsfCur.position - tmpSplineIterator.GetPosition()) < fSplineWidth)
			{
				//Switch du spline
				scrptCurSpline = tmpScriptCurSpline;
				//Creation de l'iterateur
				splineIterator = scrptCurSpline.Spline.GetIterator();
				//Anttribution de la transform au spline
				splineIterator.SetTransform(scrptCurSpline.transform);
			
				//Donne la longueur du spline
				fCurPosition = (fCurPosition / fPrevSplineLength) * scrptCurSpline.Spline.Length;
				//Donne le dernier seuil
				fPrevPosition = fCurPosition;
			
				return scrptCurSpline;
			}
			// Null means no switch, either because the block offers no other spline or the
			// neighbour is too far away.
			return null;
		}
		return null;
	}
	
	void OnTriggerEnter(Collider other)
	{
		AI_Block scrptBlock;
		scrptBlock = other.gameObject.GetComponent<AI_Block>();
		if(scrptBlock != null)
		{
			scrptCurBlock = scrptBlock;
			ContactBlock(scrptCurBlock);
		}
	}
	
	void ContactBlock(AI_Block _scrptBlock)
	{
		if(scrptPlayer != null)
			scrptPlayer.SetCurBlock(_scrptBlock);
		// Every new block restarts the position at zero on the spline the block picks from the
		// current one.
		scrptCurSpline = _scrptBlock.GetSpline(scrptCurSpline);
		fCurPosition = 0.0f;
		fPrevPosition = fCurPosition;
		fSplineWayFactor = 1.0f;
		///Donne la longueur du nouveau spline
		splineIterator = scrptCurSpline.Spline.GetIterator();
		//Anttribution de la transform au spline
		splineIterator.SetTransform(scrptCurSpline.transform);
		// Each block adds 0.04 to the speed, capped at 27; for example, 10 becomes 10.04.
		fSpeed = Mathf.Clamp(fSpeed + 0.04f, 0, 27);
		scrptPlayer.SpeedChanged(fSpeed);
	}
	
	void EnterIdle()
	{
		StateMethod = new FState(Idle);
	}
	
	void Idle()
	{
	}

	void EnterFollow()
	{
		// Starting at -1 makes sure the first multiple-of-5 second always starts a measurement.
		fPrevSeconds = -1.0f;
		// 5 is the expected gap, so the next check reads as no drift before a real interval is
		// timed.
		fDeltaSeconds = 5.0f;
		bCheckSeconds = false;
		StateMethod = new FState(Follow);
		StateMethod();
	}
	
	//Apelé lors de la pause de l'application
	void OnApplicationPause(bool bPause)
	{
		// Pausing suspends frame time while the wall clock keeps going, so the measurement starts
		// over to avoid a false detection.
		fDeltaSeconds = 5.0f;
		bCheckSeconds = false;
	}

	void CheatDetection()
	{
		DateTime tmpDateTime = DateTime.Now;
		if(Time.timeScale == 1)
		{
			// Every wall-clock second that is a multiple of 5 compares the game time gathered
			// since the last one with 5 seconds; a gap of more than 1.3 s either way sets
			// bIsCheating, which halts Follow until a later check clears it.
			if(tmpDateTime.Second % 5 == 0 && tmpDateTime.Second != fPrevSeconds)
			{
				bIsCheating = Mathf.Abs(fDeltaSeconds - 5.0f) > 1.3f;

				fPrevSeconds = tmpDateTime.Second;
				fDeltaSeconds = 0.0f;
				bCheckSeconds = true;
			}
			if(bCheckSeconds)
			{
				fDeltaSeconds += Time.deltaTime;
			}
		}
		else
		{
			// A scaled time would not follow the wall clock, so checks are suspended until
			// timeScale is back to 1.
			fDeltaSeconds = 5.0f;
			bCheckSeconds = false;
		}
	}

	void Follow() 
	{
		CheatDetection();
		// Movement stops while the clock looks tampered with, while no spline is set, or while the
		// game is paused by timeScale 0.
		if(!bIsCheating && scrptCurSpline != null && Time.timeScale != 0)
		{
			float tmpDeltaTime = Time.smoothDeltaTime;

			float tmpSplineLength = scrptCurSpline.Spline.Length;
			fCurPosition += (fSpeed * tmpDeltaTime) * fSplineWayFactor;
		
			// Any outside change to fTotalDistance that breaks the one-third and two-thirds split
			// by more than 1 resets the distance to zero.
			if(Mathf.Abs(fTotalDistance - (fDistanceThird + fDistanceTwoThirds)) > 1)
			{
				fTotalDistance = 0.0f;
			}
			fTotalDistance += fCurPosition - fPrevPosition;
			fDistanceThird = fTotalDistance/3.0f;
			fDistanceTwoThirds = 2.0f * (fTotalDistance/3.0f);

			//Calcul du seuil
			fPrevPosition = fCurPosition;
		
			splineIterator.SetOffset(Ease.EaseByType(Ease.Easing.Linear, 0, tmpSplineLength, fCurPosition / tmpSplineLength));
		
			Vector3 tmpNextPos = splineIterator.GetPosition();
		
			//Deplacement du player
			Vector3 tmpDeplacement = tmpNextPos - transform.position;
			tmpDeplacement = tmpDeplacement.normalized * tmpDeltaTime * fSpeed;

			//Calcul de la rotation
			float tmpNextOffset = fCurPosition + (fSpeed * tmpDeltaTime) * fSplineWayFactor;
			Vector3 tmpDiffNext;

			// Si splineCurPos >= tmpSplineLength
			if(tmpNextOffset >= tmpSplineLength)
				tmpDiffNext = vPrevDiffNext;
			else
			{
				// Calcul du pos+1 pour calculer la rotation
				splineIterator.SetOffset(Ease.EaseByType(easing, 0, tmpSplineLength, tmpNextOffset / tmpSplineLength));
				tmpDiffNext = splineIterator.GetPosition() - tmpNextPos;
				vPrevDiffNext = tmpDiffNext;
			}
		
			// Rotation eases toward the direction of travel at a rate of 7 per second of delta
			// time instead of snapping to it.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(tmpDiffNext, vUp), tmpDeltaTime * 7.0f);
			// The position is the point at the current offset, taken before the look-ahead moved
			// the iterator.
			transform.position = tmpNextPos;

			// Save le longueur du spline
			fPrevSplineLength = tmpSplineLength;
		}
	}

	void Update()
	{
		StateMethod();
	}
}
