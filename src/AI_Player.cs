using UnityEngine;

/// <summary>
/// The dog. Drives its AI_SplineFollower (same object, which also carries the BoxCollider trigger),
/// turns gestures into lane changes, jumps and slides, picks up bonus and loses on a malus it does
/// not clear.
/// </summary>
public class AI_Player : MonoBehaviour
{
	#region Variables
	/// <summary>Jump and slide durations at the follower's initial speed; shorter as it speeds up.</summary>
	public float							fJumpDuration			= 0.6f;
	public float							fSlideDuration			= 0.6f;
	public float							fLooseAnimationDuration	= 1.5f;
	/// <summary>Optional visual child: raised while jumping, flattened while sliding.</summary>
	public Transform						trsfMesh;
	public float							fJumpHeight				= 1.5f;

	private delegate void FState();
	private FState							StateMethod;

	private AI_SplineFollower				scrptFollower;
	private AI_Block						scrptCurBlock;
	private bool							bRunning;
	private bool							bDriven;
	private AdditionnalCollection.eGesture	expectedGesture;
	private float							fDurationScale			= 1;
	private float							fJumpTimer;
	private float							fJumpTime;
	private float							fSlideTimer;
	private bool							bSliding;
	private float							fLooseTimer;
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

	void OnTriggerEnter(Collider _other)
	{
		if (!bRunning)
			return;

		AI_Bonus scrptBonus = _other.GetComponent<AI_Bonus>();
		if (scrptBonus != null)
		{
			LANROREX_StaticFunctions.GetVariableStore().scrptBlockPlacer.FreeElement(scrptBonus);
			LANROREX_StaticFunctions.GetGameManager().AddBonus(scrptBonus);
			return;
		}

		AI_Malus scrptMalus = _other.GetComponent<AI_Malus>();
		if (scrptMalus != null && !(scrptMalus.iCellHeight == 0 && GetIsJumping()) && !(scrptMalus.iCellHeight == 1 && bSliding))
		{
			StateMethod = EnterLoose;
			StateMethod();
		}
	}
	#endregion

	#region Functions
	public void InitPlayer()
	{
		scrptFollower = GetComponent<AI_SplineFollower>();
		scrptFollower.SetParent(this);
		scrptFollower.StopSpline();
		LANROREX_StaticFunctions.GetInputManager().evtGesture += OnGesture;
	}

	public void ReInitPlayer(string _sSpawnerTag)
	{
		EnterIdle();
		scrptCurBlock	= null;
		fJumpTimer		= 0;
		bSliding		= false;
		scrptFollower.Init(_sSpawnerTag);
		PrepareMeshForIntro();
	}

	public void PrepareMeshForIntro()
	{
		if (trsfMesh != null)
		{
			trsfMesh.localPosition	= Vector3.zero;
			trsfMesh.localScale		= Vector3.one;
		}
	}

	public void StartGame()
	{
		scrptFollower.StartSpline(true);
		EnterRun();
		LANROREX_StaticFunctions.GetGameManager().PlayerEnterPlay();
	}

	public void StopPlayerForRestart()
	{
		scrptFollower.StopSpline();
		EnterIdle();
	}

	/// <summary>While driven (tutorial) only the expected gesture is taken.</summary>
	public void SetDriven(bool _b)
	{
		bDriven			= _b;
		expectedGesture	= AdditionnalCollection.eGesture.None;
	}

	public void SetExpectedGesture(AdditionnalCollection.eGesture _gesture)
	{
		expectedGesture = _gesture;
	}

	public void SetCurBlock(AI_Block _scrptBlock)
	{
		scrptCurBlock = _scrptBlock;
	}

	public void SpeedChanged(float _fSpeed)
	{
		fDurationScale = (_fSpeed > 0 && scrptFollower.fInitialSpeed > 0) ? scrptFollower.fInitialSpeed / _fSpeed : 1;
	}

	public float GetTotalDistance()
	{
		return scrptFollower.GetTotalDistance();
	}

	public bool GetIsJumping()
	{
		return fJumpTimer > 0;
	}

	public bool GetIsSliding()
	{
		return bSliding;
	}

	/// <summary>A gesture's horizontal part changes lane, its vertical part jumps (up) or slides (down).</summary>
	private void OnGesture(AdditionnalCollection.eGesture _gesture)
	{
		if (!bRunning || scrptCurBlock == null)
			return;

		AdditionnalCollection.eGesture horizontal	= AdditionnalCollection.eGesture.None;
		AdditionnalCollection.eGesture vertical		= AdditionnalCollection.eGesture.None;
		string sGesture = _gesture.ToString();

		if (sGesture.EndsWith("Left"))
			horizontal = AdditionnalCollection.eGesture.Left;
		else if (sGesture.EndsWith("Right"))
			horizontal = AdditionnalCollection.eGesture.Right;
		if (sGesture.StartsWith("Up"))
			vertical = AdditionnalCollection.eGesture.Up;
		else if (sGesture.StartsWith("Down"))
			vertical = AdditionnalCollection.eGesture.Down;

		if (bDriven && horizontal != expectedGesture)
			horizontal = AdditionnalCollection.eGesture.None;
		if (bDriven && vertical != expectedGesture)
			vertical = AdditionnalCollection.eGesture.None;

		if (horizontal != AdditionnalCollection.eGesture.None)
			scrptFollower.SwitchSpline(horizontal);

		if (vertical == AdditionnalCollection.eGesture.Up)
		{
			fJumpTime	= fJumpDuration * fDurationScale;
			fJumpTimer	= fJumpTime;
			bSliding	= false;
		}
		else if (vertical == AdditionnalCollection.eGesture.Down)
		{
			fSlideTimer	= fSlideDuration * fDurationScale;
			bSliding	= true;
			fJumpTimer	= 0;
		}
	}
	#endregion

	#region States
	void EnterIdle()
	{
		bRunning	= false;
		StateMethod	= Idle;
	}

	void Idle()
	{
	}

	void EnterRun()
	{
		bRunning	= true;
		StateMethod	= Run;
		StateMethod();
	}

	/// <summary>Counts the jump and slide down (a slide lasts while down is held) and shows them on the mesh.</summary>
	void Run()
	{
		fJumpTimer -= Time.deltaTime;
		if (bSliding)
		{
			fSlideTimer	-= Time.deltaTime;
			bSliding	= fSlideTimer > 0 || LANROREX_StaticFunctions.GetInputManager().GetGestureDownStay();
		}

		if (trsfMesh != null)
		{
			trsfMesh.localPosition	= new Vector3(0, GetIsJumping() ? Mathf.Sin(Mathf.PI * fJumpTimer / fJumpTime) * fJumpHeight : 0, 0);
			trsfMesh.localScale		= new Vector3(1, bSliding ? 0.5f : 1, 1);
		}
	}

	void EnterLoose()
	{
		bRunning	= false;
		fLooseTimer	= fLooseAnimationDuration;
		StateMethod	= LooseAnimation;
		scrptFollower.StopSpline();
		LANROREX_StaticFunctions.GetGameManager().PlayerEnterLooseAnimation();
	}

	/// <summary>Waits out the loose animation in scaled time, then reports the loss.</summary>
	void LooseAnimation()
	{
		fLooseTimer -= Time.deltaTime;
		if (fLooseTimer <= 0)
		{
			StateMethod = EnterIdle;
			LANROREX_StaticFunctions.GetGameManager().PlayerLoose();
		}
	}
	#endregion
}
