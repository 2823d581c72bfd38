/*
 * Selector menu that drives a SelectorManager through three states. Releasing it while closed adds
 * a Select All button and a radius value button, switches the level's input rules to Select mode
 * when a LevelController exists, and activates selection. Releasing it while selecting or selected
 * deactivates selection and empties the child list. Selection results arrive through the manager's
 * m_OnSelection event, which replaces the children with one ButtonElement per selected element.
 */
using TalreLin.Geometry.Core.Display;
using UnityEngine;

namespace TalreLin.Geometry.Display.Buttons
{
    public class ButtonSelector : ButtonMenu
    {
        private enum State
        {
            Closed,Selecting,Selected
        }
        private State m_State;

        readonly SelectorManager m_Selec;
        Button m_BtSelectAll;
        readonly ButtonValue<float> m_BtRayon;
        readonly Vector2 m_BtSize = new Vector2(150f, 25f);

        public ButtonSelector(SelectorManager _sel ,Vector2 _pos, Vector2 _size) : base("Selector", _pos, _size)
        {
            m_State = State.Closed;
            // Above nine children, the menu scrolls through the short list.
            m_MaxElement = 9;
            releaseTime = 0.25f;
            m_Selec = _sel;
            m_Selec.m_OnSelection += Refresh;
            m_BtRayon = new ButtonValue<float>(
                m_Selec.m_SelectDistance, "Rayon", Vector2.zero,
                m_BtSize,
                true,
                false);
            Orientation = ORIENTATION.VERTI;
            SetDragable(this, true, true);

            InputUp += () =>
             {
                 switch (m_State)
                 {
                     case State.Closed:
                         // A new Select All button is made on each opening, while the radius
                         // button is built once and re-added each time.
                         m_BtSelectAll = new Button("Select All", Vector2.zero, m_BtSize);
                         m_BtSelectAll.InputUp += SelectAllElements;
                         AddButton(m_BtSelectAll);
                         AddButton(m_BtRayon);

                        if (Core.Levels.LevelController.instance != null)
                        {
                            Core.Levels.LevelController.instance.inputRuleManager.SetFuncMode(Core.Input.InputRuleManager.Mode.Select);
                        }
                        m_Selec.m_IsActive = true;
                         m_State = State.Selecting;
                         break;
                     case State.Selecting:
                     case State.Selected:
                         m_Selec.m_IsActive = false;
                         m_LButton.Clear();
                         m_State = State.Closed;
                         break;
                 }
             };

            // Each update copies the radius value into the manager.
            onUpdate += () => {
                m_Selec.m_SelectDistance = m_BtRayon.GetValue();
            };
        }

        void CleanEltButtons()
        {
            for (int i = 0; i < m_LButton.Count; i++)
            {
                // Only buttons whose exact type is ButtonElement are removed, and i is stepped
                // back so the button that shifts into the removed slot is still checked.
                if(m_LButton[i].GetType() == typeof(ButtonElement))
                {
                    m_LButton.Remove(m_LButton[i]);
                    i--;
                }
            }
        }

        void Refresh()
        {
            // An empty selection leaves the state and the children unchanged.
            if (m_Selec.m_LEltSelected.Count > 0)
            {
                m_Selec.m_IsActive = false;
                m_State = State.Selected;
                m_LButton.Remove(m_BtSelectAll);
                CleanEltButtons();
                for (int i=0;i< m_Selec.m_LEltSelected.Count;i++) {
                    Core.Elements.ElementBase elt = m_Selec.m_LEltSelected[i];
                    AddButton(new ButtonElement(ref elt, Vector2.zero, Vector2.zero));
                }
            }
        }

        void SelectAllElements()
        {
            m_Selec.SelectAllElements();
            Refresh();
        }
    }
}
