/*
 * Keeps a flat list of running actions and drives them from the host's frame callbacks. Add links
 * each action back to the manager through m_Root and starts it at once. Update and FixedUpdate
 * tick every action and drop any whose tick returned false, while OnGUI only forwards the GUI
 * call. Removals are queued in a second list and applied after each pass, so the running list is
 * never changed while it is being walked. The queries return actions by exact type, by a generic
 * type test, or by also searching inside ActionSerie and ActionParallel containers.
 */
using System.Collections.Generic;

namespace TalreLin.Geometry.Actions
{
	public class ActionManager
	{
		private List<ActionBase> actions;

		/// <summary>
		/// Holds actions queued for removal during a pass; they are taken out after the loop so
		/// indices into the running list stay valid, and the queue is emptied at the end of every
		/// Update and FixedUpdate.
		/// </summary>
		private readonly List<ActionBase> actionsToRemove = new List<ActionBase>();

		public ActionManager()
		{
			this.actions = new List<ActionBase>();
			this.actionsToRemove = new List<ActionBase>();
		}

		/// <summary>
		/// Ends every current action through Clear, which also sets the list to null, and then puts
		/// a fresh empty list in its place.
		/// </summary>
		public void Start()
		{
			if (this.actions != null)
			{
				this.Clear();
			}
			this.actions = new List<ActionBase>();
		}

		public int GetNbAction()
		{
			return this.actions.Count;
		}

		/// <summary>
		/// StartAction runs only after the action is in the list and its m_Root points here.
		/// </summary>
		public void Add(ActionBase action)
		{
			action.m_Root = this;
			this.actions.Add(action);
			action.StartAction();
		}

		/// <summary>
		/// Moves a known action to the end of the list so it is ticked and drawn after the others;
		/// an action not in the list is ignored.
		/// </summary>
		public void PutOnTop(ActionBase action)
		{
			if (this.actions.Contains(action))
			{
				this.actions.Remove(action);
				this.actions.Add(action);
			}
		}

		/// <summary>
		/// Only queues the action: it is still ticked in the next Update or FixedUpdate and leaves
		/// the list at the end of that pass.
		/// </summary>
		public void Remove(ActionBase action)
		{
			this.actionsToRemove.Add(action);
		}

		public void Update()
		{
			// The list is null after Clear, so it is rebuilt here before ticking.
			if (this.actions == null)
			{
				this.Start();
			}
			for (int i = 0; i < this.actions.Count; i++)
			{
				ActionBase actionBase = this.actions[i];
				if (!actionBase.Update())
				{
					this.actionsToRemove.Add(actionBase);
				}
			}
			// An action queued twice is harmless: the second List.Remove finds nothing and returns
			// false.
			for (int j = 0; j < this.actionsToRemove.Count; j++)
			{
				ActionBase item = this.actionsToRemove[j];
				this.actions.Remove(item);
			}
			this.actionsToRemove.Clear();
		}

		public void FixedUpdate()
		{
			if (this.actions == null)
			{
				this.Start();
			}
			for (int i = 0; i < this.actions.Count; i++)
			{
				ActionBase actionBase = this.actions[i];
				if (!actionBase.FixedUpdate())
				{
					this.actionsToRemove.Add(actionBase);
				}
			}
			for (int j = 0; j < this.actionsToRemove.Count; j++)
			{
				ActionBase item = this.actionsToRemove[j];
				this.actions.Remove(item);
			}
			this.actionsToRemove.Clear();
		}

		public void OnGUI()
		{
			// Unlike Update, a null list is not rebuilt here; drawing is simply skipped.
			if (this.actions == null)
			{
				return;
			}
			for (int i = 0; i < this.actions.Count; i++)
			{
				this.actions[i].OnGUI();
			}
		}

		/// <summary>
		/// Calls EndAction on each action and then drops the list. GetNbAction, Add and the queries
		/// use the list without a null check, so Start, Update or FixedUpdate must run before them
		/// after a Clear.
		/// </summary>
		public void Clear()
		{
			if (this.actions == null)
			{
				return;
			}
			for (int i = 0; i < this.actions.Count; i++)
			{
				this.actions[i].EndAction();
				this.actions[i] = null;
			}
			this.actions.Clear();
			this.actions = null;
		}

		/// <summary>
		/// Uses an "is T" test, so subclasses and interfaces match, unlike the exact-type test in
		/// GetActionsOfType.
		/// </summary>
		public List<T> GetLActFromType<T>()
		{
			List<T> list = new List<T>();
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i] is T)
				{
					list.Add(ActionManager.Encode<T>(this.actions[i]));
				}
			}
			return list;
		}

		/// <summary>
		/// The caller has already tested the type, so this exception is not reached from
		/// GetLActFromType.
		/// </summary>
		private static T Encode<T>(object obj)
		{
			if (!(obj is T))
			{
				throw new System.Exception("Obj is not : " + typeof(T));
			}
			return (T)obj;
		}

		public List<ActionBase> GetActionsOfType(System.Type _t)
		{
			List<ActionBase> list = new List<ActionBase>();
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i].GetType() == _t)
				{
					list.Add(this.actions[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// A container is added when its own type matches and is also searched, so nested matches
		/// come after their container in the result.
		/// </summary>
		public List<ActionBase> GetActionsOfTypeRecursive(System.Type _t)
		{
			List<ActionBase> list = new List<ActionBase>();
			for (int i = 0; i < this.actions.Count; i++)
			{
				if (this.actions[i].GetType() == _t)
				{
					list.Add(this.actions[i]);
				}
				if (this.actions[i] is ActionSerie)
				{
					(this.actions[i] as ActionSerie).GetActionOfType(_t, ref list);
				}
				else if (this.actions[i] is ActionParallel)
				{
					(this.actions[i] as ActionParallel).GetActionOfType(_t, ref list);
				}
			}
			return list;
		}
	}
}
