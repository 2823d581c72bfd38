/*
 * Builds an editing screen with three tabbed pages for books, chapters and levels, loaded from
 * text files under Resources/LD and shown as sliding rows of buttons. InitializeScene clears every
 * button, creates the page containers and tabs, reloads the three banks from disk and builds one
 * button and one slider per page. The Init*Page methods then fill each container with create,
 * reorder, add, delete and editor controls, and Start adds Apply and Apply All buttons that
 * serialize edited books and chapters back to their files. The selected book, chapter and level
 * live in static fields set by the nested button classes' click handlers and read by the page
 * menus, the Draw methods and Apply. Update and OnGUI dispatch on m_Mode to the matching slider,
 * and many edit handlers call Start again so that the screen is rebuilt from the files.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using TalreLin.Geometry.Input;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;
using Zenject;
using TalreLin.Geometry.Core;

namespace TalreLin.Geometry.Menus.Levels
{
    /// <summary>
    /// MonoBehaviour behind the editing screen. Its fields for the banks and font are filled by
    /// Zenject injection, and Unity calls Start, Update and OnGUI on it.
    /// </summary>
    public class ScChapterEdition : MonoBehaviour
    {
        /// <summary>
        /// Used for every text label on the screen, and passed into each nested button so the
        /// buttons can draw their own names.
        /// </summary>
        [Inject]
        private FontManager fontManager;

        [Inject]
        private BookBank m_BootkBk;

        [Inject]
        private ChapterBank m_ChapBk;

        [Inject]
        private LevelBank m_LvlBk;

        /// <summary>
        /// Selects the open page. Each page container opens only while this matches its mode.
        /// Update and OnGUI drive only the matching slider. Apply uses it to choose between saving
        /// a book and saving a chapter.
        /// </summary>
        public ScChapterEdition.Mode m_Mode;

        /// <summary>
        /// Static, so it can be set before this scene loads. Start reads it once to switch to the
        /// Levels tab, then resets it so that later rebuilds through Start stay on the page their
        /// handler chooses.
        /// </summary>
        public static bool m_StartOnLevelPage;

        Button m_BtApply;
        Button m_BtApplyAll;

        private MouseController m_Mouseutil;

        private SliderRectController sliderBooks;
        private SliderRectController sliderChapters;
        private SliderRectController sliderLevels;

        private Button m_BTBook;
        private Button m_BTChapter;
        private Button m_BTLevel;

        private ButtonContainer m_BTBookCtn;
        private ButtonContainer m_BTChapterCtn;
        private ButtonContainer m_BTLevelCtn;

        public bool m_LvlHide = false;

        /// <summary>
        /// Order matters here. InitializeScene must run first, because it creates the containers
        /// the Init*Page methods clear and fill, and the m_BTLevel tab used below. Start is also
        /// called from edit handlers to rebuild the whole screen, and InitializeScene clears the
        /// button manager each time before everything is added again.
        /// </summary>
        private void Start()
        {
            InitializeScene();

            InitBookPage();
            InitChapPage();
            InitLevelPage();

            m_BtApplyAll = new Button("Apply All", new Vector2(0.85f, 0.85f), new Vector2(80, 80));
            m_BtApplyAll.InputUp += ApplyAll;
            ButtonManager.Instance.AddButton(m_BtApplyAll);

            m_BtApply = new Button("Apply", new Vector2(0.75f, 0.85f), new Vector2(80, 80));
            m_BtApply.InputUp += Apply;
            // Apply is shown only while a book or a chapter is selected. Switching tabs clears the
            // selection, so picking a chapter and then moving to Books hides the button again.
            m_BtApply.onUpdate += () => { m_BtApply.IsVisible = m_BtCurrentBk != null || m_BtCurrentCp != null; };
            ButtonManager.Instance.AddButton(m_BtApply);

            if (m_StartOnLevelPage)
            {
                // Runs the Levels tab handler, which sets m_Mode to Level and enlarges that tab.
                // This overrides the Books tab click that InitializeScene has just simulated.
                m_BTLevel.SimulateClickedUp();
                m_StartOnLevelPage = false;
            }
        }

        /// <summary>
        /// Writes the serialized book to Application.dataPath/Resources/LD/Book/&lt;name&gt;.txt.
        /// For example, a book named B1 goes to .../LD/Book/B1.txt, inside the LD/Book folder that
        /// InitializeScene loads from.
        /// </summary>
        private void SaveBookPto(Book prototype)
        {
            FileUtility.SaveTxtInFile(prototype.Serialize(), Application.dataPath + "/Resources/LD/Book/" + prototype.name + ".txt", true);
        }
        /// <summary>
        /// Same pattern as SaveBookPto, but writes under LD/Chapter, using the chapter's own name
        /// as the file name.
        /// </summary>
        private void SaveChapterPto(Chapter proto)
        {
            FileUtility.SaveTxtInFile(proto.Serialize(), Application.dataPath + "/Resources/LD/Chapter/" + proto.name + ".txt", true);
        }

        /// <summary>
        /// Rebuilds levelTutorials from scratch. It clears the list, loads each level id through
        /// LevelManager.LoadLevelPto, and records an (id, tutoName) pair for every level whose
        /// tutoName is not empty. For example, levelIds [a, W1/b] where only b has tutoName T gives
        /// the single entry (W1/b, T). Entries follow the order of levelIds.
        /// </summary>
        private void UpdateTutoInfo(ref Chapter proto)
        {
            proto.levelTutorials.Clear();

            for (int i = 0; i < proto.levelIds.Count; i++)
            {
                string levelTxtPath = proto.levelIds[i];
                Level l = LevelManager.Instance.LoadLevelPto(levelTxtPath);
                if (l.tutoName != "")
                {
                    proto.levelTutorials.Add(new LevelTutoInfo(levelTxtPath, l.tutoName));
                }
            }
        }

        public void FixLevelPath(ref Chapter proto)
        {
            for (int i = 0; i < proto.levelIds.Count; i++)
            {
                string levelTxtPath = proto.levelIds[i];
                string txt_path = Application.dataPath + "/Resources/LD/Level/" + levelTxtPath + ".txt";
            }
        }

        /// <summary>
        /// Saves only the selection that matches the current page, and does nothing in Level mode.
        /// For a chapter, the tutorial list is refreshed from its levels before serialization, so
        /// the saved file matches the current level order.
        /// </summary>
        public void Apply()
        {
            switch (m_Mode)
            {
                case Mode.Book:
                    if (m_BtCurrentBk != null) SaveBookPto(m_BtCurrentBk.book);
                    break;
                case Mode.Chapter:
                    if (m_BtCurrentCp != null)
                    {
                        FixLevelPath(ref m_BtCurrentCp.chapter);
                        UpdateTutoInfo(ref m_BtCurrentCp.chapter);
                        SaveChapterPto(m_BtCurrentCp.chapter);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Saves every book and chapter loaded in this session, whatever the page or selection.
        /// Each chapter's tutorial list is refreshed first, as in Apply. Levels are not written
        /// here.
        /// </summary>
        public void ApplyAll()
        {
            for (int i = 0; i < bookButtons.Count; i++) SaveBookPto(bookButtons[i].book);

            for (int i = 0; i < chapterButtons.Count; i++)
            {
                Chapter p = chapterButtons[i].chapter;
                FixLevelPath(ref p);
                UpdateTutoInfo(ref p);
                SaveChapterPto(p);
            }
        }

        /// <summary>
        /// Builds the Books page: a NewBook menu that creates a book file, a menu listing the
        /// selected book's chapters with reorder, remove and add controls, and a Delete button.
        /// </summary>
        public void InitBookPage()
        {
            m_BTBookCtn.m_LButton.Clear();

            // Bouton pour ajouter un livre
            ButtonMenu BTMenuCreateBook = new ButtonMenu("NewBook", new Vector2(0.1f, 0.5f), m_ButtonSize);
            m_BTBookCtn.AddButton(BTMenuCreateBook);
            BTMenuCreateBook.Orientation = ButtonMenu.ORIENTATION.VERTI;

            ButtonValue<string> BtName = new ButtonValue<string>("BookX", "BkName", Vector2.zero, Vector2.zero);
            Button m_BtCrtBook = new Button("CrtBk", Vector2.zero, Vector2.zero);
            // Returns silently if BookBank already holds a book with this name. Otherwise it
            // writes a file holding an empty book of that name, then reruns Start so the new file
            // is reloaded and appears as a button.
            m_BtCrtBook.InputUp += () =>
            {
                string nametmp = BtName.GetValue();
                for (int i = 0; i < BookBank.Instance.Books.Count; i++)
                    if (BookBank.Instance.Books[i].name == nametmp)
                        return;
                FileUtility.SaveTxtInFile(new Book() { name = nametmp }.Serialize(), Application.dataPath + "/Resources/LD/Book/" + nametmp + ".txt", true);
                Start();
            };
            BTMenuCreateBook.AddButton(BtName);
            BTMenuCreateBook.AddButton(m_BtCrtBook);

            // Bouton pour sélectionner les chapitres du livre
            ButtonMenu BtLChp = new ButtonMenu("Book", new Vector2(0.4f, 0.55f), m_ButtonSize);
            BtLChp.m_MaxElement = 9;
            BtLChp.Orientation = ButtonMenu.ORIENTATION.VERTI;
            // Runs every update. It greys the menu while no book is selected and renames the menu
            // header to the selected book's name.
            BtLChp.onUpdate += () =>
            {
                BtLChp.IsGreyed = m_BtCurrentBk == null;
                if (m_BtCurrentBk != null && BtLChp.name != m_BtCurrentBk.book.name) BtLChp.name = m_BtCurrentBk.book.name;
            };
            // Fires on both open and close. On open it rebuilds the children from chapterNames; on
            // close it clears them. Other handlers refresh the list after changing chapterNames by
            // simulating two clicks, which close and then reopen this menu.
            BtLChp.InputUp += () =>
            {
                if (BtLChp.GetIsOpen())
                {
                    BtLChp.m_LButton.Clear();
                    List<string> lChaps = m_BtCurrentBk.book.chapterNames;
                    for (int i = 0; i < lChaps.Count; i++)
                    {
                        ButtonMenu BtM = new ButtonMenu(lChaps[i], Vector2.zero, Vector2.zero);
                        BtLChp.AddButton(BtM);

                        //Bouton pour monter/baisser/supprimer un chapitre
                        Button BtUp = new Button("Up");
                        Button BtDown = new Button("Down");
                        Button BtRemove = new Button("Remove");
                        // Finds this entry's index j in the menu. If it is not the first entry, it
                        // swaps the entry's name with the previous one in chapterNames, locating
                        // both through GetIndex. For example, with [A, B, C], Up on C (j=2) gives
                        // a=1 and b=2, so the list becomes [A, C, B]. The menu is then rebuilt,
                        // and entry a is clicked to reopen the moved chapter's submenu.
                        BtUp.InputUp += () =>
                        {
                            for (int j = 0; j < BtLChp.m_LButton.Count; j++)
                            {
                                if (BtLChp.m_LButton[j] == BtM && j > 0)
                                {
                                    string aNm = BtLChp.m_LButton[j - 1].name;
                                    string bNm = BtLChp.m_LButton[j].name;
                                    int a = m_BtCurrentBk.book.GetIndex(aNm);
                                    int b = m_BtCurrentBk.book.GetIndex(bNm);
                                    if (a >= 0)
                                    {
                                        m_BtCurrentBk.book.chapterNames[a] = BtLChp.m_LButton[j].name;
                                        m_BtCurrentBk.book.chapterNames[b] = aNm;
                                        BtLChp.m_LShortButton.Clear();
                                        BtLChp.m_LButton.Clear();
                                        BtLChp.SimulateClickedUp();
                                        BtLChp.SimulateClickedUp();
                                        BtLChp.m_LButton[a].SimulateClickedUp();
                                    }
                                }
                            }
                        };
                        // Mirror of Up, swapping with the next entry. The loop stops two short of
                        // the end because the last child is the BtmAdd menu, and the last chapter
                        // before it has no following chapter to swap with.
                        BtDown.InputUp += () =>
                        {
                            for (int j = 0; j < BtLChp.m_LButton.Count - 2; j++)
                            {
                                if (BtLChp.m_LButton[j] == BtM)
                                {
                                    string aNm = BtLChp.m_LButton[j + 1].name;
                                    string bNm = BtLChp.m_LButton[j].name;
                                    int a = m_BtCurrentBk.book.GetIndex(aNm);
                                    int b = m_BtCurrentBk.book.GetIndex(bNm);
                                    if (a >= 0)
                                    {
                                        m_BtCurrentBk.book.chapterNames[a] = BtLChp.m_LButton[j].name;
                                        m_BtCurrentBk.book.chapterNames[b] = aNm;
                                        BtLChp.m_LShortButton.Clear();
                                        BtLChp.m_LButton.Clear();
                                        BtLChp.SimulateClickedUp();
                                        BtLChp.SimulateClickedUp();
                                        BtLChp.m_LButton[a].SimulateClickedUp();
                                    }
                                }
                            }
                        };
                        // List.Remove drops the first chapterNames entry with this name, so if a
                        // book lists a name twice, the earliest one is removed. Only the book's
                        // reference is removed; the chapter file stays on disk.
                        BtRemove.InputUp += () =>
                        {
                            for (int j = 0; j < BtLChp.m_LButton.Count; j++)
                            {
                                if (BtLChp.m_LButton[j] == BtM)
                                {
                                    m_BtCurrentBk.book.chapterNames.Remove(BtM.name);
                                    BtLChp.SimulateClickedUp();
                                    BtLChp.SimulateClickedUp();
                                }
                            }
                        };
                        BtM.AddButton(BtUp);
                        BtM.AddButton(BtDown);
                        BtM.AddButton(BtRemove);
                    }

                    //Bouton pour ajouter un chapitre
                    ButtonMenu BtLAddChp = new ButtonMenu("BtmAdd", Vector2.zero, Vector2.zero);
                    ButtonValue<string> BtSzC = new ButtonValue<string>("ChapName", "BtSzC", Vector2.zero, Vector2.zero);
                    Button BtAddChp = new Button("Add");
                    // Appends the typed name only if ChapterBank holds a chapter of that name. An
                    // unknown name is ignored silently. A name already in the book is not
                    // rejected, so it can be added twice.
                    BtAddChp.InputUp += () =>
                    {
                        string name = BtSzC.GetValue();
                        bool b = false;
                        List<Chapter> L = ChapterBank.Instance.chapters;
                        for (int i = 0; i < L.Count; i++)
                            if (L[i].name == name)
                                b = true;
                        if (b)
                        {
                            m_BtCurrentBk.book.chapterNames.Add(name);
                            BtLChp.SimulateClickedUp();
                            BtLChp.SimulateClickedUp();
                        }
                    };
                    BtLAddChp.AddButton(BtSzC);
                    BtLAddChp.AddButton(BtAddChp);
                    BtLChp.AddButton(BtLAddChp);
                }
                else
                {
                    // Closing the menu discards the generated children; the next open rebuilds
                    // them from chapterNames.
                    BtLChp.m_LButton.Clear();
                    BtLChp.m_LShortButton.Clear();
                }
            };
            m_BTBookCtn.AddButton(BtLChp);

            // Bouton pour effacer le livre
            Button m_BtDel = new Button("Delete", new Vector2(0.65f, 0.45f), new Vector2(80, 80));
            // Deletes the book file through the project-relative path
            // Assets/Resources/LD/Book/<name>.txt. It then clears the selection and reruns Start
            // so the remaining files are reloaded. The button is greyed while no book is selected.
            m_BtDel.InputUp += () =>
            {
                FileUtility.DestroyAsset("Assets/Resources/LD/Book/" + m_BtCurrentBk.book.name + ".txt");
                m_BtCurrentBk = null;
                Start();
            };
            m_BtDel.onUpdate += () => { m_BtDel.IsGreyed = m_BtCurrentBk == null; };
            m_BTBookCtn.AddButton(m_BtDel);
        }

        /// <summary>
        /// Builds the Chapters page in the same shape as the Books page. Here the editable list is
        /// the selected chapter's levelIds, and new entries are checked against LevelBank.
        /// </summary>
        public void InitChapPage()
        {
            m_BTChapterCtn.m_LButton.Clear();

            // Bouton pour ajouter un chapitre
            ButtonMenu BtLSzC = new ButtonMenu("NewChap", new Vector2(0.1f, 0.5f), m_ButtonSize);
            m_BTChapterCtn.AddButton(BtLSzC);
            BtLSzC.Orientation = ButtonMenu.ORIENTATION.VERTI;

            ButtonValue<string> BtName = new ButtonValue<string>("ChapX", "ChapName", Vector2.zero, Vector2.zero);
            Button m_BtCrtChp = new Button("Crtchap", Vector2.zero, Vector2.zero);
            // Rejects a name already held by ChapterBank. Otherwise it writes an empty chapter
            // file and rebuilds. The Chapters tab is clicked after Start because InitializeScene
            // leaves the screen on the Books page.
            m_BtCrtChp.InputUp += () =>
            {
                string nametmp = BtName.GetValue();
                List<Chapter> L = ChapterBank.Instance.chapters;
                for (int i = 0; i < L.Count; i++)
                    if (L[i].name == nametmp)
                        return;
                FileUtility.SaveTxtInFile(new Chapter() { name = nametmp }.Serialize(), Application.dataPath + "/Resources/LD/Chapter/" + nametmp + ".txt", true);
                Start();
                m_BTChapter.SimulateClickedUp();
            };
            BtLSzC.AddButton(BtName);
            BtLSzC.AddButton(m_BtCrtChp);

            // Bouton pour sélectionner les niveaux du chapitre
            ButtonMenu BtLLvl = new ButtonMenu("Chapter", new Vector2(0.4f, 0.55f), m_ButtonSize);
            BtLLvl.Orientation = ButtonMenu.ORIENTATION.VERTI;
            BtLLvl.m_MaxElement = 9;
            // Each update this greys the menu until a chapter is selected and shows that chapter's
            // name as the header.
            BtLLvl.onUpdate += () =>
            {
                BtLLvl.IsGreyed = m_BtCurrentCp == null;
                if (m_BtCurrentCp != null && BtLLvl.name != m_BtCurrentCp.chapter.name) BtLLvl.name = m_BtCurrentCp.chapter.name;
            };
            // Same open and close behaviour as the book's chapter menu, listing levelIds. Each id
            // may carry a directory prefix such as W1/L3.
            BtLLvl.InputUp += () =>
            {
                if (BtLLvl.GetIsOpen())
                {
                    BtLLvl.m_LButton.Clear();
                    List<string> lLvl = m_BtCurrentCp.chapter.levelIds;
                    for (int i = 0; i < lLvl.Count; i++)
                    {
                        ButtonMenu BtM = new ButtonMenu(lLvl[i], Vector2.zero, Vector2.zero);
                        BtLLvl.AddButton(BtM);

                        //Bouton pour monter/baisser/supprimer un niveau
                        Button BtUp = new Button("Up");
                        Button BtDown = new Button("Down");
                        Button BtRemove = new Button("Remove");
                        // Swaps this level id with the one above it. For example, levelIds [x, y]
                        // with Up on y (j=1) gives a=0 and b=1, so the list becomes [y, x]. The
                        // open branch clears the children itself when the double click rebuilds
                        // the menu.
                        BtUp.InputUp += () =>
                        {
                            for (int j = 0; j < BtLLvl.m_LButton.Count; j++)
                            {
                                if (BtLLvl.m_LButton[j] == BtM && j > 0)
                                {
                                    string aNm = BtLLvl.m_LButton[j - 1].name;
                                    string bNm = BtLLvl.m_LButton[j].name;
                                    int a = m_BtCurrentCp.chapter.GetIndex(aNm);
                                    int b = m_BtCurrentCp.chapter.GetIndex(bNm);
                                    if (a >= 0)
                                    {
                                        m_BtCurrentCp.chapter.levelIds[a] = BtLLvl.m_LButton[j].name;
                                        m_BtCurrentCp.chapter.levelIds[b] = aNm;
                                        BtLLvl.SimulateClickedUp();
                                        BtLLvl.SimulateClickedUp();
                                        BtLLvl.m_LButton[a].SimulateClickedUp();
                                    }
                                }
                            }
                        };
                        // Swaps with the next id. Its bound of Count - 2 has the same reason as on
                        // the Books page: the BtmAdd menu sits last, and the last level has
                        // nothing below it.
                        BtDown.InputUp += () =>
                        {
                            for (int j = 0; j < BtLLvl.m_LButton.Count - 2; j++)
                            {
                                if (BtLLvl.m_LButton[j] == BtM)
                                {
                                    string aNm = BtLLvl.m_LButton[j + 1].name;
                                    string bNm = BtLLvl.m_LButton[j].name;
                                    int a = m_BtCurrentCp.chapter.GetIndex(aNm);
                                    int b = m_BtCurrentCp.chapter.GetIndex(bNm);
                                    if (a >= 0)
                                    {
                                        m_BtCurrentCp.chapter.levelIds[a] = BtLLvl.m_LButton[j].name;
                                        m_BtCurrentCp.chapter.levelIds[b] = aNm;
                                        BtLLvl.SimulateClickedUp();
                                        BtLLvl.SimulateClickedUp();
                                        BtLLvl.m_LButton[a].SimulateClickedUp();
                                    }
                                }
                            }
                        };
                        // Removes the first id equal to this entry's name, stops scanning with
                        // break, and rebuilds the menu with two simulated clicks.
                        BtRemove.InputUp += () =>
                        {
                            for (int j = 0; j < BtLLvl.m_LButton.Count; j++)
                            {
                                if (BtLLvl.m_LButton[j] == BtM)
                                {
                                    m_BtCurrentCp.chapter.levelIds.Remove(BtM.name);
                                    BtLLvl.SimulateClickedUp();
                                    BtLLvl.SimulateClickedUp();
                                    break;
                                }
                            }
                        };
                        BtM.AddButton(BtUp);
                        BtM.AddButton(BtDown);
                        BtM.AddButton(BtRemove);
                    }

                    //Bouton pour ajouter un niveau
                    ButtonMenu BtLAddLvl = new ButtonMenu("BtmAdd", Vector2.zero, Vector2.zero);
                    ButtonValue<string> BtSzC = new ButtonValue<string>("LevelName", "BtSzC", Vector2.zero, Vector2.zero);
                    Button BtAddLvl = new Button("Add");
                    // Looks the typed name up in LevelBank. If several levels match, the last
                    // match's directoryName wins. A non-empty directory becomes a prefix: name L3
                    // in directory W1 is stored as W1/L3, while an empty directory leaves L3.
                    // These stored ids are what UpdateTutoInfo later passes to LoadLevelPto.
                    BtAddLvl.InputUp += () =>
                    {
                        string name = BtSzC.GetValue();
                        string directoryName = "";
                        bool isInLevels = false;
                        for (int i = 0; i < LevelBank.Instance.levels.Count; i++)
                        {
                            if (LevelBank.Instance.levels[i].name == name)
                            {
                                isInLevels = true;
                                directoryName = LevelBank.Instance.levels[i].directoryName;
                            }
                        }
                        if (isInLevels)
                        {
                            if (directoryName != "") name = directoryName + "/" + name;
                            m_BtCurrentCp.chapter.levelIds.Add(name);
                            BtLLvl.SimulateClickedUp();
                            BtLLvl.SimulateClickedUp();
                        }
                    };

                    BtLAddLvl.AddButton(BtSzC);
                    BtLAddLvl.AddButton(BtAddLvl);
                    BtLLvl.AddButton(BtLAddLvl);
                }
                else
                {
                    BtLLvl.m_LButton.Clear();
                    BtLLvl.m_LShortButton.Clear();
                }
            };
            m_BTChapterCtn.AddButton(BtLLvl);

            // Bouton pour effacer le chapitre
            Button m_BtDel = new Button("Delete", new Vector2(0.65f, 0.45f), new Vector2(80, 80));
            // Deletes the chapter file, clears the selection and rebuilds the screen. It then
            // clicks the Chapters tab so the user stays on this page.
            m_BtDel.InputUp += () =>
            {
                FileUtility.DestroyAsset("Assets/Resources/LD/Chapter/" + m_BtCurrentCp.chapter.name + ".txt");
                m_BtCurrentCp = null;
                Start();
                m_BTChapter.SimulateClickedUp();
            };
            m_BtDel.onUpdate += () => { m_BtDel.IsGreyed = m_BtCurrentCp == null; };
            m_BTChapterCtn.AddButton(m_BtDel);
        }
        /// <summary>
        /// The Levels page has only Delete and Editor buttons; the contents of a level are edited
        /// in the ScEditor scene.
        /// </summary>
        public void InitLevelPage()
        {
            m_BTLevelCtn.m_LButton.Clear();
            
            // Bouton pour effacer le niveau
            Button m_BtDel = new Button("Delete", new Vector2(0.4f, 0.75f), new Vector2(80, 80));
            // Deletes the file named after the selected level, then rebuilds and returns to the
            // Levels tab, as the chapter Delete does.
            m_BtDel.InputUp += () =>
            {
                FileUtility.DestroyAsset("Assets/Resources/LD/Level/" + m_BtCurrentLv.level.name + ".txt");
                m_BtCurrentLv = null;
                Start();
                m_BTLevel.SimulateClickedUp();
            };
            m_BtDel.onUpdate += () => { m_BtDel.IsGreyed = m_BtCurrentLv == null; };
            m_BTLevelCtn.AddButton(m_BtDel);

            // Bouton pour modifier le niveau
            Button m_BtEdt = new Button("Editor", new Vector2(0.65f, 0.85f), new Vector2(80, 80));
            // Hands the selected level, or null when none is selected, to ScEditor through its
            // static m_Ptotoload field, since this component does not carry over the scene load.
            // The button manager's buttons and cache are cleared before ScEditor is loaded.
            m_BtEdt.InputUp += () =>
            {
                Level pto = m_BtCurrentLv != null ? m_BtCurrentLv.level : null;
                ButtonManager.Instance.ClearAllBt();
                ButtonManager.Instance.ClearCache();
                ScEditor.m_Ptotoload = pto;
                Application.LoadLevel("ScEditor");
            };
            m_BTLevelCtn.AddButton(m_BtEdt);
        }

        /// <summary>
        /// Called by every tab handler, so a selection made on one page does not carry over to
        /// another.
        /// </summary>
        private void ResetCurrentBt()
        {
            m_BtCurrentBk = null;
            m_BtCurrentCp = null;
            m_BtCurrentLv = null;
        }


        public Vector2 m_Size = Vector2.zero;
        public Vector2 m_Inter = Vector2.zero;
        public Vector2 m_InterLevels = Vector2.zero;

        /// <summary>
        /// Static so the nested button classes, which hold no reference to this screen, can set
        /// them from their own click handlers. InitializeScene clears them, both directly and
        /// through the simulated Books tab click.
        /// </summary>
        private static ButtonBook m_BtCurrentBk = null;
        private static ButtonChapter m_BtCurrentCp = null;
        private static ButtonLevel m_BtCurrentLv = null;
        /// <summary>
        /// Copies of the bank contents taken in InitializeScene. Index i here matches index i in
        /// the matching button list.
        /// </summary>
        private List<Book> books = new List<Book>();
        private List<Chapter> chapters = new List<Chapter>();
        private List<Level> levels = new List<Level>();

        public Rect m_RctScreen = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Size given to the NewBook/NewChap and Book/Chapter menus on the first two pages.
        /// </summary>
        private readonly Vector2 m_ButtonSize = new Vector2(150, 25);

        /// <summary>
        /// Rebuilt on every InitializeScene. The sliders are initialized with their counts, the
        /// layout callbacks position them by index, and ApplyAll saves the books and chapters they
        /// hold.
        /// </summary>
        private readonly List<ButtonBook> bookButtons = new List<ButtonBook>();
        private readonly List<ButtonChapter> chapterButtons = new List<ButtonChapter>();
        private readonly List<ButtonLevel> levelButtons = new List<ButtonLevel>();

        /// <summary>
        /// Steps run in this order: clear all buttons; create the three page containers; create the
        /// tabs and simulate a Books click, which sets the mode and clears every selection; reload
        /// the banks from disk; rebuild the button lists; and finally create the sliders, which
        /// need the list counts.
        /// </summary>
        public void InitializeScene()
        {
            m_BtCurrentBk = null;
            m_BtCurrentCp = null;
            m_InterLevels = new Vector2(40, 40);
            m_Size = new Vector2(60, 60);
            m_Inter = new Vector2(100, 100);
            m_RctScreen = ScreenManager.ScreenStandard;
            m_RctScreen.y = 80;

            ButtonManager.Instance.ClearAllBt(true);
            
            // Container des books
            m_BTBookCtn = new ButtonContainer("m_BTBookCtn", new Vector2(0.5f, 0.5f), ScreenManager.ScreenStandard.GetSizeFromRect(), true) { m_ForcePos = false };

            // Container des chapitres
            m_BTChapterCtn = new ButtonContainer("m_BTChapterCtn", new Vector2(0.5f, 0.5f), ScreenManager.ScreenStandard.GetSizeFromRect(), true) { m_ForcePos = false };

            // Container des levels
            m_BTLevelCtn = new ButtonContainer("m_BTLevelCtn", new Vector2(0.5f, 0.5f), ScreenManager.ScreenStandard.GetSizeFromRect(), true) { m_ForcePos = false };

            // Each container reopens or closes every update to match m_Mode, so switching tabs
            // shows exactly one page.
            m_BTBookCtn.onUpdate += () => { m_BTBookCtn.SetOpenValue(m_Mode == Mode.Book); };
            m_BTChapterCtn.onUpdate += () => { m_BTChapterCtn.SetOpenValue(m_Mode == Mode.Chapter); };
            m_BTLevelCtn.onUpdate += () => { m_BTLevelCtn.SetOpenValue(m_Mode == Mode.Level); };

            ButtonManager.Instance.AddButton(m_BTBookCtn);
            ButtonManager.Instance.AddButton(m_BTChapterCtn);
            ButtonManager.Instance.AddButton(m_BTLevelCtn);

            // Bouton pour les books
            m_BTBook = new Button("Books");
            m_BTBook.texture = m_BTBook.clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/blue");

            // Bouton pour les chapitres
            m_BTChapter = new Button("Chapters");
            m_BTChapter.texture = m_BTChapter.clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/red");

            // Bouton pour les niveaux
            m_BTLevel = new Button("Levels");
            m_BTLevel.texture = m_BTLevel.clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/green");

            // A tab handler sets the mode, enlarges its own tab to 1.3 while the other two return
            // to 1, and clears every selection.
            m_BTBook.InputUp += () =>
            {
                m_Mode = ScChapterEdition.Mode.Book;
                m_BTBook.Scale = new Vector2(1.3f, 1.3f);
                m_BTChapter.Scale = new Vector2(1f, 1f);
                m_BTLevel.Scale = new Vector2(1f, 1f);
                ResetCurrentBt();
            };
            m_BTChapter.InputUp += () =>
            {
                m_Mode = ScChapterEdition.Mode.Chapter;
                m_BTBook.Scale = new Vector2(1f, 1f);
                m_BTChapter.Scale = new Vector2(1.3f, 1.3f);
                m_BTLevel.Scale = new Vector2(1f, 1f);
                ResetCurrentBt();
            };
            m_BTLevel.InputUp += () =>
            {
                m_Mode = ScChapterEdition.Mode.Level;
                m_BTBook.Scale = new Vector2(1f, 1f);
                m_BTChapter.Scale = new Vector2(1f, 1f);
                m_BTLevel.Scale = new Vector2(1.3f, 1.3f);
                ResetCurrentBt();
            };

            ButtonContainer m_BtnCtn = new ButtonContainer("Onglets", new Vector2(0, 0.07f), new Vector2(200, 60), true)
            {
                PixelInset = Vector2.zero,
                Orientation = ButtonMenu.ORIENTATION.HORI,
                InterBt = new Vector2(20, 0)
            };
            m_BtnCtn.AddButton(m_BTBook);
            m_BtnCtn.AddButton(m_BTChapter);
            m_BtnCtn.AddButton(m_BTLevel);
            m_BTBook.SimulateClickedUp();
            ButtonManager.Instance.AddButton(m_BtnCtn);

            bookButtons.Clear();
            books.Clear();
            chapterButtons.Clear();
            chapters.Clear();
            levelButtons.Clear();
            levels.Clear();
            
            m_BootkBk = BookBank.Instance;
            // Each bank is emptied before loading, so rebuilding through Start starts from an
            // empty list rather than adding to the previous load.
            m_BootkBk.Books.Clear();
            m_BootkBk.Load("LD/Book", true);
            m_ChapBk = ChapterBank.Instance;
            m_ChapBk.chapters.Clear();
            m_ChapBk.LoadChapters("LD/Chapter", true);
            m_LvlBk = LevelBank.Instance;
            m_LvlBk.levels.Clear();
            m_LvlBk.Load("LD/Level", true);

            // Initialisation des books
            books.AddRange(m_BootkBk.Books);
            for (int i = 0; i < books.Count; i++)
            {
                bookButtons.Add(new ButtonBook(books[i], fontManager));
                // The container is toggled off and on after a book is picked. The selection itself
                // is set by the handler ButtonBook registers in its constructor, which was
                // subscribed before this one.
                bookButtons[i].InputUp += () =>
                {
                    m_BTBookCtn.SetOpenValue(false);
                    m_BTBookCtn.SetOpenValue(true);
                };
            }

            // Initialisation des chapitres
            chapters.AddRange(m_ChapBk.chapters);
            for (int i = 0; i < chapters.Count; i++)
            {
                chapterButtons.Add(new ButtonChapter(chapters[i], fontManager));
                chapterButtons[i].InputUp += () =>
                {
                    m_BTChapterCtn.SetOpenValue(false);
                    m_BTChapterCtn.SetOpenValue(true);
                };
            }

            // Initialisation des levels
            levels.AddRange(m_LvlBk.levels);
            for (int i = 0; i < levels.Count; i++)
            {
                levelButtons.Add(new ButtonLevel(levels[i], fontManager));
                levelButtons[i].InputUp += () =>
                {
                    m_BTLevelCtn.SetOpenValue(false);
                    m_BTLevelCtn.SetOpenValue(true);
                };
            }


            // Interactivité au défilement
            m_Mouseutil = MouseController.Instance;

            /**
             *  Books
             */
            sliderBooks = new SliderRectController(m_Mouseutil);
            // The slider calls back into this class: computePositionCallback supplies a position
            // and input rect used to lay out the buttons, and drawCallback draws them.
            sliderBooks.Init(new Vector2(0.5f, 0.25f), new Vector2(800f, 160f), bookButtons.Count, m_Size, m_Inter);
            sliderBooks.computePositionCallback += UpdateRectControllerBookButtons;
            sliderBooks.drawCallback += DrawRectControllerBookSlid;

            /**
             *  Chapitres
             */
            sliderChapters = new SliderRectController(m_Mouseutil);
            sliderChapters.Init(new Vector2(0.5f, 0.25f), new Vector2(800f, 150f), chapterButtons.Count, m_Size, m_Inter);
            sliderChapters.computePositionCallback += UpdateRectControllerChapButtons;
            sliderChapters.drawCallback += DrawRectControllerChapSlid;

            /**
             *  Niveaux
             */
            sliderLevels = new SliderRectController(m_Mouseutil);
            // The count given to the slider is capped at 50, the same row length at which
            // UpdateRectControllerLevelButtons starts a new row.
            sliderLevels.Init(new Vector2(0.5f, 0.4f), new Vector2(800f, 400f), Mathf.Min(levelButtons.Count, 50), m_Size, m_InterLevels);
            sliderLevels.computePositionCallback += UpdateRectControllerLevelButtons;
            sliderLevels.drawCallback += DrawRectControllerLevelSlid;
        }

        /*-------------------------
         *  Rect Controller Draws
         *---------------------*/
        private void DrawRectControllerBookSlid()
        {
            for (int i = 0; i < bookButtons.Count; i++) bookButtons[i].Draw();
        }
        /// <summary>
        /// Lays book buttons in one row. The x position is pos.x + (m_Size.x + m_Inter.x) * i +
        /// m_Size.x / 2, so with sizes 60 and 100 and pos.x 0, button 2 is centred at 350 pixels.
        /// The pixel point is converted to a screen percentage for Position.
        /// </summary>
        private void UpdateRectControllerBookButtons(Vector2 _pos, Rect _rct)
        {
            for (int i = 0; i < bookButtons.Count; i++)
            {
                bookButtons[i].Update();
                Vector2 v = Vector2.zero;
                v.x = _pos.x + (m_Size.x + m_Inter.x) * i + m_Size.x / 2;
                v.y = _pos.y + m_Size.y / 2;
                bookButtons[i].PixelInset = Vector2.zero;
                bookButtons[i].Position = ScreenManager.m_Inst.PixelToPctgScreen(v);
                bookButtons[i].inputRect = _rct;
            }
        }
        private void DrawRectControllerChapSlid()
        {
            for (int i = 0; i < chapterButtons.Count; i++) chapterButtons[i].Draw();
        }
        /// <summary>
        /// Same single-row layout as the book buttons, applied to chapter buttons.
        /// </summary>
        private void UpdateRectControllerChapButtons(Vector2 _pos, Rect _rct)
        {
            for (int i = 0; i < chapterButtons.Count; i++)
            {
                chapterButtons[i].Update();
                Vector2 v = Vector2.zero;
                v.x = _pos.x + (m_Size.x + m_Inter.x) * i + m_Size.x / 2;
                v.y = _pos.y + m_Size.y / 2;
                chapterButtons[i].PixelInset = Vector2.zero;
                chapterButtons[i].Position = ScreenManager.m_Inst.PixelToPctgScreen(v);
                chapterButtons[i].inputRect = _rct;
            }
        }
        private void DrawRectControllerLevelSlid()
        {
            for (int i = 0; i < levelButtons.Count; i++) levelButtons[i].Draw();
        }
        /// <summary>
        /// Wraps levels into rows of 50; for non-negative i, (int)(i / 50f) is the row number. With
        /// size 60 and spacing 40 the step is 100, so level 53 gets x = pos.x + 5330 - 5000 = pos.x
        /// + 330, which is column 3, and y shifted down one row by 100. Unlike the other pages, the
        /// result goes into PixelInset rather than Position.
        /// </summary>
        private void UpdateRectControllerLevelButtons(Vector2 _pos, Rect _rct)
        {
            for (int i = 0; i < levelButtons.Count; i++)
            {
                levelButtons[i].Update();
                Vector2 v = Vector2.zero;
                v.x = (_pos.x + (m_Size.x + m_InterLevels.x) * i + m_Size.x / 2);
                v.x -= ((int)(i / 50f)) * ((m_Size.x + m_InterLevels.x) * 50);
                v.y = _pos.y + m_Size.y;
                v.y -= _rct.height / 2f;
                v.y += ((int)(i / 50f)) * (m_Size.y + m_InterLevels.y);
                levelButtons[i].PixelInset = v;
                levelButtons[i].inputRect = _rct;
            }
        }

        /// <summary>
        /// Advances only the slider of the open page.
        /// </summary>
        private void Update()
        {
            switch (m_Mode)
            {
                case ScChapterEdition.Mode.Book:
                    UpBook();
                    break;
                case ScChapterEdition.Mode.Chapter:
                    UpChap();
                    break;
                case ScChapterEdition.Mode.Level:
                    UpLevel();
                    break;
                default:
                    break;
            }
        }

        private void UpdateLChapter()
        {
            Book current = LevelManager.Instance.currentBook;
        }

        /// <summary>
        /// Draws the open page, then a BACK button that loads the Init scene when pressed.
        /// </summary>
        private void OnGUI()
        {
            switch (m_Mode)
            {
                case ScChapterEdition.Mode.Book:
                    DrawBook();
                    break;
                case ScChapterEdition.Mode.Chapter:
                    DrawChap();
                    break;
                case ScChapterEdition.Mode.Level:
                    DrawLevel();
                    break;
                default:
                    break;
            }

            // Bouton Back to the Menu
            if (GUI.Button(new Rect(0, 0, 80, 80).AdaptToScreenR(), "BACK"))
            {
                Application.LoadLevel("Init");
            }
        }

        /// <summary>
        /// Writes an empty book file under the given name and reruns Start to reload. Unlike the
        /// NewBook menu handler, it does not look for an existing book of that name first.
        /// </summary>
        private void CreateNewBook(string _name)
        {
            Book b = new Book();
            b.name = _name;
            FileUtility.SaveTxtInFile(b.Serialize(), Application.dataPath + "/Resources/LD/Book/" + b.name + ".txt", true);
            Start();
        }

        /*-------------------------
         * Update                                          /
         *---------------------*/
        public void UpBook()
        {
            sliderBooks.Update();
        }
        public void UpChap()
        {
            sliderChapters.Update();
        }
        public void UpLevel()
        {
            sliderLevels.Update();
        }

        /*-------------------------
         * Draw                                            /
         *---------------------*/
        public void DrawBook()
        {
            GUI.DrawTexture(m_RctScreen.AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Background/blue"));
            sliderBooks.Draw();

            if (m_BtCurrentBk != null)
            {
                GUI.DrawTexture(new Rect(370, 300, 100, 100).AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Button/Book"));
                fontManager.GUILabel(new Rect(470, 325, 100, 40).AdaptToScreenR(), m_BtCurrentBk.book.name);
            }
        }
        public void DrawChap()
        {
            GUI.DrawTexture(m_RctScreen.AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Background/red"));
            sliderChapters.Draw();

            if (m_BtCurrentCp != null)
            {
                GUI.DrawTexture(new Rect(370, 300, 100, 100).AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Button/Folder"));
                fontManager.GUILabel(new Rect(470, 325, 100, 40).AdaptToScreenR(), m_BtCurrentCp.chapter.name);
            }
        }
        public void DrawLevel()
        {
            GUI.DrawTexture(m_RctScreen.AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Background/green"));
            sliderLevels.Draw();

            if (m_BtCurrentLv != null)
            {
                GUI.DrawTexture(new Rect(170, 520, 100, 100).AdaptToScreenR(), (Texture2D)Resources.Load("Std/Tex/Button/File"));
                fontManager.GUILabel(new Rect(270, 545, 100, 40).AdaptToScreenR(), m_BtCurrentLv.level.name);
            }
        }

        public enum Mode { Book, Chapter, Level }


        /*-------------------------
         *                      / Class BookButton
         *-------------------*/
        private class ButtonBook : Button
        {
            /// <summary>
            /// The book this button stands for. ApplyAll saves it, and the chapter menu edits its
            /// chapterNames through the selection.
            /// </summary>
            public readonly Book book;

            private readonly FontManager fontManager;

            private Rect nameRect = new Rect(0, 0, 0, 0);

            /// <summary>
            /// The 60x60 size matches m_Size, which the slider layout uses as the spacing unit. The
            /// click handler registered here makes this button the current book.
            /// </summary>
            public ButtonBook(Book book, FontManager fontManager)
            {
                this.book = book;
                this.fontManager = fontManager;

                name = this.book.name;
                Size = new Vector2(60, 60);
                Position = Vector2.zero;
                Scale = Vector2.one;
                texture = (Texture2D)Resources.Load("Std/Tex/Button/Book");
                clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/Book");

                selfDrawn = false;

                InputUp += () =>
                {
                    m_BtCurrentBk = this;
                    m_BtCurrentBk.name = this.book.name;
                };
            }

            /// <summary>
            /// The name label is placed below the button's centre, shifted down by half the button
            /// height (30 for a 60-high button), and widened through ZoomRect(1.5f, 1f).
            /// </summary>
            public override void Draw()
            {
                base.Draw();

                nameRect = GetRect();
                nameRect.y += nameRect.height / 2;
                nameRect = nameRect.ZoomRect(1.5f, 1f);

                fontManager.GUILabel(nameRect.AdaptToScreenR(), book.name);
            }
        }

        /*-------------------------
         *                      / Class ButtonChapter
         *-------------------*/
        private class ButtonChapter : Button
        {
            /// <summary>
            /// Not readonly, because Apply passes m_BtCurrentCp.chapter by ref, and C# does not
            /// allow a readonly field to be passed by ref outside a constructor.
            /// </summary>
            public Chapter chapter;

            private readonly FontManager fontManager;

            private Rect nameRect = new Rect(0, 0, 0, 0);

            /// <summary>
            /// Built like ButtonBook. Its click handler only stores this button as the current
            /// chapter.
            /// </summary>
            public ButtonChapter(Chapter chapter, FontManager fontManager)
            {
                this.chapter = chapter;
                this.fontManager = fontManager;

                name = chapter.name;
                Size = new Vector2(60, 60);
                Position = Vector2.zero;
                Scale = Vector2.one;
                texture = clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/Folder");

                selfDrawn = false;


                InputUp += () =>
                {
                    m_BtCurrentCp = this;
                };
            }

            public override void Draw()
            {
                base.Draw();

                nameRect = GetRect();
                nameRect.y += nameRect.height / 2;
                nameRect = nameRect.ZoomRect(1.5f, 1f);

                fontManager.GUILabel(nameRect.AdaptToScreenR(), chapter.name);
            }
        }

        /*-------------------------
         *                      / Class ButtonLevel
         *-------------------*/
        private class ButtonLevel : Button
        {
            /// <summary>
            /// The level this button stands for. Its name is used for the Delete path and for the
            /// label, and the Editor button hands it to ScEditor.
            /// </summary>
            public readonly Level level;

            private readonly FontManager fontManager;

            private Rect nameRect = new Rect(0, 0, 0, 0);

            public ButtonLevel(Level level, FontManager fontManager)
            {
                this.level = level;
                this.fontManager = fontManager;

                name = level.name;
                Size = new Vector2(60, 60);
                Position = Vector2.zero;
                Scale = Vector2.one;
                texture = (Texture2D)Resources.Load("Std/Tex/Button/File");
                clickTexture = (Texture2D)Resources.Load("Std/Tex/Button/File");

                selfDrawn = false;


                InputUp += () =>
                {
                    m_BtCurrentLv = this;
                };
            }

            public override void Draw()
            {
                base.Draw();

                nameRect = GetRect();
                nameRect.y += nameRect.height / 2;
                nameRect = nameRect.ZoomRect(1.5f, 1f);

                fontManager.GUILabel(nameRect.AdaptToScreenR(), level.name);
            }
        }
    }
}
