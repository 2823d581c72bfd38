// What the level screen needs for combo levels and tutorials besides what ScPlayLevel.cs builds:
// the prefabs their effects load by path.
using UnityEngine;
using UnityEngine.StandIn;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Registers the prefabs the combo context and the tutorials' hands load.</summary>
        static void PlayExtras()
        {
            // The trail a swipe leaves behind the finger.
            Runtime.RegisterPrefab("Fx/FxBubbleTrail", () =>
            {
                GameObject go = Obj("FxBubbleTrail");
                go.Add<TrailRenderer>();
                return go;
            });
            // The sparks that run along the sides of the context shape, round a context circle.
            foreach (string name in new[] { "SelectionLigne", "SelectionCercle", "SelectionCercle2" })
                Runtime.RegisterPrefab("Skin/ShapesHead/" + name, () => Obj(name).Add<ParticleSystem>().gameObject);
        }
    }
}
