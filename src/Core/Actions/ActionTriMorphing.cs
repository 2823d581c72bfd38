/*
 * Plays an on-screen morph that replaces one triangle element with another in the element graph.
 * The constructor picks textures by the exact runtime types of both triangles and makes a private
 * copy of the color material, starting at alpha 0. StartAction builds an ActionSerie with these
 * steps: fade in, hide the source character, shrink the source image while the target grows, swap
 * the elements in the graph, fade out, and run the goal check. Update_LL drives that series, and
 * OnGUI draws the two textured rectangles each frame with the shared material. EndAction resets
 * the combo context to the new triangle under one condition.
 */
using System;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionTriMorphing : TalreLin.Geometry.Actions.ActionBase
	{
		public ActionTriMorphing(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase _trifrom, TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase _triTo)
		{
			this.m_TriB = _trifrom;
			this.m_TriI = _triTo;
			this.ChangeTriBTex(this.m_TriB);
			this.ChangeTriITex(this.m_TriI);
			// Instantiating gives this action its own material, so the _Alpha changes below do not
			// touch the loaded asset.
			this.m_ColorMat = UnityEngine.Object.Instantiate<UnityEngine.Material>(this.m_ColorMat);
			this.m_ColorMat.color = UnityEngine.Color.white;
			this.m_ColorMat.SetFloat("_Alpha", 0f);
		}

		public void ChangeTriITex(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase _tri)
		{
			// GetType compares exact types, so subclasses do not match. Any triangle type other
			// than Iso or Equil leaves m_TexFin at its previous value, which is null on the first
			// call.
			if (_tri.GetType() == typeof(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso))
			{
				this.m_TexFin = UnityEngine.Resources.Load(TalreLin.Geometry.Core.Combos.ComboGoalManager.ImageNameFromType(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType.TriIso, "Normal", 1)) as UnityEngine.Texture2D;
			}
			else if (_tri.GetType() == typeof(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriEquil))
			{
				this.m_TexFin = UnityEngine.Resources.Load(TalreLin.Geometry.Core.Combos.ComboGoalManager.ImageNameFromType(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType.TriEquil, "Normal", 1)) as UnityEngine.Texture2D;
			}
			this.m_TriI = _tri;
		}

		public void ChangeTriBTex(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase _tri)
		{
			// Only an Iso triangle or an exact ElementShapeTriBase sets m_TexOri; any other type
			// keeps the previous texture.
			if (_tri.GetType() == typeof(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriIso))
			{
				this.m_TexOri = (UnityEngine.Resources.Load(TalreLin.Geometry.Core.Combos.ComboGoalManager.ImageNameFromType(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType.TriIso, "Normal", 1)) as UnityEngine.Texture2D);
			}
			else if (_tri.GetType() == typeof(TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase))
			{
				this.m_TexOri = (UnityEngine.Resources.Load(TalreLin.Geometry.Core.Combos.ComboGoalManager.ImageNameFromType(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType.Tri, "Normal", 1)) as UnityEngine.Texture2D);
			}
			this.m_TriB = _tri;
		}

		public override void StartAction()
		{
			this.m_Morphing = true;
			this.m_DrawBase = true;
			this.m_DrawNew = false;
			this.m_DoAction = true;
			this.m_StartTriRect = this.m_TriB.GetRctFace();
			this.m_EndTriRect = TalreLin.Geometry.Utilities.GeometryUtility.ZoomRect(this.m_StartTriRect, 0.1f);
			this.m_RctTriB = this.m_StartTriRect;
			this.m_RctTriI = this.m_EndTriRect;
			this.m_ActS = new TalreLin.Geometry.Actions.ActionSerie();
			// Step 1 ramps the material alpha linearly from 0 to 1 over 0.3 s.
			TalreLin.Geometry.Actions.ActionInterpolate ActInte = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, 0f, 1f, 0.3f, null);
			ActInte.updateValueCallback += delegate()
			{
				this.m_ColorMat.SetFloat("_Alpha", ActInte.GetValue());
			};
			TalreLin.Geometry.Actions.ActionDelegate ActDel = new TalreLin.Geometry.Actions.ActionDelegate();
			ActDel.StartActionEvent += delegate()
			{
				this.m_TriB.m_DrawCharacter = false;
			};
			// The source image shrinks from full size to half over 0.45 s. For a 100×80 start
			// rectangle, the value 0.5 gives 50×40.
			TalreLin.Geometry.Actions.ActionInterpolate ActInte2 = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.QuartEaseIn, 1f, 0.5f, 0.45f, null);
			ActInte2.updateValueCallback += delegate()
			{
				this.m_RctTriB.width = this.m_StartTriRect.width * ActInte2.GetValue();
				this.m_RctTriB.height = this.m_StartTriRect.height * ActInte2.GetValue();
				// Offsetting by half the new size keeps the rectangle centered on the original
				// center while it shrinks.
				this.m_RctTriB.x = this.m_StartTriRect.center.x - this.m_RctTriB.width / 2f;
				this.m_RctTriB.y = this.m_StartTriRect.center.y - this.m_RctTriB.height / 2f;
			};
			// The target grows from half to full size of the source rectangle, also centered. Its
			// first update turns on m_DrawNew.
			TalreLin.Geometry.Actions.ActionInterpolate ActInte3 = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.QuartEaseInOut, 0.5f, 1f, 0.45f, null);
			ActInte3.updateValueCallback += delegate()
			{
				this.m_DrawNew = true;
				this.m_RctTriI.width = this.m_StartTriRect.width * ActInte3.GetValue();
				this.m_RctTriI.height = this.m_StartTriRect.height * ActInte3.GetValue();
				this.m_RctTriI.x = this.m_StartTriRect.center.x - this.m_RctTriI.width / 2f;
				this.m_RctTriI.y = this.m_StartTriRect.center.y - this.m_RctTriI.height / 2f;
			};
			// Running both interpolations in parallel makes the shrink and the growth share the
			// same 0.45 s window.
			TalreLin.Geometry.Actions.ActionParallel ActPa = new TalreLin.Geometry.Actions.ActionParallel();
			ActPa.AddAction(ActInte2);
			ActPa.AddAction(ActInte3);
			TalreLin.Geometry.Actions.ActionDelegate ActDel3 = new TalreLin.Geometry.Actions.ActionDelegate();
			ActDel3.StartActionEvent += delegate()
			{
				// The graph swap happens only after the shrink and growth finish, and from then on
				// only the new image is drawn.
				TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager.RemoveElt(this.m_TriB, false);
				TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager.AddElt(this.m_TriI, 0, null, true, true);
				this.m_DrawBase = false;
				this.m_DrawNew = true;
			};
			// Alpha fades linearly back from 1 to 0 over 0.3 s, so the visible sequence lasts
			// about 1.05 s in total.
			TalreLin.Geometry.Actions.ActionInterpolate ActInte4 = new TalreLin.Geometry.Actions.ActionInterpolate(TalreLin.Geometry.Utilities.InterpolationUtility.Equations.Linear, 1f, 0f, 0.3f, null);
			ActInte4.updateValueCallback += delegate()
			{
				this.m_ColorMat.SetFloat("_Alpha", ActInte4.GetValue());
			};
			this.m_ActionGoal = new TalreLin.Geometry.Actions.ActionDelegate();
			this.m_ActionGoalDone = false;
			// The goal step is kept in a field and flags itself when it runs, so
			// EndGoalIfNecessary can fire it early and only if it has not yet run.
			this.m_ActionGoal.StartActionEvent += delegate()
			{
				TalreLin.Geometry.Core.Combos.ComboManager.instance.goalManager.CheckCompleteGoalAuto(this.m_TriI);
				this.m_DrawBase = false;
				this.m_ActionGoalDone = true;
			};
			this.m_ActS.AddAction(ActInte);
			this.m_ActS.AddAction(ActDel);
			this.m_ActS.AddAction(ActPa);
			this.m_ActS.AddAction(ActDel3);
			this.m_ActS.AddAction(ActInte4);
			this.m_ActS.AddAction(this.m_ActionGoal);
			this.m_ActS.StartAction();
			// The source's effect mesh is disabled for the whole morph; only the textures drawn in
			// OnGUI represent it.
			this.m_TriB.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.SetActive(false);
		}

		public void EndGoalIfNecessary()
		{
			if (this.m_ActionGoal != null && !this.m_ActionGoalDone)
			{
				this.m_ActionGoal.StartAction();
			}
		}

		public override bool Update_LL()
		{
			// The target's character is suppressed every frame of the morph; EndAction turns it
			// back on.
			this.m_TriI.m_DrawCharacter = false;
			this.m_DoAction = this.m_ActS.Update_LL();
			if (!this.m_DoAction)
			{
				this.EndAction();
				return false;
			}
			return true;
		}

		public override void EndAction()
		{
			this.m_Morphing = false;
			this.m_TriI.m_DrawCharacter = true;
			// The context switches to the new triangle only when it holds exactly one shape and
			// that shape's points cover the same area as the new triangle's points.
			if (TalreLin.Geometry.Core.Combos.ComboManager.instance.contextManager.currentContextElements.Count == 1 && TalreLin.Geometry.Core.Combos.ComboManager.instance.contextManager.currentContextElements[0] is TalreLin.Geometry.Core.Elements.Shapes.ElementShapeBase && TalreLin.Geometry.Core.Elements.ElementFunction.IsSameArea(((TalreLin.Geometry.Core.Elements.Shapes.ElementShapeBase)TalreLin.Geometry.Core.Combos.ComboManager.instance.contextManager.currentContextElements[0]).m_LPnt, this.m_TriI.m_LPnt))
			{
				TalreLin.Geometry.Core.Combos.ComboManager.instance.contextManager.InitNewContext(new TalreLin.Geometry.Core.Elements.ElementBase[]
				{
					this.m_TriI
				});
			}
		}

		public override bool OnGUI()
		{
			this.m_TriI.m_DrawCharacter = false;
			if (this.m_DrawNew)
			{
				// The new image is drawn first and the base image after it, so the base one
				// appears on top while both are visible.
				UnityEngine.Graphics.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(this.m_RctTriI), this.m_TexFin, this.m_ColorMat);
			}
			if (this.m_DrawBase)
			{
				UnityEngine.Graphics.DrawTexture(TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen(this.m_RctTriB), this.m_TexOri, this.m_ColorMat);
			}
			this.m_ActS.OnGUI();
			return true;
		}

		private readonly UnityEngine.Material m_ColorMat = UnityEngine.Resources.Load("Std/Shader/ColorShadMat") as UnityEngine.Material;

		private TalreLin.Geometry.Actions.ActionSerie m_ActS = new TalreLin.Geometry.Actions.ActionSerie();

		private TalreLin.Geometry.Actions.ActionDelegate m_ActionGoal;

		private bool m_ActionGoalDone;

		public bool m_DoAction;

		private bool m_DrawBase;

		private bool m_DrawNew = true;

		private UnityEngine.Rect m_EndTriRect = new UnityEngine.Rect(0f, 0f, 0f, 0f);

		public bool m_Morphing;

		private UnityEngine.Rect m_RctTriB = new UnityEngine.Rect(0f, 0f, 0f, 0f);

		private UnityEngine.Rect m_RctTriI = new UnityEngine.Rect(0f, 0f, 0f, 0f);

		private UnityEngine.Rect m_StartTriRect = new UnityEngine.Rect(0f, 0f, 0f, 0f);

		private UnityEngine.Texture2D m_TexFin;

		private UnityEngine.Texture2D m_TexOri;

		public TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase m_TriB;

		public TalreLin.Geometry.Core.Elements.Shapes.ElementShapeTriBase m_TriI;
	}
}
