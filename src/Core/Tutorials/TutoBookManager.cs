/*
 * Shows a book button that toggles a full-screen tutorial image. Init finds or creates the button
 * and registers it with ButtonManager. The button's release handler flips the open flag, queues an
 * open or close sound on the level's action manager and swaps the button texture. Draw runs during
 * GUI rendering and paints the tutorial image while the flag is set. SetBookState sets that flag
 * directly.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
    public class TutoBookManager
    {
        readonly private Texture2D m_BookOpen = (Texture2D)Resources.Load("Images/BookOpen");
        readonly private Texture2D m_BookClose = (Texture2D)Resources.Load("Images/BookClose");
        readonly private Texture2D m_TutoBk = (Texture2D)Resources.Load("Images/TutoBk");
        private bool m_BookIsOpen;
        private Button m_BookButton;

        public void Init()
        {
            m_BookIsOpen = false;
            // A button already registered under this name is reused as is. The method returns
            // before any texture or handler is set, so within this code only the creating call
            // wires the toggle.
            if (ButtonManager.Instance.GetButton("BookButton") != null)
            {
                m_BookButton = ButtonManager.Instance.GetButton("BookButton");
                return;
            }

            m_BookButton = new Button("BookButton", new Vector2(0.9f, 0.2f), new Vector2(80, 80));
            //Change the book varying m_book;
            m_BookButton.texture = m_BookIsOpen ? m_BookOpen : m_BookClose;
            m_BookButton.InputUp += () => {
                m_BookIsOpen = !m_BookIsOpen;
                // The sound path is built after the flip: opening plays OpenBk and closing plays
                // CloseBk.
                ActionPlaySound lPlaySound = new ActionPlaySound("Sounds/" + (m_BookIsOpen ? "OpenBk" : "CloseBk"));
                LevelController.instance.actionManager.Add(lPlaySound);

                //Change the book varying m_book;
                m_BookButton.texture = m_BookIsOpen ? m_BookOpen : m_BookClose;
            };

            ButtonManager.Instance.AddButton(m_BookButton);
        }

        public void Update()
        {
        }

        public void SetBookState(bool _value)
        {
            m_BookIsOpen = _value;
        }

        public void Draw()
        {
            if(m_BookIsOpen)
            {
                GUI.DrawTexture(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard), m_TutoBk);
            }
        }
    }
}
