/*
 * Makes an object pop into view. Start remembers the real scale and shrinks the object to near
 * zero. Pop waits m_Counter tenths of a second, then either snaps back to full size or starts an
 * elastic ease that Update runs from m_TimeStart.
 */
using UnityEngine;
using System.Collections;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.World
{
	public class BT_Level_Popping : MonoBehaviour
	{
		private Vector3 m_OriScale = Vector3.zero;
		private float m_TimeStart;
		private float m_Counter;
		private bool m_UseAnimation;

		void Start ()
		{
			m_OriScale = transform.localScale;
			transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
		} 
		
		// Update is called once per frame
		void Update ()
		{
			if(m_TimeStart != 0)
			{
				//TIME !
				float deltaT = Time.time - m_TimeStart;
				// Halving elapsed time stretches the ease to two seconds: deltaT reaches 1 at 2 s,
				// after which m_TimeStart is reset to 0, meaning idle.
				deltaT *= 0.5f;
				
				if(deltaT <= 1)
				{
					float a = InterpolationUtility.ElasticEaseOut(deltaT, 0.0001f, m_OriScale.x,1);
					transform.localScale = new Vector3(a, a, a);
				}
				else
				{
					m_TimeStart = 0;
				}
			}
		}
		
		public void Pop(bool _useAnimation, float _counter = 0)
		{
			m_UseAnimation = _useAnimation;
			m_Counter = _counter;
			
			StartCoroutine("Go");
		}
		
		public IEnumerator Go()
		{
			// For example, a counter of 5 waits 0.5 s, so rising counters make objects pop one
			// after another.
			yield return new WaitForSeconds(m_Counter / 10.0f);
			if (m_UseAnimation)
			{		
				m_TimeStart = Time.time;
			}
			else
			{
				transform.localScale = m_OriScale;
			}
		}
	}
}
