/*
 * Plays the end-of-chapter amulet scene and then leaves it. When m_DoAmulette is set, Start builds
 * one ActionSerie that does these steps in the order added: fade to black, load the ScTower demo
 * view, partly clear the overlay, grow the amulet, spawn particles, widen its orbit, zoom to the
 * door, shrink the orbit and hand control to the tower's door mode. Update advances that serie
 * each frame, and in Load mode it moves the amulet on its orbit. OnGUI draws whatever those steps
 * write into the rect and opacity fields. Without the flag, releasing Fire1 leaves for the world
 * map, the end video or the chapter menu. FinishAnim queues a second serie that shrinks and fades
 * everything, then destroys the object.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using TalreLin.Geometry.Menus.Tower;
using TalreLin.Geometry.Menus.World;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Menus.Levels
{
    public class AmuletVictory : MonoBehaviour
    {

        /// <summary>
        /// Runs the queued series; it only advances from Update, so nothing animates if Update
        /// returns early.
        /// </summary>
        private ActionManager mActManager;


        /// <summary>
        /// Amulet rect in GUIUtility's real coordinates, converted in OnGUI; every step keeps it
        /// centred on zoomPosition.
        /// </summary>
        Rect m_RctAmulette = new Rect(0, 0, 0, 0);
        public Camera m_CameraParticle;
        private Texture2D m_AmuletteTex, m_BlackTex;
        private GameObject m_ParticleAmulette;
        private float m_AmuletteOpacite = 1;
        private float m_BlackOpacite;

        /// <summary>
        /// Start lasts until the particle-spawn step sets Load; only Load runs UpdateAmulette.
        /// </summary>
        public enum Mode
        {
            Start,
            Load,
        }
        public Mode m_Mode;


        /// <summary>
        /// Orbit radius, ramped 0→150 and back to 0. The wobble in UpdateAmulette scales by
        /// m_Radius/150, so it is full at 150 and gone at 0.
        /// </summary>
        private float m_Radius;



        /// <summary>
        /// While true, UpdateAmulette replaces the size with a pulsing 100-unit square. FinishAnim
        /// clears it so the shrink interpolation controls the size.
        /// </summary>
        public bool m_ForceSize = true;
        /// <summary>
        /// Chooses between the animated sequence and the click-to-leave path in Update, and also
        /// decides whether the amulet texture is drawn.
        /// </summary>
        private readonly bool m_DoAmulette;

        private string[] m_AmulettePath;

        void Awake()
        {
            mActManager = new ActionManager();

            // One resource path per amulet name, in AmuletManager order, so Start can pick the
            // texture by stage index.
            m_AmulettePath = new string[AmuletManager.GetNb()];
            for (int i = 0; i < m_AmulettePath.Length; i++)
                m_AmulettePath[i] = "Images/ChapterContent/amulettes/" + AmuletManager.GetName(i);
        }

        void Start()
        {
            Chapter CurrentChap = LevelManager.Instance.currentChapter;

            m_BlackTex = (Texture2D)Resources.Load("Std/Tex/Simple/Black64");

            // An index outside the table falls back to the first amulet, so a stage index of -1
            // shows amulet 0.
            int which = ScTower.GetStageIndexFromChapterPto(LevelManager.Instance.currentChapter);
            if (which < 0 || which >= m_AmulettePath.Length)
                which = 0;

            m_AmuletteTex = (Texture2D)Resources.Load(m_AmulettePath[which]);


            // Zero size at zoomPosition makes the grow step expand the amulet from the screen
            // centre.
            m_RctAmulette = new Rect(GUIUtility.zoomPosition.x, GUIUtility.zoomPosition.y, 0, 0);

            GameObject Temp = (GameObject)Resources.Load("Skin/Mario/TexturePoudre/AmuletteParticle");


            ActionSerie ActSerie = new ActionSerie();


            // Fade to black over 2.5 s, then ActDl switches scenes, then ActV2 lifts the overlay
            // to 0.6 opacity.
            ActionInterpolate ActV = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0, 1, 2.5f);

            ActV.updateValueCallback += () => m_BlackOpacite = ActV.GetValue();

            ActionDelegate ActDl = new ActionDelegate();
            ActDl.StartActionEvent += () =>
            {
                ScTower.m_ModeToLoad = ScTower.Mode.Demo;
                // Demo zoom 0.6 at x 512 and the stage's centre y; ActZMove starts from the same
                // zoom and point, so the camera continues without a jump.
                ScTower.SetDemoZoomPos(0.6f, new Vector2(512, ScTower.GetStageCenterFromChapterPto(LevelManager.Instance.currentChapter).y));

                Application.LoadLevel("ScTower");
            };

            ActionInterpolate ActV2 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1, 0.6f, 2.5f);

            ActV2.updateValueCallback += () => m_BlackOpacite = ActV2.GetValue();

            ActSerie.AddAction(ActV);
            ActSerie.AddAction(ActDl);
            ActSerie.AddAction(ActV2);
            
            ActionInterpolateVec ActInt = new ActionInterpolateVec(InterpolationUtility.Equations.Linear, Vector2.zero,
                                                    new Vector2(100, 100), 1.5f);
            ActInt.m_UpdateValue += () =>
                    {
                        // Only x is used for both sides, and position is offset by half the size.
                        // At value 50 the rect is 50×50 with x = zoomPosition.x − 25.
                        m_RctAmulette.width = m_RctAmulette.height = ActInt.GetValue().x;

                        m_RctAmulette.x = GUIUtility.zoomPosition.x - ActInt.GetValue().x / 2;
                        m_RctAmulette.y = GUIUtility.zoomPosition.y - ActInt.GetValue().x / 2;
                    };

            ActSerie.AddAction(ActInt);

            ActionDelegate ActDel = new ActionDelegate();
            ActDel.StartActionEvent += () =>
                {

                    m_ParticleAmulette = Instantiate(Temp, Vector3.zero, Quaternion.identity);
                    m_ParticleAmulette.transform.parent = gameObject.transform;

                    // From here UpdateAmulette runs every frame and overrides the position the
                    // grow step set.
                    m_Mode = Mode.Load;
                };

            ActSerie.AddAction(ActDel);




            ActionInterpolate ActIntRad = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0, 150, 2);

            ActIntRad.updateValueCallback += () =>
                    {
                        m_Radius = ActIntRad.GetValue();
                    };

            ActSerie.AddAction(ActIntRad);

            ActionWait ActWait = new ActionWait(1f);



            ActSerie.AddAction(ActWait);
            // Zooms from 0.6 to 0.45 while moving from the stage centre to the door rect's centre
            // over 2 s.
            ActionZoomMove ActZMove = new ActionZoomMove(0.6f, 0.45f,
                                              new Vector2(512, ScTower.GetStageCenterFromChapterPto(LevelManager.Instance.currentChapter).y),
                                              ScTower.m_DoorRect.center,
                                              2.0f);



            ActSerie.AddAction(ActZMove);


            ActionInterpolate ActIntRad2 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 150, 0, 1);

            ActIntRad2.updateValueCallback += () =>
                    {
                        m_Radius = ActIntRad2.GetValue();
                    };

            ActSerie.AddAction(ActIntRad2);

            ActionDelegate ActDel2 = new ActionDelegate();
            ActDel2.StartActionEvent += () =>
                {
                    ((ScTower)ScBase.m_ScBaseInst).ChangeMode(ScTower.Mode.Door);


                    // Destroy is deferred to the end of the frame, so the door-button update below
                    // still runs after this call.
                    DestroyParticle();
                    Destroy(gameObject);

                    // The finished stage's door button keeps Won if it was already won, otherwise
                    // becomes Unlock, and is made active either way. The index comes from the
                    // chapter captured at the start of Start.
                    if (((ScTower)ScBase.m_ScBaseInst).m_LDoorButtons[ScTower.GetStageIndexFromChapterPto(CurrentChap)].GetState() != ScTower.ButtonDoor.StateV.Won)
                        ((ScTower)ScBase.m_ScBaseInst).m_LDoorButtons[ScTower.GetStageIndexFromChapterPto(CurrentChap)].SetState(ScTower.ButtonDoor.StateV.Unlock);

                    ((ScTower)ScBase.m_ScBaseInst).m_LDoorButtons[ScTower.GetStageIndexFromChapterPto(CurrentChap)].active = true;

                };

            ActSerie.AddAction(ActDel2);

            // Without the flag the serie is built but never queued.
            if (m_DoAmulette)
                mActManager.Add(ActSerie);
         

        }

        void Update()
        {
            if (!m_DoAmulette)
            {

                // Records the chapter to return to and marks it just finished. Chapter 7 goes to
                // the end video and other chapters to the world map; when the world map is
                // disabled, the chapter menu loads instead.
                if (UnityEngine.Input.GetButtonUp("Fire1"))
                {
                    ScWorldMap.GoToChapter = ScWorldMap.CurrentChapterNumber;
                    ScWorldMap.JustFinishChapter = true;
                    
                    if(ScWorldMap.EnableWorldMap)
                    {
                        Debug.Log(ScWorldMap.CurrentChapterNumber);
                        if (ScWorldMap.CurrentChapterNumber != 7)
                            ScBase.m_ScBaseInst.LoadLevel("ScWorldMap");
                        else
                            ScBase.m_ScBaseInst.LoadLevel("ScVideoEnd");
                    }
                    else
                    {
                        Application.LoadLevel("ScMenuChapter");
                    }

                }

                // Returning here skips mActManager.Update, so series queued by FinishAnim do not
                // advance on this path.
                return;
            }

            mActManager.Update();

            switch (m_Mode)
            {
                case Mode.Load:
                    {
                        UpdateAmulette();
                    }
                    break;
                default:
                    break;
            }
        }

        public void UpdateAmulette()
        {
            m_RctAmulette.x = GUIUtility.zoomPosition.x - m_RctAmulette.width / 2;
            // Circles the centre at the orbit radius using real time, which ignores timeScale,
            // plus a fast wobble. At radius 150 the wobble adds up to ±5 units horizontally and
            // ±10 vertically.
            m_RctAmulette.x += Mathf.Cos(Time.realtimeSinceStartup) * (m_Radius + Mathf.Sin(Time.realtimeSinceStartup * 10) * 5 * (m_Radius / 150));

            m_RctAmulette.y = GUIUtility.zoomPosition.y - m_RctAmulette.height / 2;
            m_RctAmulette.y += Mathf.Sin(Time.realtimeSinceStartup) * (m_Radius + Mathf.Cos(Time.realtimeSinceStartup * 10) * 10 * (m_Radius / 150));

            // Cos·0.3 + 0.7 keeps the amulet's alpha between 0.4 and 1.0.
            m_AmuletteOpacite = Mathf.Cos(Time.realtimeSinceStartup * 2) * 0.3f;
            m_AmuletteOpacite += 0.7f;

            if (m_ForceSize)
            {
                m_RctAmulette.width = m_RctAmulette.height = 100;
                // The size is reset to 100 before zooming, so the factor (1.3 ± 0.5, i.e.
                // 0.8..1.8) does not compound from frame to frame.
                m_RctAmulette = GeometryUtility.ZoomRect(m_RctAmulette, 1.3f + Mathf.Cos(Time.realtimeSinceStartup) * 0.5f);
            }


            if (m_ParticleAmulette != null)
            {
                // The particles follow the amulet's centre, converted into the particle camera's
                // space.
                m_ParticleAmulette.gameObject.transform.position = GUIUtility.V2RealToV3Cam(m_RctAmulette.center);
            }
        }


        /// <summary>
        /// Draws the full-screen black overlay at its alpha, renders the particle camera, then
        /// draws the amulet at its alpha. The alpha is reset to 1 at the end so later GUI drawing
        /// is not tinted.
        /// </summary>
        void OnGUI()
        {
            Color col = GUI.color;

            col.a = m_BlackOpacite;

            GUI.color = col;
            GUI.DrawTexture(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard), m_BlackTex);



            col.a = m_AmuletteOpacite;

            GUI.color = col;

            if(m_CameraParticle != null)
            {
                m_CameraParticle.Render();
            }


            if (m_DoAmulette)
                GUI.DrawTexture(GUIUtility.AdaptRealToScreen(m_RctAmulette), m_AmuletteTex);

            col.a = 1;
            GUI.color = col;
        }

        /// <summary>
        /// Stops the size override first; otherwise UpdateAmulette would keep forcing the size
        /// while the shrink runs.
        /// </summary>
        public void FinishAnim()
        {
            m_ForceSize = false;

            ActionSerie ActSe = new ActionSerie();

            ActionParallel ActP = new ActionParallel();

            ActionInterpolate ActIntRad = new ActionInterpolate(InterpolationUtility.Equations.Linear, 150, 0, 1);

            ActIntRad.updateValueCallback += () =>
                    {
                        m_Radius = ActIntRad.GetValue();
                    };

            // The shrink starts from the width at the time of the call and reaches zero in 1.5 s,
            // in parallel with the radius dropping to 0.
            ActionInterpolateVec ActInt = new ActionInterpolateVec(InterpolationUtility.Equations.Linear, new Vector2(m_RctAmulette.width, m_RctAmulette.width)
                                                                    , Vector2.zero, 1.5f);
            ActInt.m_UpdateValue += () =>
                    {
                        m_RctAmulette.width = m_RctAmulette.height = ActInt.GetValue().x;

                        m_RctAmulette.x = GUIUtility.zoomPosition.x - ActInt.GetValue().x / 2;
                        m_RctAmulette.y = GUIUtility.zoomPosition.y - ActInt.GetValue().x / 2;
                    };


            ActP.AddAction(ActInt);
            ActP.AddAction(ActIntRad);

            ActSe.AddAction(ActP);


            ActionDelegate ActDel = new ActionDelegate();
            ActDel.StartActionEvent += () =>
            {
                DestroyParticle();

            };

            ActSe.AddAction(ActDel);


            // Starts from the overlay's current alpha, for example 0.6 after Start's serie, and
            // fades it to 0.
            ActionInterpolate ActV = new ActionInterpolate(InterpolationUtility.Equations.Linear, m_BlackOpacite, 0, 2.5f);

            ActV.updateValueCallback += () => m_BlackOpacite = ActV.GetValue();

            ActSe.AddAction(ActV);


            ActionDelegate ActDel2 = new ActionDelegate();
            ActDel2.StartActionEvent += () =>
            {
                Destroy(gameObject);
            };

            ActSe.AddAction(ActDel2);



            mActManager.Add(ActSe);
        }

        /// <summary>
        /// Clearing the reference makes a later call, from either serie, do nothing.
        /// </summary>
        public void DestroyParticle()
        {
            if (m_ParticleAmulette != null)
                Destroy(m_ParticleAmulette);
            m_ParticleAmulette = null;
        }





    }

}
