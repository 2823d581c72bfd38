/*
 * Sorts BadgeButtons whose badge is not recto ahead of recto ones; badges on the same side, and
 * any pair involving a non-badge button, compare as equal.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Display.Buttons;

namespace TalreLin.Geometry.Menus.Polydex
{
	internal class ButtonComparer : IComparer<Button>
	{
		public int Compare(Button button1, Button button2)
		{
			var badgeButton1 = button1 as BadgeButton;
			var badgeButton2 = button2 as BadgeButton;
			
			if (badgeButton1 != null &&
				badgeButton2 != null)
			{
				if (badgeButton1.m_Badge.IsRecto() == badgeButton2.m_Badge.IsRecto())
				{
					return 0;
				}
				
				if (badgeButton1.m_Badge.IsRecto() && !badgeButton2.m_Badge.IsRecto())
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			
			return 0;
		}
	}
}
