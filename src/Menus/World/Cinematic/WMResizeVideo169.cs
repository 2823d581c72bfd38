/*
 * At start, unless the current screen ratio is in the ignored list, rescales the object's x and z
 * scale to suit the screen's height-to-width proportion.
 */
using TalreLin.Geometry.Display;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World.Cinematic
{
	public class WMResizeVideo169 : MonoBehaviour
	{
		public List<ScreenManager.RATIO> m_IgnoredRatio = new List<ScreenManager.RATIO>();

		private void Start()
		{
			if (!m_IgnoredRatio.Contains(ScreenManager.m_Ratio))
			{
				float resize = (float)Screen.height / (float)Screen.width;
				// For example, 1920x1080 gives 1.6 × 0.5625 = 0.9, which is not above 1, so x
				// becomes z × 1.6. A 1200x1920 portrait screen gives 1.6 × 1.6 = 2.56, which
				// divides x and z.
				float ratio = 1.6f * resize;
				Vector3 lScale = transform.localScale;
				if (ratio > 1f)
				{
					lScale.x /= ratio;
					lScale.z /= ratio;
				}
				else
				{
					lScale.x = lScale.z * 16f / 10f;
				}
				transform.localScale = lScale;
			}
		}
	}
}
