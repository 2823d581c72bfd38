/*
 * Draws a night-theme length element as a ribbon between the element's two points, using a shared
 * material. Construction loads that material once for all instances and colors the skin from the
 * element's group. SetSkinInfoFromState then sets width 8 and the renderer texture for the state
 * and asks for the mesh and point list to be recomputed. Copy and ForceRecomputLPnt raise
 * m_WidthHasChanged so that a clone or a forced refresh rebuilds.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Nigth
{
    public class SkinNightLength : SkinLengthBase
    {
        private ElementBase.State m_State;
        /// <summary>
        /// Shared by every instance and loaded on the first construction.
        /// </summary>
        static private Material m_MatNightSnake = null;
        public bool m_WidthHasChanged = false;

        //Element longueur dessiné sous la forme d'un serpent.
        public SkinNightLength(ElementBase element) : base(element)
        {
            LoadTex();
            m_Material = m_MatNightSnake;
            // Starting width. The first SetSkinInfoFromState call sets it to 8, which counts as a
            // width change.
            m_Width = 20f;

            if (element != null)
            {
                SetColor(ColorManager.m_Inst.GetColorFromGroup(element.m_GroupID));
            }
        }
		
        override public SkinBase Clone()
        {
            SkinNightLength v_CloneSkin = new SkinNightLength(element);
            v_CloneSkin.Copy(this);
            return v_CloneSkin;
        }

        override public void Copy(SkinBase _Src)
        {
            base.Copy(_Src);
            SkinNightLength v_Src = (SkinNightLength)_Src;
            m_State = v_Src.m_State;
            // Always raised so the clone recomputes its points even when its width already
            // matches.
            m_WidthHasChanged = true;
        }
		
        private void LoadTex()
        {
            if (m_MatNightSnake == null)
            {
                m_MatNightSnake = (Material)Resources.Load("Skin/Night/MatLength");
            }
            if (m_MatNightSnake == null)
            {
                Debug.Log("Erreur de lecture des Material MatLength");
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
            m_State = _State;
            // Overrides the group color set in the constructor on every state change.
            color = Color.white;
            switch (_State)
            {
                case ElementBase.State.Default:
                case ElementBase.State.Satisfy:
                case ElementBase.State.Starter:
                case ElementBase.State.StarterShock:
                case ElementBase.State.Target:
                    m_Width = 8f;
                    if (m_SkinFxMeshBehaviour != null)
                    {
						m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/snakes/grisRuban");

						// Runs only when the effect mesh exists. m_ForceRecomputeMesh stays set,
						// but m_WidthHasChanged is overwritten at the end of this method.
						ForceRecomputLPnt();
                    }
                    break;

                case ElementBase.State.Contextible:
                    m_Width = 8f;
                    if (m_SkinFxMeshBehaviour != null)
                    {
                        m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/snakes/gris");

                        ForceRecomputLPnt();
                    }
                    break;
            }

            // True only when the width actually moved, for example 20 to 8 on the first call. A
            // later call going from 8 to 8 stores false even after ForceRecomputLPnt.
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

        public override List<Vector2> GetLPntShape()
        {
            // Casts element to ElementLength, so a skin whose element is of another type throws
            // InvalidCastException here.
            return ElementLineSegment.GetPntShapeLL(((ElementLength)element).m_P1, ((ElementLength)element).m_P2);
        }
    }
}
