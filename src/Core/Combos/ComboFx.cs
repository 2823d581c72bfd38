using System.Collections.Generic;

using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Audio;

namespace TalreLin.Geometry.Core.Combos
{
	/// <summary>
	/// Static helpers that sound and animate combo goals through the level action manager.
	/// </summary>
	public class ComboFx
	{
		
		/// <summary>
		/// When false, the ShowGoal path does nothing at all; only GoalComplete animates.
		/// </summary>
		public static bool Food = false;
        
		private static readonly float m_Move1Duration = 0.7f;
		private static readonly float m_Move21Duration = 0.3f;
		private static readonly float m_Move22Duration = 0.2f;

        /// <summary>
        /// Returns the duration of the entire animation.
        /// </summary>
        public static float GetMoveDuration()
	    {
	        // Excludes m_Move1Duration: it covers only the move to the goal list and its
	        // follow-up, 0.3 + 0.2 = 0.5 s.
	        return m_Move21Duration + m_Move22Duration;
	    }

        /// <summary>
        /// Plays the combo sound corresponding to the combo type.
        /// </summary>
        /// <param name="comboType">Combo type.</param>
        public static void PlayFxSound(ComboGoalManager.ComboType comboType)
        {
            // Used for every type that has no case below.
            string comboSound = "Std/Sound/piece2";
            switch (comboType)
            {
                case ComboGoalManager.ComboType.Length:
                    comboSound = "Sounds/Gameplay/Click_LENGTH";
                    break;
                case ComboGoalManager.ComboType.Angle:
                    comboSound = "Sounds/Gameplay/Click_ANGLE";
                    break;
                case ComboGoalManager.ComboType.Parallel:
                    comboSound = "Sounds/Gameplay/Click_PARALLEL";
                    break;
            }
            AudioManager.PlayClip2D(comboSound);
        }

        /// <summary>
        /// Visualization type of the Combo.
        /// </summary>
        public enum Visualization : int
        {
            /// <summary>
            /// Shows the goal for the animation.
            /// </summary>
            ShowGoal,
            /// <summary>
            /// Shows the entire animation (moving the goal to the goal list, then updating the goal list).
            /// </summary>
            GoalComplete,
            Star,
            FireWork
        }
        /// <summary>
        /// Starts the animation.
        /// </summary>
        /// <param name="_RectStart">Starting position.</param>
        /// <param name="_RectEnd">Ending position.</param>
        /// <param name="_V">Animation type.</param>
        /// <param name="_Col">Animation color.</param>
        /// <param name="_Type">Goal type.</param>
        /// <param name="_NbElt">Number of elements.</param>
        /// <param name="element">Element whose character is shown at the ending position.</param>
        /// <param name="_Delay">Delay before starting the animation.</param>
        private static void StartFx(
	        Rect _RectStart,
            Rect _RectEnd,
            Visualization _V,
            Color _Col,
	        ComboGoalManager.ComboType _Type,
	        int _NbElt,
            ElementBase element = null,
	        float _Delay = 0.0f)
		{
            // The node count is clamped to 1..5 before choosing a texture, so 0 gives the
            // one-element image and 8 gives the five-element image.
            Texture2D texGoal = ComboGoalManager.GetTextureFromGoalType(_Type, Mathf.Clamp(_NbElt, 1, 5));

            if(_V == Visualization.GoalComplete)
            {
                ActionSerie	move2 = Move2(_RectStart, _RectEnd, texGoal, _Delay);

                // ActionBack is built and configured but is not added to any action, so it is
                // never queued.
                Texture2D texDegrade = (Texture2D)Resources.Load("Images/degrade");
                ActionShowTexture ActionBack = new ActionShowTexture(new Vector2(880.0f, 610.0f),
                    Vector2.one, 1.0f, 0.0f, texDegrade, 1.0f);
                ActionBack.m_DoAdaptToScreen = true;
                ActionBack.m_DoPosCenteredZoom = true;

                ActionSerie actionSerie = new ActionSerie();
                ActionWait actionWait = new ActionWait(GetMoveDuration());
                ActionParallel actionParallel = new ActionParallel();
                ActionSerie actionSerie2 = new ActionSerie();

                ActionWait actionWait2 = new ActionWait(m_Move21Duration);

                // Runs when move2 reaches it, that is after the goal texture has arrived at
                // _RectEnd.
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent +=
                    () =>
                    {
                        List<ComboGoalManager.ComboGoal> LComboGoals = LevelController.instance.comboManager.goalManager.comboGoals;
                        for (int i = 0; i < LComboGoals.Count; i++)
                        {
                            // Increment goal counters
                            if (LComboGoals[i].descriptor.type == _Type)
                            {
                                LComboGoals[i].descriptor.crtNb++;
                                //if goal is reached...
                                if (LComboGoals[i].descriptor.m_Nb == LComboGoals[i].descriptor.crtNb)
                                {
                                    LComboGoals[i].m_State = ComboGoalManager.GoalState.Won;
                                }

                                // A character is created for each matching goal, so several
                                // matching goals add several characters.
                                if (element != null)
                                {
                                    ElementCharacterBase elCharacter = element.CreateHUDCharacter(_RectEnd);
                                    elCharacter.GetBehavior().GoToState(CharacterBehaviour.StateName.Idle);
                                    elCharacter.SetPosition(_RectEnd.center);
                                    if (!ElementCharacterManager.Instance.AddCharacter(elCharacter))
                                    {
                                        Debug.LogWarning("couldn't add character...");
                                    }
                                }
                            }
                        }
                    };


                actionSerie2.AddAction(actionWait2);

                // Appended to move2 after it was already queued by Move2; this relies on the
                // series running its actions in order as they are reached.
                move2.AddAction(actionDelegate);

                actionSerie.AddAction(actionWait);
                // Only the waits are queued here; they keep the parallel action alive for the
                // total move duration, 0.5 s, and for m_Move21Duration.
                actionParallel.AddAction(actionSerie);
                actionParallel.AddAction(actionSerie2);

                LevelController.instance.actionManager.Add(actionParallel);
                return;
            }

            if (Food)
	            Move1(_RectStart, texGoal, _Delay);
		}

