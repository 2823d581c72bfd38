/*
 * Runs child actions one after another: only the child at currentAction is ticked or drawn, and
 * when it reports done the next child is started. Both Update_LL and OnGUI can advance the index.
 * When the last child finishes, the children are dropped and the index returns to -1, so the
 * sequence cannot be replayed.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Geometry.Actions
{
	public class ActionSerie : ActionBase
	{
		private readonly List<ActionBase> actions = new List<ActionBase>(16);

		/// <summary>
		/// -1 means idle, either not started, empty, or finished; any other value indexes actions.
		/// </summary>
		private int currentAction = -1;

		private int actionCount;

		public void AddAction(ActionBase AB)
		{
			this.actions.Add(AB);
			this.actionCount++;
		}

		/// <summary>
		/// An empty sequence stays at -1, so its first Update_LL returns false.
		/// </summary>
		public override void StartAction()
		{
			if (this.actionCount > 0)
			{
				this.currentAction = 0;
				this.actions[0].StartAction();
			}
		}

		public override bool OnGUI()
		{
			if (this.currentAction == -1)
			{
				return false;
			}
			if (this.actions[this.currentAction].OnGUI())
			{
				return true;
			}
			// When OnGUI advances, the next child is started but not drawn until the next call,
			// unlike in Update_LL.
			this.currentAction++;
			if (this.currentAction >= this.actionCount)
			{
				this.RemoveAllAction();
				return false;
			}
			this.actions[this.currentAction].StartAction();
			return true;
		}

		public void RemoveAllAction()
		{
			this.actions.Clear();
			this.actionCount = 0;
			this.currentAction = -1;
		}

		/// <summary>
		/// Removes the last entry from the list and lowers the count.
		/// </summary>
		public void RemoveLastAction()
		{
			if (this.actionCount > 0)
			{
				this.actionCount--;
				this.actions.RemoveAt(this.actionCount);
			}
			// Example: with 3 actions and currentAction 2, the count drops to 2, and since 2 >= 2
			// the sequence goes idle.
			if (this.currentAction >= this.actionCount)
			{
				this.currentAction = -1;
			}
		}

		public override bool Update_LL()
		{
			if (this.currentAction == -1)
			{
				return false;
			}
			// Ticks the child through its Update method, not through Update_LL.
			if (this.actions[this.currentAction].Update())
			{
				return true;
			}
			this.currentAction++;
			if (this.currentAction >= this.actionCount)
			{
				this.RemoveAllAction();
				return false;
			}
			this.actions[this.currentAction].StartAction();
			// The recursion ticks the new child in the same frame, so a run of children that
			// finish at once all complete in a single call, one stack level each.
			return this.Update_LL();
		}

		public int GetNbAction()
		{
			return this.actions.Count;
		}

		public int GetCurrentAction()
		{
			return this.currentAction;
		}

		public void GetActionOfType(Type _t, ref List<ActionBase> _LAction)
		{
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i].GetType() == _t)
				{
					_LAction.Add(this.actions[i]);
				}
				if (this.actions[i] is ActionSerie)
				{
					(this.actions[i] as ActionSerie).GetActionOfType(_t, ref _LAction);
				}
				else if (this.actions[i] is ActionParallel)
				{
					(this.actions[i] as ActionParallel).GetActionOfType(_t, ref _LAction);
				}
			}
		}

		public override void Abort()
		{
			// Only the running child is aborted; children not yet started are left as they are.
			if (this.currentAction >= 0 && this.actions.Count > this.currentAction && this.actions[this.currentAction] != null)
			{
				this.actions[this.currentAction].Abort();
			}
			base.Abort();
		}
	}
}
