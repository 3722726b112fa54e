using UnityEngine;

/// <summary>
/// The level camera: counts the pooled groups during preloading, then stays at vOffset from its
/// target once ReInitCamera has snapped it there.
/// </summary>
public class LANROREX_Camera : MonoBehaviour
{
	#region Variables
	public Vector3							vOffset		= new Vector3(0, 4, -7);

	private delegate void FState();
	private FState							StateMethod;

	private Transform						trsfTarget;
	private int								iNbGroups;
	private int								iNbGroupsLoaded;
	private float							fTimeBetweenGroups;
	private float							fPreLoadingTimer;
	private bool							bPreLoaded;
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
		iNbGroups			= _iNbGroups;
		fTimeBetweenGroups	= _fTimeBetweenGroups;

		Camera cam = GetComponent<Camera>();
		if (cam != null)
			cam.fieldOfView = _fFov;

		StateMethod = EnterPreLoading;
	}

	public void PreLoadingEnded()
	{
		bPreLoaded	= true;
		StateMethod	= EnterIdle;
	}

	public bool GetIsPreLoaded()
	{
		return bPreLoaded;
	}

	/// <summary>Groups gone through so far during preloading.</summary>
	public int GetNbGroupsLoaded()
	{
		return iNbGroupsLoaded;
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

	void EnterPreLoading()
	{
		bPreLoaded			= false;
		iNbGroupsLoaded		= 0;
		fPreLoadingTimer	= 0;
		StateMethod			= PreLoadingGroups;
	}

	/// <summary>One more group every fTimeBetweenGroups seconds, up to iNbGroups.</summary>
	void PreLoadingGroups()
	{
		fPreLoadingTimer += Time.deltaTime;
		while (iNbGroupsLoaded < iNbGroups && fPreLoadingTimer >= fTimeBetweenGroups)
		{
			fPreLoadingTimer -= fTimeBetweenGroups;
			iNbGroupsLoaded++;
		}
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
