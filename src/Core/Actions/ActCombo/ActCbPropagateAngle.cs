/*
 * Animates a copy of one angle sliding onto a destination angle over m_MaxTime seconds, then hands
 * the display over to the destination. The constructor clones the start angle, hides the
 * destination, and records the move's length and unit direction. StartAction snapshots the combo
 * context elements. Update_LL moves the clone each frame on a quadratic ease, optionally mirroring
 * it along the move, and once time runs out it runs one clamped frame before killing the clone and
 * calling EndAction. EndAction restores the destination's drawing and sets it to Constructed when
 * the context no longer matches the snapshot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActCbPropagateAngle : ActCbSelectBase
	{
		public ActCbPropagateAngle(TalreLin.Geometry.Core.Elements.ElementAngleBase _StartAngle, TalreLin.Geometry.Core.Elements.ElementAngleBase _DestAngle, bool _DoScaleMinusOne = true)
		{
			this.m_DestAngle = _DestAngle;
			// The clone is what moves on screen; the destination stays where it is and is hidden
			// until the handover.
			this.m_MovingAngle = (TalreLin.Geometry.Core.Elements.ElementAngleBase)_StartAngle.Clone();
			this.m_MovingAngle.m_DrawElt = true;
			Vector3 vector = _DestAngle.m_Pnt - _StartAngle.m_Pnt;
			this.m_MoveLength = vector.magnitude;
			this.m_MoveDir = vector.normalized;
			// The timer starts here, at construction, because the StartAction override does not
			// call the base version that would reset it.
			this.m_SelectStartTime = Time.time;
			this.m_DoScaleMinusOne = _DoScaleMinusOne;
			this.m_StartTransformPos = this.m_MovingAngle.m_Pnt;
			this.m_DestAngle.m_DrawElt = false;
			this.m_MovingAngle.Draw();
			this.m_DestAngle.m_DrawCollision = false;
		}

		public override void StartAction()
		{
			this.m_LEltStartContext.Clear();
			this.m_LEltStartContext.AddRange(ComboManager.instance.contextManager.currentContextElements);
			this.m_EndActionDone = false;
		}

		/// <summary>
		/// Random.Range with int bounds excludes the upper bound, so each of the five entries of
		/// m_InterpFctType can be returned.
		/// </summary>
		private TalreLin.Geometry.Utilities.InterpolationUtility.Equations GetRandomInterpFctType()
		{
			int num = UnityEngine.Random.Range(0, ActCbPropagateAngle.m_InterpFctType.Length);
			return ActCbPropagateAngle.m_InterpFctType[num];
		}

		public override bool Update_LL()
		{
			this.m_MovingAngle.m_DrawCollision = false;
			this.m_DestAngle.m_DrawElt = true;
			float num = Time.time - this.m_SelectStartTime;
			if (this.m_DestAngle != null && this.m_DestAngle.m_SkinBase != null && this.m_DestAngle.m_SkinBase.m_SkinFxMeshBehaviour != null)
			{
				// The destination's effect mesh is forced to zero scale on every animated frame,
				// so it only appears once the handover restores it to Vector3.one.
				this.m_DestAngle.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.transform.localScale = Vector3.zero;
			}
			// The end takes two frames: the first frame past m_MaxTime clamps the elapsed time so
			// the clone lands exactly on the destination, and the following frame kills the clone,
			// ends the action and returns false.
			if (num > ActCbPropagateAngle.m_MaxTime)
			{
				if (!this.m_FirstStepEnded)
				{
					this.m_FirstStepEnded = true;
					num = ActCbPropagateAngle.m_MaxTime;
					this.m_DestAngle.m_DrawElt = true;
				}
				else
				{
					if (this.m_MovingAngle != null && this.m_DestAngle.m_SkinBase.m_SkinFxMeshBehaviour != null)
					{
						this.m_DestAngle.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.transform.localScale = Vector3.one;
						this.m_MovingAngle.m_SkinBase.Kill();
						this.m_MovingAngle = null;
					}
					this.EndAction();
					return false;
				}
			}
			// Eases m_CrtMoveLength from 0 at elapsed 0 to m_MoveLength at m_MaxTime; with a
			// length of 10 and an elapsed time of 0.333, the ease-in-out midpoint is 5.
			this.m_CrtMoveLength = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, num, 0f, this.m_MoveLength, ActCbPropagateAngle.m_MaxTime);
			Vector2 vector;
			if (this.m_DoScaleMinusOne)
			{
				// The X scale falls linearly with the distance covered, from 1 at the start to 0
				// halfway and -1 at the destination. For a length of 10 and a current value of 5,
				// 1 - 2*5/10 = 0, so the angle ends up flipped along m_MoveDir.
				Vector3 v = new Vector3(1f - 2f * this.m_CrtMoveLength / this.m_MoveLength, 1f, 1f);
				this.m_MovingAngle.SetLocalScale(v, this.m_MoveDir);
			}
			// The offset is added to the position captured at construction, not to the clone's
			// current position, so frames do not accumulate drift.
			vector = this.m_MoveDir * this.m_CrtMoveLength;
			this.m_MovingAngle.SetLocalPosition(this.m_StartTransformPos + new Vector3(vector.x, vector.y));
			return true;
		}

		public override void EndAction()
		{
			// The guard lets EndAction be called both from Update_LL and from outside without
			// repeating the collision counter bump or the state change.
			if (!this.m_EndActionDone)
			{
				LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
				this.m_DestAngle.m_DrawCollision = true;
				this.m_DestAngle.m_DrawElt = true;
				if (this.m_MovingAngle != null)
				{
					this.m_MovingAngle.m_SkinBase.Kill();
					this.m_MovingAngle = null;
				}
				// The destination becomes Constructed only when EltListComparaison reports that
				// the current context elements and the list captured in StartAction do not match.
				if (!TalreLin.Geometry.Core.Elements.ElementBase.EltListComparaison(true, ComboManager.instance.contextManager.currentContextElements, this.m_LEltStartContext))
				{
					this.m_DestAngle.SetState(TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed, true);
				}
				this.m_EndActionDone = true;
			}
		}

		public override bool OnGUI()
		{
			if (this.m_MovingAngle != null)
			{
				this.m_MovingAngle.Draw();
			}
			if (this.m_DestAngle != null)
			{
				this.m_DestAngle.Draw();
			}
			return base.OnGUI();
		}

		/// <summary>
		/// Returns the clone's position while it exists, then the destination's position; (-1, -1)
		/// is returned when neither is set.
		/// </summary>
		public Vector2 GetMovingAnglePos()
		{
			if (this.m_MovingAngle != null)
			{
				return this.m_MovingAngle.m_Pnt;
			}
			if (this.m_DestAngle != null)
			{
				return this.m_DestAngle.m_Pnt;
			}
			return Vector2.one * -1f;
		}

		/// <summary>
		/// This field is public and static, so changing it alters the animation length of every
		/// instance, including ones already running.
		/// </summary>
		public static float m_MaxTime = 0.666f;

		private static readonly TalreLin.Geometry.Utilities.InterpolationUtility.Equations[] m_InterpFctType = new TalreLin.Geometry.Utilities.InterpolationUtility.Equations[]
		{
			TalreLin.Geometry.Utilities.InterpolationUtility.Equations.BounceEaseOut,
			TalreLin.Geometry.Utilities.InterpolationUtility.Equations.CubicEaseIn,
			TalreLin.Geometry.Utilities.InterpolationUtility.Equations.CubicEaseOut,
			TalreLin.Geometry.Utilities.InterpolationUtility.Equations.QuadEaseIn,
			TalreLin.Geometry.Utilities.InterpolationUtility.Equations.ExpoEaseOut
		};

		private readonly bool m_DoScaleMinusOne = true;

		private readonly float m_MoveLength;

		private readonly List<TalreLin.Geometry.Core.Elements.ElementBase> m_LEltStartContext = new List<TalreLin.Geometry.Core.Elements.ElementBase>();

		private readonly Vector2 m_MoveDir = Vector2.zero;

		private readonly Vector3 m_StartTransformPos = Vector3.zero;

		private readonly TalreLin.Geometry.Core.Elements.ElementAngleBase m_DestAngle;

		private TalreLin.Geometry.Core.Elements.ElementAngleBase m_MovingAngle;

		private bool m_FirstStepEnded;

		private bool m_EndActionDone;

		private float m_CrtMoveLength;
	}
}
