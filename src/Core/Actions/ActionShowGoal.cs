/*
 * Animates a combo goal's icon from near the screen center into its target rect from the goal
 * manager, with input blocked meanwhile. The constructor loads the icon and hides the goal.
 * StartAction builds an ActionSerie of grow, hold, sound, fly-to-target and re-show steps, and
 * Update_LL and OnGUI drive that series until it reports completion. EndAction re-shows the goal,
 * unblocks input and cancels the mouse drag, so a click that ends the action early leaves the same
 * state as finishing.
 */
using System;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Input;

using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionShowGoal : ActionBase
	{


		public  ComboGoalManager.ComboGoal MComboGoal ;


		public bool m_DoAction=false;

		public ActionSerie m_ActS;
		public Texture2D m_Tex;

		public float m_StartTime=0;

		/// <summary>
		/// These slot indices are passed to GetGoalTargetRect. m_CrtIndex also gates the sound,
		/// which plays only when it is below 1, for example the default -1 or 0.
		/// </summary>
		private readonly int m_Index;
		private readonly int m_CrtIndex;

		/// <summary>
		/// Hold duration in seconds. Grow and fly each take a third of it, so the default gives
		/// about 0.23 s, then 0.7 s, then 0.23 s.
		/// </summary>
		public float m_Delay=0.7f;
		private readonly string m_GoalSndName="Std/Sound/Move";

		/// <summary>
		/// Added to the start point's x of 512, so goals built with different offsets start at
		/// different positions.
		/// </summary>
		private readonly float m_Offset;

		public Rect m_RLabel;

		public Rect m_Rct0 = new Rect (0, 0, 0, 0);
		public Rect m_Rct1 = new Rect (0, 0, 0, 0);
		public Rect m_Rct2 = new Rect (0, 0, 0, 0);

		public ActionShowGoal (ComboGoalManager.ComboGoal _Goal, float _offset, int _Index=0, int _CrtIndex=-1, bool _PlaySound=true)
		{
			MComboGoal=_Goal;


			this.m_Offset=_offset;
			this.m_Index=_Index;
			this.m_CrtIndex=_CrtIndex;
			string goalName=ComboGoalManager.ImageNameFromType(_Goal.descriptor.type,"Normal",_Goal.descriptor.m_Nb);
			this.m_Tex=UnityEngine.Resources.Load<Texture2D>(goalName);

			// The goal is hidden from the start so it is not shown at its target while the icon
			// flies there; sLast or EndAction shows it again.
			ComboManager.instance.goalManager.SetShowGoal(MComboGoal, false);
		}

		override public void StartAction()
		{
			// Input stays blocked until EndAction.
			ComboManager.instance.inputManager.blockInput=true;

			m_StartTime=Time.time;

			this.m_ActS=new ActionSerie();

			// m_Rct0 and m_Rct1 share the point (512+offset, 384), with sizes zero and 200 by 200.
			// With m_DoPosCenteredZoom set below, the icon grows around that point.
			m_Rct0=new Rect(512f+m_Offset,384f,0,0);


			m_Rct1=new Rect(512f+m_Offset,384f,200,200);



			Rect rct=ComboManager.instance.goalManager.GetGoalTargetRect(this.m_Index, this.m_CrtIndex);

			// Like the other rects, m_Rct2 holds a point in x,y rather than a corner: here the
			// target's center, together with the target's size.
			this.m_Rct2=new Rect(rct.center.x,rct.center.y,rct.width,rct.height);

	
			m_DoAction=true;	

			ActionShowTexture sa1=new ActionShowTexture(m_Rct0,m_Rct1,m_Tex,m_Delay/3,Color.white);
			ActionShowTexture sa2=new ActionShowTexture(m_Rct1,m_Rct1,m_Tex,m_Delay,Color.white);
			ActionShowTexture sa3=new ActionShowTexture(m_Rct1,m_Rct2,m_Tex,m_Delay/3,Color.white);

			m_RLabel=new Rect(m_Rct1);
			// The label rect is offset by 20% of the width and 40% of the height, which for the
			// 200 by 200 rect is +40 and +80.
			m_RLabel.x+=m_Rct1.width*0.2f;
			m_RLabel.y+=m_Rct1.height*0.4f;

			ActionDelegate sound=new ActionDelegate();

			sound.StartActionEvent+=delegate {
				if(m_CrtIndex<1)AudioManager.PlayClip2D(this.m_GoalSndName,1,false);
				};



			ActionParallel action = new ActionParallel();

			action.AddAction(sa2);
			// The flag is set on all three steps before the series starts; sa2 runs alone inside
			// an ActionParallel.
			sa1.m_DoPosCenteredZoom=sa2.m_DoPosCenteredZoom=sa3.m_DoPosCenteredZoom=true;
			m_ActS.AddAction(sa1);


			m_ActS.AddAction(action);
			// The steps are added in the order grow, hold, sound and fly, followed by sLast, which
			// shows the goal again when its turn starts.
			m_ActS.AddAction(sound);
			m_ActS.AddAction(sa3);



			ActionDelegate sLast = new ActionDelegate();

			sLast.StartActionEvent += delegate{

				
				ComboManager.instance.goalManager.SetShowGoal(MComboGoal, true);

			};

			m_ActS.AddAction(sLast);

			m_ActS.StartAction();
		}

		override public bool Update_LL()
		{
			// Outside production builds, a mouse click release more than 0.05 s after start skips
			// the whole animation; a release within the first 0.05 s is ignored.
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

            // Once the series reports it is done, the next Update_LL or OnGUI call ends the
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

			// Shows the goal even if the series stopped before sLast ran. EndAction can be reached
			// from both Update_LL and OnGUI, and each call sets the same values again.
			ComboManager.instance.goalManager.SetShowGoal(MComboGoal, true);
			ComboManager.instance.inputManager.blockInput=false;


			// La séquence étant a présent chargée dans le script MyButton_Click, il cloture
			// l'intération avec ce dernier en effaçant les informations sur MouseController.Instance.
			// Si on omet cette ligne, le bouton clické restera enfoncé.
			MouseController.Instance.CancelDrag();
        }
	}
}
