/*
 * Idle animation for one boss part, chosen by the Effect value m: the arms swing by a rotation
 * about y, the body bobs down and up, and the eye glances right, back, left and back. Each Init
 * method builds an ActionSerie of interpolations and registers it with this part's own
 * ActionManager. Update advances the manager and calls Init again whenever Update_LL on the series
 * returns false, so the motion repeats.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class BossScript : MonoBehaviour
	{
		public enum Effect
		{
			BrasG,
			BrasD,
			Body,
			Eye
		}

		public BossScript.Effect m;

		/// <summary>
		/// Owned per instance; each restart adds a new series to it.
		/// </summary>
		private readonly ActionManager mAManager = new ActionManager();

		/// <summary>
		/// The series currently running; Update reads it, so Init must run before the first Update,
		/// which Start ensures.
		/// </summary>
		private ActionSerie s;

		private void Start()
		{
			this.Init();
		}

		public void Init()
		{
			// Start and every restart go through this switch, so a change to m takes effect on the
			// next cycle.
			switch (this.m)
			{
			case BossScript.Effect.BrasG:
				this.InitBrasG();
				break;
			case BossScript.Effect.BrasD:
				this.InitBrasD();
				break;
			case BossScript.Effect.Body:
				this.InitBody();
				break;
			case BossScript.Effect.Eye:
				this.InitEye();
				break;
			}
		}

		public void InitBrasG()
		{
			this.s = new ActionSerie();
			// Out and back in 2 s each, a 4 s cycle; InitBrasD follows the same shape with +4
			// instead of -3.
			this.s.AddAction(new ActionInterpolateRotation(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0f, -3f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut));
			this.s.AddAction(new ActionInterpolateRotation(this.mAManager, base.gameObject, new Vector3(0f, -3f, 0f), new Vector3(0f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut));
			this.mAManager.Add(this.s);
		}

		public void InitBrasD()
		{
			this.s = new ActionSerie();
			this.s.AddAction(new ActionInterpolateRotation(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0f, 4f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut));
			this.s.AddAction(new ActionInterpolateRotation(this.mAManager, base.gameObject, new Vector3(0f, 4f, 0f), new Vector3(0f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut));
			this.mAManager.Add(this.s);
		}

		public void InitBody()
		{
			this.s = new ActionSerie();
			// The same 4 s there-and-back shape, applied to position and dipping 0.5 on y.
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0f, -0.5f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.mAManager.Add(this.s);
		}

		public void InitEye()
		{
			this.s = new ActionSerie();
			// Seven steps, where equal start and end values act as holds: out to 0.2 on x over 1
			// s, hold 1.5 s, back over 2 s, rest 4 s, out to -0.2 over 2 s, hold 0.5 s, back over
			// 2 s, for 13 s per cycle.
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0.2f, 0f, 0f), 1f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0.2f, 0f, 0f), new Vector3(0.2f, 0f, 0f), 1.5f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0.2f, 0f, 0f), new Vector3(0f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 4f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(0f, 0f, 0f), new Vector3(-0.2f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(-0.2f, 0f, 0f), new Vector3(-0.2f, 0f, 0f), 0.5f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.s.AddAction(new ActionInterpolatePosition(this.mAManager, base.gameObject, new Vector3(-0.2f, 0f, 0f), new Vector3(0f, 0f, 0f), 2f, InterpolationUtility.Equations.QuadEaseInOut, false));
			this.mAManager.Add(this.s);
		}

		private void Update()
		{
			this.mAManager.Update();
			if (!this.s.Update_LL())
			{
				this.Init();
			}
		}
	}
}
