/*
 * Returns true from the target search until the first ElementShapeQuadRect in the graph reports
 * exactly four entries from GetListAngle.
 */
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using System.Collections.Generic;
namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoDbleClickOnRectangle : TutoFindIt
	{
		protected override bool FindTargetForAction()
		{
			List<ElementShapeQuadRect> list = new List<ElementShapeQuadRect>();
			list = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadRect>();
			// Only the first rectangle returned is checked, so an empty list, or a first rectangle
			// with another angle count, keeps the result true.
			if (list.Count > 0 && list[0].GetListAngle().Count == 4)
			{
				return false;
			}
			return true;
		}
	}
}
