/*
 * Groups the combo goal, input and context managers for one level and exposes the most recently
 * constructed instance through a static field. Init passes the level to all three in turn, while
 * Update ticks only input and then context.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Core.Combos
{
    public class ComboManager
    {
        public static ComboManager instance;

        public readonly ComboGoalManager goalManager = new ComboGoalManager();
        public readonly ComboInputManager inputManager = new ComboInputManager();
        public readonly ComboContextManager contextManager = new ComboContextManager();

        public ComboManager()
        {
            instance = this;
        }

        public void Init(Level level)
        {
            goalManager.Init(level);
            inputManager.Initialize(level);
            contextManager.Init(level);
        }

        public void Update()
        {
            inputManager.Update();
            contextManager.Update();
        }
    }
}
