/*
 * Builds and drives a developer panel for switching books and toggling drawing flags. Start
 * creates the buttons once and registers them in the ButtonManager layers DebugPanel and
 * HidePanel. The show methods enable those layers, disable Main and DebugConsole, and freeze the
 * scene through ScBase. OnHidePanel reverses this and resets the console flags. While the help
 * view is shown, OnGUI lists the debug console's registered commands.
 */
namespace TalreLin.Geometry.Debugging
{
    using TalreLin.Geometry.Core.Display;
    using TalreLin.Geometry.Core.Elements.Characters;
    using TalreLin.Geometry.Display;
    using TalreLin.Geometry.Display.Buttons;
    using TalreLin.Geometry.Menus;
    using TalreLin.Geometry.Skins;
    using TalreLin.Geometry.Utilities;
    using UnityEngine;
    using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

    public class DebugModePanel:MonoSingleton<DebugModePanel>
    {
        private ButtonValue<string> m_BtSetBookName;
        private Button m_BtSetBookValidate;
        private Button m_BtHidePanel;

        private Texture2D m_ValidateTex;
        private Texture2D m_CancelTex;

        /// <summary>
        /// Set only by OnShowHelpPanel and cleared by OnHidePanel; it gates the command list in
        /// OnGUI.
        /// </summary>
        private bool m_ShowCommands = false;

        void Start()
        {
            m_ValidateTex = Resources.Load("Std/Tex/Button/tick") as Texture2D;
            m_CancelTex = Resources.Load("Std/Tex/Button/cross") as Texture2D;

            // Without a current book, the name field starts empty.
            string bookName = "";
            if (Core.Levels.LevelManager.Instance.currentBook != null)
            {
                bookName = Core.Levels.LevelManager.Instance.currentBook.name;
            }
            //Debug Button.
            //ButtonValue
            m_BtSetBookName = new ButtonValue<string>(bookName, "bookName", new Vector2(0.1f, 0.2f), new Vector2(200, 50), true, false);
            // This field and the validate button share the anchor (0.1, 0.2). Their PixelInsets of
            // 100 and 225 set them apart horizontally.
            m_BtSetBookName.PixelInset = new Vector2(100, 25);

            //Static button example.
            m_BtSetBookValidate = new Button("bookValidate", new Vector2(0.1f, 0.2f), new Vector2(50, 50), m_ValidateTex, m_ValidateTex);
            m_BtSetBookValidate.InputDown += OnValidateBookName;
            m_BtSetBookValidate.PixelInset = new Vector2(225, 25);

            //Example menu button.
            ButtonMenu lBtGroupMenu = new ButtonMenu("Draw", new Vector2(0.1f, 0.1f), new Vector2(150, 40));

            // Registered in the DebugPanel layer, so the menu shows and hides with the panel. On
            // release, each of its four sub-buttons either flips one static drawing flag or calls
            // ShapeManager.DebugDrawMesh.
            ButtonManager.Instance.AddButton(lBtGroupMenu, "DebugPanel");
            Button lBt;
            lBt = new Button("TogglePnt", Vector2.zero, Vector2.zero);
            lBt.InputUp += () => { SkinPntBase.m_ShowPnt = !SkinPntBase.m_ShowPnt; };
            lBtGroupMenu.AddButton(lBt);
            lBt = new Button("ToggleHead", Vector2.zero, Vector2.zero);
            lBt.InputUp += () => { ElementCharacterManager.m_DrawEnabled = !ElementCharacterManager.m_DrawEnabled; };
            lBtGroupMenu.AddButton(lBt);

            lBt = new Button("ToggleBackGd", Vector2.zero, Vector2.zero);
            lBt.InputUp += () => { SkinBackGroundBase.m_DrawBackGround = !SkinBackGroundBase.m_DrawBackGround; };
            lBtGroupMenu.AddButton(lBt);

            lBt = new Button("ToggleMesh", Vector2.zero, Vector2.zero);
            lBt.InputUp += ShapeManager.DebugDrawMesh;
            lBtGroupMenu.AddButton(lBt);

            //Hide panel button.
            m_BtHidePanel = new Button("hidePanel", new Vector2(0, 1), new Vector2(50, 50), m_CancelTex, m_CancelTex);
            m_BtHidePanel.InputDown += OnHidePanel;
            m_BtHidePanel.PixelInset = new Vector2(25, -25);


            ButtonManager.Instance.AddButton(m_BtSetBookName, "DebugPanel");
            ButtonManager.Instance.AddButton(m_BtSetBookValidate, "DebugPanel");
            ButtonManager.Instance.AddButton(m_BtHidePanel,"HidePanel");
        }

        void Update()
        {

        }

        void OnGUI()
        {
            if (m_ShowCommands)
            {
                FontManager.Instance.GUILabel(GUIUtility.AdaptToScreenR(new Rect(GUIUtility.RefScreen.x / 2 - 200, 50, 400, 50)), "Command list", 2,TextAnchor.MiddleCenter);
                int lCnt = 0;
                // Rows are 30 reference-screen units apart starting at 120, then adapted to the
                // real screen; the third command lands at 180.
                foreach(var lCode in MonoSingleton<DebugConsoleManager>.Instance.m_DConsoleCodeCallback.Values)
                {
                    FontManager.Instance.GUILabel(GUIUtility.AdaptToScreenR(new Rect(150, 120 + lCnt * 30, 1000, 30)), lCode.Name + " : " + lCode.Info, 1, TextAnchor.MiddleLeft);
                    ++lCnt;
                }
            }
        }

        void OnValidateBookName()
        {
            string lBookName = this.m_BtSetBookName.GetValue();
            // An unknown name yields no book and is ignored without feedback. A found book is
            // handed to SetBookAndLoadChapters.
            Core.Levels.Book lBook = Core.Levels.BookBank.Instance.GetBook(lBookName);
            if (lBook != null)
            {
                Core.Levels.LevelManager.Instance.SetBookAndLoadChapters(lBook);
                Debug.Log("book changed successfully!");
            }
        }

        public void OnShowHelpPanel()
        {
            // Shows only the hide button and the command list, not the DebugPanel buttons, while
            // the scene is frozen.
            ButtonManager.Instance.SetLayerEnabled("HidePanel", true);
            ButtonManager.Instance.SetLayerEnabled("Main", false);
            ButtonManager.Instance.SetLayerEnabled("DebugConsole", false);
            m_ShowCommands = true;
            ScBase.m_ScBaseInst.m_IsFrozen = true;
        }

        public void OnShowPanel()
        {
            ButtonManager.Instance.SetLayerEnabled("HidePanel", true);
            ButtonManager.Instance.SetLayerEnabled("DebugPanel", true);
            ButtonManager.Instance.SetLayerEnabled("Main", false);
            ButtonManager.Instance.SetLayerEnabled("DebugConsole", false);
            ScBase.m_ScBaseInst.m_IsFrozen = true;
        }

        public void OnHidePanel()
        {
            // Undoes either show method: Main comes back, and the console manager's flags are
            // reset before the scene is unfrozen.
            ButtonManager.Instance.SetLayerEnabled("HidePanel", false);
            ButtonManager.Instance.SetLayerEnabled("DebugPanel", false);
            ButtonManager.Instance.SetLayerEnabled("Main", true);
            m_ShowCommands = false;
            MonoSingleton<DebugConsoleManager>.Instance.ResetFlags();
            ScBase.m_ScBaseInst.m_IsFrozen = false;
        }
    }
}
