/*
 * Aims the CharacterAnimLookPos gaze cycle at (1, 1), set after base Start.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Anim
{
    public class CharacterAnimLookDownRight : CharacterAnimLookPos
    {
        public override void Start()
        {
            base.Start();
            m_Pos = new Vector2(1.0f, 1.0f);
        }
    }
}
