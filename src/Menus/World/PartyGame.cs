/*
 * Runs the timed mini-game played on a world-map chapter. StartGame darkens the scene and records
 * the chapter. Update waits for the map scroll and the pillar, then spawns ten potato spawners and
 * the eye spawners. The game ends when the gauge empties or the last potato is gone. Every fade,
 * sound and end step is queued on one ActionManager that Update ticks each frame. m_Timestart
 * serves as the in-progress flag: it is nonzero from StartGame until EndGame zeroes it. EndGame
 * undoes the visual changes through chained action series, then hands control back to the world
 * map, or to the ending scene after chapter 7.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.App;
using Zenject;

namespace TalreLin.Geometry.Menus.World
{
	

	public class PartyGame : MonoBehaviour
	{
		#region injects

		[Inject] private AppStatusManager appStatusManager;

		#endregion

        #region public

        /// <summary>
        /// Score counter, reset to zero by StartGame.
        /// </summary>
        public int Point = 0;

        public GameObject m_EyeSlot;
        public GameObject m_EyePrefab;
        public GameObject m_PotaSpawnerPrefab;

        /// <summary>
        /// Overwritten every frame by Update as m_StartDuration + 120, so an inspector value does
        /// not last.
        /// </summary>
        public float m_Duration = 30.0f;
        public List<GameObject> m_LPatatoesSpawner = new List<GameObject>();
        /// <summary>
        /// Eye spawners created when the pillar is ready; UnactiveSpawners kills their monsters and
        /// deactivates them at the end.
        /// </summary>
        private List<GameObject> m_LEyeSpawner = new List<GameObject>();

        public float m_StartDuration = 3.0f;
        /// <summary>
        /// Goal per chapter, indexed by chapter minus one; Start appends seven entries after
        /// whatever the inspector already holds.
        /// </summary>
        public List<int> m_LGoalPoint = new List<int> { };

        public static PartyGame Instance;
        public int m_ChapterToActive;
        /// <summary>
        /// Time.time when StartGame ran, or 0 when no game is in progress; EndGame and the start
        /// check in Update both rely on that zero.
        /// </summary>
        public float m_Timestart = 0.0f;
        /// <summary>
        /// Static, so other scripts can read it; set true once the chapter scroll ends and false
        /// again in ActiveChap.
        /// </summary>
        public static bool isRunning = false;
        public TextMesh TXT_Point;
        public TextMesh TXT_Time;
        public TextMesh TXT_YourTurn;
        public TextMesh TXT_Congratulation1;
        public TextMesh TXT_Congratulation2;
        /// <summary>
        /// Set when exactly one potato remains, so that the count dropping to zero ends the game.
        /// </summary>
        public bool m_Uno = false;
        /// <summary>
        /// Remaining-time fraction scaled to 0–10000, recomputed each frame in Update.
        /// </summary>
        public int m_bonusTime = 0;
        [FormerlySerializedAs("m_Jauge")] public Gauge gauge;
        public int m_GoalPoint;
        public GameObject m_Laser = null;
        public ColumnController m_Pillier = null;
        public ScWorldMap m_WorldMap = null;
        private bool m_AfficionadosAppeared = false;
        private GameObject m_StageBack;
        private ActionManager mActManager = null;
        private GameObject m_PrevStageBack = null;
        private GameObject m_PrevStageFore = null;
        private GameObject m_ActualStageBack = null;
        private GameObject m_ActualStageFore = null;
        public GameObject m_GlowPartyGame = null;
        private Color m_OriginalColorOfPreviousChapter = Color.white;
        public List<GameObject> m_Toile = new List<GameObject>();
        public GameObject m_Particle;
        public GameObject m_BossCollider;


        public GameObject m_Tuto;
        public PartyGameTuto m_TutoPTG;
        private float m_StartTimeTuto = 0.0f;
        private float m_DurationTuto = 3.0f;
        private bool m_PlayTuto;

        /// <summary>
        /// Active state of the hidden aficionados object before StartGame turned it off, restored
        /// in ResetActualStage.
        /// </summary>
        private bool m_CurrentAficionnadosLastState = false;

        public BoucingPotatoes m_SelectedBP = null;

        private Color OriginalColorOfBG = Color.white;

        private ProgressionStatusManager ProgressionStatusManager
        {
            get { return ProgressionStatusManager.Instance; }
        }

        #endregion

        #region Private

        private void Awake()
        {
            // The single action queue for this game; nothing queued here animates unless Update
            // calls mActManager.Update.
            mActManager = new ActionManager();
            m_TutoPTG = m_Tuto.GetComponent< PartyGameTuto >(); 
        }

        /// <summary>
        /// Queues a fresh tutorial action every m_DurationTuto seconds while the tutorial is on. It
        /// switches the tutorial off for good once the gauge drops below its maximum, that is,
        /// after the first point is lost.
        /// </summary>
        private void UpdateTuto()
        {


            if (m_PlayTuto)
            {
                if (gauge.m_JaugePointMax > gauge.m_ActualPointValue)
                {
                    m_PlayTuto = false;
                    return;
                }

                if ((Time.time - m_StartTimeTuto) > m_DurationTuto)
                {
                    m_StartTimeTuto = Time.time;
                    mActManager.Add(m_TutoPTG.ComputeTuto());
                }

                // Stop tuto
                if (UnityEngine.Input.anyKeyDown)
                    m_TutoPTG.Stop();
            }
        }


        // Use this for initialization
        private void Start()
        {
            Instance = this;
            MonsterSpawner.m_MonsterCount = 0;
            MonsterSpawner.m_MonsterMax = 5;
            isRunning = false;
            // Goals for chapters 1 to 7 in order, so chapter 3 gets 9 points and chapter 7 gets
            // 20.
            m_LGoalPoint.Add(7);
            m_LGoalPoint.Add(9);
            m_LGoalPoint.Add(9);
            m_LGoalPoint.Add(11);
            m_LGoalPoint.Add(11);
            m_LGoalPoint.Add(14);
            m_LGoalPoint.Add(20);
            m_SelectedBP = null;
        }

        /// <summary>
        /// Creates ten potato spawners split between two anchor objects. Even indices go to
        /// PotatoesPosition1 and odd ones to PotatoesPosition3. Each spawner takes its potato type
        /// from the chapter's aficionados children, cycled by index.
        /// </summary>
        private void AficionadosAppears()
        {
            int nbPatoPerChapter = 10;
            // Uses child index chapter minus one here, while StartGame and ResetActualStage use
            // Mathf.Min(6, chapter).
            GameObject appearingChapter = GameObject.Find("Aficionados").transform.GetChild(m_ChapterToActive - 1).gameObject;

            GameObject[] arrayPositions = new GameObject[2];
            arrayPositions[0] = GameObject.Find("PotatoesPosition1");
            // Moves the tutorial object 10 units along z from the first anchor.
            m_Tuto.transform.position = arrayPositions[0].transform.position + new Vector3(0.0f, 0.0f, 10.0f);
            arrayPositions[1] = GameObject.Find("PotatoesPosition3");

            int[] arrayIndex = new[] { 0, 0 };
            float spawnerCooldown = 2.5f;
            var CoolDownTotal = nbPatoPerChapter * spawnerCooldown / 2.0f;

            for (int i = 0; i < nbPatoPerChapter; ++i)
            {
                int typeOfSide = i % 2;
                // Each side advances its own counter, so x offsets per side run -1.5, 0, 1.5, 3,
                // 4.5. The tiny z step i * 0.001 gives every spawner a distinct depth.
                Vector3 Deplacement = new Vector3(-1.5f + arrayIndex[typeOfSide] * 1.5f, 0, i * 0.001f);
                var NewPatatoSpawner = Instantiate(m_PotaSpawnerPrefab, arrayPositions[typeOfSide].transform.position + Deplacement, Quaternion.Euler(90, 0, 0));
                arrayIndex[typeOfSide]++;
                m_LPatatoesSpawner.Add(NewPatatoSpawner);

                ComboGoalManager.ComboType ComboTypeToCreate = ComboGoalManager.ComboType.Tri;
                NewPatatoSpawner.transform.parent = arrayPositions[typeOfSide].transform;
                // With 3 children, spawners 0..9 take types from children 0,1,2,0,1,2,0,1,2,0.
                ComboTypeToCreate = appearingChapter.transform.GetChild(i % appearingChapter.transform.childCount).GetComponent< BoucingPotatoes>().m_PoatoesType;
                m_LPatatoesSpawner[m_LPatatoesSpawner.Count - 1].GetComponent<PotatoesSpawner>().m_PoatoesType = ComboTypeToCreate;
            }
            // Guards Update so the spawning block runs once per game; StartGame clears it.
            m_AfficionadosAppeared = true;
        }

        /// <summary>
        /// Shows the gauge and grows its controller's y scale from 0 to 1 over 1.8 s, plus a sound.
        /// </summary>
        private void InitJauge()
        {
            gauge.gameObject.SetActive(true);
            var Vec3Controller = gauge.m_Controller.transform.localScale;
            Vec3Controller.y = 0.0f;
            gauge.m_Controller.transform.localScale = Vec3Controller;
            var ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.0f, 1.0f, 1.8f); ;
            ActInt.updateValueCallback += () => { var LVec3Controller = gauge.m_Controller.transform.localScale; LVec3Controller.y = ActInt.GetValue(); gauge.m_Controller.transform.localScale = LVec3Controller; };
            mActManager.Add(ActInt);

            var PlaySound = new ActionPlaySound("Sounds/GamePlay/glouglou", 1.0f, 0.0f);
            mActManager.Add(PlaySound);
            
        }

        // Update is called once per frame
        private void Update()
        {
            mActManager.Update();

            // With the default m_StartDuration of 3 this gives 123 s; chapter 7 sets
            // m_StartDuration to 0, giving 120 s.
            m_Duration = m_StartDuration + 120.0f;

            // Starts play only after StartGame set m_Timestart and the chapter scroll has stopped;
            // isRunning keeps this from repeating.
            if (!isRunning && m_Timestart != 0.0f && !m_WorldMap.m_ChapterSelect.m_IsScrolling)
            {
                OnScroolFinished();
                (ScBase.m_ScBaseInst as ScWorldMap).m_FakeScreen.GetComponent<Collider>().enabled = false;

                isRunning = true;
            }

            // Waits for the pillar to report its rock ready before showing the gauge and spawning.
            if (!m_AfficionadosAppeared && m_Pillier.m_RockReady)
            {
                InitJauge();
                GameObject.Find("UltraLaser").SetActive(false);

                AficionadosAppears();
                // Eye spawners are placed at each child of the slot named EyeChapter_ followed by
                // the chapter number.
                Transform TFEyeChapter = m_EyeSlot.transform.Find("EyeChapter_" + m_ChapterToActive);

                for (var i = 0; i < TFEyeChapter.childCount; ++i)
                {
                    m_LEyeSpawner.Add(Instantiate(m_EyePrefab, TFEyeChapter.GetChild(i).position, Quaternion.identity));
                }

                if (m_ChapterToActive == 1)
                {
                    m_PlayTuto = true;
                    // Backdating the start by half of m_Duration (about 61.5 s) makes the first 3
                    // s interval check in UpdateTuto pass at once, so the tutorial shows on the
                    // next frame.
                    m_StartTimeTuto = Time.time - m_Duration / 2.0f;
                }
            }      

            // Hides the your-turn text 3 s after the start duration has passed.
            if (m_Timestart != 0.0f && (Time.time - m_Timestart) > m_StartDuration + 3.0f)
            {
                TXT_YourTurn.GetComponent<Renderer>().enabled = false;
            }

            // Example: duration 123 and 61.5 s elapsed gives (61.5 / 123) * 10000 = 5000.
            m_bonusTime = (int)(((m_Duration - (Time.time - m_Timestart)) / m_Duration) * 10000);

            // Runs every frame while the gauge is empty; the m_Timestart check in EndGame keeps
            // the ending from repeating.
            if (gauge.m_ActualPointValue <= 0.0f)
            {
                EndGame();
            }


            // One
            if (isRunning && (RemaningPotatoes() == 1))
            {
                m_Uno = true;
            }

            if (isRunning && m_Uno == true && (RemaningPotatoes() == 0))
            {
                m_Uno = false;
                EndGame();
            }

            UpdateTuto();
        }

        /// <summary>
        /// Counts spawners that currently hold a potato; an empty list gives 0.
        /// </summary>
        public int RemaningPotatoes()
        {
            int Ret = 0;
            for (int i = 0; i < m_LPatatoesSpawner.Count; ++i)
            {
                if (m_LPatatoesSpawner[i].GetComponent<PotatoesSpawner>().m_Pota != null)
                    Ret++;
            }

            return Ret;
        }



        /// <summary>
        /// Runs once when the scroll finishes: the pillar starts appearing, the glow fades in
        /// (except chapter 7), and the canvases fade in.
        /// </summary>
        private void OnScroolFinished()
        {
			m_Pillier.StartAppears();
            if (m_ChapterToActive != 7)
            {
                InitGlow();
            }

            InitToile();
            m_Particle.SetActive(true);
        }

        /// <summary>
        /// Turns off the BG hue effect and tints it dark over 1.5 s. It keeps the original tint so
        /// RestoreBackGround can return to it, so it must run before that method.
        /// </summary>
        private void InitBackGround()
        {
            m_StageBack = GameObject.Find("BG");
            m_StageBack.GetComponent<HSVEffect>().enabled = false;

            Color Final = new Color(0.1f, 0.15f, 0.1f, 1.9f);

            OriginalColorOfBG = m_StageBack.GetComponent<Renderer>().material.GetColor("_TintColor");
            var AIBackToNormal = new ActionInterpolateTintColor(mActManager, m_StageBack, OriginalColorOfBG, Final, 1.5f, InterpolationUtility.Equations.Linear);
            mActManager.Add(AIBackToNormal);
        }

        /// <summary>
        /// Reverses InitBackGround: tints BG back to the saved colour, then turns its hue effect on
        /// again only after the fade, because the series runs its steps in order.
        /// </summary>
        private void RestoreBackGround()
        {
            var ActVec3 = new ActionSerie();

            m_StageBack = GameObject.Find("BG");

            Color Final = new Color(0.1f, 0.15f, 0.1f, 1.9f);

            var AIBackToNormal = new ActionInterpolateTintColor(mActManager, m_StageBack, Final, OriginalColorOfBG, 1.5f, InterpolationUtility.Equations.Linear);
            ActVec3.AddAction(AIBackToNormal);

            var ActDelegate = new ActionDelegate();
            ActDelegate.StartActionEvent += () => m_StageBack.GetComponent<HSVEffect>().enabled = true;
            ActVec3.AddAction(ActDelegate);

            mActManager.Add(ActVec3);
        }

        /// <summary>
        /// Picks the stage objects by digit in their names. prev is the chapter capped at 6 and act
        /// is one more. Chapter 3 gives prev "3" and act "4"; chapter 7 gives "6" and "7". The
        /// previous foreground is hidden and the previous background tinted dark, with its original
        /// tint saved.
        /// </summary>
        private void ComputeBackFore()
        {
            int prev = Mathf.Min(6, m_ChapterToActive );
            int act = Mathf.Min(6, m_ChapterToActive) + 1;

            foreach (Transform child in GameObject.Find("BackGround").transform)
            {
                if (child.gameObject.name.Contains(prev.ToString()))
                    m_PrevStageBack = child.gameObject;

                if (child.gameObject.name.Contains(act.ToString()))
                    m_ActualStageBack = child.gameObject;
            }

            foreach (Transform child in GameObject.Find("ForeGround").transform)
            {
                if (child.gameObject.name.Contains(prev.ToString()))
                    m_PrevStageFore = child.gameObject;

                if (child.gameObject.name.Contains(act.ToString()))
                    m_ActualStageFore = child.gameObject;
            }

            m_PrevStageFore.GetComponent<Renderer>().enabled = false;
            m_PrevStageBack.GetComponent<HSVEffect>().enabled = false;

            Color Final = new Color(0.1f, 0.1f, 0.1f, 1.0f);

            m_OriginalColorOfPreviousChapter = m_PrevStageBack.GetComponent<Renderer>().material.GetColor("_TintColor");
            var AIBackToNormal = new ActionInterpolateTintColor(mActManager, m_PrevStageBack, m_OriginalColorOfPreviousChapter, Final, 1.5f, InterpolationUtility.Equations.Linear);
            mActManager.Add(AIBackToNormal);
        }

        /// <summary>
        /// Fades the glow's _Alpha from 1 to 0 over 0.5 s, then disables its renderer.
        /// </summary>
        private void ResetGlow()
        {
            var Green = Color.green;
            Green.a = 1.0f;
            var ActSerie = new ActionSerie();

            var ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1.0f, 0.0f, 0.5f);
            ActInt.updateValueCallback += () => { m_GlowPartyGame.GetComponent<Renderer>().material.SetFloat("_Alpha", ActInt.GetValue()); };
            var ActEvent = new ActionDelegate();
            ActEvent.StartActionEvent += () => m_GlowPartyGame.GetComponent<Renderer>().enabled = false;
            ActSerie.AddAction(ActInt);
            ActSerie.AddAction(ActEvent);
            mActManager.Add(ActSerie);
        }

        /// <summary>
        /// Undoes ComputeBackFore. It tints the previous background back to its saved colour and
        /// re-enables its hue effect and foreground. Then it appends the world map's fade action
        /// for the other chapters, with arguments that differ from those StartGame used.
        /// </summary>
        private void RestoreBackFore()
        {
            var ActSerie = new ActionSerie();

            Color Final = new Color(0.1f, 0.1f, 0.1f, 1.0f);
            var AIBackToNormal = new ActionInterpolateTintColor(mActManager, m_PrevStageBack, Final, m_OriginalColorOfPreviousChapter, 1.5f, InterpolationUtility.Equations.Linear);

            var ActEvent = new ActionDelegate();
            ActEvent.StartActionEvent += () => { m_PrevStageBack.GetComponent<HSVEffect>().enabled = true; m_PrevStageFore.GetComponent<Renderer>().enabled = true; };

            ActSerie.AddAction(AIBackToNormal);
            ActSerie.AddAction(ActEvent);
            ActSerie.AddAction(m_WorldMap.ComputeLevelsFadeAction(m_WorldMap.GetLevelsWithout(new[] { m_ChapterToActive }), false, 0, 0.5f, 0.25f));
            mActManager.Add(ActSerie);
        }

        #endregion

        #region Public

        /// <summary>
        /// Entry point for a chapter game. c is 1-based and must be within m_LGoalPoint. The fields
        /// set here must be in place before Update can start play, because Update checks
        /// m_Timestart.
        /// </summary>
        public void StartGame(int c)
        {
            m_ChapterToActive = c;
            mActManager.Add(m_WorldMap.ComputeLevelsFadeAction(m_WorldMap.GetLevelsWithout(new[] { m_ChapterToActive }), false, 1.0f, 0, 0.5f));
            this.GetComponent<AudioSource>().Play();
            this.GetComponent<AudioSource>().volume = 0.4f * AudioManager.m_MusicVol;

            MonoSingleton<AudioAmbientManager>.Instance.SetActive(false);
            m_BossCollider.SetActive(m_ChapterToActive == 7);
            InitBackGround();
            ComputeBackFore();

            m_Laser.SetActive(true);
            Point = 0;
            m_LEyeSpawner.Clear();
            // Spawners from a previous game are only dropped from the lists here, not destroyed.
            m_LPatatoesSpawner.Clear();
            m_AfficionadosAppeared = false;
            m_Timestart = Time.time;

            if (m_ChapterToActive == 7)
            {
                // Chapter 7 skips the start delay.
                m_StartDuration = 0.0f;
            }

            // Gauge starts full at the chapter goal, e.g. 11 for chapter 4; the game ends when it
            // reaches 0.
            m_GoalPoint = m_LGoalPoint[c - 1];
            gauge.m_JaugePointMax = m_GoalPoint;
            gauge.m_ActualPointValue = m_GoalPoint;
            
            // Hides this chapter's aficionados object for the game and remembers whether it was
            // active.
            GameObject Aff = GameObject.Find("Aficionados").transform.GetChild(Mathf.Min(6, m_ChapterToActive)).gameObject;
            m_CurrentAficionnadosLastState = Aff.activeInHierarchy;
            Aff.SetActive(false);

        }

        /// <summary>
        /// Makes the glow visible at alpha 0 and fades _Alpha up to 0.6 over 0.5 s.
        /// </summary>
        private void InitGlow()
        {
            var Green = Color.green;
            Green.a = 0.0f;
            m_GlowPartyGame.GetComponent<Renderer>().enabled = true;
            m_GlowPartyGame.GetComponent<Renderer>().material.SetFloat("_Alpha", 0.0f);
            var ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.0f, 0.6f, 0.5f);
            ActInt.updateValueCallback += () => m_GlowPartyGame.GetComponent<Renderer>().material.SetFloat("_Alpha", ActInt.GetValue());
            mActManager.Add(ActInt);
        }

        /// <summary>
        /// Ends the game at most once per StartGame: zeroing m_Timestart makes later calls return
        /// at once. Visual restoration is queued rather than done here, so the pillar, stage and
        /// chapter activation follow over the next seconds.
        /// </summary>
        public void EndGame()
        {
            if (m_Timestart == 0.0f)
            {
                return;
            }
            this.GetComponent<AudioSource>().Stop();

            MonoSingleton<AudioAmbientManager>.Instance.SetActive(true);
            m_Particle.SetActive(false);
            m_Timestart = 0.0f;
            m_PlayTuto = false;
            gauge.gameObject.SetActive(false);
            m_Laser.SetActive(false);

            UnactiveSpawners();
            ComputeEndAction();
            // Progress records chapters capped at 6, so finishing chapter 7 stores 6.
            ProgressionStatusManager.Status.LastChapterPlayed = Mathf.Min(m_ChapterToActive, 6);
            ProgressionStatusManager.Save();
            if (m_ChapterToActive != 7)
            {
                ResetGlow();
            }

            ResetToile();

            //Check if finish game
            if(m_ChapterToActive == 7)
            {
                ProgressionStatusManager.Status.IsGameFinished = true;
                ProgressionStatusManager.Save();
                if (appStatusManager.VideoFeatureEnabled())
                    ScBase.m_ScBaseInst.LoadLevel("ScVideoEnd", true);
                else
                    ScBase.m_ScBaseInst.LoadLevel("ScWorldMap", true);
            }
        }

        /// <summary>
        /// Waits 3 s and starts the pillar's disappearance. The step's DoActionEvent returns true
        /// until m_Pillier.m_RockHide is set, and ActiveChap runs as the next step of the series.
        /// </summary>
        private void ComputeEndAction()
        {
            var ActSerie = new ActionSerie();
            var ActWait = new ActionWait(3.0f);

            var ActDelegate = new ActionDelegate();
            ActDelegate.StartActionEvent += () => m_Pillier.StartDisappears();
            ActDelegate.DoActionEvent += () => !m_Pillier.m_RockHide;

            var ActDelegate2 = new ActionDelegate();
            ActDelegate2.StartActionEvent += () => ActiveChap();


            ActSerie.AddAction(ActWait);
            ActSerie.AddAction(ActDelegate);
            ActSerie.AddAction(ActDelegate2);

            mActManager.Add(ActSerie);
        }

        /// <summary>
        /// Destroys any live potatoes and kills any spawned monsters, then deactivates all spawners
        /// so nothing spawns after the end.
        /// </summary>
        private void UnactiveSpawners()
        {
            for (int i = 0; i < m_LPatatoesSpawner.Count; i++)
            {
                if (m_LPatatoesSpawner[i].GetComponent<PotatoesSpawner>().m_Pota != null)
                {
                    Destroy(m_LPatatoesSpawner[i].GetComponent<PotatoesSpawner>().m_Pota.gameObject);
                }
                m_LPatatoesSpawner[i].SetActive(false);
            }

            for (int i = 0; i < m_LEyeSpawner.Count; ++i)
            {
                if (m_LEyeSpawner[i].GetComponent<MonsterSpawner>().m_Spawned != null)
                {
                    m_LEyeSpawner[i].GetComponent<MonsterSpawner>().m_Spawned.Die();
                }
                m_LEyeSpawner[i].SetActive(false);
            }

        }

        /// <summary>
        /// Final restoration after the pillar hides. Clearing isRunning here, with m_Timestart
        /// already 0, keeps Update from starting a new game by itself.
        /// </summary>
        private void ActiveChap()
        {
            RestoreBackGround();
            RestoreBackFore();
            ResetActualStage();
            isRunning = false;
        }

        /// <summary>
        /// Activates the object named B followed by the next chapter number, if one is found.
        /// </summary>
        public void WaitforSheperdAppear()
        {
            var Sheperd = GameObject.Find("B" + (m_ChapterToActive + 1));

            if (Sheperd != null)
            {
                Sheperd.SetActive(true);
            }
        }

        /// <summary>
        /// Reveals the next stage in order. First it tints its background over 2.5 s; then after 1
        /// s it restores the aficionados and shepherd. After another 1 s it shows the foreground
        /// and fades it in. Last, it tells the world map the chapter was just finished.
        /// </summary>
        private void ResetActualStage()
        {
            var ActSerie = new ActionSerie();

            Color Intermediate = m_ActualStageBack.GetComponent<Renderer>().material.GetColor("_TintColor");
            var AIBackToNormal = new ActionInterpolateTintColor(mActManager, m_ActualStageBack, Intermediate, m_OriginalColorOfPreviousChapter, 2.5f, InterpolationUtility.Equations.Linear);

            var action2 = new ActionInterpolateTintColor(mActManager, m_ActualStageFore, new Color(0, 0, 0, 0), new Color(0.5f, 0.5f, 0.5f, 0.5f), 2.5f, InterpolationUtility.Equations.Linear);
            var ActEvent = new ActionDelegate();
            ActEvent.StartActionEvent += () =>
            {
                GameObject.Find("Aficionados").transform.GetChild(Mathf.Min(6, m_ChapterToActive)).gameObject.SetActive(m_CurrentAficionnadosLastState);
                GameObject.Find("Shepherd").transform.GetChild(Mathf.Min(6, m_ChapterToActive)).gameObject.SetActive(true);
                var laser = GameObject.Find("UltraLaser");
                if (laser != null)
                {
                    laser.SetActive(false);
                }
                WaitforSheperdAppear();
            };

            var ActEvent2 = new ActionDelegate();
            ActEvent2.StartActionEvent += () =>
            {
                m_ActualStageBack.GetComponent<HSVEffect>().enabled = true;
                // Sets the foreground tint to transparent before enabling its renderer, so the
                // following 2.5 s fade starts from invisible.
                m_ActualStageFore.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0, 0, 0, 0));
                m_ActualStageFore.GetComponent<Renderer>().enabled = true;
                var Act37Coin = new ActionPlaySound("Sounds/Win_scale_echo", 1.0f, 0.0f);

                mActManager.Add(Act37Coin);
            };

            var ActEvent1 = new ActionDelegate();
            ActEvent1.StartActionEvent += () => 
            { 
                // These static flags are set before ActivateChapter is called on the world map.
                ScWorldMap.JustFinishChapter = true;
                ScWorldMap.GoToChapter = -1;
                (ScBase.m_ScBaseInst as ScWorldMap).ActivateChapter(m_ChapterToActive);
            };
            ActSerie.AddAction(AIBackToNormal);
            ActSerie.AddAction(new ActionWait(1.0f));
            ActSerie.AddAction(ActEvent);
            ActSerie.AddAction(new ActionWait(1.0f));
            var ActParallel = new ActionParallel();
            ActSerie.AddAction(ActEvent2);
            ActParallel.AddAction(action2);
            ActSerie.AddAction(ActParallel);
            ActSerie.AddAction(ActEvent1);

            var Act7Coin = new ActionPlaySound("Sounds/07-Coin", 1.0f, 0.0f);
            ActSerie.AddAction(Act7Coin);
            mActManager.Add(ActSerie);

        }

        /// <summary>
        /// Activates every canvas at alpha 0, then fades them all to full alpha over 0.5 s. W is
        /// captured by the callback and its alpha changed in place.
        /// </summary>
        private void InitToile()
        {
            var W = Color.white;
            W.a = 0.0f;

            foreach (GameObject tmp in m_Toile)
            {
                tmp.SetActive(true);
                tmp.GetComponent<Renderer>().material.color = W;
            }

            var ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.0f, 1.0f, 0.5f);
            ActInt.updateValueCallback += () => { W.a = ActInt.GetValue(); foreach (GameObject tmp in m_Toile) { tmp.GetComponent<Renderer>().material.color = W; } };
            mActManager.Add(ActInt);

        }

        /// <summary>
        /// Fades every canvas from full alpha to 0 over 0.5 s, then deactivates them once the fade
        /// has finished.
        /// </summary>
        private void ResetToile()
        {
            var W = Color.white;
            W.a = 1.0f;

            var ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1.0f, 0.0f, 0.5f);
            ActInt.updateValueCallback += () => { W.a = ActInt.GetValue(); foreach (GameObject tmp in m_Toile) { tmp.GetComponent<Renderer>().material.color = W; } };
            var ActDelegate = new ActionDelegate();
            ActDelegate.StartActionEvent += () => { foreach (GameObject tmp in m_Toile) { tmp.SetActive(false); } };

            var ActSerie = new ActionSerie();
            ActSerie.AddAction(ActInt);
            ActSerie.AddAction(ActDelegate);

            mActManager.Add(ActSerie);
        }


        #endregion
    }
}
