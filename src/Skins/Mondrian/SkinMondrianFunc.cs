/*
 * Maps an element state to its Mondrian colour: black for starters, white for both target states,
 * fixed green for completed targets, blue for constructed elements and cyan for anything else.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;

namespace TalreLin.Geometry.Skins.Mondrian
{
	/// <summary>
	/// Skin mondrian func.
	/// </summary>
	public class SkinMondrianFunc
	{
		//##########################################
		//PUBLIC
		//##########################################
		public static Color ColorFromState(ElementBase.State _State)
		{
			switch(_State)
			{
			case ElementBase.State.Starter:
				return Color.black;
			case ElementBase.State.Target:
			case ElementBase.State.Target2:
				return Color.white;
			case ElementBase.State.TargetComplete:
				// Channels are divided by 255 into Unity's 0 to 1 range, so 134 becomes about
				// 0.53.
				return new Color( 134f/255f,  193f/255f ,   20f/255f);
			case ElementBase.State.Constructed:
				return new Color( 60f/255f,  155f/255f ,   235f/255f);
			default:
				return Color.cyan;
			}
		}
	}
}
