/*
 * Point skin paired with an inner SkinPicminPnt. Full-size points are drawn by the inner skin,
 * while minimized points, targets and points drawn while m_ForceMinimized is set use a flat
 * texture chosen from the state. SetState, SetIsStoned, SetState_LL and SetSkinInfoFromState
 * forward to the inner skin as well as to the base class. On a state change, SetState_LL starts a
 * coin spin with a sound on Target2 and, once only, a coin flight plus a wallet credit on
 * TargetComplete. Both effects need m_RRect, which is created only by a minimized Draw.
 */
using System;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Skins.Picmin;
using UnityEngine;
using TalreLin.Geometry.Utilities;


namespace TalreLin.Geometry.Skins.Day
{
	public class SkinDayPnt : SkinPntBase
	{

	    /// <summary>
	    /// Static, so setting it minimizes every point of this skin at once.
	    /// </summary>
	    public static	bool	m_ForceMinimized;


		/// <summary>
		/// Per-instance texture picked by SetState_LL; the static textures below are shared and
		/// reloaded by each LoadTex call.
		/// </summary>
		public Texture2D				m_TxtPnt;
        public static	Texture2D				m_TxtPntStarter;
        public static	Texture2D				m_TxtPntConstruit;
        public static	Texture2D				m_TxtPntObjectif1;
        public static	Texture2D				m_TxtPntObjectif2;
        public static	Texture2D				m_TxtPntObjectifComplete;
        
        private			RealRect					m_RRect;
        /// <summary>
        /// Guards the TargetComplete effects so the coin reward fires once per skin.
        /// </summary>
        public bool					m_Complete;
        private		ActionPlaySpriteSheet		m_ActTargeting;
        public SkinPicminPnt        m_SkinPic;
		/// <summary>
		/// Set on the first full-size draw, so the inner skin picks its random character only once.
		/// </summary>
		public bool 				m_Done;



		public SkinDayPnt(ElementBase element) : base(element)
		{

            // The inner skin must exist before LoadTex runs, because LoadTex calls the inner
            // skin's LoadTex.
            m_SkinPic = new SkinPicminPnt(element);

            LoadTex();
            
            m_TxtPnt	=	m_TxtPntStarter;
			
			// The inner skin is synced only when a level controller is running.
			if(LevelController.instance != null)
				m_SkinPic.SetState_LL(m_SkinState, m_IsStoned, m_VisualState);

			
			// Each point gets a random opaque tint, which Draw applies to non-target minimized
			// points.
			base.color =new Color(UnityEngine.Random.Range(0.0F,1.0F),UnityEngine.Random.Range(0.0F,1.0F),UnityEngine.Random.Range(0.0F,1.0F),1F);
			
			
		}//_End of SkinDayPnt

		public override void SetState(ElementBase.State _State)
		{
			base.SetState(_State);
			m_SkinPic.SetState(_State);
			
		}//_End of SetState


		public override SkinBase Clone()
		{
			SkinDayPnt l_nSkin = new SkinDayPnt(element);
			l_nSkin.Copy(this);
            // Copy covers this skin only; the inner skin's state is copied separately.
            l_nSkin.m_SkinPic.Copy(this.m_SkinPic);

			return l_nSkin;
		}		

		//************************************************
		//
		//	LoadTex
		//
		//************************************************
		public override void	LoadTex()
		{

            m_SkinPic.LoadTex();
           


            m_TxtPntStarter					=	(Texture2D)Resources.Load("Skin/Mario/PointBlanc");
			m_TxtPntConstruit				=	(Texture2D)Resources.Load("Skin/Mario/PointBlanc");
			m_TxtPntObjectif1				=	(Texture2D)Resources.Load("Skin/Mario/FacePieceBleu");
			m_TxtPntObjectif2				=	(Texture2D)Resources.Load("Skin/Mario/FacePieceJaune");
			m_TxtPntObjectifComplete		=	(Texture2D)Resources.Load("Skin/Mario/PointBlanc");
		}

		//************************************************
		//
		//	SetIsStoned
		//
		//************************************************
		public override void SetIsStoned(bool _value)
		{

            // Queues the stoned action only on the false-to-true transition. The check runs before
            // the base call updates m_IsStoned, so repeated calls with true add nothing.
            if(_value == true && m_IsStoned == false)
            {
                LevelController.instance.actionManager.Add(new ActionPntIsStoned((ElementPoint)element));
            }
            

            base.SetIsStoned(_value);

            m_SkinPic.SetIsStoned(_value);


        }

