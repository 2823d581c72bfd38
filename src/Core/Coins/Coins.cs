/*
 * Plays a 13-frame spritesheet loop on its object. Awake gives each coin its own copy of a shared
 * material showing one 32/416-wide slice, and Update picks the slice from elapsed time, one every
 * 0.02 s by default.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Coins
{
	public class Coins : MonoBehaviour {
		static Material m_Mat = null;

		public float m_FrameDuration = 0.02f;
		
		int m_Index;
		float m_StartTime;
		
		void Awake()
		{
			if(m_Mat == null )
			{
				m_Mat = Resources.Load("Images/Materials/SpritesheetPiece") as Material;
			}
			
			gameObject.GetComponent<Renderer>().material = GameObject.Instantiate(m_Mat);
			gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(32f/416f,1f);
			
			SelectIndex(m_Index);
			m_StartTime = Time.time;
		}

		void Start () {
		}
		
		// Update is called once per frame
		void Update () {

			// For example, 0.27 s gives 13, which wraps to frame 0.
			m_Index = (int)((Time.time-m_StartTime)/m_FrameDuration);
			m_Index %= 13;
			
			SelectIndex(m_Index);
		}

		void FixedUpdate()
		{
		}
		
		void SelectIndex(int _index)
		{
			float l_OffsetX = _index * 32f/416f;
			
			gameObject.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(l_OffsetX,0f);
		}
	}
}
