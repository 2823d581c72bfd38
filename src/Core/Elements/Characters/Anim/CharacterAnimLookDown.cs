/*
 * Aims the CharacterAnimLookPos gaze cycle at (0, 1), set after base Start.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimLookDown : CharacterAnimLookPos
    {
        public override void Start()
        {
            base.Start();
            m_Pos = new Vector2(0.0f, 1.0f);
        }
    }
}
