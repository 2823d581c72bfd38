/*
 * Holds one target state: position, zoom, alpha, duration and an optional rotation angle with a
 * flag for rotating around the center.
 */
using UnityEngine;

namespace TalreLin.Geometry.Actions
{
	public class PosTarget
	{
		public Vector2 position;
		public float alpha;
		public float time;
		public Vector2 zoom;
		public readonly float angleRotation;
		public readonly bool rotateArountCenter;
		/// <summary>
		/// In this short form zoom is (1,1), the angle stays 0 and the center flag stays false.
		/// </summary>
		public PosTarget(Vector2 _P, float _Time, float _Alpha = 1f)
		{
			position = _P;
			time = _Time;
			alpha = _Alpha;
			zoom = Vector2.one;
		}
		public PosTarget (Vector2 _P, Vector2 _Zoom, float _Time, float _Alpha = 1, float rotAngleRotation= 0, bool _RotOnCenter = false)
		{
			position = _P;
			time = _Time;
			angleRotation = rotAngleRotation;
			rotateArountCenter = _RotOnCenter;
			alpha = _Alpha;
			zoom = _Zoom;
		}
	}
}
