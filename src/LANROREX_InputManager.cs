/*
 * Turns finger swipes on touch devices, or arrow/axis changes elsewhere, into one eGesture value
 * that other code reads through GetSlideGesture and receives through evtGesture. Start picks the
 * platform, and Update then runs whichever state method StateMethod holds. Idle polls input
 * through UpdateTouches, which sorts a movement into a direction with ComputeTouch. On touch
 * devices a recognised swipe moves the machine to Gesture, which clears the value on the next
 * frame and waits for every finger to lift, so one drag yields one gesture. On desktop the machine
 * stays in Idle and reports an axis only on the frame its sign changes; a paused game (timeScale
 * 0) reports None.
 */
using UnityEngine;
using System.Collections.Generic;

public class LANROREX_InputManager : MonoBehaviour
{
	/// <summary>
	/// Current state as a delegate; Update calls whichever method it points to, and Enter methods
	/// swap it and, but for EnterGesture, run the new state in the same frame.
	/// </summary>
	private delegate void FState();
	private FState StateMethod;

	/// <summary>
	/// Latest recognised direction; on touch devices it stays set from the frame the swipe is seen
	/// until Gesture clears it on the next frame.
	/// </summary>
	private AdditionnalCollection.eGesture	gesture;
	private AdditionnalCollection.eGesture	prevGesture;
	private int				iMaxGesture;

	private AdditionnalCollection.eGesture	lastGoodGesture;

	/// <summary>
	/// Chooses between the touch path and the axis path; it is set once in Start and never changes
	/// afterwards.
	/// </summary>
	private bool			bMobile = false;

	private float			fTimerKeyboardLatency = 0f;
	/// <summary>
	/// Last snapped sign (-1, 0 or 1) of each axis, so a held key counts only on the frame it first
	/// differs from the previous value.
	/// </summary>
	private float			fPrevHorizontalAxis		= 0;
	private float			fPrevVerticalAxis		= 0;

	public AdditionnalCollection.EventHandlerGesture	evtGesture;

	// PRIVATE --->
	#region private member Functions

	private Dictionary<int, Vector3> priorPositionByTouch = new Dictionary<int, Vector3>();
	#endregion

    //
	// MonoBehaviour Functions
	//
	#region MonoBehaviour Functions

	private void Start()
	{
		bMobile = LANROREX_StaticFunctions.GetIsMobileDevice();

		StateMethod = EnterIdle;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		StateMethod();
	}
	#endregion

	//
	// Functions
	//
	#region Functions

	public AdditionnalCollection.eGesture	GetSlideGesture()
	{
		return gesture;
	}

	/// <summary>
	/// Reads raw input on every call, apart from the state machine: true while any finger touches
	/// the screen, or while the vertical axis is below zero on desktop.
	/// </summary>
	public bool				GetGestureDownStay()
	{
		if (bMobile)
			return Input.touchCount > 0;
		
		float fInputY = Input.GetAxis("Vertical");
		
		if (fInputY < 0)
			return true;
		
		return false;
	}

	#endregion
	
	//
	// States
	//
	#region STATES
	
	//
	// IDLE
	//
	private void EnterIdle()				
	{
		// Entering Idle always clears the value, so a gesture never outlives the return to Idle.
		gesture = AdditionnalCollection.eGesture.None;
		
		StateMethod = Idle;
		// Running Idle at once means input is still polled on the frame the state changes.
		StateMethod();
	}
	
	// else recevoir input
	private void Idle()						
	{
		UpdateTouches();
	}
	
	//
	// GESTURE
	//
	private void EnterGesture()				
	{
		// Gesture runs from the next frame, so the gesture just recognised stays readable this one.
		StateMethod = Gesture;
	}
	
	// si plus rien en input
	private void Gesture()				
	{
		// With the game paused the gesture is dropped and the machine goes straight back to Idle.
		if (Time.timeScale == 0)
		{
			gesture = AdditionnalCollection.eGesture.None;
			
			StateMethod = EnterIdle;
			StateMethod();

			return;
		}


		// Clearing here makes a swipe visible for exactly one frame after it is recognised.
		gesture = AdditionnalCollection.eGesture.None;

		if (bMobile)
		{
			// Idle resumes only when no finger remains, so a drag that keeps moving is not read as
			// a series of new swipes.
			if (Input.touchCount == 0)
			{
				StateMethod = EnterIdle;
				StateMethod();
			}
		}
		else
		{
			StateMethod = EnterIdle;
			StateMethod();
		}
	}
	#endregion

	// AUTRES --->

	private Vector2		ComputeMobileTouch(Vector2 _vTouch)
	{
		// Snaps a drag to one axis when one axis clearly dominates. Example: (10, 5) gives a ratio
		// of 0.5, under 0.7, so the result is (10, 0). (3, 10) gives 3.33, over 1.4, so it becomes
		// (0, 10). (10, 10) gives 1, so both parts are kept. Epsilon keeps the division defined
		// when x is 0.
		float fAbsTouchX = Mathf.Abs (_vTouch.x);
		float fAbsTouchY = Mathf.Abs (_vTouch.y);
		
		float fRatio = (fAbsTouchY) / (fAbsTouchX + float.Epsilon);
		
		Vector2 vTouchComputed = _vTouch;
		
		if (fRatio < 0.7f)
		{
			vTouchComputed.y = 0f;
		}
		else if (fRatio > 1.4f)
		{
			vTouchComputed.x = 0f;
		}
		
		return vTouchComputed;
	}
	
