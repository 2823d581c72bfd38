/*
 * On start, swaps the background's main texture for FullBlue when saved progress marks the game
 * finished and the world map was not entered right after finishing a chapter.
 */
using UnityEngine;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Menus.World
{
	public class FondZelda : MonoBehaviour
	{
		public Texture2D FullBlue;
		// Use this for initialization
		void Start()
		{
			if(ProgressionStatusManager.Instance.Status.IsGameFinished && !ScWorldMap.JustFinishChapter)
			{
				GetComponent<Renderer>().material.mainTexture=FullBlue;
			}
		}
	}
}
