/*
 * Returns true from the target search while the element graph holds no ElementShapeQuadRect, and
 * false once one exists.
 */
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoPopupRect : TutoFindIt
	{
		protected override bool FindTargetForAction()
		{
			if (LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadRect>().Count > 0)
			{
				return false;
			}
			return true;
		}
	}
}
