/*
 * Moves this object vertically by a fraction of the main camera's vertical movement each frame,
 * giving a parallax layer.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class ParallaxItem : MonoBehaviour 
	{	
		public float ParallaxCoeff;
		
		private Vector3 LastCamPosition = Vector3.zero;
		private Vector3 CurrentCamPosition = Vector3.zero;
		
		Camera m_Cam;
		
		// Use this for initialization
		void Start () 
		{
			ChapterSelect ChScript = GameObject.Find("Tower").GetComponent<ChapterSelect>();
			// Starts from the first chapter target's position. A zero vector counts as no
			// reference and is replaced in Update.
			LastCamPosition = ChScript.LTarget[0].transform.position;
			m_Cam = Camera.main;
		}
		
		// Update is called once per frame
		void Update () 
		{
			CurrentCamPosition = m_Cam.transform.position;
			
			if (LastCamPosition == Vector3.zero)
			{
				LastCamPosition = CurrentCamPosition;
			}
			
			Vector3 diffPos = CurrentCamPosition - LastCamPosition;
			diffPos.x = 0;
			diffPos.z = 0;
			// Only y moves: with ParallaxCoeff 4, a camera rise of 2 moves the item 0.5. The
			// coefficient must be non-zero.
			transform.position += diffPos/ParallaxCoeff;
			LastCamPosition = CurrentCamPosition;
		}
	}
}
