/*
 * Keeps the current combo context: the elements the player picked, the elements preselected from
 * them, and the ActCombo.ActionContext that displays them. InitNewContext does one of three
 * things: it replaces the context, merges a second element of the same type into it, or, when a
 * shape is picked again in the same area, only wakes that shape's character. It then asks
 * FindPreselectedElt for the elements combos may act on and marks them Contextible.
 * CancelCurrentContext undoes this state, and InitNewContext calls it before storing a replaced or
 * first context. Combo definitions query the state through ContextFitWithCombo and
 * EltArePresentInContext.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Display;
using ActCombo = TalreLin.Geometry.Core.Actions.ActCombo;

namespace TalreLin.Geometry.Core.Combos
{
	/// <summary>
	/// Class that maintain a context of contextualized element that can be used by combo to be impacted according to this one.
	/// </summary>
	public class ComboContextManager
	{
		#region Variable
		/// <summary>
		/// Elements forming the context; FindPreselectedElt picks its overload from their count and
		/// their types.
		/// </summary>
		public readonly List<ElementBase> currentContextElements = new List<ElementBase>();
		/// <summary>
		/// When not empty, InitNewContext copies these into filteredElements instead of computing
		/// the preselection.
		/// </summary>
		public readonly List<ElementBase> forcedFilteredElements = new List<ElementBase>();
		/// <summary>
		/// Elements combos may act on; FindPreselectedElt assigns a fresh list here, so a reference
		/// kept from an earlier call can go stale.
		/// </summary>
		public List<ElementBase> filteredElements = new List<ElementBase>();

		/// <summary>
		/// Action displaying the current context; CancelCurrentContext aborts it and sets it to
		/// null.
		/// </summary>
		private ActCombo.ActionContext actionContext;
		/// <summary>
		/// Takes the action's m_DoAction after InitNewContext and is false after a cancel; it stays
		/// true for a two cargo line context even though that context's action is aborted.
		/// </summary>
		public bool contextDefine = false;
		#endregion
		public void Init(Level prototype)
		{
		}

		public void Update()
		{
		}
		public void InitNewContext(params ElementBase[] _AElt) { InitNewContext(_AElt.ToList()); }
		/// <summary>
		/// True when every context element has exactly type _t, so subclasses do not match; an
		/// empty context yields true.
		/// </summary>
		bool ContextSameType(System.Type _t)
		{
			bool result = true;
			for (int i = 0; i < currentContextElements.Count; i++)
			{
				if (currentContextElements[i].GetType() != _t) { result = false; break; }
			}
			return result;
		}
		public void InitNewContext(List<ElementBase> context)
		{
			// Returns early when EltListComparaison reports the new list matches the current one,
			// so the action and the preselection are left untouched.
			if (ElementBase.EltListComparaison(true, currentContextElements, context)) { return; }
			bool contextReplaced = false;
			// Add context different than previous
			if (contextDefine && currentContextElements.Count == 1 && !(currentContextElements[0] is ElementCargoLine))
			{
				// Parsed as shape || (not circle && same type): any shape qualifies, while any
				// other element must not be a circle and must match the exact type of the current
				// element.
				if (context[0] is ElementShapeBase || !(context[0] is ElementCircle) && ContextSameType(context[0].GetType()))
				{
					// Shapes have to be inside their initial context for any other action
					if (context[0] is ElementShapeBase && currentContextElements[0] is ElementShapeBase && ElementFunction.IsSameArea(((ElementShapeBase)currentContextElements[0]).m_LPnt, ((ElementShapeBase)context[0]).m_LPnt))
					{                        
						// Picking a shape in the same area again only wakes its character and
						// rebuilds the preselection; without a character nothing changes. Either
						// way the method returns without creating a new action.
						if (context[0].GetCharacter() != null)
						{
							context[0].GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnTouched), null);
							currentContextElements.Clear();
							currentContextElements.Add(context[0]);
							filteredElements.Clear();
							filteredElements = FindPreselectedElt();
						}
						
						return;
					}

					List<ElementBase> LElt = new List<ElementBase>();
					LElt.Add(context[0]);
					// A shape replaces the current element on its own; any other element is merged
					// in, giving a two-element context with the new element first.
					if (!(context[0] is ElementShapeBase)) { LElt.AddRange(currentContextElements); }

					// The cancel clears currentContextElements, which is why LElt copied them
					// beforehand.
					CancelCurrentContext();
					currentContextElements.AddRange(LElt);
					contextReplaced = true;
				}
			}
			if (!contextReplaced)
			{
				// Add first context
				CancelCurrentContext();

				currentContextElements.AddRange(context);
			}

			// The new action decides through m_DoAction whether the context is valid; if it is
			// not, contextDefine stays false and nothing is marked.
			actionContext = new ActCombo.ActionContext(currentContextElements);
			contextDefine = actionContext.m_DoAction;
			if (contextDefine)
			{
				LevelController.instance.actionManager.Add(actionContext);

				filteredElements.Clear();

				if(forcedFilteredElements.Count == 0)
					filteredElements = FindPreselectedElt();
				else
					filteredElements.AddRange(forcedFilteredElements);

				ComboManager.instance.inputManager.ResetInputNode();
				bool drawMeasuringLine = false;
				// Marks each preselected element Contextible and turns on length drawing if any of
				// them is an ElementLength. For a lone circle context each entry is cast to
				// ElementLength, which is what the circle preselection returns.
				for (int i = 0; i < filteredElements.Count; i++)
				{
					if( filteredElements[i] is ElementLength ) drawMeasuringLine = true;
					filteredElements[i].SetState(ElementBase.State.Contextible, true);
					if (currentContextElements.Count == 1 && currentContextElements[0] is ElementCircle)
					{
						LevelController.instance.actionManager.Add(new ActionShowLengthZoneOncircle((ElementLength)filteredElements[i]));
					}
				}

				if(drawMeasuringLine)
					LevelController.instance.elementGraphManager.elementColorCollisionManager.SetDrawLength(true);
				else
					LevelController.instance.elementGraphManager.elementColorCollisionManager.SetDrawLength(false);

				// Two cargo lines keep their preselection but not their action, which is aborted
				// right after being added.
				if (currentContextElements.Count == 2 && currentContextElements[0] is ElementCargoLine && currentContextElements[1] is ElementCargoLine)
				{
					actionContext.Abort();
					actionContext = null;
				}
			}
		}
		public void CancelCurrentContext()
		{
			LevelController.instance.elementGraphManager.elementColorCollisionManager.SetDrawLength(false);
			if (actionContext != null)
			{
				actionContext.Abort();
				actionContext = null;
			}
			// Each shape with a character is put to sleep, and so is the character of the matching
			// element already in the graph, if there is one.
			for (int i = 0; i < currentContextElements.Count; i++)
			{
				ElementShapeBase eShape = currentContextElements[i] as ElementShapeBase;
				if (eShape != null) if (eShape.GetCharacter() != null)
					{
						eShape.GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnFallAsleep), null);
						ElementBase eshapeBefore = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(eShape, false);
						if (eshapeBefore != null) if (eshapeBefore.GetCharacter() != null) 
						{
							eshapeBefore.GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnFallAsleep), null);
						}
							
					}
			}
			currentContextElements.Clear();

			// Preselected elements return to Constructed before the list is cleared, undoing the
			// Contextible state set in InitNewContext.
			for (int i = 0; i < filteredElements.Count; i++)
			{
				filteredElements[i].SetState(ElementBase.State.Constructed, true);
			}
			ComboDefinitionBank.CancelContextualActions();
			filteredElements.Clear();
			contextDefine = false;
			ComboManager.instance.inputManager.ResetInputNode();
		}
		public bool ContextFitWithCombo(ComboInputCircleSnake combo)
		{
			if (!contextDefine) return false;
			// Exact type check: a subclass of ElementCircle does not fit.
			if (currentContextElements.Count == 1 && currentContextElements[0].GetType() == typeof(ElementCircle))
			{
				return true;
			}
			return false;
		}
		public bool ContextFitWithCombo(ComboDefinitionShape _cb)
		{
			// contextDefine is tested first so that the first element is not read when no context
			// is set; the combo fits when that element is at the same place as its m_ShapeBase.
			if (contextDefine && currentContextElements[0].IsSamePlace(_cb.m_ShapeBase)) return true;

			return false;
		}
		public bool EltArePresentInContext(bool _listIsTheSame, params ElementBase[] _AElt) { return ElementBase.EltListComparaison(_listIsTheSame, currentContextElements, _AElt.ToList()); }
		/// <summary>
		/// Cancels the whole context as soon as any one element can no longer be found in the
		/// element graph.
		/// </summary>
		private void RefreshContext()
		{
			if (contextDefine)
			{
				bool needClean = false;
				for (int i = 0; i < currentContextElements.Count; i++)
				{
					if (!LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(currentContextElements[i], SnapManager.AcceptSnap.All))
					{
						// element not found.
						needClean = true;
						break;
					}
				}

				if (needClean) CancelCurrentContext();
			}
		}
		public void RefreshFiltre()
		{
			filteredElements = FindPreselectedElt();
		}
		#region Calc Filter 
		List<ElementBase> FindPreselectedElt(ElementCircle _ECircle)
		{
			List<ElementBase> result = new List<ElementBase>();
			// Circle is in the scope so we can add all result from a circle
			List<ElementLineSegment> LSeg = LevelController.instance.elementGraphManager.GetLSegRadiusFromCircle(_ECircle);
			for (int i = 0; i < LSeg.Count; i++)
			{
				// Keeps the length element of each radius segment of the circle and skips segments
				// that have none.
				ElementLength eLength = LevelController.GetEltLengthMgr().FindSegmentLength(LSeg[i]);
				if (eLength != null) result.Add(eLength);
			}
			return result;
		}
		List<ElementBase> FindPreselectedElt(ElementCargoLine _ECL1, ElementCargoLine _ECL2)
		{
			List<ElementBase> result = new List<ElementBase>();
			ElementLine supportLine1 = _ECL1.GetLineSupport();
			ElementLine supportLine2 = _ECL2.GetLineSupport();
			// Parallel lines take the angles with a side along either line, so an angle along both
			// lines is added twice; otherwise only angles with sides along both lines are kept.
			if (_ECL1.ArePara(_ECL2))
			{
				var angles = LevelController.instance.elementGraphManager.GetLAngle();
				for (int i = 0; i < angles.Count; i++)
				{
					var angle = angles[i];
					if (angle.LineIsAlongOneSide(supportLine1.m_P1, supportLine1.m_P2))
						result.Add(angle);

					if (angle.LineIsAlongOneSide(supportLine2.m_P1, supportLine2.m_P2))
						result.Add(angle);
				}
			}
			else
			{
				var angles = LevelController.instance.elementGraphManager.GetLAngle();
				for (int i = 0; i < angles.Count; i++)
				{
					var angle = angles[i];
					var isWithin1Bind = angle.LineIsAlongOneSide(supportLine1.m_P1, supportLine1.m_P2);

					if (isWithin1Bind && angle.LineIsAlongOneSide(supportLine2.m_P1, supportLine2.m_P2))
						result.Add(angle);
				}
			}
			return result;
		}
		public List<ElementBase> FindPreselectedElt(ElementCargoLine _ECL1)
		{
			List<ElementBase> result = new List<ElementBase>();
			ElementLine supportLine1 = _ECL1.GetLineSupport();

			var angles = LevelController.instance.elementGraphManager.GetLAngle();
			for (int i = 0; i < angles.Count; i++)
			{
				var angle = angles[i];
				if (angle.LineIsAlongOneSide(supportLine1.m_P1, supportLine1.m_P2))
					result.Add(angle);
			}
			return result;
		}
		List<ElementBase> FindPreselectedElt(ElementShapeBase _EShape)
		{
			// Lengths, then angles, then macarons, all appended to the list that GetListLength
			// returns.
			List<ElementBase> result = _EShape.GetListLength();
			result.AddRange(_EShape.GetListAngle());
			result.AddRange(_EShape.GetListMacaron());
			return result;
		}
		public List<ElementBase> FindPreselectedElt()
		{
			// Dispatch order is circle, then shape, then cargo line for one element, and two cargo
			// lines for two elements; any other context gets an empty list.
			if (currentContextElements.Count == 1)
			{
				if (currentContextElements[0] is ElementCircle) return FindPreselectedElt(currentContextElements[0] as ElementCircle);
				if (currentContextElements[0] is ElementShapeBase) return FindPreselectedElt(currentContextElements[0] as ElementShapeBase);
				if (currentContextElements[0] is ElementCargoLine) return FindPreselectedElt(currentContextElements[0] as ElementCargoLine);
			}
			if (currentContextElements.Count == 2 && currentContextElements[0] is ElementCargoLine && currentContextElements[1] is ElementCargoLine)
				return FindPreselectedElt(currentContextElements[0] as ElementCargoLine, currentContextElements[1] as ElementCargoLine);
			return new List<ElementBase>();
		}
		#endregion
	}
}
