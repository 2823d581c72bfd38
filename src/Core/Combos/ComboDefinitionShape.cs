using TalreLin.Geometry.Core.Elements.Shapes;

namespace TalreLin.Geometry.Core.Combos
{
    /// <summary>
    /// A combo that turns a shape of the board into another; m_ShapeBase is the shape it works on,
    /// which the context must hold (ComboContextManager.ContextFitWithCombo).
    /// </summary>
    public abstract class ComboDefinitionShape : ComboDefinitionBase
    {
        public ElementShapeBase m_ShapeBase;
    }
}
