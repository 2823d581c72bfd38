/*
 * Draws a Picmin-theme line element as a branch, with the state choosing among shared static
 * materials and a width. SetSkinInfoFromState records whether the width moved.
 * UpdateNeedRecomputeLPnt reports that flag once to its caller and clears it, so each width change
 * leads to one point recomputation.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Picmin
{
    public class SkinPicminLine : SkinLineBase
    {

        /// <summary>
        /// These four materials are shared across instances and are all loaded together while the
        /// first one is still null.
        /// </summary>
        static private Material m_MatBrancheMorte = null;
        static private Material m_MatBrancheVivante = null;
        static private Material m_MatBrancheVivanteFeuilles = null;
        static private Material m_MatSnake = null;

        public bool m_WidthHasChanged = false;

        public SkinPicminLine(ElementBase element) : base(element)
        {
            LoadTex();
            m_Material = m_MatBrancheMorte;
            m_Width = 7f;
            SetColor(Color.white);
        }

        override public SkinBase Clone()
        {
            SkinPicminLine v_CloneSkin = new SkinPicminLine(element);
            v_CloneSkin.Copy(this);
            return v_CloneSkin;
        }

        private void LoadTex()
        {
            if (m_MatBrancheMorte == null)
            {
                m_MatBrancheMorte = (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheMorte");
                m_MatBrancheVivante = (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");
                m_MatBrancheVivanteFeuilles = (Material)Resources.Load("Skin/PicMin/EltLine/MatBrancheVivanteFeuilles");
                m_MatSnake = (Material)Resources.Load("Skin/PicMin/EltLine/MatSnake");
            }
            if (m_MatBrancheMorte == null || m_MatBrancheVivante == null || m_MatBrancheVivanteFeuilles == null || m_MatSnake == null)
            {
                Debug.Log("Erreur de lecture des Material MatPicmin");
            }

            // Integer division of the texture's pixel width: 256 gives 64. It is recomputed on
            // every LoadTex call, that is, on each construction.
            m_PatchLength = m_MatBrancheMorte.mainTexture.width / 4;
        }

        public override bool UpdateNeedRecomputeLPnt()
        {
            // Consume-once: a second call after the same change returns false.
            if (m_WidthHasChanged)
            {
                m_WidthHasChanged = false;
                return true;
            }
            return false;
        }

        public override void SetSkinInfoFromState(ElementBase.State _State)
        {
            float v_OldWidth = m_Width;
            state = _State;
            // Default width for every state; only the Target states widen it.
            m_Width = 5f;

            // States not listed keep their previous material but still get width 5.
            switch(_State)
            {
                case ElementBase.State.Target:
                case ElementBase.State.Target2:
                    m_Material = m_MatBrancheMorte;
                    m_Width = 10f;
                    break;

                case ElementBase.State.TargetComplete:
                    m_Material = m_MatBrancheVivanteFeuilles;
                    break;

                case ElementBase.State.Constructed:
                    m_Material = m_MatBrancheVivanteFeuilles;
                    break;

                case ElementBase.State.Starter:
                    m_Material = m_MatBrancheVivante;
                    break;
            }

            // For example, Target (10) followed by Constructed (5) sets true, while Constructed
            // followed by Starter stays at 5 and sets false.
            m_WidthHasChanged = v_OldWidth != m_Width;
        }
    }
}
