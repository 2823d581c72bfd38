using UnityEngine;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Line materials shared by all the lines of a state, so their atlas animation runs in step.
	/// The first night line fills them (SkinNightLine.InitMaterialMgr); UpdateMat, called every
	/// frame by the level, moves each atlas to its current frame.
	/// </summary>
	public class MaterialManager
	{
		/// <summary>
		/// A material whose texture stacks nbAtlasLine frames, one above the other, shown at
		/// atlasSpeed frames per second.
		/// </summary>
		public class MatLine
		{
			public Material		material;
			public int			atlasSpeed;
			public int			nbAtlasLine = 1;

			public MatLine(Material _Material)
			{
				material = _Material;
			}

			public void SetColor(Color _Col)
			{
				material.color = _Col;
			}

			public void UpdateAtlas()
			{
				if (material == null || nbAtlasLine <= 1)
					return;
				// Frames run from the top of the texture down.
				int lLine = (int)(Time.time * atlasSpeed) % nbAtlasLine;
				material.mainTextureScale = new Vector2(1f, 1f / nbAtlasLine);
				material.mainTextureOffset = new Vector2(0f, 1f - (lLine + 1f) / nbAtlasLine);
			}
		}

		private static MaterialManager	m_Instance;

		public static MaterialManager Instance
		{
			get { return m_Instance ?? (m_Instance = new MaterialManager()); }
		}

		public bool			m_IsInit;
		public MatLine		m_MatStarter;
		public MatLine		m_Constructed;
		public MatLine		m_Contextible;

		public void UpdateMat()
		{
			if (!m_IsInit)
				return;
			m_MatStarter.UpdateAtlas();
			m_Constructed.UpdateAtlas();
			m_Contextible.UpdateAtlas();
		}
	}
}
