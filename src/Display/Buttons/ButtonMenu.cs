/*
 * Drop-down button that owns a list of child buttons, and shows, updates and draws them only while
 * it is open, laying them out in a row or column next to itself. Adding a child re-parents it
 * through SetRoot, takes it out of the ButtonManager singleton and reruns the layout. Child menus
 * get the opposite orientation, so nested menus alternate between rows and columns. Opening one
 * submenu closes any open sibling submenu under the same parent menu. When the child count exceeds
 * m_MaxElement, a short list framed by two scroll buttons replaces the full list for updating and
 * drawing, and the scroll buttons rotate the full list one step at a time.
 */
using TalreLin.Geometry;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Display.Buttons
{
    public class ButtonMenu : Button
    {
        /*------------------------HERITAGE-----------------------*/
        protected bool m_IsOpen = false;
        /*------------------------Members------------------------*/
        public List<Button> m_LButton;
        private ORIENTATION m_Orientation;
        public Button m_BtUp;
        public Button m_BtDown;
        /// <summary>
        /// Scroll offset, counting how many times DecalList has rotated the full list forward;
        /// ClickBtMenu resets it to 0, and it ranges from 0 to Count - m_MaxElement.
        /// </summary>
        public int m_Index; 
        /// <summary>
        /// When false, ComputePos_LL leaves child positions untouched and DrawBtMenu draws no
        /// background box.
        /// </summary>
        public bool m_ForcePos = true;
        private Vector2 m_InterBt = Vector2.zero;

        /// <summary>
        /// Threshold above which the scrolled short list is used, so at most this many real buttons
        /// are shown at once.
        /// </summary>
        public int m_MaxElement = 500;

        public bool m_DrawBox = true;
        /// <summary>
        /// Screen rect of the last drawn background box, the union of the first and last shown
        /// child rects.
        /// </summary>
        public Rect m_RctBox = new Rect(0,0,0,0);

        /// <summary>
        /// Holds the up button, then the first m_MaxElement buttons of the full list, then the down
        /// button; only ComputeShorList rebuilds it.
        /// </summary>
        public List<Button> m_LShortButton;

        /*-------------------------Enums-------------------------*/
        /// <summary>
        /// Orientation du menu
        /// </summary>
        public enum ORIENTATION
        {
            HORI,
            VERTI
        }
        /*------------------------Properties------------------------*/
        public ORIENTATION Orientation
        {

            get { return m_Orientation; }
            // Setting the orientation lays out the children again at once; ComputePos_LL uses this
            // setter on child menus, which makes the layout recurse down through nested menus.
            set { m_Orientation = value; ComputeBtPos(); }
        }
        public Vector2 InterBt
        {
            get { return m_InterBt; }
            // Gap added to the button size for each layout step in ComputePos_LL; setting it also
            // lays out the children again.
            set { m_InterBt = value; ComputeBtPos(); }
        }

        /*-------------------------Methods-------------------------*/
        #region MONOBEHAVIOUR;
        public ButtonMenu()
        {
        }
        #endregion

        #region PUBLIC BOOL METHODS

        /// <summary>
        /// Constructor with selection architecture
        /// </summary>
        /// <param name="_pos">position in percentage of the screen</param>
        /// <param name="_size">size in pixel</param>
        /// <param name="_buttons">list of button</param>
        public ButtonMenu(string _name, Vector2 _pos, Vector2 _size, params Button[] _buttons) : base(_name, _pos, _size)
        {
            // Releasing the menu button toggles it open or closed, and each update is forwarded to
            // the open children.
            InputUp += ClickBtMenu;
            onUpdate += UpdateOnMenu;
            m_LButton = new List<Button>();
            m_LShortButton = new List<Button>();
            for(int i = 0; i < _buttons.Length; i++)
            {
                AddButton(_buttons[i]);
            }            
            Init();
        }

        public ButtonMenu(string _name, Vector2 _pos, Vector2 _size, List<Button> _buttons) : base(_name, _pos, _size)
        {
            InputUp += ClickBtMenu;
            onUpdate += UpdateOnMenu;
            m_LButton = new List<Button>();
            m_LShortButton = new List<Button>();
            for (int i = 0; i < _buttons.Count; i++)
            {
                AddButton(_buttons[i]);
            }
            Init();
        }

        /// <summary>
        /// Creates the two scroll buttons with zero position and size; ComputeShorList places them.
        /// Both the held-input and release events shift the list by one step, with release time and
        /// input interval set to 0.15.
        /// </summary>
        private void Init()
        {
            m_BtUp = new Button("<< ...", Vector2.zero, Vector2.zero);
            m_BtDown = new Button("... >>", Vector2.zero, Vector2.zero);
            m_BtUp.releaseTime = m_BtDown.releaseTime = 0.15f;
            m_BtUp.inputInterval = m_BtDown.inputInterval = 0.15f;
            m_BtUp.InputUp += () => { DecalList(-1); };
            m_BtUp.Input += () => { DecalList(-1); };
            
            m_BtDown.InputUp += () => { DecalList(+1); };
            m_BtDown.Input += () => { DecalList(+1); };
        }

        /// <summary>
        /// Applique le layer au bouton et à ses sous-boutons
        /// </summary>
        /// <param name="_layer"></param>
        protected override void SetLayer(string _layer)
        {
            base.SetLayer(_layer);
            for (int i = 0; i < m_LButton.Count; i++)
            {
                // Null entries are skipped.
                if (m_LButton[i] != null)
                {
                    m_LButton[i].Layer = _layer;
                }
            }
        }

        /// <summary>
        /// Retourne vrai si la position touche le bouton ou un de ses sous-boutons quand le menu est ouvert
        /// </summary>
        /// <param name="_pos"></param>
        /// <returns></returns>
        public override bool Pok(Vector2 _pos)
        {
            // The menu's own area is tested first; children count only while the menu is open,
            // since closed children are neither drawn nor updated.
            if (base.Pok(_pos))
            {
                return true;
            }
            if (m_IsOpen && m_LButton != null)
            {
                for (int i = 0; i < m_LButton.Count; i++)
                {
                    if (m_LButton[i].Pok(_pos))
                        return true;
                }
            }
            return false;
        }

        public bool GetIsOpen() { return m_IsOpen; }
        /// <summary>
        /// Methode utilisé pour l'evement de dépliement du bouton
        /// </summary>
        public void ClickBtMenu()
        {
            // Every toggle resets the scroll offset; children become visible and ungreyed on open,
            // and hidden and greyed on close.
            m_IsOpen = !m_IsOpen;
            m_Index = 0;

            for (int i = 0; i < m_LButton.Count; i++)
            {
                m_LButton[i].IsVisible = m_IsOpen;
                m_LButton[i].IsGreyed = !m_IsOpen;
            }
            // Accordion rule: opening a submenu closes any sibling menu that is open under the
            // same parent menu. Calling ClickBtMenu on an open sibling toggles it shut, so that
            // call does not reach this branch again.
            if (m_IsOpen && Root != null && (Root.GetType().IsSubclassOf(typeof(ButtonMenu) ) || Root is ButtonMenu))
            {
                ButtonMenu l_BtRoot = (ButtonMenu)Root;
                for (int i = 0; i < l_BtRoot.m_LButton.Count; i++)
                {
                    if (l_BtRoot.m_LButton[i] != this)
                    {
                        if ((l_BtRoot.m_LButton[i] is ButtonMenu || l_BtRoot.m_LButton[i].GetType().IsSubclassOf(typeof(ButtonMenu))))
                        {
                            if (((ButtonMenu)l_BtRoot.m_LButton[i]).m_IsOpen)
                            {
                                ((ButtonMenu)l_BtRoot.m_LButton[i]).ClickBtMenu();
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Retourn vrai si le bouton _bt appartient à ce menu
        /// </summary>
        /// <param name="_bt"></param>
        /// <returns></returns>
        public bool ContainsButton(Button _bt)
        {
            return m_LButton.Contains(_bt);
        }

        /// <summary>
        /// Find sub button attend un string en paramètre name du button recherché
        /// </summary>
        /// <param name="_BtName"></param>
        /// <returns></returns>
        public Button FindButton(string _BtName)
        {
            foreach (Button l_bt in m_LButton)
            {
                if (l_bt.name == _BtName)
                    return l_bt;
            }
            return null;
        }

        /// <summary>
        /// Find sub button attend un string en paramètre name du button recherché
        /// </summary>
        /// <param name="_BtName"></param>
        /// <returns></returns>
        public Button FindButtonRecursive(string _BtName)
        {
            // Searches depth-first in list order, checking each child's own name before its
            // subtree, so the first match found wins.
            foreach (Button l_bt in m_LButton)
            {
                if (l_bt.name == _BtName)
                    return l_bt;
                if (l_bt as ButtonMenu != null)
                {
                    Button l_returnBt;
                    if ((l_returnBt = (l_bt as ButtonMenu).FindButtonRecursive(_BtName)) != null)
                        return l_returnBt;
                }
            }
            return null;
        }

        /// <summary>
        /// Ajoute un bouton
        /// </summary>
        /// <param name="_bt"></param>
        public virtual void AddButton(Button _bt)
        {
            // Null and duplicate buttons are ignored, so adding the same button twice keeps a
            // single entry.
            if (_bt != null && m_LButton != null && m_LButton.Contains(_bt) == false)
            {
                m_LButton.Add(_bt);
                _bt.SetRoot(this);
                // The menu updates and draws its children itself in UpdateOnMenu and DrawBtMenu.
                MonoSingleton<ButtonManager>.Instance.RemoveButton(_bt);
                ComputeBtPos();
                // The full layout runs first, then the short list is rebuilt and laid out over it,
                // so the first m_MaxElement buttons end up shifted one slot to make room for the
                // up button.
                if (m_LButton.Count > m_MaxElement) { ComputeShorList(); }
            }
        }

        /// <summary>
        /// Example with m_MaxElement 9 and 12 buttons: the short list holds the up button, buttons
        /// 0 to 8 and the down button, eleven entries in all.
        /// </summary>
        public void ComputeShorList()
        {
            m_LShortButton.Clear();
            m_LShortButton.Add(m_BtUp);
            for (int i = 0; i < m_LButton.Count && i < m_MaxElement; i++)
            {
                m_LShortButton.Add(m_LButton[i]);
            }
            m_LShortButton.Add(m_BtDown);
            ComputePos_LL(ref m_LShortButton);
        }

        /// <summary>
        /// Retire le bouton _bt de la liste
        /// </summary>
        /// <param name="_bt"></param>
        public virtual void RemoveButton(Button _bt)
        {
            // Buttons that are not in the list are ignored; otherwise the child's root is cleared
            // before removal and the remaining children are laid out again.
            if (_bt != null && m_LButton != null && m_LButton.Contains(_bt) == true)
            {
                _bt.SetRoot(null);
                m_LButton.Remove(_bt);
                ComputeBtPos();
            }
        }

        /// <summary>
        /// Update des boutons.
        /// </summary>
        private void UpdateOnMenu()
        {
            if (m_IsOpen != true) { return; }
            // Uses the same threshold as DrawBtMenu: at or below m_MaxElement every child is
            // updated, and above it only the short list, scroll buttons included.
            if (m_LButton.Count <= m_MaxElement)
            {
                for (int i = 0; i < m_LButton.Count; i++)
                {
                    m_LButton[i].Update();
                }
            }
            else
            {
                for (int i = 0; i < m_LShortButton.Count; i++)
                {
                    m_LShortButton[i].Update();
                }
            }
        }

        /// <summary>
        /// Affichage des boutons du menu
        /// </summary>
        protected void DrawBtMenu()
        {        
            if (m_IsOpen == true)
            {
                if (m_LButton.Count <= m_MaxElement)
                {
                    if (m_LButton.Count > 0 && m_ForcePos && m_DrawBox == true)
                    {
                        // The box spans from the first child's screen rect to the last child's.
                        m_RctBox = GeometryUtility.Union(m_LButton[0].guiRect.ScreenRect, m_LButton[m_LButton.Count - 1].guiRect.ScreenRect);
                        GUI.Box(m_RctBox, "");
                    }
                    for (int i = 0; i < m_LButton.Count; i++)
                    {
                        m_LButton[i].Draw();
                    }
                }
                else
                {
                    // Indexes 1 and Count - 2 skip the scroll buttons at both ends, so the box
                    // frames only the real buttons shown; Count > 2 means at least one of them is
                    // present.
                    if (m_LShortButton.Count > 2 && m_ForcePos && m_DrawBox == true)
                    {
                        m_RctBox = GeometryUtility.Union(m_LShortButton[1].guiRect.ScreenRect, m_LShortButton[m_LShortButton.Count-2].guiRect.ScreenRect);
                        GUI.Box(m_RctBox, "");
                    }
                    for (int i = 0; i < m_LShortButton.Count; i++)
                    {
                        m_LShortButton[i].Draw();
                    }

                }
            }
        }

        /// <summary>
        /// destroy the button and the parent button list when used
        /// </summary>
        public override void DestroyBt()
        {
            // Detaches this menu from a parent menu's list before destroying its own children.
            if(Root is ButtonMenu)
            {
                (Root as ButtonMenu).m_LButton.Remove(this);
            }
            
            DestroyButtonList();
        }

        public void DestroyButtonList()
        {
            // Runs backwards because a child menu's DestroyBt removes itself from this list
            // through its Root, which would shift later indexes in a forward loop.
            for (int i = m_LButton.Count - 1; i >= 0; i--)
            {
                m_LButton[i].DestroyBt();
            }
            m_LButton.Clear();
        }

        
        public override void Draw()
        {
            // The menu button is drawn before its children, so the children paint over it.
            base.Draw();
            DrawBtMenu();
        }
        #endregion

        #region PRIVATE NO RETURN METHODS
        /// <summary>
        /// Every child gets this menu's size and anchor position, and only the pixel inset differs:
        /// slot i sits (i + 1) steps away from the menu. Example: with HORI, Size.x 100, InterBt.x
        /// 5 and inset x 0, slots 0 and 1 land at inset x 105 and 210.
        /// </summary>
        private void ComputePos_LL(ref List<Button> _lBt)
        {
            if (m_ForcePos == false)
            {
                return;
            }

            switch (m_Orientation)
            {
                case ORIENTATION.HORI:
                    for (int i = 0; i < _lBt.Count; i++)
                    {
                        // Child menus inherit the gap and take the opposite orientation; both
                        // setters lay out their own children again.
                        if (_lBt[i] is ButtonMenu || _lBt[i].GetType().IsSubclassOf(typeof(ButtonMenu)))
                        {
                            (_lBt[i] as ButtonMenu).InterBt = this.InterBt;
                            (_lBt[i] as ButtonMenu).Orientation = ORIENTATION.VERTI;
                        }
                        _lBt[i].Size = this.Size;
                        _lBt[i].Position = this.Position;
                        _lBt[i].PixelInset = new Vector2(this.PixelInset.x + (Size.x + this.InterBt.x) * (i + 1), this.PixelInset.y);
                    }
                    break;
                case ORIENTATION.VERTI:
                    for (int i = 0; i < _lBt.Count; i++)
                    {
                        if (_lBt[i] is ButtonMenu || _lBt[i].GetType().IsSubclassOf(typeof(ButtonMenu)))
                        {
                            (_lBt[i] as ButtonMenu).InterBt = this.InterBt;
                            (_lBt[i] as ButtonMenu).Orientation = ORIENTATION.HORI;
                        }

                        _lBt[i].Size = this.Size;
                        _lBt[i].Position = this.Position;
                        _lBt[i].PixelInset = new Vector2(this.PixelInset.x, this.PixelInset.y + (Size.y + this.InterBt.y) * (i + 1));
                        
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        public virtual void ComputeBtPos()
        {
            ComputePos_LL(ref m_LButton);
        }
        /// <summary>
        /// Lays out the children again so they follow this menu.
        /// </summary>
        public override void PSSChanged()
        {
            ComputeBtPos();
        }
        /// <summary>
        /// Hiding an open menu closes it, which also hides and greys its children.
        /// </summary>
        public override void OnVisibleStateChange()
        {
            if(IsVisible == false && m_IsOpen == true)
            {
                ClickBtMenu();
            }
        }

        /// <summary>
        /// Searches direct children only and returns the first name match, the same result as
        /// FindButton.
        /// </summary>
        public Button GetButton(string _name) 
        {
            for (int i = 0; i < m_LButton.Count; i++)
            {
                if (m_LButton[i].name == _name)
                    return m_LButton[i];
            }
            return null;
        }

        /// <summary>
        /// Rotates the full list by one: a positive step moves the first button to the end, and a
        /// negative step moves the last button to the front, within 0 to Count - m_MaxElement
        /// rotations. Example: 12 buttons with m_MaxElement 9 allow m_Index from 0 to 3.
        /// </summary>
        public void DecalList(int _v)
        {
            List<Button> l_tempList = new List<Button>();
            for(int i = 0; i < m_LButton.Count; i++) { l_tempList.Add(m_LButton[i]); }
            Button l_temp = null;
            if(_v > 0 && m_Index < m_LButton.Count - m_MaxElement)
            {
                l_temp = l_tempList[0];
                l_tempList.Remove(l_temp); l_tempList.Add(l_temp);
                m_Index++;
            }
            else if(_v < 0 && m_Index > 0)
            {
                l_temp = l_tempList[l_tempList.Count - 1];
                l_tempList.Remove(l_temp); l_tempList.Insert(0, l_temp);
                m_Index--;
            }
            // Re-adding every button rebuilds the layout and, once the count passes m_MaxElement
            // again, rebuilds the short list from the rotated order.
            m_LButton.Clear();
            for (int i = 0; i < l_tempList.Count; i++)
            {
                AddButton(l_tempList[i]);
            }
        }
    }
}
