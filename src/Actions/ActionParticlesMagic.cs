/*
 * Moves a particle GameObject along a polyline at constant speed, so that the whole path takes the
 * given duration. StartAction converts the points to real coordinates, computes the time at which
 * each point is reached and spawns the particle prefab. Update_LL then finds the current segment
 * from the elapsed time, interpolates within it, and places the object back in camera space. The
 * current and previous positions are exposed so that callers can follow the motion.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Actions
{
	public class ActionParticlesMagic : ActionBase
	{
		private readonly List<Vector2> points;

		/// <summary>
		/// times[i] is the number of seconds after the start at which point i is reached; times[0]
		/// is 0 and the last entry equals duration.
		/// </summary>
		private readonly List<float> times;

		private int index;

		private bool doAction;

		private GameObject gameObject;

		private readonly float duration = 1f;

		private float timer;

		private float length;

		private float speed = 1f;

		private float startTime;

		private bool drawParticle = true;

		private Vector2 realPos = Vector2.zero;

		private Vector2 realPosPrevious = Vector2.zero;

		public ActionParticlesMagic(List<Vector2> _lPoint, float _duration)
		{
			this.duration = _duration;
			this.points = _lPoint;
			if (this.points.Count > 0)
			{
				this.realPos = this.points[0];
				this.realPosPrevious = this.points[0];
			}
			this.times = new List<float>();
		}

		public override void StartAction()
		{
			this.startTime = Time.time;
			// The points are converted in place, which changes the caller's list, so StartAction
			// must not run twice on the same list.
			for (int i = 0; i < this.points.Count; i++)
			{
				this.points[i] = GUIUtility.AdaptScreenToReal(this.points[i]);
			}
			for (int j = 0; j < this.points.Count - 1; j++)
			{
				this.length += Vector2.Distance(this.points[j], this.points[j + 1]);
			}
			// Example: points (0,0), (3,4), (3,10) give a length of 5 + 6 = 11; with a duration of
			// 2 the speed is 5.5 and times becomes 0, about 0.909, and 2.
			this.speed = this.length / this.duration;
			this.length = 0f;
			for (int k = 0; k < this.points.Count - 1; k++)
			{
				this.times.Add(this.length / this.speed);
				this.length += Vector2.Distance(this.points[k], this.points[k + 1]);
			}
			this.times.Add(this.length / this.speed);
			// points[0] is read here, so the list must hold at least one point.
			this.gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Skin/Mario/TexturePoudre/PoudredOr"), new Vector3(this.points[0].x, this.points[0].y, 0f), Quaternion.identity);
			this.gameObject.layer = 10;
			if (this.points.Count > 0)
			{
				this.realPos = this.points[0];
				this.realPosPrevious = this.points[0];
			}
			this.index = 0;
			this.doAction = true;
		}

		public override bool Update_LL()
		{
			if (!this.doAction)
			{
				this.EndAction();
				return false;
			}
			this.timer = Time.time - this.startTime;
			// The loop can skip several short segments in one frame when time has jumped past
			// them.
			while (this.timer >= this.times[this.index + 1])
			{
				this.index++;
				if (this.index + 1 >= this.points.Count)
				{
					this.doAction = false;
					// Still reports running for this frame; the next call runs EndAction and
					// returns false.
					return true;
				}
			}
			this.realPosPrevious = this.realPos;
			// Fraction within the segment, e.g. timer 1.2 between times 0.909 and 2 gives 0.291 /
			// 1.091, about 0.27.
			this.realPos = Vector2.Lerp(this.points[this.index], this.points[this.index + 1], (this.timer - this.times[this.index]) / (this.times[this.index + 1] - this.times[this.index]));
			Vector2 v = GUIUtility.AdaptRealToScreen(this.realPos);
			this.gameObject.transform.position = GUIUtility.V2ScreenToV3Cam(v);
			this.gameObject.SetActive(this.drawParticle);
			return true;
		}

		public override void EndAction()
		{
			// Only stops emission; the object is not destroyed, so particles already emitted can
			// finish.
			this.gameObject.GetComponent<ParticleSystem>().enableEmission = false;
		}

		public Vector2 GetRealPos()
		{
			return this.realPos;
		}

		public Vector2 GetRealPosPrec()
		{
			return this.realPosPrevious;
		}

		public Vector2 GetScreenPos()
		{
			return GUIUtility.AdaptRealToScreen(this.GetRealPos());
		}

		/// <summary>
		/// The flag is also reapplied on every Update_LL, so it sticks once the object exists.
		/// </summary>
		public void SetParticle(bool _b)
		{
			this.drawParticle = _b;
			if (this.gameObject != null)
			{
				this.gameObject.SetActive(_b);
			}
		}
	}
}
