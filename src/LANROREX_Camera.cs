using UnityEngine;

/// <summary>
/// The level camera: holds still with the preloading field of view, then stays at vOffset from its
/// target once ReInitCamera has snapped it there.
/// </summary>
public class LANROREX_Camera : MonoBehaviour
{
	#region Variables
	public Vector3							vOffset		= new Vector3(0, 4, -7);

	private delegate void FState();
	private FState							StateMethod;

	private Transform						trsfTarget;
	#endregion

	#region Callbacks
	void Awake()
	{
		StateMethod = EnterIdle;
	}

	void LateUpdate()
	{
		StateMethod();
	}
	#endregion

	#region Functions
	public void SetTarget(Transform _trsfTarget)
	{
		trsfTarget = _trsfTarget;
	}

	/// <summary>Snaps behind the target and follows it from now on.</summary>
	public void ReInitCamera()
	{
		StateMethod = EnterFollow;
		StateMethod();
	}

	public void PreLoading(int _iNbGroups, float _fFov, float _fTimeBetweenGroups)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
			cam.fieldOfView = _fFov;

		StateMethod = EnterIdle;
	}

	public void PreLoadingEnded()
	{
		StateMethod = EnterIdle;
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

	void EnterFollow()
	{
		StateMethod = Follow;
	}

	void Follow()
	{
		if (trsfTarget != null)
			transform.position = trsfTarget.position + vOffset;
	}
	#endregion
}
