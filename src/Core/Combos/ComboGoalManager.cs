/*
 * Keeps the goals a level asks the player to reach, checks each new element against them, and lays
 * out and animates the goal bar. Init reads the level's goals and allowed combo types. InitGoal
 * builds ComboGoal copies plus a list of screen rects and a list of visibility flags, both sharing
 * indexes with comboGoals. When an element is made, ComputeGoalComplete maps its class name to a
 * ComboType and IsGoalComplete finds the matching goal; queued actions then update the counts
 * shown. m_CompletedGoalIndex carries the matched goal from IsGoalComplete to ComputeGoalComplete,
 * so the two must run in that order.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using ActionBulleGoal = TalreLin.Geometry.Core.Actions.ActionBulleGoal;
using ActionThunder = TalreLin.Geometry.Core.Actions.ActionThunder;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Combos
{
    public class ComboGoalManager
    {
        /// <summary>
        /// Goal categories. NbType is not a goal: it is the constructor's loop bound and the value
        /// ComboTypeFromElementName returns for names it does not know.
        /// </summary>
        public enum ComboType
        {
            Length = 0,
            Angle,
            Tri,
            TriEquil,
            TriIso,
            TriRect,
            Quad,
            Paralg,
            Diamond,
            Rectangle,
            Square,
            Parallel,
            Trapeze,
            NbType
        }
        /// <summary>
        /// Won is set in IsGoalComplete or by the delayed step in ComputeGoalComplete; IsGameWon
        /// reports victory once no goal is Open.
        /// </summary>
        public enum GoalState
        {
            Open = 0,
            Won
        }

        /// <summary>
        /// Prefab for the floating shape-name label, loaded once here and instantiated by
        /// CreateTextFadeAnimation.
        /// </summary>
        readonly GameObject m_NameAnimPrefab;

        public readonly List<ComboGoal> comboGoals = new List<ComboGoal>();                     // le combo à valider. Liste des différents ElementGroup

        public readonly List<ComboType> enabledComboType = new List<ComboType>();               // les combos types autorisés

        /// <summary>
        /// Screen rect of each goal's first slot, at the same index as comboGoals; later slots are
        /// found by adding multiples of goalItemWidthSpacing.
        /// </summary>
        public readonly List<Rect> comboGoalRects = new List<Rect>();
        /// <summary>
        /// Visibility flag per goal, indexed like comboGoals; Draw skips goals whose flag is false.
        /// </summary>
        readonly List<bool> showGoals = new List<bool>();

        /// <summary>
        /// Textures per combo type for each goal look. A type gets an entry in all four
        /// dictionaries only if its Normal image loads, and the other three entries may then hold
        /// null if their images are missing.
        /// </summary>
        readonly Dictionary<ComboType, Texture2D> m_DCbTypeTexOpen = new Dictionary<ComboType, Texture2D>();
        readonly Dictionary<ComboType, Texture2D> m_DCbTypeTexGlow = new Dictionary<ComboType, Texture2D>();
        readonly Dictionary<ComboType, Texture2D> m_DCbTypeTexGrey = new Dictionary<ComboType, Texture2D>();
        readonly Dictionary<ComboType, Texture2D> m_DCbTypeTexWon = new Dictionary<ComboType, Texture2D>();

        /// <summary>
        /// Index in comboGoals of the goal last matched by IsGoalComplete; -1 until the first
        /// match, and left unchanged when no goal matches.
        /// </summary>
        int m_CompletedGoalIndex = -1;

        readonly float m_GoalItemHeightOffset = 5;
        /// <summary>
        /// Scale applied to a goal texture's pixel size to get its slot size, e.g. a 200×160
        /// texture gets a 70×56 rect.
        /// </summary>
        readonly float m_GoalItemTexRatio = 0.35f;
        /// <summary>
        /// Horizontal distance between slot centres, set by InitGoal from the background width.
        /// </summary>
        float goalItemWidthSpacing;

        public ComboGoalManager()
        {
            m_NameAnimPrefab = (GameObject)Resources.Load("Prefabs/NameAnime");

            // Loops over the real types only; NbType is the bound and gets no textures.
            for (int n = 0; n < (int)ComboType.NbType; n++)
            {
                ComboType type = (ComboType)n;

                // Length ignores the option and maps to the Cerise1 image, so its four entries all
                // hold the same texture.
                Texture2D goalTexture = Resources.Load(ImageNameFromType(type, "Normal")) as Texture2D;
                if (goalTexture != null)
                {
                    m_DCbTypeTexOpen.Add(type, goalTexture);

                    goalTexture = Resources.Load(ImageNameFromType(type, "Glow")) as Texture2D;
                    m_DCbTypeTexGlow.Add(type, goalTexture);

                    goalTexture = Resources.Load(ImageNameFromType(type, "Grey")) as Texture2D;
                    m_DCbTypeTexGrey.Add(type, goalTexture);

                    goalTexture = Resources.Load(ImageNameFromType(type, "Gold")) as Texture2D;
                    m_DCbTypeTexWon.Add(type, goalTexture);
                }
            }
        }

        /// <summary>
        /// Maps an element class name to a type and returns its gold image; an unknown name gives
        /// NbType and so the fallback path.
        /// </summary>
        public static Texture2D GetTextureFromGoalName(string _GoalName)
        {
            return GetTextureFromGoalType(ComboTypeFromElementName(_GoalName));
        }

        /// <summary>
        /// _NElt only matters for Length, whose image is numbered, e.g. 3 gives
        /// Skin/ShapesHead/but/Cerise3.
        /// </summary>
        public static Texture2D GetTextureFromGoalType(ComboType _Type, int _NElt = 1)
        {
            return Resources.Load<Texture2D>(ImageNameFromType(_Type, "Gold", _NElt));
        }

        /// <summary>
        /// Builds a Resources path from the type and look. Gold picks but/gold, Glow but/glow, Grey
        /// butgris/nb, and any other option, including an empty one, keeps inZeGame/nb. Shapes use
        /// the first folder, e.g. Tri with Grey gives Skin/ShapesHead/butgris/TriangleQuelconque;
        /// Angle appends the second, e.g. Glow gives Skin/Goal/angle60glow.
        /// </summary>
        public static string ImageNameFromType(ComboType Type, string _Option = "Normal", int _NbtElt = 1)
        {
            string PathFolder1 = "inZeGame";
            string PathFolder2 = "nb";

            if (_Option == "Gold")
            {
                PathFolder1 = "but";
                PathFolder2 = "gold";
            }
            if (_Option == "Glow")
            {
                PathFolder1 = "but";
                PathFolder2 = "glow";
            }
            if (_Option == "Grey")
            {
                PathFolder1 = "butgris";
                PathFolder2 = "nb";
            }

            switch (Type)
            {
                // Length ignores the option and is numbered by _NbtElt instead.
                case ComboType.Length:
                {
                    return "Skin/ShapesHead/but/Cerise" + _NbtElt;
                }
                case ComboType.Angle:
                {
                    return "Skin/Goal/angle60" + PathFolder2;
                }
                case ComboType.Tri:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/TriangleQuelconque";
                }
                case ComboType.TriEquil:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/TriangleEquilateral";
                }
                case ComboType.TriIso:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/TriangleIsocele";
                }
                case ComboType.TriRect:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/TriangleRectangle";
                }
                case ComboType.Quad:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Quadrilatere";
                }
                case ComboType.Paralg:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Parallelogramme";
                }
                case ComboType.Diamond:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Losange";
                }
                case ComboType.Rectangle:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Rectangle";
                }
                case ComboType.Square:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Carre";
                }
                case ComboType.Parallel:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Parallele";
                }
                case ComboType.Trapeze:
                {
                    return "Skin/ShapesHead/" + PathFolder1 + "/Trapeze";
                }
            }

            // Reached for NbType or any value outside the cases above.
            return "Skin/Goal/5";
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws on a name that is not a ComboType member.
        /// enabledComboType is not cleared first, so a second Init call appends the types again.
        /// </summary>
        public void Init(Level level)
        {
            InitGoal(level.goals);
            for (int n = 0; n < level.combos.Count; n++)
            {
                var strName = level.combos[n];
                var cType = (ComboType)Enum.Parse(typeof(ComboType), strName);
                enabledComboType.Add(cType);
            }
        }


        /// <summary>
        /// Rebuilds the goals and their layout in two passes. The first pass counts slots: each
        /// non-Length goal takes m_Nb slots and Length goals none. The background width is split
        /// into nbItem + 1 gaps. The second pass centres goal n at gap n + 1, pushed right by
        /// offsetShowed, which grows by the extra slots of each earlier multi-slot goal.
        /// </summary>
        public void InitGoal(List<ComboDescriptor> _LDesc)
        {
            showGoals.Clear();
            comboGoalRects.Clear();
            comboGoals.Clear();

            var offsetShowed = 0f;

            int c = _LDesc.Count;
            int nbItem = 0;

            for (int n = 0; n < c; n++)
            {
                // A ComboGoal is built here only to read its cloned descriptor.
                var desc = new ComboGoal(_LDesc[n]).descriptor;
                if (desc.type != ComboType.Length)
                {
                    nbItem += desc.m_Nb;
                }
            }

            var bkr = SkinManager.Instance.GetSkinBackGround().RectGoalBackGround;
            // An nbItem of 0, when there are no goals or only Length goals, gives a spacing equal
            // to the whole width.
            goalItemWidthSpacing = bkr.width / (nbItem + 1);

            for (int n = 0; n < c; n++)
            {
                ComboGoal goal = new ComboGoal(_LDesc[n]);
                comboGoals.Add(goal);
                // Throws if this type's Normal texture did not load, since the constructor then
                // adds no entry.
                Texture2D commonTex = m_DCbTypeTexOpen[goal.descriptor.type];
                float textureWidth = commonTex.width * m_GoalItemTexRatio;
                float textureHeigt = commonTex.height * m_GoalItemTexRatio;

                // Centres the slot vertically in the background, then lifts it by
                // m_GoalItemHeightOffset.
                float goalItemTexYOffset = bkr.height / 2 - textureHeigt / 2 - m_GoalItemHeightOffset;
                // Example: width 400, a Tri goal with m_Nb 2 and then a Square with m_Nb 1 give
                // nbItem 3 and spacing 100. Tri's first slot is centred at x + 100 and its second
                // at x + 200. offsetShowed becomes 100, so the Square is centred at 100 + 100·2 =
                // x + 300.
                Rect rctGoal = new Rect(offsetShowed + bkr.x + goalItemWidthSpacing*(n + 1) - textureWidth / 2, bkr.y + goalItemTexYOffset, textureWidth, textureHeigt);

                comboGoalRects.Add(rctGoal);
                showGoals.Add(true);
                if (goal.descriptor.type != ComboType.Length && goal.descriptor.m_Nb > 1)
                {
                    // Later goals move right past this goal's extra slots.
                    offsetShowed += goalItemWidthSpacing*(goal.descriptor.m_Nb - 1);
                }
            }
        }

        /// <summary>
        /// Lazy singleton that turns a JSON dictionary into a new ComboDescriptor; it only reads,
        /// and both writing methods throw NotSupportedException.
        /// </summary>
        public class ComboDescriptorFactory : IJsonSerializable<ComboDescriptor>
        {
            private static ComboDescriptorFactory instance;
            public static ComboDescriptorFactory Instance { get { return instance ?? (instance = new ComboDescriptorFactory()); } }

            public ComboDescriptor Deserialize(Dictionary<String, object> data)
            {
                var instance = new ComboDescriptor();
                return instance.Deserialize(data);
            }
            public string Serialize() { throw new System.NotSupportedException(); }
            public Dictionary<String, object> GetData() { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// One goal's target: type, item count m_Nb, group, and two counters. crtNb is the logical
        /// count. m_DisplayNb trails it and is raised only by the delayed action that Increment
        /// queues, so the count shown catches up after the effect has moved.
        /// </summary>
        public class ComboDescriptor : IJsonSerializable<ComboDescriptor>
        {
            public ComboType type;
            public int m_Nb;
            public int crtNb;
            int m_DisplayNb;
            public int m_GroupID = -1;// to know wich ElementGroup the goal belongs to

            readonly string m_GoalSndName = "Sounds/Gameplay/ShapeSuccess";

            public ComboDescriptor()
            {
            }

            /// <summary>
            /// Shows the displayed count over the target, e.g. "1/3", which can lag behind crtNb.
            /// </summary>
            public string GetStrValue()
            {
                return (m_DisplayNb).ToString() + "/" + m_Nb.ToString();
            }

            /// <summary>
            /// Counters start at zero, and _Col becomes the group id.
            /// </summary>
            public ComboDescriptor(ComboType _Type, int _Nb, int _Col = -1)
            {
                type = _Type;
                m_Nb = _Nb;
                crtNb = 0;
                m_DisplayNb = 0;
                m_GroupID = _Col;
            }

            /// <summary>
            /// Copies type, target and group only, so the clone starts with both counters at zero.
            /// </summary>
            public ComboDescriptor Clone()
            {
                return new ComboDescriptor(type, m_Nb, m_GroupID);
            }

            /// <summary>
            /// Returns false once crtNb has reached m_Nb. Otherwise it queues a series on the
            /// level's action manager: a wait of ComboFx.GetMoveDuration(), a step that raises
            /// m_DisplayNb, then the success sound. crtNb itself is not changed here.
            /// </summary>
            public bool Increment()
            {
                if (crtNb == m_Nb)
                {
                    return false;
                }

                var act = new ActionSerie();

                var actWait = new ActionWait(ComboFx.GetMoveDuration());

                var actDel = new ActionDelegate();
                actDel.StartActionEvent += () => { m_DisplayNb++; };

                var actSnd = new ActionPlaySound(m_GoalSndName, 1);
                act.AddAction(actWait);
                act.AddAction(actDel);
                act.AddAction(actSnd);
                LevelController.instance.actionManager.Add(act);
                return true;
            }

            /// <summary>
            /// True when the displayed count has caught up with crtNb.
            /// </summary>
            public bool IsCrtNbUpdated()
            {
                return crtNb == m_DisplayNb;
            }

            /// <summary>
            /// Exact match on type, target and group.
            /// </summary>
            public bool IsSame(ComboDescriptor _D)
            {
                return (type == _D.type && m_Nb == _D.m_Nb && m_GroupID == _D.m_GroupID);
            }

            /// <summary>
            /// Looser match: the type must be equal, and groups clash only when both are set and
            /// differ. For example, -1 against 3 matches, 2 against 2 matches, and 2 against 3 does
            /// not. The target count is not compared.
            /// </summary>
            public bool IsSameGoal(ComboDescriptor _D)
            {
                bool is2DiffergroupID = true;
                if (m_GroupID != -1 && _D.m_GroupID != -1 && m_GroupID != _D.m_GroupID)
                    is2DiffergroupID = false;
                return (type == _D.type && is2DiffergroupID);
            }

            /// <summary>
            /// Missing keys fall back to Length, 0 and no group, and the counters restart at zero.
            /// Returns this so the factory can fill a new instance and return it in one call.
            /// </summary>
            public ComboDescriptor Deserialize(Dictionary<String, object> data)
            {
                var json = new JsonRequest(data);

                type = json.OptionnalEnumField("m_Type", ComboType.Length);
                m_Nb = json.DecodeOptionalInt("m_Nb", 0);
                m_GroupID = json.DecodeOptionalInt("m_GroupID", -1);

                crtNb = 0;
                m_DisplayNb = 0;

                return this;
            }

            /// <summary>
            /// Writes the type as its enum name, the form Deserialize reads back; the counters are
            /// not saved.
            /// </summary>
            public Dictionary<String, object> GetData()
            {
                var data = new Dictionary<String, object>();
                data.Add("m_Type", type.ToString());
                data.Add("m_Nb", m_Nb);
                data.Add("m_GroupID", m_GroupID);
                return data;
            }

            public string Serialize()
            {
                return Json.Json.Serialize(GetData(), true);
            }
        }

        /// <summary>
        /// A level goal with its own descriptor copy, so counting progress never changes the
        /// descriptor it was built from.
        /// </summary>
        public class ComboGoal
        {
            public ComboDescriptor descriptor;
            public GoalState m_State;

            public ComboGoal(ComboDescriptor _Desc)
            {
                descriptor = _Desc.Clone();
                m_State = GoalState.Open;
            }
        }
        #region Goal management
        /// <summary>
        /// Matches goals by type and target count only, not by group or reference, so every goal
        /// with the same pair is shown or hidden together.
        /// </summary>
        public void SetShowGoal(ComboGoal goal, bool value)
        {
            for (int n = 0; n < comboGoals.Count; n++)
            {
                if (
                    comboGoals[n].descriptor.type == goal.descriptor.type &&
                    comboGoals[n].descriptor.m_Nb == goal.descriptor.m_Nb
                )
                { 
                    showGoals[n] = value;
                }
            }

        }

        /// <summary>
        /// True for an empty list; false as soon as one goal is hidden.
        /// </summary>
        public bool AreGoalsVisible()
        {
            for (int n = 0; n < showGoals.Count; n++)
            {
                if (!showGoals[n])
                {
                    return false;
                }
            }

            return true;

        }

        #endregion

        #region Management of goal helper functions
        /// <summary>
        /// Any name containing "Angle" (case-sensitive) is rewritten to "Angle" before the switch,
        /// so the ElementAngle cases are reached through that rewrite. ElementMacaron maps to
        /// Parallel. Unmatched names return NbType.
        /// </summary>
        public static ComboType ComboTypeFromElementName(string typeName)
        {
            var comboType = ComboType.NbType;
        
            if (typeName.Contains("Angle"))
            {
                typeName = "Angle";
            }

            switch (typeName)
            {
                case "ElementLength":
                {
                    comboType = ComboType.Length;
                }
                    break;
                case "ElementAngle30":
                case "ElementAngle45":
                case "ElementAngle60":
                case "ElementAngleFlat":
                case "ElementAngleRight":
                case "Angle":
                {
                    comboType = ComboType.Angle;
                }
                    break;
                case "ElementShapeTriBase":
                {
                    comboType = ComboType.Tri;
                }
                    break;
                case "ElementShapeTriEquil":
                {
                    comboType = ComboType.TriEquil;
                }
                    break;
                case "ElementShapeTriIso":
                {
                    comboType = ComboType.TriIso;
                }
                    break;
                case "ElementShapeQuadBase":
                {
                    comboType = ComboType.Quad;
                }
                    break;
                case "ElementShapeQuadParallelogram":
                {
                    comboType = ComboType.Paralg;
                }
                    break;
                case "ElementShapeQuadDiamond":
                {
                    comboType = ComboType.Diamond;
                }
                    break;
                case "ElementShapeQuadRect":
                {
                    comboType = ComboType.Rectangle;
                }
                    break;
                case "ElementShapeQuadSquare":
                {
                    comboType = ComboType.Square;
                }
                    break;
                case "ElementMacaron":
                {
                    comboType = ComboType.Parallel;
                }
                    break;
                case "ElementShapeQuadTrapeze":
                {
                    comboType = ComboType.Trapeze;
                }
                    break;
                case "ElementShapeTriRect":
                {
                    comboType = ComboType.TriRect;
                }
                    break;
            }

            return comboType;
        }

        /// <summary>
        /// Determines whether the given <paramref name="typeName"/> is currently enabled as a combo type
        /// </summary>
        public bool IsComboTypeEnabled(string typeName)
        {
            ComboType comboType = ComboTypeFromElementName(typeName);
            return enabledComboType.Contains(comboType);
        }

        /// <summary>
        /// Check if a combo goal has been achieved, include the col
        /// </summary>
        /// <returns>true if the goal has been reached</returns>
        public bool AreGoalEltNComplete(string typeName, int value, int col)
        {
            return IsGoalComplete(ComboTypeFromElementName(typeName), value, col);
        }

        /// <summary>
        /// Whether the given <paramref name="typeName"/> corresponds to a combo goal
        /// </summary>
        public bool IsGoalTypePresent(string typeName)
        {
            ComboType comboType = ComboTypeFromElementName(typeName);
            for (int n = 0; n < comboGoals.Count; n++)
            {
                // Won goals are ignored, so this turns false once every goal of the type is done.
                if (comboGoals[n].descriptor.type == comboType && comboGoals[n].m_State == GoalState.Open)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Goal achievement check

       
        /// <summary>
        /// Check if a combo goal has been achieved. Uses <paramref name="value"/> to not check if we don't have enough
        /// shapes/angles/lengths
        /// </summary>
        /// <returns>true if the goal has been reached</returns>
        public bool IsGoalComplete(ComboType type, int value, int col)
        {
            // if current tuto does not allow goal progresses, skip goal test
            if ( ScBase.m_ScBaseInst is ScPlayLevel && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null)
            {
                // A tutorial that cannot be interrupted blocks all progress: the method returns
                // false before any goal is touched.
                if ((ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.CanBeInterrupted() == false)
                {
                    return false;
                }
            }

            // Probe descriptor: value goes into m_Nb and col into the group, so IsSameGoal
            // compares the type and the group.
            var goalType = new ComboDescriptor(type, value, col);
            for (int n = 0; n < comboGoals.Count; n++)
            {
                var goal = comboGoals[n];

                // Goals are scanned in list order, and the first compatible goal decides. The
                // exception is an Angle or Length goal whose count does not match, which lets the
                // scan go on.
                if( goal.descriptor.IsSameGoal(goalType))
                {
                    if (goalType.type == ComboType.Angle || goalType.type == ComboType.Length)
                    {
                        // Angle and Length goals need the exact count: a Length goal of 3 wins for
                        // value 3, while value 2 moves on to the next goal.
                        if (goal.descriptor.m_Nb == goalType.m_Nb)
                        {
                            goal.m_State = GoalState.Won;
                            // Sets crtNb straight to the target, since these goals are met in one
                            // step.
                            goal.descriptor.crtNb = goal.descriptor.m_Nb;
                            m_CompletedGoalIndex = n;
                            return true;
                        }
                    }

                    else
                    {
                        // For shapes the value is not compared, and each call counts one item. A
                        // full goal stops the scan and returns false, even if a later goal of the
                        // same type is open.
                        if (!goal.descriptor.Increment())
                        {
                            return false;
                        }
                        if (goal.descriptor.crtNb == goal.descriptor.m_Nb)
                        {
                            goal.m_State = GoalState.Won;
                            goal.descriptor.crtNb = goal.descriptor.m_Nb;
                            m_CompletedGoalIndex = n;
                            return true;
                        }
                        // The shape goal still has slots to fill, so it stays Open. The call still
                        // reports success so the caller plays its effects and queues the count.
                        goal.m_State = GoalState.Open;
                        m_CompletedGoalIndex = n;
                        return true;
                    }           
                }

            }
            // No compatible goal was found, so m_CompletedGoalIndex keeps its earlier value.
            return false;
        }
        #endregion

        #region UI Stuff

        /// <summary>
        /// Expects a shape element; the cast throws otherwise, and the caller only calls it for
        /// ElementShapeBase.
        /// </summary>
        void CreateTextFadeAnimation(ElementBase element)
        {
            Vector3 pos = GUIUtility.AdaptRealToScreen(((ElementShapeBase)element).GetRctFace().center);
            // Flips y from GUI coordinates (origin top-left) to screen coordinates (origin
            // bottom-left) before converting to world space.
            pos.y = Screen.height - pos.y;

            var go = UnityEngine.Object.Instantiate(m_NameAnimPrefab, Camera.main.ScreenToWorldPoint(pos), Quaternion.identity);
            go.GetComponent<TextFadeAnimator>().m_ShapeName.text = ElementShapeBase.GetShapeName(element);
        }

        /// <summary>
        /// Runs only when AppStatusManager.m_ForceComputeGoalAuto is set. The count passed is the
        /// number of elements of the same class, found by its namespace-qualified name from
        /// GetType().ToString(), while ComputeGoalComplete maps the short name. After the check,
        /// the current tutorial, if any, gets TestBravo.
        /// </summary>
        public void CheckCompleteGoalAuto(ElementBase element)
        {
            if (AppStatusManager.m_ForceComputeGoalAuto)
            {
                var nbElt = (LevelController.instance.elementGraphManager.GetElementFromType(element.GetType().ToString())).Count;
                ComputeGoalComplete(element, nbElt, true);
                if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel && ((ScPlayLevel)ScBase.m_ScBaseInst).tutorialManager.currentTutorial != null)
                    ((ScPlayLevel)ScBase.m_ScBaseInst).tutorialManager.currentTutorial.TestBravo();
            }
        }

        /// <summary>
        /// On success it sends a beam from a shape to its goal bubble, may show the shape's name,
        /// lowers the bubble counter and queues the delayed count step. On failure, non-shape
        /// elements get a green firework, limited per element.
        /// </summary>
        public void ComputeGoalComplete(ElementBase element, int nbElements, bool displayName = true)
        {
            var goalValidated = AreGoalEltNComplete(element.GetType().Name, nbElements, element.m_GroupID);

            // Default effect spot: a 50×50 box up and to the left of where the current mouse event
            // started, used when the element has no face rect.
            Vector2 area = MouseController.Instance.m_CurrentEvt.m_StartRealPos + new Vector2(-50, -150);
            Vector2 fxSize = new Vector2(50, 50);
            Rect fxRect = GUIUtility.AdaptRealToStd(new Rect(area.x, area.y, fxSize.x, fxSize.y));

            if (goalValidated)
            {
                if (element is ElementShapeBase)
                {
                    fxRect = ((ElementShapeBase)element).GetFaceRct();
                    fxRect = GUIUtility.AdaptRealToStd(fxRect);
                }

                // Guards against the initial -1 and against an index left over from before
                // InitGoal shortened the list.
                if (m_CompletedGoalIndex >= 0 && m_CompletedGoalIndex < comboGoalRects.Count)
                {
                    // On décrémente le compteur pour montrer les bulles restant à remplir
                
                    var CbType = ComboTypeFromElementName(element.m_NameElt);
                    var actGoalBulle = ActionBulleGoal.GetActGoalFromType(CbType);
                    ActionBulleGoal.DecreaseGoalType(CbType);

                    // The beam and the name label need a shape face and an existing bubble; the
                    // count step below is queued either way.
                    if (element is ElementShapeBase && actGoalBulle != null)
                    {
                        if (displayName)
                            CreateTextFadeAnimation(element);

                        var actThunder = new ActionThunder(((ElementShapeBase)element).GetFaceRct().center, actGoalBulle.GetRealBubbleCenter(), 0.3f);
                        actThunder.m_Progressed = true;
                        actThunder.SetFadeOut(true, 0.3f);
                        actThunder.SetSnapAlpha(0);

                        // The beam takes the element's own colour.
                        actThunder.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(element.m_HSV));
                        LevelController.instance.actionManager.Add(actThunder);
                    }
                    var actSerie = new ActionSerie();

                    var actIncrementMarker = new ActionDelegate();
                    // Captures the goal object now, so the delayed step updates it even if
                    // m_CompletedGoalIndex changes in the meantime.
                    var g = comboGoals[m_CompletedGoalIndex];
                    // This delayed step is what raises crtNb. It runs half a second later and
                    // updates the goal the element was counted for, not the other goals of its
                    // type (another group's goal stays as it is). It marks the goal as won when
                    // the count reaches m_Nb.
                    actIncrementMarker.StartActionEvent += () =>
                    {
                        g.descriptor.crtNb++;
                        if (g.descriptor.m_Nb == g.descriptor.crtNb)
                            g.m_State = GoalState.Won;
                    };
                    actSerie.AddAction(new ActionWait(0.5f));
                    actSerie.AddAction(actIncrementMarker);

                    LevelController.instance.actionManager.Add(actSerie);
                }
            }
            else // GREEN EFFECT
            {
                if (!(element is ElementShapeBase))
                {
                    // At most one firework per element per second, and 0 means never touched. E.g.
                    // after a touch at 10.0, a repeat at 10.6 is skipped (10.0 is not below 9.6),
                    // and one at 11.2 fires.
                    if (element.m_LastTimeTouchedInSecond == 0 || element.m_LastTimeTouchedInSecond < Time.time - 1f)  
                    {
                        element.m_LastTimeTouchedInSecond = Time.time;
                        ComboFx.StartFx(fxRect, ComboFx.Visualization.FireWork, Color.green,
                            element.m_NameElt, nbElements);
                    }
                }
            }
        }

        /// <summary>
        /// True when no goal is Open, including when there are no goals.
        /// </summary>
        public bool IsGameWon()
        {
            for (int n = 0; n < comboGoals.Count; n++)
            {
                if (comboGoals[n].m_State == GoalState.Open)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Goal textures management

        /// <summary>
        /// Throws if the type has no Normal texture.
        /// </summary>
        public Texture2D GetGoalTexture(ComboGoal _goal)
        {
            return m_DCbTypeTexOpen[_goal.descriptor.type];
        }

        /// <summary>
        /// Rect is a struct, so shifting the local copy leaves comboGoalRects unchanged. Non-Length
        /// goals move one spacing per slot, and with no crtIndex the next unfilled slot, crtNb, is
        /// used. For example, spacing 100 and crtNb 1 give x + 100. Length goals have a single
        /// slot.
        /// </summary>
        public Rect GetGoalTargetRect(int goalIndex, int crtIndex = -1)
        {
            var goal = comboGoals[goalIndex];
            Rect goalTargetRect = comboGoalRects[goalIndex];
            if (comboGoals[goalIndex].descriptor.type != ComboType.Length)
            {
                if (crtIndex < 0)
                {
                    crtIndex = goal.descriptor.crtNb;
                }
                goalTargetRect.x += crtIndex * goalItemWidthSpacing;
            }
            return goalTargetRect;
        }


        /// <summary>
        /// Uses the same slot rule as GetGoalTargetRect.
        /// </summary>
        public Vector2 GetGoalTargetPos(int goalIndex, int crtIndex = -1)
        {
            return GetGoalTargetRect(goalIndex, crtIndex).GetPosition();
        }

        #endregion

        #region GUI Drawing
        /// <summary>
        /// Walks the visible goals slot by slot to choose each slot's texture and rect; a Length
        /// goal has one slot.
        /// </summary>
        public void Draw()
        {
            for (int n = 0; n < comboGoals.Count; n++)
            {
                if (showGoals[n])
                {
                    var desc = comboGoals[n].descriptor;
                    var goal = comboGoals[n];

                    Texture2D tex = null;

                    int nbItem = comboGoals[n].descriptor.m_Nb;
                    if (comboGoals[n].descriptor.type == ComboType.Length)
                        nbItem = 1;

                    for (int i = 0; i < nbItem; i++)
                    {

                        // Slots from crtNb upward are still unfilled and use the grey look, e.g.
                        // m_Nb 3 with crtNb 1 makes slots 1 and 2 grey.
                        if (goal.descriptor.crtNb <= i)
                        {
                            tex = m_DCbTypeTexGrey[desc.type];
                        }

                        if (desc.type == ComboType.Length)
                        {
                            // The Length image is numbered by the goal's target and is loaded
                            // again on each call.
                            tex = (Texture2D) Resources.Load(ImageNameFromType(ComboType.Length, "", desc.m_Nb));
                        }

                        if (tex != null)
                        {

                            Rect rct = comboGoalRects[n];
                            // Uses the same spacing per slot as GetGoalTargetRect.
                            rct.x += i*goalItemWidthSpacing;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