        /// <summary>
        /// Starts the animation.
        /// </summary>
        /// <param name="_Pos">Position.</param>
        /// <param name="_V">Animation type.</param>
        /// <param name="_Col">Color.</param>
        /// <param name="_Type">Goal type.</param>
        /// <param name="_NbElt">Number of elements.</param>
        /// <param name="_Delay">Delay before starting the animation.</param>
        private static void StartFx(
			Rect _Pos,
			Visualization _V,
			Color _Col,
			ComboGoalManager.ComboType _Type,
			int _NbElt,
			float _Delay = 0.0f)
		{
		    // Start and end are the same rectangle and no character is shown.
		    StartFx(_Pos, _Pos, _V, _Col, _Type, _NbElt, null, _Delay);
		}
        /// <summary>
        /// Starts the animation.
        /// </summary>
        /// <param name="_Pos">Position.</param>
        /// <param name="_V">Animation type.</param>
        /// <param name="_Col">Color.</param>
        /// <param name="_Text">Goal name.</param>
        /// <param name="_NbElt">Number of elements.</param>
        public static void StartFx(
	        Rect _Pos,
	        Visualization _V,
	        Color _Col,
	        string _Text,
	        int _NbElt)
		{
            // The goal type comes from the element name.
            ComboGoalManager.ComboType type = ComboGoalManager.ComboTypeFromElementName(_Text);
			StartFx(_Pos, _V, _Col, type, _NbElt, 0.0f);
		}

	    /// <summary>
	    /// Moves the goal texture upwards from its position.
	    /// </summary>
	    /// <returns>The ActionSerie.</returns>
	    /// <param name="_Pos">The goal position.</param>
	    /// <param name="txtGoal">The goal texture.</param>
	    /// <param name="_Delay">Delay before starting the animation.</param>
	    private static ActionSerie Move1(
			Rect _Pos,
			Texture2D txtGoal,
			float _Delay = 0.0f)
		{
			ActionSerie actionSerie = new ActionSerie();

			if (_Delay > 0.0f)
			{
				ActionWait actionWait = new ActionWait(_Delay);
				actionSerie.AddAction(actionWait);
			}


			
			Rect rctStart = _Pos;
			Rect rctEnd = _Pos;
			// Moves 100 units up, assuming y grows downwards in screen GUI coordinates.
			rctEnd.y -= 100.0f;
			ActionShowTexture actionShowTexture = new ActionShowTexture(rctStart, rctEnd, txtGoal, m_Move1Duration, Color.white);
			actionSerie.AddAction(actionShowTexture);

			LevelController.instance.actionManager.Add(actionSerie);

			return actionSerie;
		}

	    /// <summary>
	    /// Moves the goal texture from the starting position to the ending position.
	    /// </summary>
	    /// <returns>The ActionSerie.</returns>
	    /// <param name="_PosStart">The goal starting position.</param>
	    /// <param name="_PosEnd">The goal ending position.</param>
	    /// <param name="txtGoal">The goal texture.</param>
	    /// <param name="_Delay">Delay before starting the animation.</param>
	    private static ActionSerie	Move2(
			Rect _PosStart, 
            Rect _PosEnd, 
			Texture2D txtGoal,
			float _Delay = 0.0f)
		{
			ActionSerie actionSerie = new ActionSerie();
			
			if (_Delay > 0.0f)
			{
				ActionWait actionWait = new ActionWait(_Delay);
				actionSerie.AddAction(actionWait);
			}
		    ActionShowTexture actionShowTexture = new ActionShowTexture(_PosStart, _PosEnd, txtGoal, m_Move21Duration, Color.white);
			// Quadratic ease-in starts slow and speeds up toward the goal list.
			actionShowTexture.m_InterpolEq = InterpolationUtility.Equations.QuadEaseIn;
           
            
			actionSerie.AddAction(actionShowTexture);

			LevelController.instance.actionManager.Add(actionSerie);

			return actionSerie;
		}
	}
}
