/*
 * Draws a Picmin-theme length element with a shared snake material, colored by the element's
 * group. SetSkinInfoFromState ignores which state it receives as far as looks go: the width is
 * always 10 and the material is always the snake one.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Picmin
{
    public class SkinPicminLength : SkinLengthBase
    {
        /// <summary>
        /// Shared by every instance and loaded only while still null.
        /// </summary>
        static private Material m_MatSnake = null;
        public bool m_WidthHasChanged = false;

        //Element longueur dessiné sous la forme d'un serpent. Thème Picmin.
        public SkinPicminLength (ElementBase element) : base(element)
        {
            LoadTex();
            m_Material = m_MatSnake;
            m_Width = 20f;

            if (element != null)
            {
                SetColor(ColorManager.m_Inst.GetColorFromGroup(element.m_GroupID));
            }
        }

        override public SkinBase Clone()
        {
            SkinPicminLength v_CloneSkin = new SkinPicminLength(element);
            v_CloneSkin.Copy(this);
            return v_CloneSkin;
        }

        private void LoadTex()
        {
            if (m_MatSnake == null)
            {
                m_MatSnake = (Material)Resources.Load("Skin/PicMin/Snake/MatSnake");
            }
            if (m_MatSnake == null)
            {
                Debug.Log("Erreur de lecture des Material MatPicmin");
            }

            // Set to -1 rather than derived from a texture width.
            m_PatchLength = -1f;
        }

        public void ForceRecomputLPnt()
        {
            m_WidthHasChanged = true;
            m_ForceRecomputeMesh = true;
        }

        public override void SetSkinInfoFromState(ElementBase.State _State)
        {
            float v_OldWidth = m_Width;
            // Every state gets width 10, so m_WidthHasChanged is true only on the first call after
            // construction (20 to 10) and false on every later call.
            m_Width = 10f;
            switch (_State)
            {
                // The only branch is default, so any state restores the snake material.
                default:
                    m_Material = m_MatSnake;
                    break;
            }
            state = _State;
            m_WidthHasChanged = v_OldWidth != m_Width;
        }

        public override int GetNbAtlasLine()
        {
            return 1;
        }
        public override float GetAtlasSpeed()
        {
            return 0f;
        }
    }
}
