/*
 * Loops a small idle animation on its own object, chosen by the Effect field. It moves between
 * (0,0,0) and (0,-0.5,0), rotates between 0 and 4 on z, or scales y between 1 and 0.95 and back.
 * Each pass is a two-step series of two-second quad-eased interpolations. The series is registered
 * with a private action manager that only this component can reach and that only Update advances.
 * Start builds the first series so that s is set before Update reads it. When the series reports
 * it is finished, Update calls Init again, which builds and registers a fresh series, so the
 * motion repeats for as long as the object updates.
 */
using TalreLin.Geometry.Actions;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World.Sherpherd
{
	public class Shepherd_5 : MonoBehaviour
	{
		public enum Effect
		{
			Shield,
			Body,
			Cross
		}

		public Effect m;

		readonly ActionManager mAManager = new ActionManager();
		private ActionSerie s;

		void Start()
		{
			Init();
		}

		public void Init()
		{
			switch(m)
			{
				case Effect.Shield:
					InitShield();
					break;
				case Effect.Body:
					InitBody();
					break;
				case Effect.Cross:
					InitCross();
					break;
			}
		}
		
		public void InitShield()
		{
			s = new ActionSerie();
			s.AddAction(new ActionInterpolatePosition(mAManager,gameObject,new Vector3(0,0,0),new Vector3(0,-0.5f,0),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			s.AddAction(new ActionInterpolatePosition(mAManager,gameObject,new Vector3(0,-0.5f,0),new Vector3(0,0,0),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			mAManager.Add(s);
		}

		public void InitCross()
		{
			s = new ActionSerie();
			s.AddAction(new ActionInterpolateRotation(mAManager,gameObject,new Vector3(0,0,0),new Vector3(0,0,4),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			s.AddAction(new ActionInterpolateRotation(mAManager,gameObject,new Vector3(0,0,4),new Vector3(0,0,0),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			mAManager.Add(s);
		}

		public void InitBody()
		{
			s = new ActionSerie();
			s.AddAction(new ActionInterpolateScale(mAManager,gameObject,new Vector3(1f,1f,1f),new Vector3(1f,0.95f,1f),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			s.AddAction(new ActionInterpolateScale(mAManager,gameObject,new Vector3(1f,0.95f,1f),new Vector3(1f,1f,1f),2,Utilities.InterpolationUtility.Equations.QuadEaseInOut));
			mAManager.Add(s);
		}

		// Update is called once per frame
		void Update ()
		{
			mAManager.Update ();
			if (!s.Update_LL ()) 
			{
				Init ();
			}
		}
	}
}
