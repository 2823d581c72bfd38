/*
 * Shows a full-screen tutorial popup that grows from the screen center, holds, and shrinks back
 * while input is blocked. StartAction builds an ActionSerie of grow, hold, sound and shrink steps,
 * and Update_LL and OnGUI drive it until it reports completion. EndAction unblocks input and
 * cancels the mouse drag, whether the series finished or a click skipped it.
 */
using System;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Display;

using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionShowTuto : ActionBase
	{
		public  ComboGoalManager.ComboGoal MComboGoal ;


		public bool m_DoAction=false;

		public ActionSerie m_ActS;
		public Texture2D m_Tex;

		public float m_StartTime=0;

		public float m_Delay=0.7f;
		private readonly string m_GoalSndName="Std/Sound/Move";

		public Rect m_RLabel;

		public Rect m_Rct0 = new Rect (0, 0, 0, 0);
		public Rect m_Rct1 = new Rect (0, 0, 0, 0);
		public Rect m_Rct2 = new Rect (0, 0, 0, 0);

		/// <summary>
		/// The clip is shared, loaded on the first construction that finds it null and reused after
		/// that.
		/// </summary>
		static private AudioClip m_GoalSnd;

		public ActionShowTuto ()
		{

			string tutoName="";


			this.m_Tex=UnityEngine.Resources.Load<Texture2D>("Images/Popup/"+tutoName);
			if(m_GoalSnd==null)m_GoalSnd=UnityEngine.Resources.Load(m_GoalSndName) as AudioClip;

		}

		override public void StartAction()
		{
			ComboManager.instance.inputManager.blockInput=true;

			m_StartTime=Time.time;

			this.m_ActS=new ActionSerie();

			// All three rects use the screen center as their point, and the sizes go from zero to
			// 1024 by 768 and back to zero. With centered zoom, the popup opens and closes in
			// place.
			m_Rct0=new Rect(ScreenManager.ScreenStandard.center.x,ScreenManager.ScreenStandard.center.y,0,0);

			m_Rct1=new Rect(ScreenManager.ScreenStandard.center.x,ScreenManager.ScreenStandard.center.y,1024,768);


			m_Rct2=new Rect(ScreenManager.ScreenStandard.center.x,ScreenManager.ScreenStandard.center.y,0,0);

			m_DoAction=true;	

			ActionShowTexture sa1=new ActionShowTexture(m_Rct0,m_Rct1,m_Tex,m_Delay/3,Color.white);
			// The grow and shrink steps take a third of m_Delay (about 0.23 s), but the hold lasts
			// a fixed 10 seconds.
			ActionShowTexture sa2=new ActionShowTexture(m_Rct1,m_Rct1,m_Tex,10,Color.white);
			ActionShowTexture sa3=new ActionShowTexture(m_Rct1,m_Rct2,m_Tex,m_Delay/3,Color.white);

			m_RLabel=new Rect(m_Rct1);
			// The label rect is offset by 20% and 40% of the popup size, which for 1024 by 768 is
			// +204.8 and +307.2.
			m_RLabel.x+=m_Rct1.width*0.2f;
			m_RLabel.y+=m_Rct1.height*0.4f;

			ActionDelegate sound=new ActionDelegate();

			sound.StartActionEvent+=delegate {
				// The sound plays only if the clip was found.
				if(m_GoalSnd!=null)AudioManager.PlayClip2D(m_GoalSnd,1,false);
				};



			ActionParallel action = new ActionParallel();

			action.AddAction(sa2);
			sa1.m_DoPosCenteredZoom=sa2.m_DoPosCenteredZoom=sa3.m_DoPosCenteredZoom=true;
			m_ActS.AddAction(sa1);


			m_ActS.AddAction(action);
			m_ActS.AddAction(sound);
			m_ActS.AddAction(sa3);

			m_ActS.StartAction();
		}

		override public bool Update_LL()
		{
			// Outside production builds, a click release more than 0.05 s after start skips the
			// popup; earlier releases are ignored.
			if(AppStatusManager.m_ProdVersion==false
				&& Time.time>m_StartTime+0.05f
				&&MouseController.Instance.m_DoEmit
				&&MouseController.Instance.m_CurrentEvt.m_Type==MouseController.Type.ClicUp)
			{
				EndAction();
				return false;
			}

			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}

			// Once the series reports completion, the next Update_LL or OnGUI call ends the
			// action.
			m_DoAction=m_ActS.Update_LL();


			return true;

		}

		override public bool OnGUI()
		{

			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}


			m_ActS.OnGUI();

			return true;
		}

		override public void EndAction()
		{


			// Unlike ActionShowGoal, this action has no goal to re-show, so only input is
			// released.
			ComboManager.instance.inputManager.blockInput=false;


			// La séquence étant a présent chargée dans le script MyButton_Click, il cloture
			// l'intération avec ce dernier en effaçant les informations sur MouseController.Instance.
			// Si on omet cette ligne, le bouton clické restera enfoncé.
			MouseController.Instance.CancelDrag();
        }
	}
}
