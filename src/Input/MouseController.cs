/*
 * Turns mouse or master-finger input into gesture events each frame by running a state machine
 * over one shared Evt, m_CurrentEvt. Update calls UpdateMouse, which refreshes the pointer
 * position and then dispatches on m_State to a handler that sets the next State and Type and
 * raises m_DoEmit when the frame produced an event. A right button, a set number of touches, or an
 * arrow key diverts into SpecialMove, where pan and zoom write GUIUtility.zoomPosition and
 * zoomFactor, clamped by LimitZoomPos. During drags, per-frame motion samples feed an average and
 * a spike counter that drive swipe callbacks and pause detection.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using System;

using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Debugging;

using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Input
{
	using Input = UnityEngine.Input;

	/// <summary>
	/// Awake stores this component in the static Instance, so the most recently awakened
	/// MouseController is the one other code reaches.
	/// </summary>
	public class MouseController : MonoBehaviour
	{
		/// <summary>
		/// Signature of the callbacks that Update invokes while the drag spike counter is high
		/// enough.
		/// </summary>
		public delegate void SwipeFunc();

		public static bool m_ConserveGUIRatio = true;

		/// <summary>
		/// One gesture snapshot, holding screen pixels with y flipped against Screen.height and the
		/// matching real coordinates from GUIUtility.AdaptScreenToReal.
		/// </summary>
		public class Evt
		{
			public State m_State;
			/// <summary>
			/// Type is the event produced this frame; State is the handler UpdateMouse will run
			/// next frame.
			/// </summary>
			public Type m_Type;

			//en pixels
			public Vector2 m_MousePos;
			public Vector2 m_MouseStartPos;

			//en coordonnée réelle
			public Vector2 m_RealPos;
			public Vector2 m_StartRealPos;

			/// <summary>
			/// Set on press, on a simple release and on entering SpecialMove; HasSwipeTiming
			/// measures elapsed time from it.
			/// </summary>
			public float m_Time;

			/// <summary>
			/// Refreshed by UpdateMouse on each frame it reads a new pointer position.
			/// </summary>
			public float m_RecordTime;

			public float m_DragStartTime;
			public float m_DragEndTime;

			//la valeur dela main courante (dans le contexte du Touch multiple)
			public int m_FingerID;

			public bool m_IsCancelled;

			/// <summary>
			/// Update and ZoomStart keep the copy in m_LastEvent as the previous frame's snapshot,
			/// which Translate and ComputeAcceleration diff against.
			/// </summary>
			public Evt Clone ()
			{
				return new Evt ()
				{
					m_State = m_State,
					m_Type = m_Type,
					m_MousePos = m_MousePos,
					m_MouseStartPos = m_MouseStartPos,
					m_RealPos = m_RealPos,
					m_StartRealPos = m_StartRealPos,
					m_Time = m_Time,
					m_RecordTime = m_RecordTime,
					m_FingerID = m_FingerID,
					m_IsCancelled = m_IsCancelled
				};
			}

			public override string ToString ()
			{
				return "Evt: " + m_Time + " " + m_FingerID + " " + m_State + " " + m_Type + " " + m_MousePos;
			}

			/// <summary>
			/// Gives a duration only on a DragEnd event, otherwise the sentinel -1; a drag from 2.0
			/// s to 2.35 s returns 0.35.
			/// </summary>
			public float GetDragTime ()
			{
				if (m_Type == Type.DragEnd)
					return m_DragEndTime - m_DragStartTime;
				return -1;
			}
		};

		/// <summary>
		/// The single Evt mutated in place every frame; each handler receives it as its parameter.
		/// </summary>
		public Evt m_CurrentEvt = new Evt ();
		/// <summary>
		/// Refreshed in Update on touch platforms; supplies the touch count and the two-finger
		/// positions used for pinch zoom.
		/// </summary>
		MouseMultiTouch mouseMultiTouch;
		public static float m_SwipeMaxDuration = 0.2f;
		/// <summary>
		/// Longest gesture duration, in seconds since m_Time, that HasSwipeTiming accepts.
		/// </summary>
		public static float m_SwipeMaxDuration_Soft = 1f;

		/// <summary>
		/// UpdateMouse switches on this once per frame to pick the handler.
		/// </summary>
		public enum State
		{
			Waiting = 0,
			AfterClic,
			AfterFirstUp,
			Draging,
			DuringLongClic,
			SpecialMove,
		}

		/// <summary>
		/// LongHold is emitted on every frame of a still press past the hold delay; LongClic is
		/// emitted on the release that follows it.
		/// </summary>
		public enum Type
		{
			ClicDown = 0,
			ClicUp,
			LongHold,
			LongClic,
			DragStart,
			DragMove,
			DragEnd,
			SpecialMove
		}

		public Texture2D m_TouchPosTex;
		/// <summary>
		/// Previous frame's snapshot, replaced at the end of Update and at ZoomStart.
		/// </summary>
		Evt m_LastEvent;
		/// <summary>
		/// Cleared by UpdateMouse before the handlers run and set by whichever handler produced an
		/// event this frame.
		/// </summary>
		public bool m_DoEmit = false;
		/// <summary>
		/// Seconds a press must stay within m_ThresholdMovement before it becomes LongHold.
		/// </summary>
		readonly float m_DelayBeforeLongHold = 0.2f;
		readonly float m_DelayBefore2Clic;
		/// <summary>
		/// Pixel distance from the press position that turns a press into a drag; set by
		/// AdaptToScreen.
		/// </summary>
		float m_ThresholdMovement;
		float m_ThresholdDistDoubleClic = 30f;

		public Texture2D m_DbRectTxt;



		/// <summary>
		/// Zoom factor captured on entering SpecialMove; the pinch ratio multiplies it.
		/// </summary>
		float m_ZoomStart;
		/// <summary>
		/// Zoom limits are relative to m_ZoomFactorInitial: with an initial factor of 1 the factor
		/// stays within [0.2, 5].
		/// </summary>
		readonly float m_ZoomMax = 5f;
		readonly float m_ZoomMin = 0.2f;
		readonly float m_WheelSensitivity = 0.2f;

		/// <summary>
		/// Reference zoom and centre that LimitZoomPos and Zoom clamp against.
		/// </summary>
		public static float m_ZoomFactorInitial = 1;
		public static Vector2 m_ZoomPosInitial = new Vector2 (0, 0);

		/// <summary>
		/// Gates for pinch or wheel zoom and for pan; when off, Zoom returns the current factor and
		/// Translate does nothing.
		/// </summary>
		public static bool m_ZoomControl = false;
		public static bool m_MoveControl = false;

		/// <summary>
		/// Cleared at the start of every UpdateMouse, set when Zoom, Translate or arrow panning
		/// changes the view; read through the static getters.
		/// </summary>
		static bool m_ZoomPosChanged = false;
		static bool m_ZoomFactorChanged = false;

		/// <summary>
		/// Per-frame motion samples during a drag; cleared at drag start, on a pause and while
		/// waiting.
		/// </summary>
		readonly List<Vector2> m_LAcc = new List<Vector2> ();
		Vector2 m_Acceleration = Vector2.zero;

		/// <summary>
		/// m_AccAverage is the mean sample magnitude; m_AccFrameCount counts spike frames and
		/// triggers swipe callbacks in Update.
		/// </summary>
		float m_AccAverage = 0f;
		int m_AccFrameCount = 0;

		bool m_IsDragPause = false;
		int m_DragPauseFrameCount = 0;

		/// <summary>
		/// Press position and time of the last simple click, compared by IsADoubleClic_LL on the
		/// next release.
		/// </summary>
		Vector2 m_ScreenLastPosClicDown = Vector2.zero;
		float m_LastCliclDownTimer = 0f;

		bool m_IsADoubleClic = false;

		/// <summary>
		/// Pixel path length of the current drag, accumulated by UpdateDraging.
		/// </summary>
		public float m_DragDist = 0;

		/// <summary>
		/// Set by CancelDrag and honoured by the next UpdateDraging; reset in UpdateWaiting.
		/// </summary>
		bool m_CancelCurrentDrag = false;

		public static int m_SpecialMoveMouseInput = 2;
		/// <summary>
		/// Exact touch count that enters SpecialMove on touch platforms.
		/// </summary>
		public static int m_SpecialMoveNbrTouch = 2;

		public static MouseController Instance {
			get ;
			private set;
		}

		public enum SwipeType
		{
			None = 0,
			Horizontal,
			Vertical,
			Diagonal
		}

		public enum SwipeDirection
		{
			None = 0,
			Up,
			Down,
			Right,
			Left,
			UpLeft,
			UpRight,
			DownLeft,
			DownRight
		}

		/// <summary>
		/// Written by HasSwipeTiming as a side effect of its classification.
		/// </summary>
		public static SwipeType m_SwipeType = SwipeType.None;
		public static SwipeDirection m_SwipeDirection = SwipeDirection.None;

		/// <summary>
		/// Largest distance in real coordinates that HasSwipeTiming accepts.
		/// </summary>
		public static float SwipeDist = 150f;

		public event SwipeFunc m_OnSwipe;

		/// <summary>
		/// Selects touch mode on Android and iPhone and sizes the pixel thresholds before any input
		/// is processed.
		/// </summary>
		void Awake ()
		{
			mouseMultiTouch = new MouseMultiTouch ();

			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				MouseFinger.m_IsMultiTouch = true;
				MouseFingerAdv.m_EventRectForced = false;
			} else {
				MouseFinger.m_IsMultiTouch = false;
				MouseFingerAdv.m_EventRectForced = false;
			}

			AdaptToScreen ();

			// GetComponent returns the first MouseController on this GameObject.
			Instance = gameObject.GetComponent<MouseController> ();
		}

		/// <summary>
		/// Scales pixel thresholds by the screen width factor: with a factor of 2 a drag needs more
		/// than 20 px and a double click must land within 90 px.
		/// </summary>
		public void AdaptToScreen ()
		{
			//setting drag threshold and double clic distance
			m_ThresholdMovement = 10 * GUIUtility.AdaptScreenWidthFactor ();
			m_ThresholdDistDoubleClic = 45 * GUIUtility.AdaptScreenWidthFactor ();
		}

		/// <summary>
		/// Straight-line distance from press to current position, compared strictly: start
		/// (100,100) and now (106,108) give exactly 10, which is not a move at factor 1.
		/// </summary>
		bool HasMovedEnough (Evt _Evt)
		{
			Vector2 lVectDrag = new Vector2 (_Evt.m_MousePos.x - _Evt.m_MouseStartPos.x, _Evt.m_MousePos.y - _Evt.m_MouseStartPos.y);

			if (lVectDrag.magnitude > m_ThresholdMovement) {
				return true;
			} else {
				return false;
			}
		}

		//Determining in what direction player swiped:
		public static bool HasSwipeTiming (Evt _Evt)
		{
			float lTime = Time.time - _Evt.m_Time;

			//relative values
			Vector2 INpos = _Evt.m_RealPos;
			Vector2 INstartpos = _Evt.m_StartRealPos;

			//Getting angle of swipe direction
			Vector2 res = INstartpos - INpos;
			res = res.normalized;
			float lAngle = Vector2.Angle (res, new Vector2 (1, 0));
			lAngle = Mathf.Abs (lAngle);

			float lDeltaAngle = 35;

			if (Mathf.Abs (lAngle - 90) < lDeltaAngle || Mathf.Abs (lAngle - -90) < lDeltaAngle) {
				m_SwipeType = SwipeType.Vertical;
				if (_Evt.m_StartRealPos.y < _Evt.m_RealPos.y) {
					//down
					m_SwipeDirection = SwipeDirection.Down;
				} else {
					//up
					m_SwipeDirection = SwipeDirection.Up;
				}
			} else if (Mathf.Abs (lAngle - 180) < lDeltaAngle
			        || Mathf.Abs (lAngle) < lDeltaAngle
			        || Mathf.Abs (lAngle + 180) < lDeltaAngle
			        || Mathf.Abs (lAngle - 360) < lDeltaAngle
			          ) {
				m_SwipeType = SwipeType.Horizontal;
				if (_Evt.m_StartRealPos.x < _Evt.m_RealPos.x) {
					//right
					m_SwipeDirection = SwipeDirection.Right;
				} else {
					//left
					m_SwipeDirection = SwipeDirection.Left;
				}
			} else {
				m_SwipeType = SwipeType.Diagonal;

				bool isUp = true;
				bool isRight = true;

				if (_Evt.m_StartRealPos.y < _Evt.m_RealPos.y) {
					isUp = false;
				}
				if (_Evt.m_StartRealPos.x < _Evt.m_RealPos.x) {
					isRight = false;
				}

				if (isUp && isRight) {
					m_SwipeDirection = SwipeDirection.UpLeft;
				} else if (isUp && !isRight) {
					m_SwipeDirection = SwipeDirection.UpRight;
				} else if (!isUp && isRight) {
					m_SwipeDirection = SwipeDirection.DownLeft;
				} else if (!isUp && !isRight) {
					m_SwipeDirection = SwipeDirection.DownRight;
				}
			}

			//distance
			Vector2 diff = new Vector2 (_Evt.m_RealPos.x - _Evt.m_StartRealPos.x, _Evt.m_RealPos.y - _Evt.m_StartRealPos.y);
			float lDistance = diff.magnitude;
			lDistance = Mathf.Abs (lDistance);

			//if time is within max threshold, swipe timing worked!
			if (lTime <= m_SwipeMaxDuration_Soft && lDistance <= SwipeDist) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// True only on the release frame of a double click, because UpdateWaiting clears it on the
		/// next frame.
		/// </summary>
		public bool IsADoubleClic ()
		{
			return m_IsADoubleClic;
		}

		/// <summary>
		/// Compares this press with the previous click's stored position and time, so the caller
		/// must run it before overwriting m_ScreenLastPosClicDown.
		/// </summary>
		bool IsADoubleClic_LL (Evt _Evt)
		{
			if (_Evt.m_Type == Type.ClicUp || _Evt.m_Type == Type.DragEnd) {
				if (Vector2.Distance (_Evt.m_MouseStartPos, m_ScreenLastPosClicDown) < m_ThresholdDistDoubleClic
				    && Time.time - m_LastCliclDownTimer < m_DelayBefore2Clic) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resets per-gesture accumulators, gives SpecialMove priority, and on a press records the
		/// start position and time, emits ClicDown and moves to AfterClic.
		/// </summary>
		void UpdateWaiting (Evt _Evt)
		{
			m_CancelCurrentDrag = false;
			m_AccFrameCount = 0;
			m_AccAverage = 0f;
			m_LAcc.Clear ();

			m_IsADoubleClic = false;

			if (WaitSpecialMove (_Evt))
				return;

			if (MouseFingerAdv.InputButtonDown ()) {

				// On touch, UpdateMouse may not have read a position this frame, so the press
				// position is read here.
				if (MouseFinger.m_IsMultiTouch) {
					_Evt.m_MousePos = MouseFingerAdv.InputPos ();
					_Evt.m_MousePos.y = UnityEngine.Screen.height - _Evt.m_MousePos.y;

					_Evt.m_RealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);
				}

				_Evt.m_MouseStartPos = _Evt.m_MousePos;
				_Evt.m_StartRealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);

				_Evt.m_Time = Time.time;

				_Evt.m_State = State.AfterClic;
				_Evt.m_Type = Type.ClicDown;

				m_DoEmit = true;

			}
		}

		/// <summary>
		/// On release, a LongHold becomes LongClic; a press that moved is reported as ClicUp at the
		/// release position with equal drag start and end times; otherwise it is a simple click.
		/// While still held, movement starts a drag, and after the hold delay LongHold is emitted
		/// again each frame.
		/// </summary>
		void UpdateAfterClic (Evt _Evt)
		{
			if (WaitSpecialMove (_Evt))
				return;

			if (MouseFingerAdv.InputButtonUp ()) {
				//si le mousery était en Long Press

				if (_Evt.m_Type == Type.LongHold) {
					_Evt.m_Type = Type.LongClic;
					m_DoEmit = true;
					_Evt.m_State = State.Waiting;
					return;
				}

				if (HasMovedEnough (_Evt)) {
					//thresh dépassé
					m_DoEmit = true;



					_Evt.m_MousePos = MouseFingerAdv.InputPos ();
					_Evt.m_MousePos.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;

					_Evt.m_RealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);


					//c'est un drag, mais un court drag : juste 1 endroit émit => un ClicUp
					_Evt.m_Type = Type.ClicUp;
					_Evt.m_DragStartTime = Time.time;
					_Evt.m_DragEndTime = Time.time;

					m_IsDragPause = false;
					m_AccAverage = 0f;

					_Evt.m_State = State.Waiting;
					return;

				} else {
					// fin clic simple
					_Evt.m_Time = Time.time;
					_Evt.m_State = State.Waiting;
					_Evt.m_Type = Type.ClicUp;

					// The double-click test must read the previous click before the next two lines
					// replace it.
					m_IsADoubleClic = IsADoubleClic_LL (_Evt);

					m_ScreenLastPosClicDown = _Evt.m_MouseStartPos;
					m_LastCliclDownTimer = Time.time;

					m_DoEmit = true;

					return;
				}
			}

			//Drag normal
			float lTime = Time.time - _Evt.m_Time;

			if (HasMovedEnough (_Evt)) {
				m_LAcc.Clear ();

				m_IsDragPause = false;
				m_DragDist = 0;

				_Evt.m_Type = Type.DragStart;
				_Evt.m_DragStartTime = Time.time;
				_Evt.m_State = State.Draging;

				m_DoEmit = true;
			} else if (lTime > m_DelayBeforeLongHold) {
				_Evt.m_Type = Type.LongHold;
				_Evt.m_State = State.AfterClic; //on reste dans l'état AfterClic, par contre le Type change
				m_DoEmit = true;
			}
		}

		/// <summary>
		/// Acts only during DragMove; the drag then ends on the next UpdateDraging frame.
		/// </summary>
		public void CancelDrag ()
		{
			if (m_CurrentEvt != null
			    && m_CurrentEvt.m_Type == Type.DragMove)
				m_CancelCurrentDrag = true;
		}

		/// <summary>
		/// Emits on every frame. UpdateMouse leaves m_MousePos untouched during DragMove, so
		/// m_MousePos still holds the previous position. Example: start (0,0), first frame at
		/// (12,0) adds 12 + 0; next frame at (20,0) adds 8, giving 20.
		/// </summary>
		void UpdateDraging (Evt _Evt)
		{
			m_DoEmit = true;

			//accumulates the dragged distance
			Vector2 lMKKac = MouseFingerAdv.InputPos ();
			lMKKac.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;
			if (m_DragDist == 0)
				m_DragDist += Vector2.Distance (_Evt.m_MouseStartPos, lMKKac);

			m_DragDist += Vector2.Distance (_Evt.m_MousePos, lMKKac);

			_Evt.m_MousePos = MouseFingerAdv.InputPos ();
			_Evt.m_MousePos.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;
			_Evt.m_RealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);
			_Evt.m_Type = Type.DragMove;

			// Sampling uses m_LastEvent and the new real position, the average then includes that
			// sample, and the pause check reads the new m_Acceleration.
			ComputeAcceleration ();
			ComputeAccAverage ();
			TrackDragPause ();

			// A release or cancel emits DragEnd on this frame and returns to Waiting on the next.
			if (MouseFingerAdv.InputButtonUp () || m_CancelCurrentDrag) {
				_Evt.m_Type = Type.DragEnd;
				_Evt.m_DragEndTime = Time.time;

				m_AccAverage = 0f;
				m_IsDragPause = false;

				_Evt.m_State = State.Waiting;
				m_Acceleration = Vector2.zero;
			}
		}

		void UpdateLongClic (Evt _Evt)
		{
			if (MouseFingerAdv.InputButtonUp ()) {
				_Evt.m_Type = Type.LongClic;
				m_DoEmit = true;
				_Evt.m_State = State.Waiting;
				return;
			}

			if (HasMovedEnough (_Evt)) {
				m_DragDist = 0;

				_Evt.m_Type = Type.DragStart;
				_Evt.m_DragStartTime = Time.time;
				m_IsDragPause = false;
				m_LAcc.Clear ();


				_Evt.m_State = State.Draging;

				m_DoEmit = true;
			}
		}

		/// <summary>
		/// Enters on the exact touch count, on the desktop right button or on any arrow key,
		/// records the entry position, snapshots zoom, and runs UpdateSpecialMove on the same
		/// frame. With only arrows held and m_MoveControl off, that call returns to Waiting on this
		/// frame.
		/// </summary>
		bool WaitSpecialMove (Evt _Evt)
		{
			if ((MouseFinger.m_IsMultiTouch && mouseMultiTouch.m_NbrTouch == m_SpecialMoveNbrTouch)
			    || (!MouseFinger.m_IsMultiTouch && Input.GetMouseButton (1))
			    || IsMoveControlKeyPressed ()) {
				_Evt.m_State = State.SpecialMove;
				_Evt.m_Type = Type.SpecialMove;
				m_DoEmit = true;

				if (MouseFinger.m_IsMultiTouch && mouseMultiTouch != null) {
					_Evt.m_MousePos = mouseMultiTouch.GetMousePos ();
					_Evt.m_RealPos = mouseMultiTouch.GetRealPos ();
				} else {
					_Evt.m_MousePos = MouseFingerAdv.InputPos ();
					_Evt.m_MousePos.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;

					_Evt.m_RealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);
				}

				_Evt.m_MouseStartPos = _Evt.m_MousePos;
				_Evt.m_StartRealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);

				ZoomStart ();

				_Evt.m_Time = Time.time;

				UpdateSpecialMove (_Evt);
				return true;
			}

			return false;
		}

		bool IsMoveControlKeyPressed ()
		{
			if (Input.GetKey (KeyCode.LeftArrow)
			    || Input.GetKey (KeyCode.RightArrow)
			    || Input.GetKey (KeyCode.UpArrow)
			    || Input.GetKey (KeyCode.DownArrow))
				return true;
			return false;
		}

		/// <summary>
		/// Two-finger or right-button input pans and zooms; arrows pan at 350 units per second,
		/// about 5.8 per frame at 60 fps; when none of them applies, it leaves to Waiting.
		/// </summary>
		void UpdateSpecialMove (Evt _Evt)
		{
			if ((MouseFinger.m_IsMultiTouch && mouseMultiTouch.m_NbrTouch == m_SpecialMoveNbrTouch)
			    || (!MouseFinger.m_IsMultiTouch && Input.GetMouseButton (1))) {
				if (MouseFinger.m_IsMultiTouch && mouseMultiTouch != null) {
					_Evt.m_MousePos = mouseMultiTouch.GetMousePos ();
					_Evt.m_RealPos = mouseMultiTouch.GetRealPos ();
				} else {
					_Evt.m_MousePos = MouseFingerAdv.InputPos ();
					_Evt.m_MousePos.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;

					_Evt.m_RealPos = GUIUtility.AdaptScreenToReal (_Evt.m_MousePos);
				}
				UpdateZoom ();
			} else if (IsMoveControlKeyPressed () && m_MoveControl) {
				float lWheelSpeed = 350f;
				if (Input.GetKey (KeyCode.LeftArrow))
					GUIUtility.zoomPosition.x += Time.deltaTime * lWheelSpeed;

				if (Input.GetKey (KeyCode.RightArrow))
					GUIUtility.zoomPosition.x -= Time.deltaTime * lWheelSpeed;

				if (Input.GetKey (KeyCode.UpArrow))
					GUIUtility.zoomPosition.y += Time.deltaTime * lWheelSpeed;

				if (Input.GetKey (KeyCode.DownArrow))
					GUIUtility.zoomPosition.y -= Time.deltaTime * lWheelSpeed;

				m_ZoomPosChanged = true;
				LimitZoomPos ();
				GUIUtility.zoomFactor = Zoom ();
			} else {
				//Sinon sortie SpecialMove
				m_DoEmit = true;
				_Evt.m_State = State.Waiting;
				ZoomEnd ();
			}
		}

		/// <summary>
		/// Clears this frame's change flags, applies desktop wheel zoom on every frame, refreshes
		/// the pointer unless a drag is moving, then runs the state handler.
		/// </summary>
		void UpdateMouse ()
		{
			//Update mouse

			m_ZoomPosChanged = false;
			m_ZoomFactorChanged = false;

			if (!MouseFinger.m_IsMultiTouch) {
				GUIUtility.zoomFactor = Zoom ();
			}

			// On touch, a position is read only while the master finger is still down.
			if (!MouseFinger.m_IsMultiTouch || (MouseFingerAdv.m_MasterFinger != -1 && MouseFingerAdv.CheckStillTouching (MouseFingerAdv.m_MasterFinger))) {
				if (m_CurrentEvt.m_Type != Type.DragMove) {
					m_DoEmit = false;
					m_CurrentEvt.m_MousePos = MouseFingerAdv.InputPos ();
					m_CurrentEvt.m_MousePos.y = UnityEngine.Screen.height - MouseFingerAdv.InputPos ().y;

					m_CurrentEvt.m_RealPos = GUIUtility.AdaptScreenToReal (m_CurrentEvt.m_MousePos);
					m_CurrentEvt.m_RecordTime = Time.time;
				}
			} else {
				if (MouseFinger.m_IsMultiTouch) {
					m_DoEmit = false;
				}
			}

			switch (m_CurrentEvt.m_State) {
			case State.Waiting: 
				if (MouseFinger.m_IsMultiTouch) {
					MouseFingerAdv.m_MasterFinger = -1;
				}
				UpdateWaiting (m_CurrentEvt);
				break;

			case State.AfterClic:
				{
					UpdateAfterClic (m_CurrentEvt);
					break;
				}	

			case State.Draging:
				{
					UpdateDraging (m_CurrentEvt);
					break;
				}

			case State.DuringLongClic:
				{
					UpdateLongClic (m_CurrentEvt);
					break;
				}

			case State.SpecialMove:
				UpdateSpecialMove (m_CurrentEvt);
				break;
			}
		}

		// Update is called once per frame
		void Update ()
		{
			if (MouseFinger.m_IsMultiTouch) {
				mouseMultiTouch.Update ();
			}
			UpdateMouse ();

			if (m_AccFrameCount >= 2 || (m_AccFrameCount >= 1 && m_CurrentEvt.m_Type == Type.DragEnd)) {
				if (m_OnSwipe != null)
					m_OnSwipe ();
			}

			m_LastEvent = m_CurrentEvt.Clone ();
			RegisterTouch (m_LastEvent, m_CurrentEvt);
		}

		void RegisterTouch (Evt LastEvent, Evt evt)
		{
		}

		/// <summary>
		/// Debug overlay showing state text and a 60-pixel red square centred on the pointer.
		/// </summary>
		public void Draw ()
		{
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 20, 300, 30)), "CurrentEvt DoEmit: " + m_DoEmit);
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 50, 300, 30)), "CurrentEvt State: " + m_CurrentEvt.m_State);
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 80, 300, 30)), "CurrentEvt Type: " + m_CurrentEvt.m_Type + " DBC :" + m_IsADoubleClic.ToString ());
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 110, 300, 30)), "CurrentEvt MousePos: " + m_CurrentEvt.m_MousePos);
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 140, 300, 30)), "DragDist: " + m_DragDist);
			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (20, 170, 300, 30)), "ZoomPos: " + GUIUtility.zoomPosition);

			FontManager.Instance.GUILabel (GUIUtility.AdaptToScreenR (new Rect (0, 200, 500, 500)), mouseMultiTouch.ToString ());
			GUIUtility.GUIDrawRect (new Rect (m_CurrentEvt.m_MousePos.x - 30, m_CurrentEvt.m_MousePos.y - 30, 60, 60), Color.red);


			mouseMultiTouch.Draw ();
		}

		/// <summary>
		/// Real, Screen and Standard getters measure press-to-current distance in real units,
		/// pixels, and AdaptScreenToIpad units; start x 100 and current x 40 give a screen X
		/// magnitude of 60.
		/// </summary>
		public float GetRealMagnitude ()
		{
			return Vector2.Distance (m_CurrentEvt.m_RealPos, m_CurrentEvt.m_StartRealPos);
		}

		public float GetScreenMagnitude ()
		{
			return Vector2.Distance (m_CurrentEvt.m_MousePos, m_CurrentEvt.m_MouseStartPos);
		}

		public float GetStandardMagnitude ()
		{
			return Vector2.Distance (GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MousePos), GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MouseStartPos));
		}

		public float GetRealXMagnitude ()
		{
			return Mathf.Abs (m_CurrentEvt.m_RealPos.x - m_CurrentEvt.m_StartRealPos.x);
		}

		public float GetScreenXMagnitude ()
		{
			return Mathf.Abs (m_CurrentEvt.m_MousePos.x - m_CurrentEvt.m_MouseStartPos.x);
		}

		public float GetStandardXMagnitude ()
		{
			return Mathf.Abs (GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MousePos).x - GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MouseStartPos).x);
		}

		public float GetRealYMagnitude ()
		{
			return Mathf.Abs (m_CurrentEvt.m_RealPos.y - m_CurrentEvt.m_StartRealPos.y);
		}

		public float GetScreenYMagnitude ()
		{
			return Mathf.Abs (m_CurrentEvt.m_MousePos.y - m_CurrentEvt.m_MouseStartPos.y);
		}

		public float GetStandardYMagnitude ()
		{
			return Mathf.Abs (GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MousePos).y - GUIUtility.AdaptScreenToIpad (m_CurrentEvt.m_MouseStartPos).y);
		}

		/// <summary>
		/// The clone is taken after the entry position was stored, so the first Translate step
		/// starts from zero.
		/// </summary>
		void ZoomStart ()
		{
			m_ZoomStart = GUIUtility.zoomFactor;

			m_LastEvent = m_CurrentEvt.Clone ();
		}

		void ZoomEnd ()
		{
		}

		/// <summary>
		/// Translate runs before Zoom, so zoom recentring works from the panned position.
		/// </summary>
		void UpdateZoom ()
		{
			Translate ();
			GUIUtility.zoomFactor = Zoom ();
		}

		/// <summary>
		/// Half-width is 512 in a 1024-wide reference space divided by zoom, keeping the larger of
		/// the initial and current spans. With initial 1 and zoom 2, d = max(512, 256) = 512; at
		/// zoom 0.5 it widens to 1024. Vertically, a 1920x1080 screen gives d2 = 288.
		/// </summary>
		void LimitZoomPos ()
		{
			float d = Mathf.Max (1024 / 2 / m_ZoomFactorInitial, 1024 / 2 / GUIUtility.zoomFactor);
			float lRightLimit = m_ZoomPosInitial.x + d;
			float lLeftLimit = m_ZoomPosInitial.x - d;
			GUIUtility.zoomPosition.x = Mathf.Min (lRightLimit, Mathf.Max (lLeftLimit, GUIUtility.zoomPosition.x));

			float d2 = 1024f / 2 * Screen.height / Screen.width;
			float dd = Mathf.Max (d2 / m_ZoomFactorInitial, d2 / GUIUtility.zoomFactor);
			float lUpLimit = m_ZoomPosInitial.y + dd;
			float lDownLimit = m_ZoomPosInitial.y - dd;

			GUIUtility.zoomPosition.y = Mathf.Min (lUpLimit, Mathf.Max (lDownLimit, GUIUtility.zoomPosition.y));
		}

		/// <summary>
		/// Pointer motion since the previous snapshot is reversed, divided by zoom and converted to
		/// reference units; moving from x 300 to 320 at zoom 2 gives -10 before conversion.
		/// </summary>
		void Translate ()
		{
			if (m_MoveControl) {
				Vector2 correct = m_LastEvent.m_MousePos - m_CurrentEvt.m_MousePos;
				if (correct.magnitude != 0)
					m_ZoomPosChanged = true;
				GUIUtility.zoomPosition += GUIUtility.AdaptScreenToIpad (correct * (1f / GUIUtility.zoomFactor), false);
				
				//limit zoom pos
				LimitZoomPos ();
			}
		}

		/// <summary>
		/// Pinch zoom multiplies m_ZoomStart by current over starting finger distance, so fingers
		/// 100 px apart moving to 150 px at zoom 1 give 1.5. On desktop, the wheel adds its axis
		/// times 0.2, and PageUp or PageDown add or subtract one unit per second.
		/// </summary>
		float Zoom ()
		{
			if (m_ZoomControl) {
				float lFactor = 0;
				Vector2 v1 = Vector2.zero, v2 = Vector2.zero;

				bool arrowPressed = false;

				if (MouseFinger.m_IsMultiTouch && mouseMultiTouch != null) {
					bool error = false;
					if (mouseMultiTouch.m_LTouch.Count <= 1) {
						BugFix.ReportOnce ("ZoomNRE m_MouseMulti.m_LTouch.Count issue", "m_MouseMulti.m_LTouch has less than 2 elements");
						error = true;
					}
					if (!error && mouseMultiTouch.m_LTouch [0] == null) {
						BugFix.ReportOnce ("ZoomNRE m_MouseMulti.m_LTouch[0] null", "m_MouseMulti.m_LTouch[0] is null");
						error = true;
					}
					if (!error && mouseMultiTouch.m_LTouch [1] == null) {
						BugFix.ReportOnce ("ZoomNRE m_MouseMulti.m_LTouch[1] null", "m_MouseMulti.m_LTouch[1] is null");
						error = true;
					}
					if (!error && mouseMultiTouch.m_LTouch [0].m_CurrentEvt == null) {
						BugFix.ReportOnce ("ZoomNRE m_MouseMulti.m_LTouch[0].m_CurrentEvt null", "m_MouseMulti.m_LTouch[0].m_CurrentEvt is null");
						error = true;
					}
					if (!error && mouseMultiTouch.m_LTouch [1].m_CurrentEvt == null) {
						BugFix.ReportOnce ("ZoomNRE m_MouseMulti.m_LTouch[1].m_CurrentEvt null", "m_MouseMulti.m_LTouch[1].m_CurrentEvt is null");
						error = true;
					}
					if (!error) {
						float lRatio = (mouseMultiTouch.m_LTouch [0].m_CurrentEvt.m_MousePos - mouseMultiTouch.m_LTouch [1].m_CurrentEvt.m_MousePos).magnitude / (mouseMultiTouch.m_LTouch [0].m_CurrentEvt.m_MouseStartPos - mouseMultiTouch.m_LTouch [1].m_CurrentEvt.m_MouseStartPos).magnitude;
						lFactor = m_ZoomStart * lRatio;
					}
				} else if (!MouseFinger.m_IsMultiTouch) {
					lFactor = GUIUtility.zoomFactor + Input.GetAxis ("Mouse ScrollWheel") * m_WheelSensitivity;
					if (Input.GetKey (KeyCode.PageUp)) {
						lFactor += Time.deltaTime;
						arrowPressed = true;
					} else if (Input.GetKey (KeyCode.PageDown)) {
						lFactor -= Time.deltaTime;
						arrowPressed = true;
					}
				}

				lFactor = Mathf.Min (lFactor, m_ZoomFactorInitial * m_ZoomMax);
				lFactor = Mathf.Max (lFactor, m_ZoomFactorInitial * m_ZoomMin);

				if (lFactor != GUIUtility.zoomFactor) {
					m_ZoomFactorChanged = true;

					//zoom must center around the mouse position
					Vector2 lTouchPosition = arrowPressed ? new Vector2 (Screen.width / 2f, Screen.height / 2f) : m_CurrentEvt.m_MousePos;

					v1 = GUIUtility.AdaptScreenToReal_LL (lTouchPosition, new Vector2 (GUIUtility.zoomFactor, GUIUtility.zoomFactor), GUIUtility.zoomPosition, new Vector2 (Screen.width / 2f, Screen.height / 2f)) - GUIUtility.zoomPosition;
					v2 = GUIUtility.AdaptScreenToReal_LL (lTouchPosition, new Vector2 (lFactor, lFactor), GUIUtility.zoomPosition, new Vector2 (Screen.width / 2f, Screen.height / 2f)) - GUIUtility.zoomPosition;
					// v1 and v2 are the real offsets of that point under the old and new factor;
					// subtracting their difference keeps it under the pointer.
					GUIUtility.zoomPosition -= v2 - v1;

					LimitZoomPos ();
				}

				return lFactor;
			} else {
				return GUIUtility.zoomFactor;
			}
		}

		/// <summary>
		/// Each of these flags holds for the current frame only, until the next UpdateMouse clears
		/// it.
		/// </summary>
		public static bool ZoomFactorHasChanged ()
		{
			return m_ZoomFactorChanged;
		}

		public static bool ZoomPosHasChanged ()
		{
			return m_ZoomPosChanged;
		}
		//Compute
		void ComputeAcceleration ()
		{
			Vector2 lChangeInVelocity = (GUIUtility.AdaptRealToStd (m_CurrentEvt.m_RealPos) - GUIUtility.AdaptRealToStd (m_LastEvent.m_RealPos)) *
				(Time.deltaTime * 100);
			m_LAcc.Add (lChangeInVelocity);

			const float cAccFactor = 6;
			if (lChangeInVelocity.magnitude >= m_AccAverage * cAccFactor) {
				++m_AccFrameCount;
			} else if (m_AccFrameCount > 1 && lChangeInVelocity.magnitude < (m_AccAverage / 2.5f)) {
				m_AccFrameCount = 0;
			}

			m_Acceleration = lChangeInVelocity;
		}

		public void AddSwipeFunc (SwipeFunc _func)
		{
			m_OnSwipe += _func;
		}

		/// <summary>
		/// Removes every subscriber at once.
		/// </summary>
		public void ClearSwipeFunc ()
		{
			m_OnSwipe = null;
		}

		/// <summary>
		/// Two consecutive frames with samples of magnitude 3 or less mark a pause and drop the
		/// spike count and samples.
		/// </summary>
		void TrackDragPause ()
		{
			if (m_Acceleration.magnitude <= 3) {
				++m_DragPauseFrameCount;
				if (m_DragPauseFrameCount > 1) {
					m_AccFrameCount = 0;
					m_IsDragPause = true;
					m_LAcc.Clear ();
				}
			} else {
				m_DragPauseFrameCount = 0;
				m_IsDragPause = false;
			}
		}

		public bool IsDragPause ()
		{
			return m_IsDragPause;
		}

		/// <summary>
		/// Mean of the stored sample magnitudes, or 0 when none are stored.
		/// </summary>
		void ComputeAccAverage ()
		{
			m_AccAverage = 0f;
			if (m_LAcc.Count > 0) {
				for (int i = 0; i < m_LAcc.Count; ++i) {
					m_AccAverage += m_LAcc [i].magnitude;
				}
				m_AccAverage /= m_LAcc.Count;
			} else {
				m_AccAverage = 0f;
			}
		}

		public float GetAccAverage ()
		{
			return m_AccAverage;
		}
	}
}
