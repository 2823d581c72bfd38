using System.Collections.Generic;

namespace TalreLin.Geometry.Core.Combos
{
    /// <summary>
    /// A combo: a rule on the player's latest inputs. TestInput tells whether the inputs still
    /// lead to it (Valid), complete it (Finished) or do not fit it (NotValid); ComboInputManager
    /// then previews them with ShowInput and, once finished, runs ApplyEffect.
    /// </summary>
    public abstract class ComboDefinitionBase
    {
        public enum CbState
        {
            Valid,
            Finished,
            NotValid
        }

        public abstract CbState TestInput(List<ComboInputManager.ComboNode> _LNode);

        /// <summary>
        /// Shows nothing unless the combo has a preview of its own.
        /// </summary>
        public virtual void ShowInput(List<ComboInputManager.ComboNode> _LNode)
        {
        }

        public abstract void ApplyEffect(List<ComboInputManager.ComboNode> _LNode);
    }
}
