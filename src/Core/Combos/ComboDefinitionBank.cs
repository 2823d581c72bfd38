using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Actions;

namespace TalreLin.Geometry.Core.Combos
{
    /// <summary>
    /// The combos the input manager tests, and the actions the shape combos leave running: the
    /// morphs of triangles and the thunders from their angles.
    /// </summary>
    public class ComboDefinitionBank
    {
        public static List<ActionThunderAngle> thunderAngleActions = new List<ActionThunderAngle>();
        public static List<ActionMorphingShape> triangleShapeActions = new List<ActionMorphingShape>();

        public readonly List<ComboDefinitionBase> comboDefinitions = new List<ComboDefinitionBase>();

        public ComboDefinitionBank()
        {
            comboDefinitions.Add(new ComboDefinitionAngleEquilateral());
            comboDefinitions.Add(new ComboDefinitionTriRectFromAngle());
        }

        /// <summary>
        /// The running morph over the same points as _Shape, from or to it, or null when there is
        /// none and a new morph may start. Finished morphs are dropped on the way.
        /// </summary>
        public static ActionMorphingShape CreateNewMorphAction(ElementShapeTriBase _Shape)
        {
            triangleShapeActions.RemoveAll(act => !act.m_DoAction);
            for (int i = 0; i < triangleShapeActions.Count; i++)
            {
                ActionMorphingShape act = triangleShapeActions[i];
                if (ElementFunction.IsSameArea(act.m_ShapeTo.m_LPnt, _Shape.m_LPnt) || ElementFunction.IsSameArea(act.m_ShapeFrom.m_LPnt, _Shape.m_LPnt))
                {
                    return act;
                }
            }
            return null;
        }

        /// <summary>
        /// Stops the running morphs; _RestoreShapeFrom tells whether each puts its old shape back.
        /// </summary>
        public static void AbortAllMorphAction(bool _RestoreShapeFrom)
        {
            List<ActionMorphingShape> lAct = new List<ActionMorphingShape>(triangleShapeActions);
            triangleShapeActions.Clear();
            for (int i = 0; i < lAct.Count; i++)
            {
                if (lAct[i].m_DoAction)
                {
                    lAct[i].m_RestoreShapeFrom = _RestoreShapeFrom;
                    lAct[i].Abort();
                }
            }
        }

        /// <summary>
        /// The thunders from angles belong to the context that made them.
        /// </summary>
        public static void CancelContextualActions()
        {
            KillAllActThLFromLAngle();
        }

        public static void KillAllActThLFromLAngle()
        {
            List<ActionThunderAngle> lAct = new List<ActionThunderAngle>(thunderAngleActions);
            thunderAngleActions.Clear();
            for (int i = 0; i < lAct.Count; i++)
            {
                lAct[i].Abort();
            }
        }

        /// <summary>
        /// Stops the thunders running from the angles _LAngle, before a new one on them starts.
        /// </summary>
        public static void KillIfFoundActionThunderFromAngle(List<ElementBase> _LAngle)
        {
            for (int i = thunderAngleActions.Count - 1; i >= 0; i--)
            {
                if (ElementBase.EltListComparaison(true, thunderAngleActions[i].GetLAngleBase(), _LAngle))
                {
                    ActionThunderAngle act = thunderAngleActions[i];
                    thunderAngleActions.RemoveAt(i);
                    act.Abort();
                }
            }
        }

        public static void KillAllActionThunderFromLength()
        {
            List<ActionBase> lAct = LevelController.instance.actionManager.GetActionsOfTypeRecursive(typeof(ActionThunderLength));
            for (int i = 0; i < lAct.Count; i++)
            {
                lAct[i].Abort();
            }
        }
    }
}
