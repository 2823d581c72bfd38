using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using UnityEngine;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Skin of a line or circle shown as a ribbon mesh. It also carries the coins lying on the
	/// line, which the drawing particle collects (ActionDrawLine3), and the reveal values that
	/// the drawing action sets on the ribbon material.
	/// </summary>
	public abstract class SkinLineBase : SkinEltBase
	{
		/// <summary>
		/// A coin drawn in IMGUI at a real position; a spinning coin plays the coin sprite sheet.
		/// </summary>
		public class Coin
		{
			private const float		c_Size = 32f;
			private const int		c_NbFrame = 13;
			private const float		c_FrameDuration = 0.02f;

			private static Texture2D	m_TexCoin;
			private static Texture		m_TexCoinSpin;

			public RealRect			m_Rct;
			private readonly bool	m_Spin;
			private readonly float	m_StartTime;

			public Coin(Vector2 _Pos, bool _Spin = true)
			{
				if (m_TexCoin == null)
				{
					m_TexCoin = (Texture2D)Resources.Load("Skin/Mario/piece");
					Material lMatSpin = (Material)Resources.Load("Images/Materials/SpritesheetPiece");
					if (lMatSpin != null)
						m_TexCoinSpin = lMatSpin.mainTexture;
				}
				m_Spin = _Spin;
				m_StartTime = Time.time;
				m_Rct = new RealRect(new Rect(_Pos.x - c_Size / 2f, _Pos.y - c_Size / 2f, c_Size, c_Size));
			}

			public void SetPos(Vector2 _Pos)
			{
				m_Rct.SetOriginRect(new Rect(_Pos.x - c_Size / 2f, _Pos.y - c_Size / 2f, c_Size, c_Size));
			}

			public void Draw()
			{
				if (m_Spin && m_TexCoinSpin != null)
				{
					// One frame of the horizontal strip, looping every 13 frames.
					int lFrame = (int)((Time.time - m_StartTime) / c_FrameDuration) % c_NbFrame;
					Graphics.DrawTexture(m_Rct.ScreenRect, m_TexCoinSpin, new Rect(lFrame / (float)c_NbFrame, 0f, 1f / c_NbFrame, 1f), 0, 0, 0, 0);
				}
				else if (m_TexCoin != null)
				{
					GUI.DrawTexture(m_Rct.ScreenRect, m_TexCoin);
				}
			}
		}

		// -1 while the line is drawn forward, 1 backward and at rest.
		public float		m_InvertThreshold = 1f;
		public float		m_PercentVisible;
		public List<Coin>	m_LCoin = new List<Coin>();

		public SkinLineBase(ElementBase element) : base(element)
		{
		}

		public override void Update(GameObject _GO)
		{
			base.Update(_GO);
			Renderer lRenderer = _GO.GetComponent<Renderer>();
			if (lRenderer != null && lRenderer.material != null)
			{
				lRenderer.material.SetFloat("_PercentVisible", m_PercentVisible);
				lRenderer.material.SetFloat("_InvertThreshold", m_InvertThreshold);
			}
		}

		/// <summary>
		/// The ribbon is drawn by its mesh; this draws what lies on it, the coins.
		/// </summary>
		public virtual void Draw()
		{
			for (int i = 0; i < m_LCoin.Count; i++)
			{
				m_LCoin[i].Draw();
			}
		}

		/// <summary>
		/// Whether the drawing animation shows a particle running along the line.
		/// </summary>
		public virtual bool DrawLineWithParticle()
		{
			return false;
		}
	}
}
