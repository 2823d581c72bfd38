/*
 * Debug scene with several separate tools. It lets you browse the files under persistentDataPath
 * and delete a selected file or folder. It also browses the project's Resources folder, and shows
 * generic ButtonValue widgets in a draggable vertical menu next to a slider-driven value button.
 * Each frame it updates and draws an ActionManager, the mouse controller, a green reference rect
 * and a coin. Buttons at the top jump to the Init or Intro scenes.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression.Legacy;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Actions;
using UnityEngine;
using System.IO;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Menus
{
    public class ScTest : MonoBehaviour
    {
        DirectoryInfo Di;
        string m_Path = "";
        [UnityEngine.Serialization.FormerlySerializedAs("m_ChapStat")]
        public LegacyChapterStatus LegacyChapterStatus;

        ButtonValue<int> m_intBT;
        ButtonValue<string> m_SzBT;
        ButtonValue<bool> m_BoolBT;
        ButtonValue<float> m_floatBT;
        ButtonValue<GUIUtility.ResizeType> m_EnumBT;
        ButtonValue<Level> m_LevelPtoBT;
        ButtonMenu BTC;

        ButtonSlideValue<int> m_btSlide;
        ButtonValue<int> m_intBT2;

        DirectoryInfo m_DiResources;

        RealRect m_RctR;

        public ActionManager m_ActM;

        public SkinLineBase.Coin m_C;
        void Awake()
        {
            // Di is the folder currently listed by the file browser, and it starts at the app's
            // persistent data folder.
            Di = new DirectoryInfo(Application.persistentDataPath);

            // This browser starts at Assets/Resources under the application data path.
            m_DiResources = new DirectoryInfo(Application.dataPath + "/Resources/");
            m_RctR = new RealRect(new Rect(724, 468, 50, 50));

            m_C = new SkinLineBase.Coin(new Vector2(200, 400), false);

            m_ActM = new ActionManager();
        }

        void Start()
        {
            m_intBT = new ButtonValue<int>(1, "BtInt");
            m_floatBT = new ButtonValue<float>(2.34f, "BtFloat");
            m_BoolBT = new ButtonValue<bool>(true, "BtBool");
            m_SzBT = new ButtonValue<string>("coucou", "BtSz");
            m_EnumBT = new ButtonValue<GUIUtility.ResizeType>(GUIUtility.ResizeType.None, "Enum");
            m_LevelPtoBT = new ButtonValue<Level>(new Level(), "BtPto");

            BTC = new ButtonMenu("BTC", new Vector2(0.3f, 0.5f), new Vector2(150, 50));
            BTC.AddButton(m_intBT);
            BTC.AddButton(m_BoolBT);
            BTC.AddButton(m_floatBT);
            BTC.AddButton(m_SzBT);
            BTC.AddButton(m_EnumBT);
            BTC.AddButton(m_LevelPtoBT);
            BTC.Orientation = ButtonMenu.ORIENTATION.VERTI;
            MonoSingleton<ButtonManager>.Instance.AddButton(BTC);

            m_intBT2 = new ButtonValue<int>(1, "BtInt2");
            // This value button is read-only. It is shown through the slide control below and gets
            // one texture for each integer from 0 to 4, named Fun0 to Fun4.
            m_intBT2.m_WriteEnabled = false;

            for (int i = 0; i < 5; ++i)
            { m_intBT2.AddTex(i, (Texture2D)(Resources.Load("Std/Tex/Dialog/Fun" + i))); }

            m_btSlide = new ButtonSlideValue<int>(m_intBT2, 2, 0, 4, 300, "truc", new Vector2(0.6f, 0.5f), new Vector2(80, 80));
            MonoSingleton<ButtonManager>.Instance.AddButton(m_btSlide);

            // Makes the whole value menu draggable.
            Button.SetDragable(BTC, true, true);

            List<string> titi = new List<string>();
            // The list is passed by reference type, so the item added inside is visible here and
            // the log prints 1.
            AddToToto(titi);
            Debug.Log(titi.Count);


        }

        void AddToToto(List<string> _titi)
        {
            _titi.Add("Yo");
        }

        // Update is called once per frame
        void Update()
        {
            m_ActM.Update();
        }

        void OnGUI()
        {

            GUI.Label(new Rect(10, 120, 300, 40), Di.FullName);
            GUI.Label(new Rect(10, 160, 300, 40), Di.Name);
            GUI.Label(new Rect(10, 200, 300, 40), m_Path);
            GUI.Label(new Rect(10, 240, 300, 40), "Zoom : " + GUIUtility.zoomFactor.ToString());
            GUI.Label(new Rect(10, 280, 300, 40), "ZoomPos : " + GUIUtility.zoomPosition.ToString());
            GUI.Label(new Rect(10, 320, 300, 40), "f");

            GUI.Button(new Rect(0, 0, 100, 100), "");
            GUI.Button(new Rect(100, 0, 100, 100), "");
            // Moves the browser to the parent of the listed folder.
            if (GUI.Button(new Rect(200, 0, 100, 100), "Up"))
            { Di = Di.Parent; }
            // A file is deleted directly. For a folder, the listing first moves to its parent, so
            // the next listing does not enumerate the removed directory.
            if (GUI.Button(new Rect(300, 0, 100, 100), "Del"))
            { if (File.Exists(m_Path)) { File.Delete(m_Path); } else if (Directory.Exists(m_Path)) { Di = Di.Parent; FileUtility.DestroyDirectory(m_Path); } }

            if (GUI.Button(new Rect(400, 0, 100, 100), "ScInit"))
            { Application.LoadLevel("Init"); }
            if (GUI.Button(new Rect(500, 0, 100, 100), "ScIntro"))
            { Application.LoadLevel("Intro"); }

            // The current folder is re-read on every GUI pass.
            var DirectoryList = Di.GetDirectories().ToList();
            var FileList = Di.GetFiles().ToList();

            // Folders fill the column at x = 100 and files the column at x = 200. Rows are 40
            // units apart from y = 150, so entry i = 2 sits at y = 230.
            for (int i = 0; i < DirectoryList.Count; ++i)
            {
                if (GUI.Button(new Rect(100, 150 + i * 40, 100, 40), DirectoryList[i].Name))
                {
                    Di = DirectoryList[i];
                    m_Path = Di.FullName;
                    // Returns right after the folder changes, so the rest of this pass does not
                    // use the lists read from the old folder. The resources browser and the other
                    // drawing are also skipped for that frame.
                    return;
                }
            }

            for (int i = 0; i < FileList.Count; ++i)
            {
                if (GUI.Button(new Rect(200, 150 + i * 40, 100, 40), FileList[i].Name))
                {
                    m_Path = FileList[i].FullName;
                    return;
                }
            }

            #region Ressources
            // Passed by ref so that navigation inside ParseResources updates m_DiResources for
            // later frames.
            ParseResources(ref m_DiResources);
            #endregion

            MouseController.Instance.Draw();
            GUIUtility.GUIDrawRect(m_RctR.ScreenRect, Color.green);
            m_C.Draw();

            m_ActM.OnGUI();
        }

        public void ParseResources(ref DirectoryInfo _DiRes)
        {

            // The listing is read before the buttons are handled, so a navigation click takes
            // effect on the next GUI pass.
            var DirectoryList = _DiRes.GetDirectories().ToList();
            var FileList = _DiRes.GetFiles().ToList();

            if (GUI.Button(new Rect(350, 110, 50, 40), "BACK"))
            {
                // BACK stops at the filesystem root, where Parent is null.
                if (_DiRes.Parent != null)
                { _DiRes = _DiRes.Parent; }
            }

            // Res jumps back to the Resources folder from anywhere.
            if (GUI.Button(new Rect(400, 110, 50, 40), "Res"))
            { _DiRes = new DirectoryInfo(Application.dataPath + "/Resources/"); }

            for (int i = 0; i < DirectoryList.Count; ++i)
            {
                if (GUI.Button(new Rect(350, 150 + i * 40, 100, 40), DirectoryList[i].Name))
                {
                    _DiRes = DirectoryList[i];
                }
            }

            for (int i = 0; i < FileList.Count; ++i)
            {
                // Files are only listed here, and clicking one does nothing.
                GUI.Button(new Rect(450, 150 + i * 40, 100, 40), FileList[i].Name);
            }
        }
    }
}