	// Mobile & PC
	private void UpdateTouches()
	{
		if (Time.timeScale == 0)
		{
			gesture = AdditionnalCollection.eGesture.None;
			return;
		}
		if (bMobile)
		{
			foreach (var touch in Input.touches)
			{
				bool bNewFingerTouch = touch.phase == TouchPhase.Began;

				// Seeding on Began or on first sight ensures the lookup on the next line always
				// finds a key.
				if (bNewFingerTouch || !priorPositionByTouch.ContainsKey(touch.fingerId))
				{
					priorPositionByTouch[touch.fingerId] = touch.position;
				}

				Vector3 currentPositionChanged = ((Vector3)touch.position) - priorPositionByTouch[touch.fingerId];
				priorPositionByTouch[touch.fingerId] = touch.position;


				Vector2 vTouch = touch.deltaPosition;
				// Needs more than 5 pixels of movement in this frame and a touch that did not
				// start this frame; the first touch to qualify ends the loop, so only one gesture
				// is reported per frame.
				if (Mathf.Abs(touch.deltaPosition.magnitude) > 5f && !bNewFingerTouch)
				{
					vTouch = ComputeMobileTouch(vTouch);
					
					ComputeTouch(vTouch);
					
					StateMethod = EnterGesture;
					StateMethod();
					
					return;
				}
			}
		}
		else
		{
			float fInputX = Input.GetAxis("Horizontal");
			
			float fInputY = Input.GetAxis("Vertical");
			
			// Snaps each axis to -1, 0 or 1 with a 0.01 dead zone: 0.3 becomes 1 and -0.005
			// becomes 0.
			if (fInputX > 0.01f || fInputX < -0.01f)
			{
				fInputX = Mathf.Sign(fInputX);
			}
			else
				fInputX = 0;
			
			if (fInputY > 0.01f || fInputY < -0.01f)
			{
				fInputY = Mathf.Sign(fInputY);
			}
			else
				fInputY = 0;
			
			float fLatestHorizontalInput = 0f;
			float fLatestVerticalInput = 0f;
			
			gesture = AdditionnalCollection.eGesture.None;
			if (fInputY != 0 || fInputX != 0)
			{
				// Only the parts that changed are passed on. Example: with Right held the previous
				// values are (1, 0); pressing Up gives (1, 1), so only (0, 1) is passed, which
				// yields Up.
				if (fInputX != fPrevHorizontalAxis)
				{
					fPrevHorizontalAxis = fInputX;
					fLatestHorizontalInput = fInputX;
				}
				if (fInputY != fPrevVerticalAxis)
				{
					fPrevVerticalAxis = fInputY;
					fLatestVerticalInput = fInputY;
				}
				
				// While a held axis stays unchanged this passes (0, 0), which ComputeTouch
				// resolves to None and still reports through evtGesture.
				ComputeTouch(new Vector2(fLatestHorizontalInput, fLatestVerticalInput));
			}
			else
			{
				// This branch is reached only when both axes are 0, so both stored values reset
				// and the next press counts as a change.
				if (fInputX == 0)
					fPrevHorizontalAxis = 0;
				if (fInputY == 0)
					fPrevVerticalAxis = fInputY;
			}
		}
	}

    // PRIVATE --->
	#region private member Functions

	private void ComputeTouch(Vector2 _vTouch)
	{
		// The larger absolute component decides the direction, and a tie goes to horizontal. On
		// desktop the sign of y then adds a diagonal, so (1, 1) gives UpRight; on touch devices
		// only the four main directions result, so (12, -3) gives Right. (0, 1) gives Up, and (0,
		// 0) gives None.
		float fTouchX = _vTouch.x;
		float fTouchY = _vTouch.y;
		
		float fAbsTouchX = Mathf.Abs(fTouchX);
		float fAbsTouchY = Mathf.Abs(fTouchY);
		
		AdditionnalCollection.eGesture	eCurrentGesture = AdditionnalCollection.eGesture.None;
		
		// With a threshold of zero, any nonzero component counts toward a direction.
		float fBetweenValue = 0f;
		
		if (fAbsTouchX >= fAbsTouchY)
		{
			if (fTouchX > fBetweenValue)
			{
				if (!bMobile)
				{
					if (fTouchY < -fBetweenValue)
					{
						eCurrentGesture = AdditionnalCollection.eGesture.DownRight;
					}
					else if (fTouchY > fBetweenValue)
					{
						eCurrentGesture = AdditionnalCollection.eGesture.UpRight;
					}
					else
					{
						eCurrentGesture = AdditionnalCollection.eGesture.Right;
					}
				}
				else
				{
					eCurrentGesture = AdditionnalCollection.eGesture.Right;
				}
			}
			else if (fTouchX < -fBetweenValue)
			{
				if (!bMobile)
				{
					if (fTouchY < -fBetweenValue)
					{
						eCurrentGesture = AdditionnalCollection.eGesture.DownLeft;
					}
					else if (fTouchY > fBetweenValue)
					{
						eCurrentGesture = AdditionnalCollection.eGesture.UpLeft;
					}
					else
					{
						eCurrentGesture = AdditionnalCollection.eGesture.Left;
					}
				}
				else
				{
					eCurrentGesture = AdditionnalCollection.eGesture.Left;
				}
			}
		}
		else
		{
			if (fTouchY < -fBetweenValue)
			{
				eCurrentGesture = AdditionnalCollection.eGesture.Down;
			}
			else if (fTouchY > fBetweenValue)
			{
				eCurrentGesture = AdditionnalCollection.eGesture.Up;
			}
			else
			{
				eCurrentGesture = AdditionnalCollection.eGesture.None;
			}
		}
		
		gesture = eCurrentGesture;

		// Listeners are called for every result, None included.
		if (evtGesture != null)
		{
			evtGesture(gesture);
		}
	}

	#endregion
}
