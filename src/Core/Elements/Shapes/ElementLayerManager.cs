/*
 * Assigns mesh layers by element type: ElementLength gets -5, ElementAngleBase -3,
 * ElementShapeTriBase 25, and anything else 0. ShowOnTop shifts the given elements half a unit
 * below their default, and RestoreDefaultLayers resets every element the graph manager returns.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementLayerManager
    {
        public float GetDefaultLayer(object _Type)
        {
            if (_Type is ElementLength)
                return -5.0f;
            else if (_Type is ElementAngleBase)
                return -3.0f;
            else if (_Type is ElementShapeTriBase)
                return 25.0f;
            return 0;
        }

        public void ShowOnTop(List<ElementBase> LElt)
        {
            for (int i = 0; i < LElt.Count; i++)
            {
                float _layer = GetDefaultLayer(LElt[i]);
                // The offset is taken from the type's default, not the current layer, so repeated
                // calls do not stack; an angle always ends at -3.5.
                _layer = _layer - 0.5f;
                LElt[i].m_SkinBase.SetEltMeshLayer(_layer);
            }
        }

        public void RestoreDefaultLayers()
        {
            List<ElementBase> LElt = LevelController.instance.elementGraphManager.GetFullElements(true);
            for (int i = 0; i < LElt.Count; i++)
            {
                float _layer = GetDefaultLayer(LElt[i]);
                LElt[i].m_SkinBase.SetEltMeshLayer(_layer);
            }
        }
    }
}
