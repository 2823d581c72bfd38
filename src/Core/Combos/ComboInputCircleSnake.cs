/*
 * Lets the player grab a length that runs from a circle's center to its rim and sweep its free end
 * around the circle. Each new radius the sweep crosses is added to the level's element graph.
 * DragStart picks the length whose midpoint is nearest the touch and clones it as a temporary
 * snake. DragMove snaps the snake's head onto the circle and adds or recolors the lengths found
 * along the arc, recording each one. DragEnd removes duplicates from that record, reports it to
 * the help manager and tears down the snake, its actions and its sound. Calls are expected in the
 * order DragStart, DragMove repeatedly, then DragEnd.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins.Nigth;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Combos
{
    public class ComboInputCircleSnake
    {
        /// <summary>
        /// Clone of the grabbed length that follows the pointer; it is non-null only between a
        /// successful DragStart and DragEnd or an aborted first move, and every drag method checks
        /// it first.
        /// </summary>
        private ElementLength m_TmpSnake;

        /// <summary>
        /// The original length the clone was made from; its group ID and skin material are passed
        /// to every length the sweep creates.
        /// </summary>
        private ElementLength m_LenghtFound;
        private ElementCircle m_FoundCircle;

        /// <summary>
        /// True when m_P1 is the moving head and m_P2 stays on the circle's center; false for the
        /// reverse.
        /// </summary>
        private bool m_HeadIsOnSide1;
        private bool m_FirstMove;

        private ActionHighLightElt m_ActH;
        private ActionSerie m_ActS;
        private ActionPlaySound m_AcTPS;
        private ActionShowLengthZoneOncircle m_ActShowLength;

        /// <summary>
        /// Pivot is the center end and repere the head end, both captured on the first DragMove for
        /// the start check.
        /// </summary>
        private Vector2 m_PosPivot = Vector2.zero;
        private Vector2 m_PosRepere = Vector2.zero;
        private Vector2 m_MousePos = Vector2.zero;

        /// <summary>
        /// Lengths created or recolored during one drag. DragMove may add the same place more than
        /// once, which DragEnd removes.
        /// </summary>
        private readonly List<ElementBase> LLenghtHist = new List<ElementBase>();

        /// <summary>
        /// The length must match the radius within 0.01 and have one end on the center. That end
        /// decides which side is the head: P1 on the center makes P2 the head, so the flag is
        /// false. When the test fails the flag is left as it was.
        /// </summary>
        bool LengthIsOnCircle(ElementLength EL, ref bool _HeadOnSide1, ElementCircle EC)
        {
            if (Mathf.Abs(Vector2.Distance(EL.m_P1, EL.m_P2) - EC.m_Radius) > 0.01F)
            {
                return false;
            }

            if (EL.m_P1.IsSamePlace(EC.m_Center))
            {
                _HeadOnSide1 = false;
                return true;
            }

            if (EL.m_P2.IsSamePlace(EC.m_Center))
            {
                _HeadOnSide1 = true;
                return true;
            }

            return false;
        }


        ElementCircle FindCircle(ElementLength EL, ref bool _HeadOnSide1, List<ElementCircle> LCirc)
        {
            // Returns the first matching circle in list order, so with several matches the later
            // ones are ignored.
            for (int I = 0; I < LCirc.Count; I++)
            {
                if (LengthIsOnCircle(EL, ref _HeadOnSide1, LCirc[I]))
                {
                    return LCirc[I];
                }
            }

            return null;
        }


        /// <summary>
        /// Only i = 1 runs, so current is 2/4 = 0.5 and only the midpoint is tested. For a length
        /// of 3 the reach is 1; a touch 0.5 from the midpoint returns 0.5, and one at 1.2 returns
        /// -1.
        /// </summary>
        float TouchMiddle(MouseController.Evt _Evt, ElementLength _tmp)
        {
            float TouchSnake = Vector2.Distance(_tmp.m_P1, _tmp.m_P2) / 3.0F;

            float dist = 10000000.0F;
            for (int i = 1; i < 2; i++)
            {
                float current = (float) (1 + i) / 4.0F;
                float distInterm = Vector2.Distance(_tmp.m_P1 + (_tmp.m_P2 - _tmp.m_P1) * current, _Evt.m_StartRealPos);
                if (distInterm < dist)
                {
                    dist = distInterm;
                }
            }

            if (dist < TouchSnake)
            {
                return dist;
            }
            else
            {
                return -1;
            }
        }

        public bool DragStart(MouseController.Evt _Evt)
        {
            // Candidates come from the filtered context, but the circle is read from the current
            // context's first element.
            List<ElementBase> CurrentContext = ComboManager.instance.contextManager.filteredElements;
            if (ComboManager.instance.contextManager.ContextFitWithCombo(this) == false)
            {
                return false;
            }

            float minDist = 1000000.0F;
            int indMin = -1;
            for (int k = 0; k < CurrentContext.Count; k++)
            {
                if (CurrentContext[k] is ElementLength)
                {
                    float distMin = TouchMiddle(_Evt, (ElementLength) CurrentContext[k]);
                    // Only a positive distance counts, so a -1 from TouchMiddle drops the length
                    // and the closest midpoint wins.
                    if (distMin > 0)
                    {
                        {
                            if (distMin < minDist)
                            {
                                minDist = distMin;
                                indMin = k;
                            }
                        }
                    }
                }
            }

            if (indMin >= 0)
            {
                ElementLength EL = (ElementLength) CurrentContext[indMin];
                // The flag is preset to true so that it has a defined value even if
                // LengthIsOnCircle rejects the length and leaves it untouched; its return value is
                // ignored.
                m_HeadIsOnSide1 = true;
                m_FoundCircle = (ElementCircle) ComboManager.instance.contextManager.currentContextElements[0];
                if (m_FoundCircle != null)
                {
                    LengthIsOnCircle(EL, ref m_HeadIsOnSide1, m_FoundCircle);

                    m_TmpSnake = (ElementLength) EL.Clone();
                    m_TmpSnake.SetState(ElementBase.State.Contextible, true);
                    // The suffix keeps the clone's ID apart from the original it copies.
                    m_TmpSnake.m_ID = m_TmpSnake.m_ID + "-CircleSnake";

                    m_TmpSnake.m_DrawCollision = false;
                    m_LenghtFound = EL;

                    m_FirstMove = true;


                    m_ActH = null;
                    m_AcTPS = null;
                    // Starts the width pulse on the new clone; m_ActH and m_AcTPS are reset so
                    // that DragMove and DragEnd act only on this drag's actions.
                    InitActS();

                    InputShapeManager.AllowPointEffect = false;

                    m_ActShowLength = new ActionShowLengthZoneOncircle(m_TmpSnake, null);
                    LevelController.instance.actionManager.Add(m_ActShowLength);
                    // Clears the record left by the previous drag, since DragEnd reads it whole.
                    LLenghtHist.Clear();

                    return true;
                }
            }

            return false;
        }


        Vector2 ComputHead(Vector2 _Mouse, ElementCircle _circle)
        {
            return _circle.Snap(_Mouse);
        }

        /// <summary>
        /// Unit vector from the drag's start to its current real position; zero when the pointer
        /// has not moved.
        /// </summary>
        private Vector2 GetDirection()
        {
            return (MouseController.Instance.m_CurrentEvt.m_RealPos - MouseController.Instance.m_CurrentEvt.m_StartRealPos)
                .normalized;
        }


        /// <summary>
        /// Rejects a start that lies almost along the length or too near the center on screen. If
        /// the length spans 200 screen pixels, a pointer within 50 pixels of the center is refused.
        /// </summary>
        bool AllowStartControl(MouseController.Evt _Evt)
        {
            if (Mathf.Abs(MathUtility.GetAngle(_Evt.m_RealPos - m_PosPivot, m_PosRepere - m_PosPivot, true)) < 1.0F ||
                Vector2.Distance(GUIUtility.AdaptRealToScreen(_Evt.m_RealPos), GUIUtility.AdaptRealToScreen(m_PosPivot)) <
                Vector2.Distance(GUIUtility.AdaptRealToScreen(m_PosPivot), GUIUtility.AdaptRealToScreen(m_PosRepere)) / 4.0F)
            {
                return false;
            }

            return true;
        }

        public static GameObject CreateCircleMesh(Vector3 _position, float _radius, HSV _hsv)
        {
            // Half-size of the quad, scaled by radius, zoom and aspect ratio. With radius 4,
            // zoomFactor 1 and a 16:9 screen: 4 / 2 × 0.55 × (1.778 × 0.75) ≈ 1.47.
            float Zoo = _radius / 2.0F * GUIUtility.zoomFactor * 0.55F *
                        ((float) Screen.width / (float) Screen.height * 0.75F);
            List<Vector2> Uv = new List<Vector2>();
            Uv.Add(new Vector2(0.0F, 0.0F));
            Uv.Add(new Vector2(0.0F, 1.0F));
            Uv.Add(new Vector2(1.0F, 1.0F));
            Uv.Add(new Vector2(1.0F, 0.0F));

            List<Vector3> Vertices = new List<Vector3>();
            Vertices.Add(new Vector3(-Zoo, -Zoo, 0.0F));
            Vertices.Add(new Vector3(Zoo, -Zoo, 0.0F));
            Vertices.Add(new Vector3(Zoo, Zoo, 0.0F));
            Vertices.Add(new Vector3(-Zoo, Zoo, 0.0F));
            Material MatCircleBg = Resources.Load<Material>("Images/Materials/Mat_CircleBG");


            GameObject obj = PolyMeshUtil.CreateMesh(Vertices, "CircleMesh", Uv);
            obj.transform.parent = GameObject.Find("Shapes").transform;
            // The real-space position is turned into camera space first; only then is z forced to
            // 20.
            _position = GUIUtility.V2RealToV3Cam((Vector2) _position);


            _position.z = 20.0F;


            obj.transform.position = _position;


            obj.GetComponent<Renderer>().material = MatCircleBg;

            obj.layer = 11;
            obj.GetComponent<Renderer>().material = _hsv.CreateHSVMaterial();
            obj.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Images/disque");
            // The quad is parented under the scene object named "Shapes", so that object must
            // exist. The mesh starts faded out and appears through the alpha fade action.
            LevelController.instance.actionManager.Add(new ActionHSVAlphaFadeIn(obj));

            return obj;
        }

        public bool DragMove(MouseController.Evt _Evt)
        {
            if (m_TmpSnake == null)
            {
                return false;
            }

            if (m_FirstMove == true)
            {
                m_FirstMove = false;

                // The pivot is the end on the center and the repere is the head, as set up by
                // LengthIsOnCircle in DragStart.
                m_PosPivot = m_HeadIsOnSide1 ? m_TmpSnake.m_P2 : m_TmpSnake.m_P1;
                m_PosRepere = m_HeadIsOnSide1 ? m_TmpSnake.m_P1 : m_TmpSnake.m_P2;

                if (AllowStartControl(_Evt) == false)
                {
                    // Dropping the snake here makes every later move return false until the next
                    // DragStart. DragEnd then skips the report, so the skin is released here.
                    m_TmpSnake.m_DrawElt = false;
                    m_TmpSnake.m_SkinBase.Kill();
                    m_TmpSnake = null;
                    return false;
                }

                // Once the sweep is accepted, shape detection and the latest touch are cancelled
                // so the gesture is not also read as a drawn shape.
                InputShapeManager.CancelDetection = true;
                if (TouchPenManager.Instance.touches.Count > 0)
                {
                    TouchPenManager.Instance.touches[TouchPenManager.Instance.touches.Count - 1].Cancel();
                }
            }
            else if (m_TmpSnake.GetState() != ElementBase.State.Contextible)
            {
                // If something changed the clone's state mid-drag, it is set back to Contextible
                // and given the grey snake texture.
                m_TmpSnake.SetState(ElementBase.State.Contextible, true);
                m_TmpSnake.m_SkinBase.m_SkinFxMeshBehaviour
                    .GetComponent<Renderer>().material.mainTexture =
                    Resources.Load<Texture2D>("Skin/Night/snakes/gris");
            }

            m_MousePos = _Evt.m_RealPos;

            RlCircleToLength.ConstraintArc CA = new RlCircleToLength.ConstraintArc();
            if (m_FoundCircle != null)
            {
                // The arc constraint runs from the head's previous position to the mouse snapped
                // onto the circle, so the lengths to add are found from the arc just swept.
                CA.m_PntPrecedent = m_HeadIsOnSide1 ? m_TmpSnake.m_P1 : m_TmpSnake.m_P2;
                CA.m_PntActual = ComputHead(m_MousePos, m_FoundCircle);

                AssignHeadSnakePosition(ref m_TmpSnake, CA.m_PntActual);

                // A new laser sound starts only when none is playing, so fast moves do not stack
                // sounds.
                if (m_AcTPS == null || m_AcTPS.IsFinished() == true)
                {
                    m_AcTPS = new ActionPlaySound("Sounds/Laser", 1.0F, 0.0F);
                    LevelController.instance.actionManager.Add(m_AcTPS);
                }
            }


            // When the head lands on the center end the length has collapsed, so the drag ends
            // here and the snake is already torn down.
            if (m_TmpSnake.m_P1 == m_TmpSnake.m_P2)
            {
                DragEnd(_Evt);
                return false;
            }


            if (m_TmpSnake != null)
            {
                (m_TmpSnake.m_SkinBase as SkinNightLength).ForceRecomputLPnt();
            }
            if (m_FoundCircle != null)
            {
                List<ElementLength> NewL = new List<ElementLength>();
                List<ElementLength> WouldBe = new List<ElementLength>();
                RlCircleToLength.FindAndCreateSnakesOnCircle(m_FoundCircle, ref NewL, ref WouldBe, CA);
                for (int i = 0; i < WouldBe.Count; i++)
                {
                    // A missing segment is added with the original's group and a fresh Contextible
                    // state. An existing one whose color differs from the snake's is replaced by a
                    // new Contextible length at the same ends.
                    ElementLength ExistingCircleSnake = LevelController.instance.elementGraphManager.elementLengthManager.FindSegmentLength(WouldBe[i].m_P1, WouldBe[i].m_P2);
                    if (ExistingCircleSnake == null)
                    {
                        ElementLength parcircle = WouldBe[i];
                        LevelController.instance.elementGraphManager.AddElt(parcircle);
                        AudioManager.PlayClip2D("Std/Sound/Tack");
                        parcircle.SetGroupID(m_LenghtFound.m_GroupID);
                        LevelController.instance.actionManager.Add(new ActCbSelectLength(parcircle, 0.35F, 1.0F));
                        parcircle.SetState(ElementBase.State.Contextible, true);

                        LevelController.instance.actionManager.Add(new ActionShowLengthZoneOncircle(parcircle, m_LenghtFound.m_SkinBase.GetMaterial()));
                        LLenghtHist.Add(parcircle);
                    }
                    else if (ExistingCircleSnake != null && (ExistingCircleSnake.m_HSV.AreSameHSV(m_TmpSnake.m_HSV) == false))
                    {
                        LevelController.instance.elementGraphManager.RemoveElt(ExistingCircleSnake, false);
                        ExistingCircleSnake = new ElementLength(ExistingCircleSnake.m_P1, ExistingCircleSnake.m_P2, ElementBase.State.Contextible, true);
                        LevelController.instance.elementGraphManager.AddElt(ExistingCircleSnake);
                        AudioManager.PlayClip2D("Std/Sound/Tack");
                        LevelController.instance.actionManager.Add(new ActionShowLengthZoneOncircle(ExistingCircleSnake, m_LenghtFound.m_SkinBase.GetMaterial()));
                        LLenghtHist.Add(ExistingCircleSnake);
                    }

                    // A second lookup by element equality regroups and reselects any matching
                    // length whose color still differs. This can record a length the branch above
                    // already recorded, so duplicates reach LLenghtHist.
                    ExistingCircleSnake = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(WouldBe[i], true) as ElementLength;
                    if (ExistingCircleSnake != null && (ExistingCircleSnake.m_HSV.AreSameHSV(m_TmpSnake.m_HSV) == false))
                    {
                        ExistingCircleSnake.SetGroupID(m_LenghtFound.m_GroupID);
                        LevelController.instance.actionManager.Add(new ActCbSelectLength(ExistingCircleSnake, 0.35F, 1.0F));
                        ExistingCircleSnake.SetState(ElementBase.State.Contextible, true);
                        LLenghtHist.Add(ExistingCircleSnake);
                    }
                }
            }

            // Keeps the zone display on the snake in step with the head's new angle.
            m_ActShowLength.UpdateAngle();
            return true;
        }


        /// <summary>
        /// Copies both group ID and skin color, so the target takes on the source's group as well
        /// as its look.
        /// </summary>
        void ChangeLengthColor(ElementBase _From, ElementBase _To)
        {
            _To.SetGroupID(_From.m_GroupID);
            _To.m_SkinBase.SetColor(_From.m_SkinBase.GetColor());
        }


        /// <summary>
        /// Moves only the head end; the end on the center stays fixed, so the snake keeps its
        /// pivot.
        /// </summary>
        public void AssignHeadSnakePosition(ref ElementLength _snake, Vector2 _head)
        {
            if (m_HeadIsOnSide1)
            {
                _snake.m_P1 = _head;
            }
            else
            {
                _snake.m_P2 = _head;
            }
        }

        void InitActS()
        {
            // Width grows 10 to 30 and then shrinks back to 30 to 10, run in series as one pulse.
            // The callbacks check for null because the snake can be cleared before the series
            // ends.
            ActionInterpolate ActInte = new ActionInterpolate(InterpolationUtility.Equations.Linear, 10.0F, 30.0F, 1);
            ActInte.updateValueCallback += () =>
            {
                if (m_TmpSnake != null)
                {
                    m_TmpSnake.m_SkinBase.SetWidth(ActInte.GetValue());
                }
            };
            ActionInterpolate ActInte2 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 30.0F, 10.0F, 1);
            ActInte2.updateValueCallback += () =>
            {
                if (m_TmpSnake != null)
                {
                    m_TmpSnake.m_SkinBase.SetWidth(ActInte2.GetValue());
                }
            };

            m_ActS = new ActionSerie();
            m_ActS.AddAction(ActInte);
            m_ActS.AddAction(ActInte2);

            m_ActS.StartAction();
        }

        public bool DragEnd(MouseController.Evt _Evt)
        {
            if (m_TmpSnake != null)
            {
                bool B = false;
                // The original length joins the record only when the sweep produced something, and
                // only then is the rule reported.
                if (LLenghtHist.Count > 0)
                {
                    LLenghtHist.Add(m_LenghtFound);
                    B = true;
                }

                // An entry is removed when a later one shares its place, and i steps back to
                // recheck the shifted index. For [A, B, A'] with A' on A's place, the result is
                // [B, A'], keeping the last copy.
                for (int i = 0; i < LLenghtHist.Count; i++)
                {
                    for (int j = i + 1; j < LLenghtHist.Count; j++)
                    {
                        if (LLenghtHist[i].IsSamePlace(LLenghtHist[j]))
                        {
                            LLenghtHist.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

                // The context is cancelled before the report, whether or not anything was created.
                ComboManager.instance.contextManager.CancelCurrentContext();

                if (B)
                {
                    HelpManager.NotifyRuleExecuted("CircleSnake",
                        m_FoundCircle, LLenghtHist);
                }
            }

            // These teardown steps run even when the snake was already dropped, so actions started
            // in DragStart do not outlive the drag.
            if (m_ActShowLength != null)
            {
                LevelController.instance.actionManager.Remove(m_ActShowLength);
                m_ActShowLength = null;
            }


            m_ActS = null;

            if (m_AcTPS != null)
            {
                m_AcTPS.Stop();
            }

            if (m_ActH != null)
            {
                m_ActH.Stop();
            }

            if (m_TmpSnake == null)
            {
                return false;
            }

            // Hides the snake and kills its skin before dropping the reference, since the clone
            // was never added to the graph and has no other owner here.
            m_TmpSnake.m_DrawElt = false;
            m_TmpSnake.m_SkinBase.Kill();
            m_TmpSnake = null;

            return true;
        }

        public void Draw()
        {
            if (m_TmpSnake != null)
            {
                // Collision drawing is turned off again on every frame before drawing, in case
                // something reset the flag.
                m_TmpSnake.m_DrawCollision = false;
                m_TmpSnake.Draw();
            }
        }
    }
}
