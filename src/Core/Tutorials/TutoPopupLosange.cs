/*
 * Returns true from the target search until the graph holds at least one ElementShapeQuadDiamond,
 * then false for as long as one exists.
 */
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoPopupLosange : TutoFindIt
	{
		protected override bool FindTargetForAction()
		{
			if (LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadDiamond>().Count > 0)
			{
				return false;
			}
			return true;
		}
	}
}
