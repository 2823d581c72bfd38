/*
 * Runs a group of child actions side by side and stays alive until every child has reported that
 * it is done. Each child's completion is latched in a matching list of flags and counted once, so
 * a finished child is no longer ticked or drawn. Both Update_LL and OnGUI can mark a child done.
 * Abort is passed on to the children, while SpecialAbort sets a flag that turns later Abort and
 * EndAction calls into marking the whole group complete.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.Geometry.Actions
{
	public class ActionParallel : ActionBase
	{
		private readonly List<ActionBase> actions = new List<ActionBase>(16);

		private readonly List<bool> actionCompletions = new List<bool>(16);

		/// <summary>
		/// Mirrors actions.Count and actionCompletions.Count; AddAction is the only place that
		/// grows them.
		/// </summary>
		private int actionCount;

		private int actionCompleteCount;

		private bool forceAbort;

		/// <summary>
		/// Starts only the children present at this moment; a child added later is not started
		/// here.
		/// </summary>
		public override void StartAction()
		{
			for (int i = 0; i < this.actionCount; i++)
			{
				this.actions[i].StartAction();
			}
		}

		public void AddAction(ActionBase AB)
		{
			this.actions.Add(AB);
			this.actionCompletions.Add(false);
			this.actionCount++;
		}

		public override bool Update_LL()
		{
			for (int i = 0; i < this.actionCount; i++)
			{
				if (!this.actionCompletions[i] && !this.actions[i].Update_LL())
				{
					this.actionCompletions[i] = true;
					this.actionCompleteCount++;
				}
			}
			// Example: with 3 children of which 2 are done, 2 < 3 keeps the group running; an
			// empty group returns false at once.
			return this.actionCompleteCount < this.actionCount;
		}

		public override bool OnGUI()
		{
			for (int i = 0; i < this.actionCount; i++)
			{
				if (!this.actionCompletions[i] && !this.actions[i].OnGUI())
				{
					this.actionCompletions[i] = true;
					this.actionCompleteCount++;
				}
			}
			return this.actionCompleteCount < this.actionCount;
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

		/// <summary>
		/// After SpecialAbort this marks the group as full, so any later Update_LL or OnGUI returns
		/// false.
		/// </summary>
		public override void EndAction()
		{
			if (this.forceAbort)
			{
				this.actionCompleteCount = this.actionCount;
			}
		}

		public override void Abort()
		{
			if (this.forceAbort)
			{
				this.SpecialAbort();
				return;
			}
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i] != null)
				{
					this.actions[i].Abort();
				}
			}
			base.Abort();
		}

		/// <summary>
		/// Nested parallels get SpecialAbort as well, so their forceAbort flag is set all the way
		/// down.
		/// </summary>
		public void SpecialAbort()
		{
			this.forceAbort = true;
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i] != null)
				{
					if (this.actions[i] is ActionParallel)
					{
						(this.actions[i] as ActionParallel).SpecialAbort();
					}
					else
					{
						this.actions[i].Abort();
					}
				}
			}
			base.Abort();
		}
	}
}
