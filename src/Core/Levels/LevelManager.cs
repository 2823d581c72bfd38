/*
 * Holds the game's current book, chapter and level and loads their JSON data through the book,
 * chapter and level banks. Zenject builds it with the two banks and then calls Initialize, which
 * publishes the static instance, fixes the three data folders and loads book 0. A book's chapter
 * names become files under the chapter folder, and a chapter's level ids become files under the
 * level folder. It also strips difficulty suffixes from level names, finds the chapter that lists
 * a level, and builds a set of levels in code from centred coordinates. A small serializable
 * record at the end pairs a level id with a tutorial name.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Core.Levels {
    /// <summary>
    /// Shared state is the three folder paths and the current book, chapter and level; all of them
    /// stay unset until Initialize and the load calls fill them.
    /// </summary>
    public class LevelManager : IInitializable {
        /// <summary>
        /// Set only in Initialize, so it stays null until Zenject has initialized this object.
        /// </summary>
        public static LevelManager Instance;
        private readonly BookBank      bookBank;
        private readonly ChapterBank   chapterBank;

        /// <summary>
        /// Each path is absolute here, but every load strips "dataPath/Resources/" back off, so the
        /// banks receive a relative path such as "LD/Chapter".
        /// </summary>
        private string chaptersPath;
        private string booksPath;
        private string levelsPath;
        public List<string> levelsCompletedInAnotherDifficultyLevel = new List<string>();

        /// <summary>
        /// The current selection; LoadBook sets the book and chapter, SetCurrentChapter changes the
        /// chapter, and LoadAndStoreCurrentLevel sets the level.
        /// </summary>
        public Book     currentBook;
        public Chapter  currentChapter;
        public Level    currentLevel;

        public LevelManager(BookBank bookBank, ChapterBank chapterBank) {
            this.bookBank = bookBank;
            this.chapterBank = chapterBank;
        }

        /// <summary>
        /// Order matters: the paths must be set before LoadBook(0), because LoadBook builds every
        /// file name from them.
        /// </summary>
        public void Initialize() {
            Instance = this;
            chaptersPath = Application.dataPath + "/Resources/LD/Chapter";
            booksPath    = Application.dataPath + "/Resources/LD/Book";
            levelsPath  = Application.dataPath + "/Resources/LD/Level";
            LoadBook(0);
        }

        /// <summary>
        /// The same index i selects both the book in bookBank.Books and the chapter in
        /// chapterBank.chapters, so it must be in range for both lists or the indexer throws.
        /// </summary>
        public void LoadBook(int i) {
            // With booksPath ending in "/Resources/LD/Book", the Replace leaves "LD/Book" as the
            // argument.
            bookBank.Load(booksPath.Replace(Application.dataPath + "/Resources/", ""));
            //Generate Classic Book if Book is empty
            if (bookBank.Books.Count == 0) {
                GenerateClassicBook();
            }

            // Loads every chapter of the chosen book into the chapter bank before the next line
            // reads chapterBank.chapters.
            SetBookAndLoadChapters(bookBank.Books[i]);
            currentChapter = chapterBank.chapters[i];
        }

        public void SetCurrentChapter(Chapter chapter) {
            // The slide position is reset only when a different chapter is chosen; picking the
            // current chapter again keeps it.
            if(currentChapter != chapter) {
                ScMenuLevel.ResetSlidePos();
            }
            currentChapter = chapter;
            // Runs on every call, even when the chapter did not change.
            SkinManager.Instance.UpdateBackground();
        }

        /// <summary>
        /// Each name in book.chapterNames is loaded in list order; an empty list loads nothing but
        /// still makes the book current.
        /// </summary>
        public void SetBookAndLoadChapters(Book book) {
            currentBook = book;

            // Each chapter of the book will be loaded into the ChapterBank
            for (var i = 0; i < currentBook.chapterNames.Count; ++i) {
                var chapterName = currentBook.chapterNames[ i ];
                // Example: for chapter name "C1" the file passed on is "LD/Chapter/C1".
                string chapterFile = chaptersPath.Replace(Application.dataPath + "/Resources/", "");
                chapterFile += '/' + chapterName;
                ChapterBank.Instance.LoadChapter(chapterFile);
            }
        }

        /// <summary>
        /// Returns one entry per id in chapter.levelIds, in the same order; ids listed twice give
        /// two entries.
        /// </summary>
        public List<Level> GetLevelsFromChapter(Chapter chapter) {
            List<Level> levels = new List<Level>();
            for (var i = 0; i < chapter.levelIds.Count; ++i) {
                string levelId = chapter.levelIds[i];

                Level level;
                // A level already in the bank is reused; otherwise it is read through the static
                // LevelBank.LoadLevel, not through LoadAndStoreLevel as below.
                if ((level = LevelBank.Instance.GetLevel(levelId)) == null) {
                    level = LevelBank.LoadLevel(levelsPath.Replace(Application.dataPath + "/Resources/", "") + '/' + levelId);
                }
                levels.Add(level);
            }
            return levels;
        }

        /// <summary>
        /// Replaces currentLevel with the bank's copy of the level, loading and storing it first if
        /// the bank lacks it.
        /// </summary>
        public void LoadAndStoreCurrentLevel(string levelId) {
            currentLevel = LoadAndStoreLevel(levelId);
        }

        private Level LoadAndStoreLevel(string levelId) {

            // On a hit GetLevel is called a second time for the return; on a miss the file
            // "LD/Level/" + levelId goes to the bank's LoadAndStoreLevel.
            if (LevelBank.Instance.GetLevel(levelId) == null) {
                string levelFile = levelsPath.Replace(Application.dataPath + "/Resources/", "");
                levelFile += '/' + levelId;
                return LevelBank.Instance.LoadAndStoreLevel(levelFile);
            }
            return LevelBank.Instance.GetLevel(levelId);
        }

        /// <summary>
        /// Always reads the level from its file through the static loader and skips the bank lookup
        /// that the methods above do first.
        /// </summary>
        public Level LoadLevelPto(string levelId) {
            return LevelBank.LoadLevel(levelsPath.Replace(Application.dataPath + "/Resources/", "") + '/' + levelId);
        }

        void GenerateClassicBook() {
        }

        /// <summary>
        /// Shifts a point by (512, 384); for example Centered(-100, -100) gives (412, 284), so the
        /// level data below is written relative to that point.
        /// </summary>
        static Vector2 Centered(float x, float y) {
            return new Vector2(x + 512.0f, y + 384.0f);
        }

        /// <summary>
        /// Only the exact suffixes "Faci", "Easy" and "Hard" are removed, each four characters
        /// long; any other name comes back unchanged, and a null name throws.
        /// </summary>
        public static string GetLevelRoot(string _name){
            if(_name.EndsWith("Faci") || 
                _name.EndsWith("Easy") || 
                _name.EndsWith("Hard")){

                // Example: "Level3Hard" has length 10, so Remove(6, 4) leaves "Level3".
                return _name.Remove(_name.Length - 4 , 4); // remove "Hard" or "Easy" or "Faci" at the end of the name

            }

            return _name;
        }

        /// <summary>
        /// levelsCompletedInAnotherDifficultyLevel is empty until the world map fills it, and it
        /// must hold roots rather than full names, because only the root is looked up.
        /// </summary>
        public bool LevelIsDoneWithOtherDifficulty(string _name){
            // Example: "Level3Easy" and "Level3Hard" both reduce to "Level3", so either counts if
            // "Level3" is in the list.
            string levelRoot = GetLevelRoot(_name);

            return levelsCompletedInAnotherDifficultyLevel.Contains(levelRoot);
        }

        /// <summary>
        /// Builds twelve levels in a fixed order, each from Starter elements given to the player,
        /// Target elements to construct, and the list of tools ActiveTools enables.
        /// </summary>
        private List<Level> CreateLevelsBase() {
            List<Level> _levels = new List<Level>();

            Level level = new Level();
            level.name = "Segment";
            level.elements.Add(new ElementPoint   (Centered(-100.0f, -100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint   (Centered( 100.0f,  100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(Centered(-100.0f, -100.0f), Centered(100.0f, 100.0f), ElementBase.State.Target));
            level.ActiveTools( "Segment");
            _levels.Add(level);

            level = new Level();
            level.name = "A Dot";
            level.elements.Add(new ElementPoint(Centered(-100.0f, -100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 100.0f,  100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(-100.0f,  100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 100.0f, -100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(   0.0f,    0.0f),  ElementBase.State.Target));
            level.ActiveTools( "Segment");
            _levels.Add(level);

            level = new Level();
            level.name = "Another Dot";
            level.elements.Add(new ElementPoint(Centered(-100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(   0.0f, -50.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( -40.0f,  150.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(  40.0f,  150.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(   0.0f,    0.0f), ElementBase.State.Target));
            level.ActiveTools( "Segment");
            _levels.Add(level);

            level = new Level();
            level.name = "2 Dots";
            level.elements.Add(new ElementPoint(Centered(-200.0f,-100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 200.0f,100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(-200.0f, 100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 200.0f,-100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 0.0f,-200.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered( 0.0f, 200.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(-100.0f,  0.0f), ElementBase.State.Target));
            level.elements.Add(new ElementPoint(Centered( 100.0f,  0.0f), ElementBase.State.Target));
            level.ActiveTools( "Segment");
            _levels.Add(level);

            level = new Level();
            level.name = "Triangle";
            level.elements.Add(new ElementPoint(Centered( 150.0f,  100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(-150.0f,  100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(Centered(-150.0f, 100.0f), Centered(150.0f, 100.0f), ElementBase.State.Target));
            // The apex y of -159.8 is 100 minus 259.8, the height of a triangle with a 300-wide
            // base and all sides equal, so the three targets form that triangle.
            level.elements.Add(new ElementLineSegment(Centered( 150.0f, 100.0f), Centered(0.0f, -159.8f), ElementBase.State.Target));
            level.elements.Add(new ElementLineSegment(Centered(-150.0f, 100.0f), Centered(0.0f, -159.8f), ElementBase.State.Target));
            level.ActiveTools( "Segment", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Mediatrice";
            level.elements.Add(new ElementPoint(Centered( 100.0f,     0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(-100.0f,     0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(Centered( 100.0f, 0.0f), Centered(-100.0f, 0.0f), ElementBase.State.Starter));
            // The target is the vertical line x = 0, which lies midway between the starter points
            // at x = 100 and x = -100.
            level.elements.Add(new ElementLine(Centered( 0.0f, 173.2f), Centered(0.0f, -173.21f), ElementBase.State.Target));
            level.ActiveTools( "Segment", "Line", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Perpendiculaire";
            level.elements.Add(new ElementPoint(Centered(0.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(100.0f, 0.0f), Centered(-100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(0.0f, -150.0f), Centered(0.0f, 150.0f), ElementBase.State.Target));
            level.ActiveTools( "Segment", "Line", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Perpendiculaire2";
            level.elements.Add(new ElementPoint(Centered(0.0f, -100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(100.0f, 0.0f), Centered(-100.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(0.0f, -150.0f), Centered(0.0f, 150.0f), ElementBase.State.Target));
            level.ActiveTools( "Segment", "Line", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Parallele";
            level.elements.Add(new ElementPoint(Centered(0.0f, -100.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(80.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(100.0f, 0.0f), Centered(-100.0f, 0.0f), ElementBase.State.Starter));
            // The target runs through y = -100, the same y as the starter point (0, -100), and is
            // horizontal like the starter line.
            level.elements.Add(new ElementLine(Centered(-200.0f, -100.0f), Centered(200.0f, -100.0f), ElementBase.State.Target));
            level.elements.Add(new ElementParallel(Centered(-200.0f, -100.0f), Centered(200.0f, -100.0f), Centered(0.0f, 0), ElementBase.State.Starter));
            level.ActiveTools( "Segment", "Line", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Carre";
            level.elements.Add(new ElementPoint(Centered(  0.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(Centered(150.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLine(Centered(100.0f, 0.0f), Centered(-100.0f, 0.0f), ElementBase.State.Starter));

            // The three targets close a 150 by 150 square with the starter points at (0, 0) and
            // (150, 0); the square shape added below spans the same four corners.
            level.elements.Add(new ElementLineSegment(Centered( 0.0f, -150.0f), Centered(150.0f, -150.0f), ElementBase.State.Target));
            level.elements.Add(new ElementLineSegment(Centered( 0.0f,    0.0f), Centered(  0.0f, -150.0f), ElementBase.State.Target));
            level.elements.Add(new ElementLineSegment(Centered(150.0f,   0.0f), Centered(150.0f, -150.0f), ElementBase.State.Target));

            level.elements.Add(new ElementParallel(Centered(150.0f, 0.0f), Centered(150.0f, -150.0f), Centered( 0.0f, -75.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementParallel(Centered(  0.0f, -150.0f), Centered(100.0f, -150.0f), Centered( 50.0f, 0.0f), ElementBase.State.Starter));

            level.elements.Add(new ElementLength(Centered(150.0f, 0.0f), Centered(150.0f, -150.0f), ElementBase.State.Starter, true));
            level.elements.Add(new ElementLength(Centered(  0.0f, 0.0f), Centered(  0.0f, -150.0f), ElementBase.State.Starter, true));

            level.elements.Add(new ElementAngleRight(Centered(150.0f, 0.0f), new Vector2(-150, 0), new Vector2(0, -150), ElementBase.State.Constructed));

            level.elements.Add(new ElementShapeQuadSquare(Centered(  0.0f, 0.0f), Centered(150.0f, 0.0f), Centered(150.0f, -150.0f), Centered(0.0f, -150.0f), ElementBase.State.Constructed));

            level.ActiveTools( "Segment", "Line", "Circle");
            _levels.Add(level);

            level = new Level();
            level.name = "Bissectrice";
            level.elements.Add(new ElementPoint(Centered(-200.0f, 0.0f), ElementBase.State.Starter)); 
            level.elements.Add(new ElementPoint(Centered(0.0f, 0.0f), ElementBase.State.Starter));
            level.elements.Add(new ElementLineHalf(Centered(-200.0f, 0.0f), Centered(100.0f, 0.0f), ElementBase.State.Starter));
            // This half-line heads along (1400, 1000) from (-200, 0), matching the second arm of
            // the angle added next.
            level.elements.Add(new ElementLineHalf(Centered(-200.0f, 0.0f), Centered(1200.0f, 1000.0f), ElementBase.State.Starter));

            level.elements.Add(new ElementAngleBase(Centered(-200.0f, 0.0f), new Vector2(300.0f, 0.0f), new Vector2(1400.0f, 1000.0f), ElementBase.State.Constructed));
            level.elements.Add(new ElementAngleRight(Centered(0.0f, 0.0f), new Vector2(300.0f, 0.0f), new Vector2(0.0f, 300.0f), ElementBase.State.Constructed));
            level.elements.Add(new ElementAngleFlat(Centered(200.0f, 0.0f), new Vector2(300.0f, 0.0f), new Vector2(0.0f, 300.0f), ElementBase.State.Constructed));
            // Direction (282, 90.4) has slope about 0.3206, the tangent of half the angle between
            // (1, 0) and (1400, 1000), so this target splits that angle in two.
            level.elements.Add(new ElementLineHalf(Centered(-200.0f, 0.0f), Centered(82.0f, 90.4f), ElementBase.State.Target));
            level.ActiveTools( "Segment", "HalfLine", "Line", "Circle");
            _levels.Add(level);

            Vector2 p1 = Centered(-200.0f, 0.0f);
            Vector2 p2 = Centered(-50.0f, -200.0f);
            Vector2 p3 = Centered(100.0f, 100.0f);
            level = new Level();
            level.name = "Cercle Circonscrit";
            level.elements.Add(new ElementPoint(p1, ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(p2, ElementBase.State.Starter));
            level.elements.Add(new ElementPoint(p3, ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(p1, p2, ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(p3, p2, ElementBase.State.Starter));
            level.elements.Add(new ElementLineSegment(p1, p3, ElementBase.State.Starter));
            // The centre (-25, -25) lies about 176.8 from p1, p2, p3 and from (150, 0) alike, so
            // the target circle passes through all three starter points.
            level.elements.Add(new ElementCircle(Centered(-25.0f, -25.0f), Centered(150, 0), ElementBase.State.Target));
            level.ActiveTools( "Segment", "HalfLine", "Line", "Circle", "Mediatrice");
            _levels.Add(level);

            return _levels;
        }

        /// <summary>
        /// Scans every book and each chapter name in list order and returns the first chapter whose
        /// levelIds contains levelName, or null if none does.
        /// </summary>
        public Chapter GetLevelChapter(string levelName) {
            foreach (var book in bookBank.Books) { 
                Debug.Log("Book " + book.name); 
                foreach (var chapterSheet in book.chapterNames) {
                    // Uses the same "LD/Chapter/" relative folder that chaptersPath reduces to
                    // elsewhere.
                    var chapterName = "LD/Chapter/" + chapterSheet;
                    // Each chapter is read again from its JSON file rather than taken from the
                    // chapter bank, so chapters never loaded into the bank are still searched.
                    var chapter = FileUtility.LoadJson<Chapter>(new Chapter(), chapterName);
                    if(chapter == null) {
                        Debug.LogWarning(chapterName + " couldn't be loaded");
                        continue;
                    }
                        
                    // The match is an exact id comparison, so a name still carrying a difficulty
                    // suffix only matches an id written the same way.
                    if (chapter.levelIds.Contains(levelName)) {
                        return chapter;
                    }
                } 
            }
            return null;
        }
    }

    /// <summary>
    /// Pairs a level id with a tutorial name; GetData and Deserialize use the same two keys, which
    /// keeps a serialize and deserialize round trip consistent.
    /// </summary>
    public class LevelTutoInfo : IJsonSerializable<LevelTutoInfo> {
        public string m_LvlID   = "";
        public string m_TutoName   = "";
        public LevelTutoInfo() { }

        public LevelTutoInfo(string _LvlID, string _TutoName) { // Constructor
            m_LvlID     = _LvlID;
            m_TutoName   = _TutoName;
        }
        /// <summary>
        /// The keys here must stay the same as the ones Deserialize reads, or round-tripped values
        /// fall back to their defaults.
        /// </summary>
        public Dictionary<string, object> GetData() {
            var data = new Dictionary<string, object>();
            data.Add("m_LvlID", m_LvlID);
            data.Add("m_TutoName", m_TutoName);
            return data;
        }

        /// <summary>
        /// Builds a new instance from the dictionary and leaves this one unchanged; a missing level
        /// id becomes "Unknow ID".
        /// </summary>
        public LevelTutoInfo Deserialize(Dictionary<string, object> data) {
            var jsonRequest = new JsonRequest(data);
            return new LevelTutoInfo {
                m_LvlID    = jsonRequest.OptionalStringField("m_LvlID", "Unknow ID"),
                m_TutoName  = jsonRequest.OptionalStringField("m_TutoName") 
            };
        }
        /// <summary>
        /// Serializes the dictionary from GetData, so any field added there is written out as well.
        /// </summary>
        public string Serialize() {
            return Json.Json.Serialize(GetData());
        }
    }
}