        //************************************************
        //
        //	SetState_LL
        //
        //************************************************
        public override void SetState_LL(ElementBase.State _State,bool _IsStoned,SkinPntBase.VisualState _VisualState)
		{
			// Recreates the inner skin when it is missing, so the forwarding below always has a
			// target.
			if (m_SkinPic == null)
			{
				m_SkinPic = new SkinPicminPnt(element);
			}
			// The factory builds the skin before its element is set, so the inner skin follows it here.
			m_SkinPic.element = element;

            // The inner skin is updated on every call, even when nothing changed for this skin.
            m_SkinPic.SetState_LL(_State,_IsStoned,_VisualState);
           
            
            // The rest runs only when the state, stoned flag or visual state differs from the
            // stored values, so repeating the same state triggers no effects.
            if (m_SkinState!=_State || m_IsStoned != _IsStoned || m_VisualState != _VisualState)
            {
                base.SetState_LL(_State, _IsStoned,_VisualState);


                // Stoned points always show the starter texture, whatever their state.
                if (m_IsStoned == true)
                {
                    m_TxtPnt = m_TxtPntStarter;
                    return;
                }

				switch (m_SkinState) 
				{
				case ElementBase.State.Starter:
					m_TxtPnt=m_TxtPntStarter;
					break;
				
				case ElementBase.State.Target:
						m_TxtPnt=m_TxtPntObjectif1;
					break;
					
				case ElementBase.State.Target2:


                        // The spin and its sound need a screen rect, so a point never drawn
                        // minimized only switches texture.
                        if(m_RRect != null)
                        {
                            m_ActTargeting = new ActionPlaySpriteSheet(ref m_RRect, (Texture2D)Resources.Load("Skin/Mario/atlascoinspinBleu"), 0.004F, 24, 2);
                            LevelController.instance.actionManager.Add(m_ActTargeting);

                            AudioManager.PlayClip2D("Std/Sound/Coin1", 0.7f, false);
                        }
					
						
						m_TxtPnt=m_TxtPntObjectif2;
					break;
					
					case ElementBase.State.TargetComplete:
					// m_Complete is set even when m_RRect is null, so a skipped reward is not
					// retried.
					if(!m_Complete)
					{
						m_TxtPnt=m_TxtPntObjectifComplete;

                            


                        if (m_RRect != null)
                        {

                            // The wallet's coin position is converted from screen to real
                            // coordinates and passed as the second point of ActionCoinFromTo,
                            // after the point's own position.
                            Vector2 lStartPt = TalreLin.Geometry.Utilities.GUIUtility.AdaptScreenToReal(LevelController.instance.wallet.GetCoinsPos());

                            LevelController.instance.actionManager.Add(new ActionCoinFromTo(TalreLin.Geometry.Utilities.GeometryUtility.GetPosFromRect(m_RRect.OriginRect), lStartPt, 1F));
                            if (LevelController.instance != null)
                                LevelController.instance.wallet.AddCoinsFromPoint();


                        }
						m_Complete=true;
					}
					break;
				case ElementBase.State.Constructed:

						m_TxtPnt=m_TxtPntConstruit;

					break;
		
				}


	            
            }
            

            
		}//_End of SetState_LL

		
		//************************************************
		//
		//	Draw
		//
		//************************************************

		public override void Draw(Vector2 _RealPos, Vector2 _Zoom)
		{

			// Full-size drawing is delegated to the inner skin unless the point is minimized, a
			// target, or forced minimized.
			if (!m_VisualState.Equals(VisualState.Minimized) && !element.IsTarget() && !m_ForceMinimized)
			{
				if (!m_Done)
				{
					m_Done = true;

					m_SkinPic.SetRandomPersonnage();
					m_SkinPic.RefreshState();
				}

				m_SkinPic.Draw(_RealPos, _Zoom);
			}
			else
			{
				Color lrestoreColor = GUI.color;
				// The base size is 13, or 32 for targets, divided by the zoom clamped at 1; e.g.
				// 13 at zoom 2 gives 6.5.
				float lNewSize = 13f;
				
				if (element.IsTarget())
				{
					lNewSize = 32F;
				}
				
				float lNewSizeX = lNewSize/Mathf.Max(1,TalreLin.Geometry.Utilities.GUIUtility.zoomFactor);
				float lNewSizeY = lNewSize/Mathf.Max(1,TalreLin.Geometry.Utilities.GUIUtility.zoomFactor);
				
				if (m_RRect == null)
					m_RRect = new RealRect(new Rect(_RealPos.x - lNewSizeX/2,_RealPos.y - lNewSizeY/2,lNewSizeX,lNewSizeY));
				
				// Non-targets get a square of the computed size centred on the position and are
				// tinted; targets get a square twice as wide and keep the current GUI colour.
				if (!element.IsTarget())
				{
					m_RRect.SetOriginRect(new Rect(_RealPos.x - lNewSizeX/2, _RealPos.y - lNewSizeY/2, lNewSizeX, lNewSizeY));
					GUI.color = color;
				}
				else
				{
					m_RRect.SetOriginRect(new Rect(_RealPos.x - lNewSizeX, _RealPos.y - lNewSizeY, lNewSizeX*2, lNewSizeY*2));
				}
				
				// Skips the static texture while the spin action reports that it is running.
				if (m_ActTargeting == null || !m_ActTargeting.m_DoAction)
				{
					GUI.DrawTexture(m_RRect.ScreenRect, m_TxtPnt);	
				}
				
				
				
				// Restores GUI.color so the tint does not reach later GUI draws.
				GUI.color = lrestoreColor;
			}
			
		}//_End of Draw

        public override void SetSkinInfoFromState(ElementBase.State _State)
        {
            base.SetSkinInfoFromState(_State);

            m_SkinPic.SetSkinInfoFromState(_State);
        }
    }
}
