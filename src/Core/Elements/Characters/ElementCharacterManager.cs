using System.Collections.Generic;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    /// <summary>
    /// Keeps the characters of the level: those on the board, drawn after the elements, and the
    /// HUD ones shown with the goals. Board characters go with the graph on Reset; Init, at the
    /// start of a level, clears both.
    /// </summary>
    public class ElementCharacterManager
    {
        private static ElementCharacterManager m_Instance;

        public static ElementCharacterManager Instance
        {
            get { return m_Instance ?? (m_Instance = new ElementCharacterManager()); }
        }

        // Debug switch for both draws.
        public static bool m_DrawEnabled = true;

        // In drawing order: the last one is drawn on top.
        private readonly List<ElementCharacterBase> m_LCharacter = new List<ElementCharacterBase>();
        private readonly List<ElementCharacterBase> m_LHUDCharacter = new List<ElementCharacterBase>();

        public void Init()
        {
            RemoveAll(m_LCharacter);
            RemoveAll(m_LHUDCharacter);
        }

        public void Reset()
        {
            RemoveAll(m_LCharacter);
        }

        private void RemoveAll(List<ElementCharacterBase> _LChar)
        {
            for (int i = 0; i < _LChar.Count; i++)
            {
                _LChar[i].OnRemove();
            }
            _LChar.Clear();
        }

        /// <summary>
        /// False when the character is null or already kept.
        /// </summary>
        public bool AddCharacter(ElementCharacterBase _Char)
        {
            if (_Char == null || m_LCharacter.Contains(_Char) || m_LHUDCharacter.Contains(_Char))
                return false;

            if (_Char.IsHUD())
                m_LHUDCharacter.Add(_Char);
            else
                m_LCharacter.Add(_Char);
            return true;
        }

        public void RemoveCharacter(ElementCharacterBase _Char)
        {
            if (_Char == null)
                return;
            if (m_LCharacter.Remove(_Char) | m_LHUDCharacter.Remove(_Char))
                _Char.OnRemove();
        }

        /// <summary>
        /// Moves the element's board character to the end of the list, so it is drawn last.
        /// </summary>
        public void ShowCharacterOnTop(ElementBase _Elt)
        {
            for (int i = 0; i < m_LCharacter.Count; i++)
            {
                if (m_LCharacter[i].GetEltBase() == _Elt)
                {
                    ElementCharacterBase character = m_LCharacter[i];
                    m_LCharacter.RemoveAt(i);
                    m_LCharacter.Add(character);
                    return;
                }
            }
        }

        public List<ElementCharacterBase> GetLHUDCharacter()
        {
            return m_LHUDCharacter;
        }

        public void Update()
        {
            // A board character sent to the HUD (InitHUD, when a level is won) joins the HUD ones.
            m_LHUDCharacter.AddRange(m_LCharacter.FindAll(c => c.IsHUD()));
            m_LCharacter.RemoveAll(c => c.IsHUD());
            // Copies, since a behaviour may add or remove characters while it runs.
            List<ElementCharacterBase> lChar = new List<ElementCharacterBase>(m_LCharacter);
            lChar.AddRange(m_LHUDCharacter);
            for (int i = 0; i < lChar.Count; i++)
            {
                lChar[i].Update();
            }
        }

        public void Draw()
        {
            if (!m_DrawEnabled)
                return;
            for (int i = 0; i < m_LCharacter.Count; i++)
            {
                m_LCharacter[i].Draw();
            }
        }

        public void DrawHUD()
        {
            if (!m_DrawEnabled)
                return;
            for (int i = 0; i < m_LHUDCharacter.Count; i++)
            {
                m_LHUDCharacter[i].Draw();
            }
        }
    }
}
