/*
 * An IMGUI button for one Polydex badge. The constructor derives screen rects from the badge's
 * position and texture size. Draw paints the shadow, the rotating highlight spiral, the button and
 * the badge content, and it plays an appear animation when m_StartAppearAnim is set. FixedUpdate
 * advances the spiral angle that Draw reads. Draw saves and restores GUI.matrix around its
 * rotations and scalings, so later GUI calls are unaffected.
 */
using UnityEngine;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.Polydex
{

	public class BadgeButton : Button
	{
		private enum AnimState
		{
			Wait,
			Grow,
			Stabilize,
		}

		public Polydex.Badge	m_Badge;

		public bool				m_IsSelected;
		public bool				m_IsHighlighted;
	
		public bool				m_StartAppearAnim;
		private bool			m_IsPlayingAppearAnim;
		/// <summary>
		/// Draw switches to Wait whenever an appear animation starts, so this initial value is
		/// never read.
		/// </summary>
		private AnimState 		m_AnimState = AnimState.Grow;

		private Texture2D		m_SelectedTexture;
		private Texture2D		m_NormalTexture;
		private Texture2D		m_BadgeTexture;
		
		private readonly Texture2D m_ShadowTex;		// shadow texture for cards
		private readonly Texture2D m_HighlightFxTex;	// highlight texture for cards

		private readonly Rect	m_RShadow;		// rect for the shadow
		private readonly Rect	m_RBadgeContent;	// rect for the badge content
		private readonly Rect	m_RSpiral;      // Rect for the spiral
		private Rect			m_InputRect;
		
		private float			m_SpiralRotAngle;	// dynamic : Curent Angle of the rotation of the spiral
		private readonly float	m_SpiralRotSpeed	= 200.0f;

		private float 			m_StartAnimTime;
		/// <summary>
		/// Wait, Grow and Stabilize phase lengths in seconds; the whole appear animation lasts
		/// their sum, 1.0 s.
		/// </summary>
		private readonly float	m_AnimDuration1		= 0.4f;
		private readonly float	m_AnimDuration2		= 0.4f;
		private readonly float	m_AnimDuration3		= 0.2f;

		private readonly float	m_MinScale			= 0.05f;
		private readonly float	m_MaxScale			= 1.2f;

		public BadgeButton(string _Name, Polydex.Badge _Badge) : base(_Name)
		{
			// card
			m_Badge = _Badge;

			// Stock textures
			m_NormalTexture = m_Badge.GetTexture();
			m_SelectedTexture = m_Badge.GetSelTexture();

			Vector2 badgePos = m_Badge.GetPos();
			
			Rect pixelRect = new Rect(badgePos.x, badgePos.y, m_NormalTexture.width, m_NormalTexture.height);
			pixelRect = pixelRect.ResizeRectToKeepRatio(true);
			
			// The inset is half the pixel size, and the rect position is converted to a screen
			// percentage before the GUI rect is set.
			PixelInset = new Vector2(pixelRect.width/2, pixelRect.height/2);
			InitGuiRect(ScreenManager.m_Inst.PixelToPctgScreen(
				pixelRect.GetPosFromRect()), pixelRect.GetSizeFromRect());
			
			texture = clickTexture = m_NormalTexture;
			greyedTexture = null;
			lockCoinsTexture = null;
			hasBeenClicked = false;

			m_ShadowTex = Resources.Load<Texture2D>("Images/Polydex/PieceOmbre");
			m_RShadow = GetScreenRect ();
			// The shadow sits two screen-adapted pixels right of and below the button rect.
			m_RShadow.center = new Vector2 (m_RShadow.center.x + 2*TalreLin.Geometry.Utilities.GUIUtility.AdaptScreenWidthFactor(), 
			                                m_RShadow.center.y + 2*TalreLin.Geometry.Utilities.GUIUtility.AdaptScreenHeightFactor());

			if (m_Badge.IsUltimateBadge())	// For the ultimate power
			{
				m_RBadgeContent = GetScreenRect ();
			}
			else
			{
				// Ultimate badges fill the whole rect; others draw their content at 0.81 zoom.
				m_RBadgeContent= GetScreenRect ().ZoomRect (0.81f);
			}
			
			// Highlight
			m_HighlightFxTex = Resources.Load<Texture2D>("Images/Polydex/HighlightFx");			
			m_RSpiral = new Rect (GetScreenRect ());
			float spiralScale = 1.4f; 
			m_RSpiral = m_RSpiral.ZoomRect (spiralScale);
			
			m_InputRect = GetScreenRect();
		}

		/// <summary>
		/// Recto badges that have a flipped side lose the right 12% of their hit area, while verso
		/// badges keep only the right 70%. Each call shrinks the current rect again.
		/// </summary>
		public void UpdateInputRect()
		{
			if (m_Badge.IsRecto())
			{
				if (m_Badge.GetFlippedBadge() != null)
				{
					m_InputRect.width *= 0.88f;
				}
			}
			else
			{
				m_InputRect.position = new Vector2(m_InputRect.position.x + m_InputRect.width * 0.3f, m_InputRect.position.y);
				m_InputRect.width *= 0.7f;
			}
		}

		public override Rect GetInputRect()
		{
			return m_InputRect;
		}

		public void RecomputeTextures()
		{
			m_NormalTexture = m_Badge.GetTexture();
			m_SelectedTexture = m_Badge.GetSelTexture();

			texture = clickTexture = m_NormalTexture;
		}

		public void SetSelected(bool _Value)
		{
			m_IsSelected = _Value;
			
			// greyedTexture is overwritten here as well, unlike in the constructor and
			// RecomputeTextures.
			Texture2D tex = m_IsSelected ? m_SelectedTexture : m_NormalTexture;
			texture = clickTexture = greyedTexture = tex;
		}

		override public void Draw()
		{
			if (m_StartAppearAnim)
			{
				m_StartAppearAnim = false;
				m_IsPlayingAppearAnim = true;
				m_StartAnimTime = Time.time;
				m_AnimState = AnimState.Wait;
				
				AudioManager.PlayClip2D("Sounds/Polydex/win-Bonus");
			}
			
			// If there is a shadow, Draw it
			if ((!m_IsSelected && !m_IsHighlighted
			&& !m_Badge.IsPowerCat() && !m_IsPlayingAppearAnim) || (m_IsPlayingAppearAnim && m_AnimState == AnimState.Stabilize))
			{
				// The shadow shows for idle badges that are not selected, highlighted or
				// power-category, and during Stabilize whatever their state; it is hidden in Wait
				// and Grow.
				GUI.DrawTexture(m_RShadow, m_ShadowTex);
			}

			// Backup matrix
			Matrix4x4 matRestore = GUI.matrix;

			// Draw spiral
			if (m_IsHighlighted)
			{
				UnityEngine.GUIUtility.RotateAroundPivot(m_SpiralRotAngle, GetScreenRect().center);
				GUI.DrawTexture(m_RSpiral, m_HighlightFxTex);

				// Restored right after the spiral so its rotation does not carry into the badge
				// scaling below.
				GUI.matrix = matRestore;
			}

			// Jump
			bool bDrawContent = true;
			if (m_IsPlayingAppearAnim)
			{
				float time = Time.time - m_StartAnimTime;
				float scale = 0.0f;
				switch (m_AnimState)
				{
				// Content stays hidden for the first 0.4 s, and scale stays 0 so no scaling is
				// applied.
				case AnimState.Wait:
					bDrawContent = false; //pop up after the badge has arrived
					if (time >= m_AnimDuration1)
					{
						m_AnimState = AnimState.Grow;
					}
					break;

				// From 0.4 to 0.8 s the scale eases from m_MinScale, 0.05, up toward the 1.2
				// overshoot.
				case AnimState.Grow:
					// Fly
					scale = InterpolationUtility.Interpol(
						InterpolationUtility.Equations.QuadEaseInOut,
						time - m_AnimDuration1,
						m_MinScale,
						m_MaxScale,
						m_AnimDuration2);
					
					if (time >= m_AnimDuration1 + m_AnimDuration2)
					{
						m_AnimState = AnimState.Stabilize;
					}
					break;
				
				case AnimState.Stabilize:
					// Fly
					scale = InterpolationUtility.Interpol(
						InterpolationUtility.Equations.QuadEaseOut,
						time - (m_AnimDuration1 + m_AnimDuration2),
						0.0f,
						m_MaxScale - 1.0f,
						m_AnimDuration3);
					
					// The eased offset runs from 0 to 0.2, so the scale settles from 1.2 back
					// toward 1.0 between 0.8 and 1.0 s.
					scale = m_MaxScale - scale;
					break;
				
				}

				// Past 1.0 s no scaling is applied and the animation ends, so that frame draws at
				// normal size.
				if (time < m_AnimDuration1 + m_AnimDuration2 + m_AnimDuration3)
				{
					// Apply
					if (scale > 0)
						UnityEngine.GUIUtility.ScaleAroundPivot(Vector2.one * scale, GetScreenRect().center);
				}
				else
				{
					// Finished
					m_IsPlayingAppearAnim = false;
				}
			}

			if (bDrawContent)
			{
				// Ultimate badges skip the base button texture and show only their content.
				if (!m_Badge.IsUltimateBadge())
				{
					base.Draw ();
				}
				
				// Display content (Texture)
				if (IsVisible)
				{
					GUI.DrawTexture(m_RBadgeContent, m_Badge.GetBadgeTexture());
				}
			}

			// Restore matrix
			GUI.matrix = matRestore;
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			
			// Compute the rotation of the spiral
			if (m_IsHighlighted)
			{
				// 200 degrees per second, wrapped into 0 to 360.
				m_SpiralRotAngle += m_SpiralRotSpeed * Time.fixedDeltaTime;
				m_SpiralRotAngle = Mathf.Repeat (m_SpiralRotAngle, 360.0f);
			}
		}
	}
}
