/*
 * Pulses the material's _TintColor alpha each frame between 0 and 1 as 0.5 + 0.5·cos(Time.time),
 * keeping its colour.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class VolcanScript : MonoBehaviour
	{
		public float speed = 0.001f;
		
		void Start()
		{
		}

		void Update()
		{
			Color c = GetComponent<Renderer>().material.GetColor("_TintColor");
			
			c.a = 0.5f + 0.5f * Mathf.Cos(Time.time);
			
			GetComponent<Renderer>().material.SetColor("_TintColor", c);
		}
	}
}
