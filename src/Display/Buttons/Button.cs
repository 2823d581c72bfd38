/*
 * Turns pointer input on a screen rectangle into button events and draws the button with Unity's
 * immediate-mode GUI. Each call to Update compares the mouse/finger state with GetInputRect to
 * raise events. Those are hover enter/exit, press, release or double-click, and repeated
 * Input/InputArg while held past releaseTime. State lives in hasBeenClicked, timer,
 * inputIntervalTimer, cursorInside and isDragging. Draw picks a texture from buttonState and
 * hasBeenClicked, or falls back to a plain GUI button labelled with name. SetDragable hooks static
 * handlers onto InputArg so a held button follows the pointer.
 */
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
	public class Button
	{
		/// <summary>
		/// Chooses what Draw paints; Greyed also makes Update skip all input handling.
		/// </summary>
		public enum State
		{
			Normal,
			Greyed,
			CoinsLocked,
			IAPLocked
		}

        public float rotation = 0f;
		/// <summary>
		/// Minimum seconds between repeated Input/InputArg calls while held; at 0 they fire every
		/// frame once the hold passes releaseTime.
		/// </summary>
		public float inputInterval;
		private float inputIntervalTimer;

        /// <summary>
        /// ButtonManager's OnGUI calls Draw only on buttons with this set.
        /// </summary>
        public bool selfDrawn = true;
        /// <summary>
        /// Inactive buttons are skipped by ButtonManager's Update, FixedUpdate and OnGUI, and Pok
        /// returns false for them and their descendants.
        /// </summary>
        public bool active = true;

		private bool visible = true;

		public string name;
		protected State buttonState;
		public Color color = Color.white;
		/// <summary>
		/// Offset from the press point to the button centre, added back by the drag handlers so the
		/// button keeps its grip point. With the centre at (100,100) and a press at (90,95) it is
		/// (10,5).
		/// </summary>
		private Vector2 dragDistance = Vector2.zero;
		private bool cursorInside = false;

		public bool isDragging = false;
		/// <summary>
		/// Seconds a press must be held before repeat events start.
		/// </summary>
		public float releaseTime = 1f;
        /// <summary>
        /// Second hit area in layout units, scaled by AdaptToScreenR. A press must land inside it
        /// as well as inside GetInputRect; a release is checked against it only when useInputRect
        /// is true.
        /// </summary>
        public Rect inputRect = new Rect(0,0,1024,768);
		public int fontSize = -1;
        /// <summary>
        /// When true and no texture is set, Draw paints nothing in the fallback branch.
        /// </summary>
        private bool invisibleButton = false;
		
        /// <summary>
        /// Set only by the constructor that takes just a purchaseLockTexture, and gates drawing
        /// that texture.
        /// </summary>
        private readonly bool shouldDisplayButton = false;

		public Texture2D texture;
		public Texture2D clickTexture;
        public Texture2D greyedTexture;
        protected Texture2D lockCoinsTexture;
        readonly Texture2D purchaseLockTexture;

        /// <summary>
        /// True from a press inside the button until release or until the pointer leaves; it also
        /// makes Draw use clickTexture.
        /// </summary>
        protected bool hasBeenClicked = false;
		private float timer = 0;
		private const bool showRect = false;

        public GUIRect guiRect;

        public bool useInputRect = false;

        /// <summary>
        /// InputDown fires on press, InputUp or DoubleClic on release when not dragging, and
        /// Input/InputArg repeatedly while held.
        /// </summary>
        public delegate void BtEvent();
		public event BtEvent InputDown;
		public event BtEvent InputUp;
		public event BtEvent Input;
		public event BtEvent DoubleClic;
		public delegate void BtEventArg(Button _bt);
		public event BtEventArg InputArg;
		public event BtEvent OnInputExit = null;
		public event BtEvent OnInputEnter = null;
		public event BtEvent MouseOn = null;
        public event BtEvent onUpdate = null;

		/// <summary>
		/// Parent button; Pok walks this chain upward.
		/// </summary>
		public Button Root {get; private set;}
		/// <summary>
		/// The setter writes Normal on false, so IsGreyed = false also clears a CoinsLocked state,
		/// and the reverse holds for IsCoinsLocked.
		/// </summary>
		public bool IsGreyed
		{
			get { return buttonState == State.Greyed; }
			set
			{
				buttonState = value ? State.Greyed : State.Normal;
				OnGreyedStateChange();
			}
		}
		protected bool IsCoinsLocked
		{
			get { return buttonState == State.CoinsLocked; }
			set { buttonState = value ? State.CoinsLocked : State.Normal; }
		}

        private GUIStyle customButton;

		public bool IsVisible
		{
			get { return visible; }
			set
			{
				visible = value;
				OnVisibleStateChange();
			}
		}

		private string layer = "Main";
		public string Layer
		{
			get { return layer; }
			set
            {
                SetLayer(value);
            }
        }

        protected virtual void SetLayer(string _layer)
        {
            layer = _layer;
        }

        /// <summary>
        /// Position, Size, PixelInset and Scale all create a zero GUIRect on demand if none exists.
        /// Each setter then calls PSSChanged so subclasses can re-layout.
        /// </summary>
        public Vector2 Position
		{
			get
            {
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                return guiRect.Pos;
            }
			set
			{
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                guiRect.Pos = value;
				PSSChanged();
			}
		}

        public Vector2 Size
		{
			get
            {
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                return guiRect.Size;
            }
			set
			{
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                guiRect.Size = value;
				PSSChanged();
			}
		}
		public Vector2 PixelInset
		{
			get 
            {
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                return guiRect.PixelInset;
            }
			set
            {
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                guiRect.PixelInset = value;
                PSSChanged();
            }
		}
		public Vector2 Scale
		{
			get
			{
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                return guiRect.Scale;
            }
			set 
            {
                if (guiRect == null)
                    guiRect = new GUIRect(Vector2.zero, Vector2.zero);

                guiRect.Scale = value;
                PSSChanged();
            }
		}

		public Button(string _name)
        {
            name = _name;
            hasBeenClicked = false;
            guiRect = new GUIRect(Vector2.zero, Vector2.zero);
		}

		public Button()
        {
            guiRect = new GUIRect(Vector2.zero, Vector2.zero);
		}
		
		public Button(string _name, Vector2 _pos, Vector2 _size)
		{
			name = _name;
            InitGuiRect(_pos, _size);
			hasBeenClicked = false;
		}

        /// <summary>
        /// Has no main texture and sets invisibleButton, so Draw shows only the lock texture over
        /// an otherwise empty area.
        /// </summary>
        public Button(string _name, Vector2 _pos, Vector2 _size, Texture2D purchaseLockTexture)
		{
			name = _name;
            this.purchaseLockTexture = purchaseLockTexture;
			InitGuiRect(_pos, _size);
			hasBeenClicked = false;

            shouldDisplayButton = true;
            invisibleButton = true;
        }

        /// <summary>
        /// _R is in pixels: its position is converted to screen percentage, while its size is
        /// passed through unchanged.
        /// </summary>
        public Button(string _name, Rect _R, Texture2D _texture, Texture2D _greyedTexture = null, Texture2D _clickedTexture = null) : this(_name, ScreenManager.m_Inst.PixelToPctgScreen(_R.GetPosFromRect()), _R.GetSizeFromRect(), _texture, null, _greyedTexture, _clickedTexture)
		{
		}

        public Button(string _name, Vector2 _pos, Vector2 _size, Texture2D _texture, Texture2D purchaseLockTexture, Texture2D _greyedTexture = null, Texture2D _clickedTexture = null)
		{
            InitGuiRect(_pos, _size);
            name = _name;
			texture = _texture;
            this.purchaseLockTexture = purchaseLockTexture;

            // Without a click texture, the pressed look reuses the normal texture, so the
            // texture-and-click branch of Draw still applies.
            if (_clickedTexture != null)
				clickTexture = _clickedTexture;
			else
				clickTexture = _texture;

			greyedTexture = _greyedTexture;
            // The coins-lock look reuses the greyed texture.
            lockCoinsTexture = _greyedTexture;
            hasBeenClicked = false;
		}

        protected void InitGuiRect(Vector2 _pos, Vector2 _size)
        {
            guiRect = new GUIRect(_pos, _size, Vector2.zero, Vector2.one);
        }

		/// <summary>
		/// Raises InputUp directly, ignoring visibility, greyed state and isDragging, and leaves
		/// press state untouched.
		/// </summary>
		public void SimulateClickedUp()
		{
			if (InputUp != null)
				InputUp();
		}

		public void Update()
		{
            if (onUpdate != null)
                onUpdate();

            // onUpdate still fires for hidden or greyed buttons; any press in progress is frozen,
            // not cancelled.
            if (!visible || buttonState == State.Greyed)
				return;

			if (hasBeenClicked)
			{
				timer += Time.deltaTime;
			}

			// MouseOn starts only on the frame after entry, because entry sets cursorInside after
			// this test.
			if (MouseFinger.TestRect(GetInputRect()) && cursorInside)
			{
				if (MouseOn != null) MouseOn();
			}

			if (MouseFinger.TestRect(GetInputRect()) && !cursorInside)
			{
				if (OnInputEnter != null) OnInputEnter();
				cursorInside = true;
			}

			if (!MouseFinger.TestRect(GetInputRect()) && cursorInside)
			{
				if (OnInputExit != null) OnInputExit();
				cursorInside = false;
			}


			// Both rectangles are tested on press regardless of useInputRect. The !hasBeenClicked
			// check makes InputDown fire once per press.
			if (MouseFinger.TestButtonDown(GetInputRect()) 
                && MouseFinger.TestButtonDown(inputRect.AdaptToScreenR()) 
                && !hasBeenClicked)
			{
                dragDistance = guiRect.ScreenRect.center - MouseController.Instance.m_CurrentEvt.m_MouseStartPos;
				hasBeenClicked = true;
				timer = 0;
				inputIntervalTimer = 0f;
				if (InputDown != null) InputDown();
			}

			if (MouseFinger.TestButtonUp(GetInputRect(), false))
			{
					// With useInputRect false, only GetInputRect has to see the release.
					if (((useInputRect && MouseFinger.TestButtonUp(inputRect.AdaptToScreenR(), true)) || !useInputRect))
					{
					if (hasBeenClicked)
					{
						if (MouseController.Instance.IsADoubleClic ())
						{
							if(DoubleClic != null && !isDragging)
							{
								DoubleClic ();
								inputIntervalTimer = 0f;
							}
						}
						else 
						{
							if (InputUp != null && !isDragging)
							{
								InputUp ();
								inputIntervalTimer = 0f;
							}
						}
					}
					else
					{
						// A release with no recorded press still counts when the press started
						// inside the input rectangle.
						if (GetInputRect().Contains(MouseController.Instance.m_CurrentEvt.m_MouseStartPos))
						{
							if (MouseController.Instance.IsADoubleClic ())
							{
								if (DoubleClic != null && !isDragging)
								{
									DoubleClic ();
									inputIntervalTimer = 0f;
								}
							}
							else
							{
								if (InputUp != null && !isDragging)
								{
									InputUp ();
                                    inputIntervalTimer = 0f;
								}
							}
						}
					}

					// Press and drag state are cleared on every qualifying release, even when no
					// handler ran.
					hasBeenClicked = false;
					isDragging = false;
				}
			}

			// Input and InputArg share one interval timer and fire on the same frame. With
			// releaseTime 1, inputInterval 0.25 and 60 fps, repeats begin after about a second,
			// then roughly every 16 frames.
			if (hasBeenClicked
			&& timer > releaseTime)
			{
				inputIntervalTimer += Time.deltaTime;
				bool print = false;
				if (Input != null && inputIntervalTimer > inputInterval)
				{
					Input();
					print = true;
				}

				if (InputArg != null && inputIntervalTimer > inputInterval)
				{
					InputArg(this);
					print = true;
				}
				if (print)
				{
					inputIntervalTimer = 0f;
				}
			}

			// Without a drag, moving off the button while held drops the press, which stops
			// repeats and makes a later release take the start-position branch.
			if (!isDragging
				&& hasBeenClicked
				&& !MouseFinger.TestButton(GetInputRect()))
			{
				hasBeenClicked = false;
				inputIntervalTimer = 0f;
			}

			// A drag can end outside the rectangle, where the release test never fires. Lifting
			// the left mouse button anywhere therefore ends it here.
			if (hasBeenClicked
			&& isDragging
				&& !UnityEngine.Input.GetMouseButton(0))
			{
				hasBeenClicked = false;
				isDragging = false;
			}
		}

        public virtual void FixedUpdate()
        {

        }

		/// <summary>
		/// Hook that ButtonManager calls when it removes the button.
		/// </summary>
		public virtual void DestroyBt() { }

		/// <summary>
		/// Checks ancestors first, then this button, then ScreenRect; GetInputRect overrides do not
		/// affect this hit test.
		/// </summary>
		public virtual bool Pok(Vector2 _pos)
		{
			for (Button root = Root; root != null; root = root.Root)
			{
				if (!root.IsVisible || !root.active)
				{
					return false;
				}
			}

			if (!IsVisible || !active)
			{
				return false;
			}

			if (guiRect.ScreenRect.Contains(_pos))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The grey tint and rotation are applied before any texture and undone at the end so later
		/// GUI calls are unaffected. The greyed and purchase-lock textures are drawn first, then
		/// exactly one of the later branches.
		/// </summary>
		public virtual void Draw()
		{
			if (!IsVisible)
				return;

			Color origColor = GUI.color;

			if (IsGreyed)
				GUI.color = Color.grey;

			if (rotation != 0)
				UnityEngine.GUIUtility.RotateAroundPivot(rotation, GetScreenRect().center);

			if (IsGreyed && greyedTexture != null)
				GUI.DrawTexture(GetScreenRect(), greyedTexture);

            if (shouldDisplayButton && purchaseLockTexture != null)
                GUI.DrawTexture(GetScreenRect(), purchaseLockTexture);

            if (IsCoinsLocked && lockCoinsTexture != null)
				GUI.DrawTexture(GetScreenRect(), lockCoinsTexture);
			else if (texture != null && clickTexture != null)
				GUI.DrawTexture(GetScreenRect(), hasBeenClicked?clickTexture:texture);
			else if (texture != null)
				GUI.DrawTexture(GetScreenRect(), texture);
			else if (!invisibleButton)
			{
				if(!IsGreyed)
					GUI.color = color;
				
				// A fontSize of -1 uses the default button style; any other value reuses one
				// cached copy of the "button" style. The GUI.Button return value is ignored
				// because clicks are handled in Update.
				if (fontSize != -1)
				{
					if (customButton == null)
						customButton = new GUIStyle("button");
					
					customButton.fontSize = fontSize;
					GUI.Button(guiRect.ScreenRect, name, customButton);
				}
				else
					GUI.Button(guiRect.ScreenRect, name);
			}

			GUI.color = origColor;

			if (rotation != 0)
				UnityEngine.GUIUtility.RotateAroundPivot(-rotation, GetScreenRect().center);

			return;
		}

		public Rect GetScreenRect()
		{
			return guiRect.ScreenRect;
		}

		/// <summary>
		/// Hit area used by Update; subclasses override it to change where input is caught.
		/// </summary>
		public virtual Rect GetInputRect()
		{
			return GetScreenRect();
		}

		public Rect GetRect()
		{
            return guiRect.OriginRect;
		}

		public virtual void OnVisibleStateChange()
		{}

		public virtual void OnGreyedStateChange()
		{}

		public virtual void SetRoot(Button _root) { Root = _root; }

		public virtual void PSSChanged() 
        {  }

		/// <summary>
		/// Dragging runs through InputArg, so it starts only after releaseTime of holding. Removing
		/// a handler that was never added has no effect.
		/// </summary>
		public static void SetDragable(Button _b, bool _valueX, bool _valueY)
		{
			if (!_valueX)
			{
				_b.InputArg -= DragXBt;
			}
			else
			{
				_b.InputArg += DragXBt;
			}
			if (!_valueY)
			{
				_b.InputArg -= DragYBt;
			}
			else
			{
				_b.InputArg += DragYBt;
			}
		}

		/// <summary>
		/// Pointer position minus PixelInset plus the grab offset is converted to screen percentage
		/// and becomes the new Position with Y kept. The inset is then zeroed since it has been
		/// folded in. isDragging is set so the coming release skips InputUp.
		/// </summary>
		private static void DragXBt(Button _bt)
		{
			Vector2 vTmp = ScreenManager.m_Inst.PixelToPctgScreen((MouseController.Instance.m_CurrentEvt.m_MousePos-_bt.PixelInset+_bt.dragDistance).AdaptScreenToIpad());
			_bt.PixelInset = Vector2.zero;
			vTmp.y = _bt.Position.y;
			_bt.isDragging = true;
			_bt.Position = vTmp;
		}
		private static void DragYBt(Button _bt)
		{
            Vector2 vTmp = ScreenManager.m_Inst.PixelToPctgScreen((MouseController.Instance.m_CurrentEvt.m_MousePos - _bt.PixelInset + _bt.dragDistance).AdaptScreenToIpad());
            _bt.PixelInset = Vector2.zero;
			vTmp.x = _bt.Position.x;
			_bt.isDragging = true;
			_bt.Position = vTmp;
		}

		/// <summary>
		/// Only InputUp and InputDown are cleared; every other event keeps its handlers.
		/// </summary>
		public void ClearInput()
		{
			InputUp = null;
			InputDown = null;
		}
	}
}
