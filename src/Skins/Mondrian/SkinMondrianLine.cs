/*
 * Line skin that loads the Mondrian material in each constructor and sets its colour per state
 * through SkinMondrianFunc.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins.Fx;

namespace TalreLin.Geometry.Skins.Mondrian
{
	public class SkinMondrianLine			: SkinLineBase
	{
		//##########################################
		//PUBLIC
		//##########################################
		public SkinMondrianLine(ElementBase element): base(element)
		{
			m_Material = (UnityEngine.Material)Resources.Load("Skin/Mondrian/Fx/MondriMat");
		}

		public override SkinBase	Clone()
		{
			SkinMondrianLine	Ret = new SkinMondrianLine(element);
			Ret.Copy(this);
			return Ret;
		}

		//##########################################
		//OVERRIDES : SkinBase Interface
		//##########################################
		public override void	SetSkinInfoFromState(ElementBase.State _State)
		{
			// Only the colour follows the state; the material stays the one set in the
			// constructor.
			SetColor(SkinMondrianFunc.ColorFromState(_State));
		}
	}
}
