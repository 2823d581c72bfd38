/*
 * Builds the draw animations for newly added geometry elements and keeps the point lists those
 * animations share. GenerateAction_LL turns a line or a circle into an ActionSerie of
 * ActionDrawLine3 steps. Each step is tagged with a frame id made from the real time and given the
 * shared points list. The serie ends with a delegate action that drops that frame id's
 * crossed-point list and raises onAnimationEnd. GenerateAction queues the serie on the level's
 * action manager. Crossed points are grouped per frame id through AddPntToL, GetLPntFromID and
 * RemoveLPnt, while the flat points list is filled by AddPnt, pruned by RemovePnt and emptied by
 * InitFrame.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Skins;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Display
{
    public class AnimationManager
    {
		public delegate void Func();

        /// <summary>
        /// Raised from the last action of each serie built by GenerateAction_LL, after that serie's
        /// draw actions.
        /// </summary>
        public Func onAnimationEnd;

        private readonly LevelController levelController;
        /// <summary>
        /// One list object, passed through SetLPnt to every ActionDrawLine3 this manager creates,
        /// so all draw steps see the same points.
        /// </summary>
        private readonly List<Vector2> points;
        /// <summary>
        /// Crossed points keyed by frame id; the list for a key is created on the first AddPntToL
        /// for that key.
        /// </summary>
        private readonly Dictionary<string, List<ElementPoint>> crossedPointsMap;

        private ActionSerie serialAction;
        /// <summary>
        /// Divisor that turns a segment length into a draw duration. For example, a length of 100
        /// gives 0.1 before the 0.25 cap.
        /// </summary>
        private float Speed = 1000;
        private List<ElementBase> stashedElements;

        public AnimationManager(LevelController levelController)
        {
            this.levelController = levelController;
            points = new List<Vector2>();
            crossedPointsMap = new Dictionary<string, List<ElementPoint>>();
        }

        /// <summary>
        /// Returns null, not an empty list, when the id has no entry.
        /// </summary>
        public List<ElementPoint> GetLPntFromID(string _id)
        {
            if (crossedPointsMap.ContainsKey(_id))
            {
                return crossedPointsMap[_id];
            }

            return null;
        }

        /// <summary>
        /// Duplicate points are not filtered, so the same point can appear twice under one id.
        /// </summary>
        public void AddPntToL(string _id, ElementPoint _pnt)
        {
            if (!crossedPointsMap.ContainsKey(_id))
            {
                crossedPointsMap.Add(_id, new List<ElementPoint>());
            }

            crossedPointsMap[_id].Add(_pnt);
        }

        /// <summary>
        /// Removing an id that has no entry does nothing.
        /// </summary>
        public void RemoveLPnt(string _id)
        {
            if (crossedPointsMap.ContainsKey(_id))
            {
                crossedPointsMap.Remove(_id);
            }
        }

        public void GenerateAction(ElementBase element)
        {
            levelController.actionManager.Add(GenerateAction_LL(element));
        }

        /// <summary>
        /// Any matching element already in the graph is hidden through m_DrawElt, so only the
        /// animated copy shows while the serie plays.
        /// </summary>
        public ActionBase GenerateAction_LL(ElementBase element)
        {
            var alreadyExisting = levelController.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element, true);
            if (alreadyExisting != null)
                alreadyExisting.m_DrawElt = false;

            ActionDrawLine3 actionDraw = null;
            bool forward = InputRuleManager.forward;
            var actionR = new ActionSerie();
            // Two calls made within the same real-time reading produce the same frame id and
            // therefore share one crossed-point list.
            var FrameID = Time.realtimeSinceStartup.ToString();

            var da = new ActionDelegate();
            // This runs when the serie reaches the delegate, which is added after every draw step
            // below.
            da.StartActionEvent += () =>
            {
                LevelController.instance.animationManager.RemoveLPnt(FrameID);
                onAnimationEnd?.Invoke();
            };

            // Element is line
            if (element.GetType().IsSubclassOf(typeof(ElementLineBase)))
            {
                var line = (ElementLineBase)element;
                var skin = line.m_SkinBase as SkinLineBase;

                // When the line belongs to a cargo, each sub segment becomes its own draw step and
                // is hidden until that step draws it.
                var cargo = levelController.elementGraphManager.GetCargoFromElt(element);
                if (cargo != null)
                {
                    var lineContentDraw = ((ElementCargoLine)cargo).GetSubElt(element);
                    for (var i = 0; i < lineContentDraw.Count; i++)
                    {
                        lineContentDraw[i].m_DrawElt = false;
                        // For example, a sub segment of length 500 gives 500 / 1000 = 0.5, which
                        // is capped to 0.25.
                        var duration = Mathf.Min(0.25f, Vector2.Distance(lineContentDraw[i].m_P1, lineContentDraw[i].m_P2) / Speed);
                        // The positive dot product is true when the sub segment points the same
                        // way as the whole line.
                        forward = Vector2.Dot(lineContentDraw[i].m_P2 - lineContentDraw[i].m_P1, line.m_P2 - line.m_P1) > 0;
                        actionDraw = new ActionDrawLine3(lineContentDraw[i], duration, forward, skin.DrawLineWithParticle());
                        actionDraw.m_FrameID = FrameID;
                        actionDraw.SetLPnt(points);
                        actionR.AddAction(actionDraw);
                    }
                }
                else
                {
                    // tmp keeps the visible end, so the duration below ignores the extension made
                    // for half lines.
                    var tmp = line.m_P2;
                    if (line.GetType() == typeof(ElementLineHalf))
                    {
                        // Moves the element's own end 600 units further along its direction; for
                        // example, P1 (0,0) and P2 (10,0) give P2 (610,0).
                        line.m_P2 = line.m_P2 + (line.m_P2 - line.m_P1).normalized * 600;
                    }

                    forward = Vector2.Dot(line.m_P2 - line.m_P1, line.m_P2 - line.m_P1) > 0;
                    actionDraw = new ActionDrawLine3(line, Mathf.Min(0.25f, Vector2.Distance(line.m_P1, tmp) / Speed), forward, skin.DrawLineWithParticle());
                    actionDraw.m_FrameID = FrameID;
                    actionDraw.SetLPnt(points);
                    actionR.AddAction(actionDraw);
                }
            }
            // Element is circle
            else if (element.GetType() == typeof(ElementCircle))
            {
                var circle = (ElementCircle)element;
                var skin = circle.m_SkinBase as SkinLineBase;
                // Circles use a fixed 0.8 duration and take their direction from
                // InputRuleManager.forward.
                actionDraw = new ActionDrawLine3(circle, 0.8f, forward, skin.DrawLineWithParticle());
                actionDraw.m_FrameID = FrameID;
                actionDraw.SetLPnt(points);
                actionR.AddAction(actionDraw);
            }

            // The delegate is added even for an element that matches neither branch, in which case
            // the serie holds only this action.
            actionR.AddAction(da);

            return actionR;
        }

        public void AddPnt(Vector2 _vec2)
        {
            points.Add(_vec2);
        }

        /// <summary>
        /// Uses exact float equality and removes every copy; i-- re-checks the slot that the
        /// removal shifted down.
        /// </summary>
        public void RemovePnt(Vector2 _vec2)
        {
            for (var i = 0; i < points.Count; i++)
            {
                if (points[i].x == _vec2.x && points[i].y == _vec2.y)
                {
                    points.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Clears only the flat points list; crossed-point lists are kept.
        /// </summary>
        public void InitFrame()
        {
            points.Clear();
        }

        /// <summary>
        /// StashAnimation ignores calls until this has created the stash list.
        /// </summary>
        public void InitStash()
        {
            serialAction = new ActionSerie();
            stashedElements = new List<ElementBase>();
        }

        /// <summary>
        /// Ignores null and any element that IsSamePlace reports as matching one already stashed.
        /// </summary>
        public void StashAnimation(ElementBase element)
        {
            if (element == null || stashedElements == null)
                return;

            for (var i = 0; i < stashedElements.Count; i++)
            {
                if (stashedElements[i].IsSamePlace(element))
                    return;
            }

            stashedElements.Add(element);
        }

        public void PlayStash()
        {
            if (serialAction != null)
            {
                Speed = 5000;
                Speed = 1000;
            }
        }
    }
}
