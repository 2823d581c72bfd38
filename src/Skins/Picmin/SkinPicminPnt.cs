/*
 * Draws a Picmin-theme point as a character's head whose eyes look toward the mouse. Nine
 * characters and their head textures are built once into a static table on the first construction.
 * Each new skin then picks one at random, never the same as the previous pick. SetState_LL chooses
 * which head of that character to show. Draw sizes a rect around the point, animates it for the
 * happy or stoned head and for the ghost head, and draws the head and then the eyes. Turning the
 * point stoned also queues one ActionPntIsStoned for its element.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;
using System.Collections.Generic;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Skins.Picmin
{

    public class SkinPicminPnt : SkinPntBase
    {
        /// <summary>
        /// Shared across all instances, so two skins created one after another get different
        /// characters.
        /// </summary>
        static private int m_LastRandomPersonnage = -1;

        /// <summary>
        /// Filled on the first construction; a null entry at index 0 marks the table as not yet
        /// built.
        /// </summary>
        static readonly private Personnage[] m_APersonnage = new Personnage[9];

        /// <summary>
        /// Random per-skin phase offset of 0 to 5 seconds, so the animations of several points
        /// don't pulse in step.
        /// </summary>
        private float m_DecalTimer = 0f;

        /// <summary>
        /// Refers to an entry of the shared table; a clone shares the same entry.
        /// </summary>
        public Personnage m_CurrentPersonnage;

        /// <summary>
        /// One of the current character's sets. Draw compares it by reference to choose the
        /// animation.
        /// </summary>
        public HeadTextureSet m_CurrentHead;

        //Infos d'animation
        private RealRect m_RRect = null;


        public class HeadTextureSet
        {
            public Texture2D m_TexHead;
            public Texture2D m_TexEye;

            /// <summary>
            /// The eye texture path is the head path plus "Oeil". Resources.Load returns null when
            /// the asset is absent, and Draw then skips the eyes.
            /// </summary>
            public void ResourcesLoadTex(string name)
            {
                m_TexHead = (Texture2D)Resources.Load(name);
                m_TexEye = (Texture2D)Resources.Load(name +  "Oeil");
            }
        }

        public class Personnage
        {
            public string m_name = "";

            public HeadTextureSet m_HeadEffraye;
            public HeadTextureSet m_HeadHeureux;
            public HeadTextureSet m_HeadHypnotise;
            public HeadTextureSet m_HeadTarget;
            public HeadTextureSet m_HeadTarget2;

            public Personnage(string name)
            {
                m_name = name;
                // The constructor uses the Chloe folder layout, where each file is named after the
                // character. The Target head is one generic texture loaded for every character.
                LoadTexChloe(name);
            }

            /// <summary>
            /// Loads from the Picmin folder for each character and does not assign m_HeadTarget2.
            /// </summary>
            public void LoadTex(string name)
            {
                m_HeadEffraye   = new HeadTextureSet();
                m_HeadHeureux   = new HeadTextureSet();
                m_HeadHypnotise = new HeadTextureSet();
                m_HeadTarget    = new HeadTextureSet();

                m_HeadEffraye.ResourcesLoadTex("Skin/Picmin/EltPnt/" +  name + "/PointEffraye");
                m_HeadHeureux.ResourcesLoadTex("Skin/Picmin/EltPnt/" +  name + "/PointHeureux");
                m_HeadHypnotise.ResourcesLoadTex("Skin/Picmin/EltPnt/" +  name + "/PointHypnotise");
                m_HeadTarget.ResourcesLoadTex("Skin/Picmin/EltPnt/FantomeGenerique");

            }

            public void LoadTexChloe(string name)
            {
                m_HeadEffraye   = new HeadTextureSet();
                m_HeadHeureux   = new HeadTextureSet();
                m_HeadHypnotise = new HeadTextureSet();
                m_HeadTarget = new HeadTextureSet();
                m_HeadTarget2 = new HeadTextureSet();

                m_HeadEffraye.ResourcesLoadTex("Skin/Chloe/EltPnt/" + name + "/" + name + "-malheureux");
                m_HeadHeureux.ResourcesLoadTex("Skin/Chloe/EltPnt/" + name + "/" + name + "-heureux");
                // The hypnotised set loads the same textures as the happy set.
                m_HeadHypnotise.ResourcesLoadTex("Skin/Chloe/EltPnt/" + name + "/" + name + "-heureux");
                m_HeadTarget.ResourcesLoadTex("Skin/Picmin/EltPnt/FantomeGenerique");
                m_HeadTarget2.ResourcesLoadTex("Skin/Chloe/EltPnt/" + name + "/" + name + "-fantome");

            }
        }

        public SkinPicminPnt(ElementBase element) : base(element)
        {
            // Only index 0 is tested; all nine entries are filled together.
            if (m_APersonnage[0] == null)
            {
				m_APersonnage[0] = new Personnage("buisson");
                m_APersonnage[1] = new Personnage("champignon");
                m_APersonnage[2] = new Personnage("chataigne");
                m_APersonnage[3] = new Personnage("citron");
                m_APersonnage[4] = new Personnage("machoire");
                m_APersonnage[5] = new Personnage("oeil");
                m_APersonnage[6] = new Personnage("rouge");
                m_APersonnage[7] = new Personnage("scarabe");
                m_APersonnage[8] = new Personnage("trou");
            }
            // Every new skin, including each clone before Copy runs, rolls a random character.
            SetRandomPersonnage();
        }
        public override SkinBase Clone()
        {
            SkinPicminPnt v_CloneSkin = new SkinPicminPnt(element);
            v_CloneSkin.Copy(this);

            return v_CloneSkin;
        }

        public override void Copy(SkinBase _Src)
        {
            SkinPicminPnt v_SkinPntPicmin = (SkinPicminPnt) _Src;

            // The character, the head and the animation rect are shared by reference, so the clone
            // and its source use the same rect object.
            m_CurrentPersonnage = v_SkinPntPicmin.m_CurrentPersonnage;
            m_CurrentHead = v_SkinPntPicmin.m_CurrentHead;

            m_RRect = v_SkinPntPicmin.m_RRect;
        }

        public void SetRandomPersonnage()
        {
            // With integer bounds the upper bound is exclusive, so the result is 0 to 8.
            int v_Which = Random.Range(0, m_APersonnage.Length);

            // Re-rolls by recursion until the value differs from the last pick; with nine entries
            // each roll repeats it with a 1 in 9 chance.
            if(v_Which == m_LastRandomPersonnage)
            {
                SetRandomPersonnage();
                return;
            }

            SetPersonnage(v_Which);
            m_LastRandomPersonnage = v_Which;

			m_DecalTimer = Random.Range(0f, 5f);
		}

        public void SetPersonnage(int _Which)
        {
            // Wraps larger indexes, so 11 selects index 2.
            _Which = _Which % m_APersonnage.Length;
            m_CurrentPersonnage = m_APersonnage[_Which];
        }

		override public void SetState_LL(ElementBase.State _State, bool _IsStoned, VisualState _VisualState)
        {
            base.SetState_LL(_State, _IsStoned, _VisualState);

            // Switches on m_SkinState after the base call, not on _State. Starter and Constructed
            // both use m_HeadEffraye, and any other state keeps the previous head.
            switch(m_SkinState)
            {
                case ElementBase.State.Starter:
                    m_CurrentHead = m_CurrentPersonnage.m_HeadEffraye;
                    break;

                case ElementBase.State.Target:
                    m_CurrentHead = m_CurrentPersonnage.m_HeadTarget;
                    break;

                case ElementBase.State.Target2:
                    m_CurrentHead = m_CurrentPersonnage.m_HeadTarget2;
                    break;

                case ElementBase.State.TargetComplete:
                    m_CurrentHead = m_CurrentPersonnage.m_HeadHeureux;
                break;

                case ElementBase.State.Constructed:
                    m_CurrentHead = m_CurrentPersonnage.m_HeadEffraye;
                break;

            }
        }

		// Ne devrait pas être ici
		private bool CanStartStonedAction()
		{
			List<ActionBase> v_Actions = new List<ActionBase>();
			// Scans every pending ActionPntIsStoned in the level's action manager.
			v_Actions = LevelController.instance.actionManager.GetActionsOfType(typeof(ActionPntIsStoned));

			for(var i = 0; i < v_Actions.Count; i++)
			{
				if(((ActionPntIsStoned)v_Actions[i]).element == element)
				{
					// One already exists for this element, so at most one is queued per element.
					return false;
				}
			}

			return true;
		}

		override public void SetIsStoned(bool _value)
        {
			// Only a false-to-true transition queues the action; this is checked before base
			// updates m_IsStoned.
			if(_value == true && m_IsStoned == false)
			{
				if(CanStartStonedAction() == true)
				{
					LevelController.instance.actionManager.Add(new ActionPntIsStoned((ElementPoint)element));
				}
			}

			base.SetIsStoned(_value);
        }

		private void PlayAnimHeureux(ref RealRect _Rect)
        {
            float v_Time = 0.5f;
            // One cycle lasts 1.25 s: a squash over 0 to 0.5 s, a bounce back over 0.5 to 1.0 s,
            // then a rest at full size until 1.25 s.
            float v_TimeLoop = Mathf.Repeat(Time.time + m_DecalTimer, 2.5f * v_Time);
            float v_PercentScaleWidth = 1f;
            float v_PercentScaleHeight = 1f;
            if (v_TimeLoop < v_Time)
            {
                // Values are passed as start and change pairs: width goes from 1 toward 0.9 and
                // height from 1 toward 1.2.
                v_PercentScaleWidth = InterpolationUtility.QuadEaseOut(v_TimeLoop, 1f, -0.1f, v_Time);
                v_PercentScaleHeight = InterpolationUtility.QuadEaseOut(v_TimeLoop, 1f, 0.2f, v_Time);
            }
            else if(v_TimeLoop < 2f * v_Time)
            {
                // Starts from the 0.9 and 1.2 reached above and bounces back to 1 and 1.
                v_PercentScaleWidth = InterpolationUtility.BounceEaseOut(v_TimeLoop - v_Time, 0.9f, 0.1f, v_Time);
                v_PercentScaleHeight = InterpolationUtility.BounceEaseOut(v_TimeLoop - v_Time, 1.2f, -0.2f, v_Time);
            }

            Rect v_Rect = _Rect.OriginRect;
            // Scales the rect built this frame, so the zoom never accumulates across frames.
            v_Rect = GeometryUtility.ZoomRect(v_Rect, v_PercentScaleWidth, v_PercentScaleHeight);
            _Rect.SetOriginRect(v_Rect);
        }

		private void PlayAnimFantom(ref RealRect _Rect)
		{
			float v_Time = 1f;
			// One cycle lasts 2 s: one second stretching out and one second coming back.
			float v_TimeLoop = Mathf.Repeat(Time.time + m_DecalTimer, 2f * v_Time);
			float v_PercentScaleWidth = 1f;
			float v_PercentScaleHeight = 1f;
			if(v_TimeLoop < v_Time)
			{
				// Width goes from 1 toward 1.14 and height from 1 toward 0.84.
				v_PercentScaleWidth = InterpolationUtility.QuadEaseInOut(v_TimeLoop, 1f, 0.14f, v_Time);
				v_PercentScaleHeight = InterpolationUtility.QuadEaseInOut(v_TimeLoop, 1f, -0.16f, v_Time);
			}
			else if(v_TimeLoop < 2f * v_Time)
			{
				// Starts from 1.14 and 0.84 and returns to 1 and 1.
				v_PercentScaleWidth = InterpolationUtility.QuadEaseInOut(v_TimeLoop - v_Time, 1.14f, -0.14f, v_Time);
				v_PercentScaleHeight = InterpolationUtility.QuadEaseInOut(v_TimeLoop - v_Time, 0.84f, 0.16f, v_Time);
			}

			Rect v_Rect = _Rect.OriginRect;
			v_Rect = GeometryUtility.ZoomRect(v_Rect, v_PercentScaleWidth, v_PercentScaleHeight);
			_Rect.SetOriginRect(v_Rect);
		}

		public override void Draw(Vector2 _RealPos, Vector2 _Zoom)
        {
            //Pour compenser la réduction de taille du skin des puits (zoomFactor)
            _Zoom = new Vector2(_Zoom.x / Mathf.Max(2f, GUIUtility.zoomFactor), _Zoom.y / Mathf.Max(2f, GUIUtility.zoomFactor));

            // The head's side is 120 units before zoom. For example, a zoom of (1, 1) with
            // zoomFactor 1 is divided by 2, giving a 60x60 rect centered on _RealPos.
            int realGameSize = 120;
            int halfRealSize = realGameSize / 2;
            // Created on the first Draw and then reused.
            if (m_RRect == null)
            {
                m_RRect = new RealRect(new Rect(_RealPos.x - halfRealSize * _Zoom.x, _RealPos.y - halfRealSize * _Zoom.y, realGameSize * _Zoom.x, realGameSize * _Zoom.y));
            }
            else
            {
                m_RRect.SetOriginRect(new Rect(_RealPos.x - halfRealSize * _Zoom.x, _RealPos.y - halfRealSize * _Zoom.y, realGameSize * _Zoom.x, realGameSize * _Zoom.y));
            }

            // A happy head or a stoned point bounces. When a stoned point also shows the target
            // head, both animations run and the ghost one scales the already bounced rect.
            if(m_CurrentHead == m_CurrentPersonnage.m_HeadHeureux || m_IsStoned)
			{
                PlayAnimHeureux(ref m_RRect);
            }
            if(m_CurrentHead == m_CurrentPersonnage.m_HeadTarget)
            {
                PlayAnimFantom(ref m_RRect);
            }

            //Yeux+tête
			GUI.DrawTexture(m_RRect.ScreenRect, m_CurrentHead.m_TexHead);

            //Yeux bougeant
            Vector2 _Diff = MouseController.Instance.m_CurrentEvt.m_RealPos - _RealPos;
            // Unity's Normalize gives zero for a near-zero vector, so the eyes stay centered when
            // the mouse is on the point.
            _Diff.Normalize();
            // Rebuilt without the animation scaling and shifted 2 units times the zoom toward the
            // mouse, so the eyes don't follow the squash.
            m_RRect.SetOriginRect(new Rect(_RealPos.x - halfRealSize * _Zoom.x + _Diff.x * 2 * _Zoom.x, _RealPos.y - halfRealSize * _Zoom.y + _Diff.y * 2 * _Zoom.y, realGameSize * _Zoom.x, realGameSize * _Zoom.y));

            // Eyes are drawn only when an eye texture loaded.
            if(m_CurrentHead.m_TexEye != null)
			{
                GUI.DrawTexture(m_RRect.ScreenRect, m_CurrentHead.m_TexEye);
            }

        }
    }
}
