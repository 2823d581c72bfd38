/*
 * Animates the stroke the user drew so it eases into a fitted target shape, then commits that
 * shape to the level. InitMorph destroys the swipe trail, stores the element to add, and swaps the
 * destination for GetPerfectShape's resampled list, which has one point per stroke point.
 * MorphUserShape is called repeatedly and advances by the frame time. It lerps each LineRenderer
 * position toward that list, and once its counter reaches 1 it calls Finish. Finish either reopens
 * an identical existing shape or adds the new one, then hands the drawn stroke over to be faded.
 * Later calls lower that stroke's tint alpha and destroy it at zero.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Display
{
    public class Morpher
    {
        private List<Vector2> m_MorphOrigin;
        private List<Vector2> m_MorphDestination;
        private ElementBase m_ToAdd;

        /// <summary>
        /// Set to true by InitMorph.
        /// </summary>
        public bool isMorphing;
        public TouchPen m_TouchPen;

        //shape use for effect to kill
        private GameObject ToKill = null;
        /// <summary>
        /// Morph progress from 0 to 1, advanced by three times the frame time, so a morph lasts
        /// about a third of a second.
        /// </summary>
        private float counter;

        public Morpher(TouchPen tp)
        {
            m_TouchPen = tp;
        }

        /// <summary>
        /// Dest must not be empty, because GetPerfectShape indexes into the list it builds from it.
        /// </summary>
        public void InitMorph(List<Vector2> Origin, List<Vector2> Dest, ElementBase skinElement)
        {
            // The static trail object is destroyed and its reference cleared before the morph
            // begins.
            Object.Destroy(SwipeTrail.m_GO);
            SwipeTrail.m_GO = null;
            m_MorphOrigin = Origin;
            m_MorphDestination = Dest;
            m_ToAdd = skinElement;
            counter = 0;

            var perfectDest = GetPerfectShape(Origin, Dest);
            m_MorphDestination = perfectDest;
            isMorphing = true;
        }

        public void Clean()
        {
            m_MorphDestination = null;
            m_MorphOrigin = null;
        }

        /// <summary>
        /// Returns -1 when Origin is empty; because the comparison is strict, a tie keeps the
        /// earlier index.
        /// </summary>
        private int GetClosestPointIndex(List<Vector2> Origin, Vector2 Target)
        {
            var dist = 0.0f;
            int index = -1;
            for (int i = 0, count = Origin.Count; i < count; i++)
            {
                var tempDist = Vector2.Distance(Origin[i], Target);
                if (dist > tempDist || i == 0)
                {
                    index = i;
                    dist = tempDist;
                }
            }
            return index;
        }

        /// <summary>
        /// Each call lowers the stroke's alpha by 0.02, so fading from 1 takes 50 calls.
        /// </summary>
        public void MorphUserShape()
        {
            MorphUserShape(m_MorphOrigin, m_MorphDestination);
            if (ToKill != null)
            {
                var c = ToKill.GetComponent<Renderer>().materials[0].GetColor("_TintColor");
                c.a -= 0.02f;
                ToKill.GetComponent<Renderer>().materials[0].SetColor("_TintColor", c);
                if (c.a <= 0)
                {
                    Object.Destroy(ToKill);
                    ToKill = null;
                }
            }
        }

        /// <summary>
        /// Does nothing unless a stroke exists and both lists are present with equal counts; the
        /// list from GetPerfectShape has Origin.Count points.
        /// </summary>
        private void MorphUserShape(List<Vector2> Origin, List<Vector2> Dest)
        {
            if (m_TouchPen.m_CurrentShapeDrawnByUser == null)
                return;

            if (Origin == null)
                return;

            if (Dest == null)
                return;

            if (Dest.Count != Origin.Count)
                return;

            var line = m_TouchPen.m_CurrentShapeDrawnByUser.GetComponent<LineRenderer>();
            for (int i = 0; i < Origin.Count; i++)
            {
                // The eased factor depends only on counter, so every point covers the same
                // fraction of its path.
                var c = InterpolationUtility.QuadEaseOut(counter, 0, 1, 1);
                var v = Vector2.Lerp(Origin[i], Dest[i], c);
                line.SetPosition(i, v);
            }

            // At 60 frames a second, counter grows by about 0.05 per frame and reaches 1 after
            // about 20 frames.
            counter += Time.deltaTime * 3.0f;
            if (counter >= 1)
            {
                this.Finish();
            }
        }

        /// <summary>
        /// Returns true when the indices are not in ascending order, meaning another rotation is
        /// needed; for example, [0,3,2] returns true.
        /// </summary>
        private bool TestOrder(List<int> indexlocked)
        {
            for (int i = 0; i < indexlocked.Count - 1; ++i)
            {
                if (indexlocked[i] > indexlocked[i + 1])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches each destination vertex to its nearest stroke index and tries start offsets 0
        /// upward until those indices ascend along the stroke. The matched vertices become anchors,
        /// and the stroke points between two anchors are filled by linear interpolation between the
        /// two vertices.
        /// </summary>
        private List<Vector2> GetPerfectShape(List<Vector2> _Origin, List<Vector2> _Dest)
        {
            var indexlocked = new List<int>();
            int i = -1;
            do
            {
                ++i;
                indexlocked.Clear();
                // At offset i, entry index holds the stroke index nearest to Dest[(index + i) %
                // Count].
                for (int index = 0; index < _Dest.Count; index++)
                {
                    indexlocked.Add(GetClosestPointIndex(_Origin, _Dest[(index + i) % _Dest.Count]));
                }
            } while (i <= 10 && TestOrder(indexlocked));
            // i exceeds 10 only after offsets 0 to 10 have all failed the order test; the same
            // search is then run on the reversed vertex order.
            if (i > 10)
            {
                // List.Reverse works in place, so the caller's Dest list is reversed too.
                _Dest.Reverse();
                i = -1;
                do
                {
                    ++i;
                    indexlocked.Clear();
                    for (int index = 0; index < _Dest.Count; index++)
                    {
                        indexlocked.Add(GetClosestPointIndex(_Origin, _Dest[(index + i) % _Dest.Count]));
                    }
                } while (i <= 10 && TestOrder(indexlocked));
            }

            // Pins the first anchor to the stroke start and appends the stroke end, so there are
            // Dest.Count + 1 anchors; sorting keeps them ascending.
            indexlocked[0] = 0;
            indexlocked.Add(_Origin.Count - 1);
            indexlocked.Sort();

            // If the last two anchors coincide, the second-to-last moves halfway to its neighbour;
            // for example, [0,20,40,40] becomes [0,20,30,40].
            if (indexlocked[indexlocked.Count - 2] == indexlocked[indexlocked.Count - 1])
            {
                indexlocked[indexlocked.Count - 2] = (int)((indexlocked[indexlocked.Count - 3] + indexlocked[indexlocked.Count - 1]) / (float)2);
            }

            var newDest = new List<Vector2>();
            var length = 0;
            // The final anchor has position Dest.Count, which wraps back to the starting vertex
            // and closes the shape. Between anchors 0 and 10, stroke index 4 lerps 0.4 of the way.
            for (int index = 0; index < _Origin.Count; index++)
            {
                if (indexlocked[length] == index)
                {
                    newDest.Add(_Dest[(length + i) % _Dest.Count]);
                    ++length;
                }
                else
                {
                    //NEW POINT
                    float dist = indexlocked[length] - indexlocked[length - 1];
                    float d = index - indexlocked[length - 1];

                    var v = Vector2.Lerp(_Dest[(length - 1 + i) % _Dest.Count], _Dest[(length + i) % _Dest.Count], d / dist);
                    newDest.Add(v);
                }
            }

            return newDest;
        }

        /// <summary>
        /// Returns early once a fade is under way. Otherwise it clears the pen's point and time
        /// histories, reuses a matching existing shape or adds m_ToAdd and checks goals, opens a
        /// context, and then starts the fade.
        /// </summary>
        private void Finish()
        {
            if (ToKill != null)
                return;

            m_TouchPen.m_LPointHistory.Clear();
            m_TouchPen.m_LPointTime.Clear();
            ElementShapeBase sameShape = null;

            if (m_ToAdd != null && m_ToAdd is ElementShapeBase)
                sameShape = (ElementShapeBase)LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(m_ToAdd, false);

            if (sameShape != null)
                ComboManager.instance.contextManager.InitNewContext(sameShape);
            else
            {
                LevelController.instance.elementGraphManager.AddElt(m_ToAdd, 0, null, true, true);
                ComboManager.instance.goalManager.CheckCompleteGoalAuto(m_ToAdd);
                ComboManager.instance.contextManager.InitNewContext(m_ToAdd);
            }

            ToKill = m_TouchPen.m_CurrentShapeDrawnByUser;
        }
    }
}
