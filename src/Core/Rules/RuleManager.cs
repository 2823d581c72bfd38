/*
 * Owns the geometry tool rules, their menu and toolbar buttons, and which rule is running. The
 * constructor builds the rule list once. Start must then run to store the shared mouse controller
 * and build the toolbar, before SetActiveRules picks the level's rules and makes their buttons.
 * Each frame Update passes pointer events to the current rule unless they begin on a UI button,
 * and drops the rule once it reports JustFinished. Starting any rule first aborts the previous one
 * and switches input back to Select mode.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;
using UnityEngine;


namespace TalreLin.Geometry.Core.Rules
{
	public class RuleManager
	{
		/// <summary>
		/// Set by the constructor, so the most recently built manager is the one reached
		/// statically.
		/// </summary>
		public static RuleManager instance;



		/// <summary>
		/// Pairs a toolbar button with its on and off textures, so selecting a tool can swap the
		/// image.
		/// </summary>
		private class BtTexState
		{
			public Button button;
			public Texture2D textureOn;
			public Texture2D textureOff;

			public void SetTexOff()
			{
				button.texture = textureOff;
			}

			public void SetTexOn()
			{
				button.texture = textureOn;
			}
		}

		public readonly List<RlBase> rules=new List<RlBase>();
		private RlBase currentRule;
		private RlBase eraserRule;
		/// <summary>
		/// Static because rules read the pointer through RuleManager.mouseController; it is set in
		/// Start.
		/// </summary>
		public static MouseController mouseController;
		public bool isActive=true;

		/// <summary>
		/// Runs the menu's delayed clicks; this class updates, fixed-updates and draws it.
		/// </summary>
		ActionManager actionManager=new ActionManager();

		public ButtonMenu mainMenuButton;
		public ButtonContainer toolbarMenuButton;
		private ButtonMenu buttonAbort;

		readonly string buttonCategoryLengthName="Length";

		/// <summary>
		/// Counts name matches in SetActiveRules and is reset only by Start.
		/// </summary>
		int activeRuleCount=0;

		Vector2 buttonSize=new Vector2(130f, 30f);

		private List<RlBase> toolbarRules;
		private List<string> toolbarRulesOrder;
		Dictionary<string, BtTexState> ruleButtonMap;


		public RuleManager()
		{
			instance=this;
			Create();
		}
		private void Create()
		{
			// The list order is the index used by StartRule(int): 0 is RlPoint, 12 the eraser and
			// 13 RlTriEquil.
			rules.Clear();

			toolbarRules=new List<RlBase>();
			toolbarRulesOrder=new List<string>();
			ruleButtonMap=new Dictionary<string, BtTexState>();

			//RlPoint
			rules.Add(new RlPoint());
			//RlLineSegment
			rules.Add(new RlLineSegment());
			//RlLineHalf
			rules.Add(new RlLineHalf());
			//RlLine
			rules.Add(new RlLine());
			//RlCircle
			rules.Add(new RlCircle());
			//RlCreateAngle
			rules.Add(new RlCreateAngle());
			//RlCreateLength
			rules.Add(new RlCreateLength());
			//RlCopyLength
			rules.Add(new RlCopyLength());
			//RlCircleToLength
			rules.Add(new RlCircleToLength());
			//RlLengthToEquil
			rules.Add(new RlLengthToEquil());
			//RlEquilToLength
			rules.Add(new RlEquilToLengthAngle());
			//RlIsoToLength
			rules.Add(new RlIsoToLengthAngle());
			//RlEraser
			eraserRule=new RlEraser();
			rules.Add(eraserRule);
			//RlTriEquil
			rules.Add(new RlTriEquil());

			// Sets the order of the toolbar buttons. Entries are compared with type names.
			toolbarRulesOrder.Add("RlCreateAngle"); 
			toolbarRulesOrder.Add("RlCircleToLength");
			toolbarRulesOrder.Add("RlLengthToEquil");
			toolbarRulesOrder.Add("RlEquilToLengthAngle");
			toolbarRulesOrder.Add("RlTriEquil");
		}


		public void Start(MouseController _mouseController)
		{
			activeRuleCount=0;
			mouseController=_mouseController;

			// the main menu button is only obtained in editor mode
			if (LevelController.instance.mode == LevelController.Mode.Editor)
			{
				mainMenuButton = (ButtonMenu)((ButtonMenu)MonoSingleton<ButtonManager>.Instance.GetButton("Menu")).GetButton("Rules :");
			}

			// Built in both modes and filled by SetActiveRules either way, but registered with
			// ButtonManager only outside the editor.
			toolbarMenuButton = new ButtonContainer("ToolBar", new Vector2(0, 0.9f), new Vector2(93, 109), true)
			{
				PixelInset = new Vector2(326, 0),
				Orientation = ButtonMenu.ORIENTATION.HORI
			};
			// The toolbar is the player's; the editor picks its rules from its own menu.
			if (LevelController.instance.mode != LevelController.Mode.Editor)
				MonoSingleton<ButtonManager>.Instance.AddButton(toolbarMenuButton);

			actionManager.Start();
		}

		private static Rect GetRect(int i)
		{
			return new Rect(0, 200 + 40 * i, 100, 30);
		}

		private void CreateRuleButton(RlBase _Rule)
		{
			// Editor menu entry: pressing it starts the rule, and releasing it inside a menu
			// queues a click on the root menu 0.3 s later through actionManager.
			ButtonMenu BtRule = new ButtonMenu(_Rule.m_Name, Vector2.zero, new Vector2(buttonSize.x, buttonSize.y));

			BtRule.InputDown += () =>
			{
				StartRule(_Rule);
				currentRule = _Rule;
				currentRule.Start();
			};

			BtRule.InputUp += () =>
			{
				if (BtRule.Root is ButtonMenu)
				{
					ActionSerie actionSerie = new ActionSerie();
					ActionWait actionWait = new ActionWait(0.3f);
					ActionDelegate actionDelegate = new ActionDelegate();
					actionDelegate.StartActionEvent += () => { (BtRule.Root as ButtonMenu).ClickBtMenu(); };
					actionSerie.AddAction(actionWait);
					actionSerie.AddAction(actionDelegate);
					actionManager.Add(actionSerie);
				}
			};

			AddRuleToBtCat(_Rule, BtRule);
		}


		private void CreateTexButton(RlBase _Rule)
		{
			string texName="";
			// Maps the four toolbar rule types to texture base names; the On and Off images load
			// from Resources under Images/Buttons.
			switch(_Rule.GetType().Name)
			{
				case "RlCircleToLength":	texName="Tool5";break;
				case "RlLengthToEquil":		texName="Tool6";break;
				case "RlEquilToLengthAngle":	texName="Tool7";break;
				case "RlTriEquil":			texName="Tool8";break;
			}

			Texture2D activeTex=Resources.Load("Images/Buttons/"+texName+"On") as Texture2D;
			Texture2D desactiveTex=Resources.Load("Images/Buttons/"+texName+"Off") as Texture2D;

			Button btRule=new Button(_Rule.m_Name, Vector2.zero, 
				new Vector2(buttonSize.x, buttonSize.y), desactiveTex);

			BtTexState newState=new BtTexState() { textureOn=activeTex, textureOff=desactiveTex, button=btRule };
			// Keyed by type name; Dictionary.Add throws if that name is already present.
			ruleButtonMap.Add(_Rule.GetType().Name, newState);

			btRule.InputUp += ()=>
			{
				// Tapping a different tool turns the previous tool's image off, starts this one
				// and shows it on; tapping the running tool again stops it and clears currentRule.
				if(currentRule != _Rule)
				{
					if(currentRule != null &&  RuleHasTexButton(currentRule))
					{
						ruleButtonMap[currentRule.GetType().Name].SetTexOff();
					}
					StartRule(_Rule);
					currentRule = _Rule;
					currentRule.Start();
					ruleButtonMap[currentRule.GetType().Name].SetTexOn();

					if (LevelController.instance.inputRuleManager.modeButton.GetValue() != InputRuleManager.Mode.Select)
						LevelController.instance.inputRuleManager.SetFuncMode(InputRuleManager.Mode.Select);
				}
				else
				{
					StopCurrentRule();
					ruleButtonMap[currentRule.GetType().Name].SetTexOff();
					currentRule=null;
				}
			};

			toolbarMenuButton.AddButton(btRule);
		}

		private bool RuleHasTexButton(RlBase _Rule)
		{
			// Compares exact types, so a subclass of these four rules gets no toolbar button.
			if (_Rule.GetType()==typeof(RlCircleToLength) || _Rule.GetType()==typeof(RlLengthToEquil) 
				|| _Rule.GetType()==typeof(RlEquilToLengthAngle) || _Rule.GetType()==typeof(RlTriEquil))
			{
				return true;
			}
			return false;
		}

		public void SetActiveRules(List<string> _LRuleName, List<string> _LRuleSpellName)
		{
			// Every rule is switched off first, then the eraser is switched back on whether or not
			// it is listed.
			for(int i=0;i < rules.Count;i++)
			{
				rules[i].m_IsActive=false;
			}
			eraserRule.m_IsActive=true;

			for(int i=0;i < _LRuleName.Count;i++)
			{
				for(int j=0;j < rules.Count;j++)
				{
					// Matching uses the display m_Name, such as "Equilateral Triangle" for
					// RlTriEquil, while the toolbar order and GetRuleByName use type names.
					if(_LRuleName[i] == rules[j].m_Name)
					{
						rules[j].m_IsActive=true;
						activeRuleCount++;

						RlBase rule=rules[j];
						if (LevelController.instance.mode == LevelController.Mode.Editor)
							CreateRuleButton(rule);

						if(RuleHasTexButton(rule))
							toolbarRules.Add(rule);
					}
				}
			}

			// Toolbar buttons follow toolbarRulesOrder, not the order passed in; an order entry
			// with no matching texture rule, such as RlCreateAngle, makes no button.
			foreach(string RuleName in toolbarRulesOrder)
			{
				RlBase rule=toolbarRules.Find((RlBase o) => { return o.GetType().Name == RuleName; });
				if(rule != null)
					CreateTexButton(rule);
			}
			
			//abort button
			if (LevelController.instance.mode == LevelController.Mode.Editor)
			{
				buttonAbort = new ButtonMenu("Abort", Vector2.zero, new Vector2(buttonSize.x, buttonSize.y));
				buttonAbort.InputDown += () =>
				{
					// Acts only while a rule is past UnSelected; currentRule is cleared here after
					// StartRule(-1) has aborted it.
					if (currentRule != null && currentRule.m_State != RlBase.State.UnSelected)
					{
						StartRule(-1);
						currentRule = null;
					}
				};
				mainMenuButton.AddButton(buttonAbort);
			}
		}


		private void AddRuleToBtCat(RlBase _Rule, ButtonMenu _BtRule)
		{
			// Only these six types are placed, all under the Length category; other rules' editor
			// buttons are created but not attached to the menu.
			switch(_Rule.GetType().Name)
			{

				case "RlCreateAngle":
				case "RlCreateLength":
				case "RlCopyLength":
				case "RlCircleToLength":
				case "RlLengthToEquil":
				case "RlEquilToLengthAngle":
				{
					AddBtAndCheckCategory(buttonCategoryLengthName, _BtRule);break;
				}
			}
		}

		private void AddBtAndCheckCategory(string _CatName, ButtonMenu _BtRule)
		{
			// The category is created on first use with m_MaxElement set to 4, then reused by
			// later rules.
			ButtonMenu category=mainMenuButton.FindButton(_CatName) as ButtonMenu;

			if(category == null)
			{
				category=new ButtonMenu(_CatName, Vector2.zero, Vector2.zero);
				category.m_MaxElement=4;
				mainMenuButton.AddButton(category);
			}
			category.AddButton(_BtRule);
		}

		public void RemoveRlSpellButton(string _SpellName, string _CatName)
		{
			// The spell button is searched at any depth; its category is then destroyed if its
			// m_LButton count is zero.
			Button spellBtn=mainMenuButton.FindButtonRecursive(_SpellName);

			if(spellBtn != null)
			{
				spellBtn.DestroyBt();

				ButtonMenu category=mainMenuButton.FindButton(_CatName) as ButtonMenu;
				if(category != null)
				{
					if(category.m_LButton.Count == 0)
					{
						category.DestroyBt();
					}
				}
			}
		}

		public void StopCurrentRule()
		{
			if(currentRule != null)
				currentRule.Abort();
		}

		/// <summary>
		/// A null rule is accepted: the current one is aborted and nothing new starts.
		/// </summary>
		public void StartRule(RlBase _Rule)
		{
			if(currentRule !=null)
				currentRule.Abort();

			currentRule =_Rule;

			LevelController.instance.snapManager.UnSelect();
			if (LevelController.instance.inputRuleManager.modeButton.GetValue() != InputRuleManager.Mode.Select)
				LevelController.instance.inputRuleManager.SetFuncMode(InputRuleManager.Mode.Select);

			if(currentRule != null)
				currentRule.Start();
		}

		public void StartRule(int which)
		{
			if(currentRule !=null)
				currentRule.Abort();

			// Indices follow the order in Create, so 13 selects RlTriEquil; a negative index keeps
			// the aborted currentRule, which is then started again below.
			if(which >= 0)
				currentRule =rules[which];

			LevelController.instance.snapManager.UnSelect();
			if (LevelController.instance.inputRuleManager.modeButton.GetValue() != InputRuleManager.Mode.Select)
				LevelController.instance.inputRuleManager.SetFuncMode(InputRuleManager.Mode.Select);

			if(currentRule != null)
				currentRule.Start();
		}
		
		public void Update()
		{
			// Actions keep running even while the manager is inactive.
			actionManager.Update();

			// While inactive, any running rule is aborted and dropped each frame, so none stays
			// selected.
			if (!isActive)
			{
				if (currentRule != null)
				{
					currentRule.Abort();
					currentRule = null;
				}
				return;
			}

			if(buttonAbort != null)
			{
				buttonAbort.IsVisible = currentRule !=  null;
			}


			if(currentRule !=  null)
			{
				// A click release counts only when it is emitted, but long clicks and drag starts
				// are checked on every frame.
				if((mouseController.m_DoEmit && mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp)
					 || mouseController.m_CurrentEvt.m_Type == MouseController.Type.LongClic
					 || mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart)
				{
					Vector2 startPos=mouseController.m_CurrentEvt.m_MouseStartPos;

					// Events that begin on a UI button are kept from the rule and set to Waiting;
					// all other event types go straight to the rule.
					if(!MonoSingleton<ButtonManager>.Instance.Pok(startPos))
						currentRule.UpdateMouse();
					else
						mouseController.m_CurrentEvt.m_State=MouseController.State.Waiting;
				}
				else
				{
					currentRule.UpdateMouse();
				}

				// A finished rule is reset and dropped, so the player must choose the tool again
				// for the next triangle. What it built is one undo step and, while the level is
				// started, one move, as a drawn element is.
				if(currentRule.m_State == RlBase.State.JustFinished)
				{
					LevelController.instance.undoManager.AddNewEvent();
					currentRule.Abort();
					currentRule=null;
				}
			}
		}

		public void FixedUpdate()
		{
			actionManager.FixedUpdate();
		}

		public void OnGUI()
		{
			actionManager.OnGUI();

			if(currentRule != null)
			{
				// The running rule's name is drawn as a label before the rule draws its own
				// feedback.
				FontManager.Instance.GUILabel(new Rect(100, 40, 300, 40), currentRule.m_Name, Color.black, 0, TextAnchor.MiddleLeft, false, true);
				currentRule.OnGUI();
			}
		}

		public RlBase GetRuleByName(string _rlName)
		{
			// Looks up by type name, such as "RlTriEquil", not by m_Name, and returns null when no
			// rule matches.
			for(int i=0;i < rules.Count;i++)
			{
				if(rules[i].GetType().Name == _rlName)
				{
					return rules[i];
				}
			}

			return null;
		}
	}
}
