/*
 * Runs a circular picking tool that, while active, selects elements near the pointer and turns off
 * the level's rule manager. When inactive, Update switches the rule manager back on and returns.
 * When active, it follows the pointer's real position, and on a button press it replaces the
 * selection with the snap manager's elements inside the pick radius and raises m_OnSelection. Draw
 * outlines that radius on screen, and SelectAllElements fills the selection with every graph
 * element.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Display
{
    public class SelectorManager
    {
        public delegate void Func();

        public event Func m_OnSelection;
        public List<ElementBase> m_LEltSelected;
        private readonly LevelController levelController;

        private readonly SnapManager snapManager;
        /// <summary>
        /// Pick radius. Update divides it by GUIUtility.zoomFactor before the snap query, so at
        /// zoom 2 a radius of 50 searches within 25.
        /// </summary>
        public float m_SelectDistance = 50.0f;

        public bool m_IsActive = false;
        public Vector2 m_Pos = Vector2.zero;
        public Color m_Color = Color.cyan;

        public SelectorManager(LevelController _inst)
        {
            m_LEltSelected = new List<ElementBase>();
            levelController = _inst;
            snapManager = _inst.snapManager;
        }

        public void Update()
        {
            // The rule manager is active exactly when the selector is not, and Update restores
            // that on every call.
            if (!m_IsActive)
            {
                if (!levelController.ruleManager.isActive)
                    levelController.ruleManager.isActive = true;
                return;
            }
            else
            {
                if (levelController.ruleManager.isActive)
                    levelController.ruleManager.isActive = false;
            }

            m_Pos = levelController.mouseManager.m_CurrentEvt.m_RealPos;
            if (MouseFinger.TestButtonDown(ScreenManager.ScreenStandard))
            {
                // Each press replaces the selection rather than adding to it.
                m_LEltSelected.Clear();
                m_LEltSelected = snapManager.GetSnapLEltAllType(m_Pos, m_SelectDistance * 1f / GUIUtility.zoomFactor, SnapManager.AcceptSnap.All);

                // Subscribers run after the new selection is stored, so they can read
                // m_LEltSelected.
                if (m_OnSelection != null)
                    m_OnSelection();
            }
        }

        public void Draw()
        {
            if (!m_IsActive)
                return;

            // Only the x component of the adapted vector is used as the circle's radius.
            GUIDraw.DrawCircle(GUIUtility.AdaptRealToScreen(m_Pos),
                GUIUtility.AdaptToScreen(new Vector2(m_SelectDistance, m_SelectDistance)).x,
                3, m_Color
                );
        }

        /// <summary>
        /// Lists each cargo element followed by its existing sub elements, and does not raise
        /// m_OnSelection.
        /// </summary>
        public void SelectAllElements()
        {
            List<ElementBase> allElements = new List<ElementBase>();
            for (int i = 0; i < levelController.elementGraphManager.GetEltCount(); i++)
            {
                if (levelController.elementGraphManager.GetElt(i).GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    allElements.Add(levelController.elementGraphManager.GetElt(i));
                    allElements.AddRange(((ElementCargoBase)levelController.elementGraphManager.GetElt(i)).GetLExistingSubElt());
                }
                else
                {
                    allElements.Add(levelController.elementGraphManager.GetElt(i));
                }
            }
            m_LEltSelected = allElements;
        }
    }
}
