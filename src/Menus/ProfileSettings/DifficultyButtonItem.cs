/*
 * One difficulty option: a click, ignored while a party game runs, passes m_Diff to the
 * DifficultyButton on the sibling named BtChangeDifficulty.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.World;

namespace TalreLin.Geometry.Menus.ProfileSettings
{
	public class DifficultyButtonItem : MonoBehaviour 
	{
		public Difficulty m_Diff;


		void Start()
		{
		}


		void Update()
		{
		}

		void OnMouseUpAsButton()
		{
			if( PartyGame.isRunning )
				return ;

			transform.parent.Find("BtChangeDifficulty").GetComponent<DifficultyButton>().ChangeMode(m_Diff);
		}
	}
}
