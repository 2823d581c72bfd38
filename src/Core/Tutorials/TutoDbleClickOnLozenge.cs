/*
 * Returns true from the target search until the first ElementShapeQuadDiamond in the graph reports
 * exactly four entries from GetListLength.
 */
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using System.Collections.Generic;
namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoDbleClickOnLozenge : TutoFindIt
	{
		protected override bool FindTargetForAction()
		{
			List<ElementShapeQuadDiamond> list = new List<ElementShapeQuadDiamond>();
			list = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadDiamond>();
			// Only the first diamond returned is checked, so an empty list, or a first diamond
			// with fewer or more lengths, keeps the result true.
			if (list.Count > 0 && list[0].GetListLength().Count == 4)
			{
				return false;
			}
			return true;
		}
	}
}
