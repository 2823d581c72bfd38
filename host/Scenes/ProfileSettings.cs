// The profile's settings shown on the world map: the difficulty choice and the dominant hand.
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.ProfileSettings;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The difficulty choice (the world map's m_DifficultyChoice, returned) anchored at the bottom
        /// left of the camera's view, and the dominant hand button at the bottom right; sizes are
        /// reference-screen pixels, scaled to the camera's units.
        /// </summary>
        public static GameObject ProfileSettings(Camera cam)
        {
            float px = cam.orthographicSize * 2 / 768;
            GameObject choice = Obj("DifficultyChoice");
            choice.Add<GUIAnchor>(a => { a.m_Cam = cam; a.m_ViewportPosition = new Vector3(0.2f, 0.08f, 10); });
            GameObject current = Obj("BtChangeDifficulty", choice.transform, 0, 75 * px);
            GameObject DifficultyMesh(Difficulty d) => Quad("Mesh" + d, current.transform, -60 * px, 0, 40 * px, 40 * px, "Images/WorldMap/Difficulty/" + d);
            current.Add<DifficultyButton>(b =>
            {
                b.m_MeshEasy = DifficultyMesh(Difficulty.Easy);
                b.m_MeshNormal = DifficultyMesh(Difficulty.Normal);
                b.m_MeshHard = DifficultyMesh(Difficulty.Hard);
                b.m_BtChange = Text("DifficultyText", current.transform, 10 * px, 0);
                // On the map: a new difficulty rebuilds it.
                b.m_BtIsOnTower = true;
            });
            foreach (Difficulty d in new[] { Difficulty.Easy, Difficulty.Normal, Difficulty.Hard })
            {
                GameObject item = Button("Bt" + d, choice.transform, ((int)d - 1) * 110 * px, 20 * px, 100 * px, 44 * px, "Images/WorldMap/Difficulty/Button", "");
                item.GetComponentInChildren<TextMesh>().gameObject.Add<TextMeshLocalizer>(l => l.Key = "Profile." + d);
                item.Add<DifficultyButtonItem>(i => i.m_Diff = d);
            }

            GameObject hand = Obj("DominantHand");
            hand.Add<GUIAnchor>(a => { a.m_Cam = cam; a.m_ViewportPosition = new Vector3(0.72f, 0.08f, 10); });
            GameObject bt = Button("BtDominantHand", hand.transform, 0, 20 * px, 160 * px, 44 * px, "Images/WorldMap/Hand/Button", "");
            bt.GetComponentInChildren<TextMesh>().gameObject.Add<TextMeshLocalizer>(l => l.Key = "Profile.ChangeHand");
            bt.Add<DominantHandButton>(b =>
            {
                b.m_BtChange = bt.GetComponentInChildren<TextMesh>();
                b.m_CurrentState = Text("HandText", hand.transform, 0, 70 * px);
                b.LeftHand = Quad("LeftHand", hand.transform, -110 * px, 20 * px, 40 * px, 40 * px, "Images/WorldMap/Hand/Left");
                b.RightHand = Quad("RightHand", hand.transform, 110 * px, 20 * px, 40 * px, 40 * px, "Images/WorldMap/Hand/Right");
            });
            return choice;
        }
    }
}
