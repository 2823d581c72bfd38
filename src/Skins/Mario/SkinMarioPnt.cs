/*
 * Mario point skin that wraps an inner SkinPicminPnt and forwards state, stoned and skin-info
 * changes to it. Draw either draws a small texture itself or delegates to the inner skin. It draws
 * itself when the point is minimized, is a target, or the static m_ForceMinimized flag is set.
 * SetState_LL picks the texture for each state; on entering Target2 or TargetComplete it also
 * starts a spin animation with a sound, or a coin flight with a wallet credit. Those effects need
 * m_RRect, which exists only after Draw has taken the minimized branch at least once. The static
 * textures are reloaded by every constructor.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins.Picmin;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Display;

namespace TalreLin.Geometry.Skins.Mario
{
	public class SkinMarioPnt : SkinPntBase
	{
		/// <summary>
		/// Static, so setting it forces minimized drawing for every Mario point at once.
		/// </summary>
		public static bool						m_ForceMinimized = false;
		//##########################################
		//PUBLIC
		//##########################################
		public Texture2D 						m_TxtPnt;

		public static Texture2D					m_TxtPntStarter;
		public static Texture2D					m_TxtPntConstruit;
		public static Texture2D					m_TxtPntObjectif1;
		public static Texture2D					m_TxtPntObjectif2;
		public static Texture2D					m_TxtPntObjectifComplete;

		RealRect								m_RRect;

		public bool								m_Complete = false;

		public Color							m_Color = Color.red;

		/// <summary>
		/// Spin animation started on Target2; while it runs, Draw skips the static texture so the
		/// two do not overlap.
		/// </summary>
		ActionPlaySpriteSheet					m_ActTargeting;

		public SkinPicminPnt					m_SkinPic;
		public bool								m_Done = false;
		public SkinMarioPnt(ElementBase element):
			base(element)
		{
			m_SkinPic = new SkinPicminPnt(element);

			LoadTex();
			m_TxtPnt = m_TxtPntStarter;

			// The inner skin gets the initial state only when a level controller exists.
			if (LevelController.instance!=null)
			{
				m_SkinPic.SetState_LL(m_SkinState, m_IsStoned, m_VisualState);
			}
			// Random opaque tint, used only when drawing minimized non-target points.
			m_Color = new Color(Random.Range(0f, 1f),Random.Range(0f, 1f),Random.Range(0f, 1f),1);
		}

		public override void SetState (ElementBase.State _State)
		{
			base.SetState (_State);
			m_SkinPic.SetState(_State);
		}

		public override SkinBase Clone()
		{
			SkinMarioPnt	Ret = new SkinMarioPnt(element);
			Ret.Copy(this);
			Ret.m_SkinPic.Copy(m_SkinPic);
			return Ret;
		}
		//##########################################
		//PRIVATE
		//##########################################
		public override void LoadTex	()
		{
			m_SkinPic.LoadTex();
			m_TxtPntStarter				= (Texture2D) Resources.Load("Skin/Mario/PointBlanc");
			m_TxtPntConstruit			= (Texture2D) Resources.Load("Skin/Mario/PointBlanc");
			m_TxtPntObjectif1			= (Texture2D) Resources.Load("Skin/Mario/FacePieceBleu");
			m_TxtPntObjectif2			= (Texture2D) Resources.Load("Skin/Mario/FacePieceJaune");
			m_TxtPntObjectifComplete			= (Texture2D) Resources.Load("Skin/Mario/PointBlanc");

		}
		public override void	SetIsStoned(bool _value)
		{
			// The stoned action is queued only on a false-to-true change, which is why the check
			// comes before base.SetIsStoned updates m_IsStoned; the element is cast to
			// ElementPoint.
			if (_value&&m_IsStoned==false)
				LevelController.instance.actionManager.Add(new ActionPntIsStoned((ElementPoint)element));

			base.SetIsStoned (_value);
			m_SkinPic.SetIsStoned(_value);
		}
				//##########################################
		//Virtual
		//##########################################
		public override void SetState_LL(ElementBase.State _State, bool _IsStoned, SkinPntBase.VisualState _VisualState)
		{
			if (m_SkinPic==null)
			{
				m_SkinPic = new SkinPicminPnt(element);
			}
			// The factory builds the skin before its element is set, so the inner skin follows it here.
			m_SkinPic.element = element;
				// The inner skin is updated on every call, even when the outer state is unchanged.
				m_SkinPic.SetState_LL(_State, _IsStoned, _VisualState);


			// Textures and effects change only when state, stoned flag or visual state differs, so
			// repeating the same state does not replay the animation or the coin reward.
			if (m_SkinState!=_State||m_IsStoned!=_IsStoned||m_VisualState!=_VisualState)
			{
				base.SetState_LL(_State, _IsStoned, _VisualState);

				// A stoned point shows the starter texture whatever its state.
				if(m_IsStoned)
				{
					m_TxtPnt = m_TxtPntStarter;
					return;
				}
				switch (m_SkinState)
				{
				case ElementBase.State.Starter:
						m_TxtPnt = m_TxtPntStarter;
						break;
					case ElementBase.State.Target:
						m_TxtPnt = m_TxtPntObjectif1;
						break;
					case ElementBase.State.Target2:
						//anim
						if (m_RRect!=null)
						{
						m_ActTargeting = new ActionPlaySpriteSheet(ref m_RRect, (Texture2D)Resources.Load("Skin/Mario/atlascoinspinBleu"),0.004f,24,2);
						LevelController.instance.actionManager.Add(m_ActTargeting);
						AudioManager.PlayClip2D("Std/Sound/Coin1", 0.7f, false);
						}
						m_TxtPnt = m_TxtPntObjectif2;
						break;
					case ElementBase.State.TargetComplete:
						// m_Complete limits the coin flight and wallet credit to the first time
						// this skin instance completes.
						if (m_Complete == false)
						{
							m_TxtPnt = m_TxtPntObjectifComplete;
							//Coins
							if (m_RRect!=null)
							{
								// The coin flies from the point's rectangle to the wallet coin
								// position, converted from screen to real coordinates.
								Vector2 dest = Geometry.Utilities.GUIUtility.AdaptScreenToReal(LevelController.instance.wallet.GetCoinsPos());
								LevelController.instance.actionManager.Add(new ActionCoinFromTo(Geometry.Utilities.GeometryUtility.GetPosFromRect(m_RRect.OriginRect),dest,1));
								if (LevelController.instance != null){
									LevelController.instance.wallet.AddCoinsFromPoint();
								}
							}
							m_Complete = true;
						}
					break;
				case ElementBase.State.Constructed:
						m_TxtPnt = m_TxtPntConstruit;
					break;
				}
			}
		}
		//##########################################
		//OVERRIDES : SkinBase Interface
		//##########################################
		public override void	Draw(Vector2 _RealPos, Vector2 _Zoom)
		{
			// Minimized branch: this skin draws its own texture instead of the inner Picmin skin.
			if (m_VisualState == SkinPntBase.VisualState.Minimized || element.IsTarget()||m_ForceMinimized)
			{
				Color old = GUI.color;

				// The base size is 13 for plain points and 32 for targets, divided by zoomFactor
				// clamped to at least 1; a zoomFactor of 2 gives 6.5 or 16.
				float size = 13f;
				if (element.IsTarget())
				{
					size = 32;
				}
				float X = size/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor);
				float Y = size/Mathf.Max(1,Geometry.Utilities.GUIUtility.zoomFactor);
				if(m_RRect == null)
				{
					m_RRect = new RealRect(new Rect(_RealPos.x - X/2,_RealPos.y - Y/2,X,Y));
				}
				if (!element.IsTarget())
				{
					m_RRect.SetOriginRect(new Rect(_RealPos.x - X/2,_RealPos.y - Y/2,X,Y));
					GUI.color = m_Color;
				}
				else
				{
					// Targets get a rectangle twice the size, centred on the point: with X = 16 it
					// is 32 wide and starts 16 to the left.
					m_RRect.SetOriginRect(new Rect(_RealPos.x - X,_RealPos.y - Y,X*2,Y*2));

				}
				if (m_ActTargeting == null || !m_ActTargeting.m_DoAction)
				{
					GUI.DrawTexture(m_RRect.ScreenRect, m_TxtPnt);		
				}
				GUI.color = old;
				return;
			}

			// On the first full-size draw, a random character is chosen once and the inner skin
			// refreshes its state.
			if (m_Done == false)
			{
				m_Done = true;
				m_SkinPic.SetRandomPersonnage();
				m_SkinPic.RefreshState();
			}

			m_SkinPic.Draw(_RealPos,_Zoom);
		}

		public override void SetSkinInfoFromState (ElementBase.State _State)
		{
			base.SetSkinInfoFromState (_State);
			m_SkinPic.SetSkinInfoFromState(_State);
		}
	}


}
