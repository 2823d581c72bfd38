/*
 * Moves a cloud each frame. With no Dispersion set, it drifts by 25 times Delta per second, and x
 * is wrapped so that passing 200 brings it back to -200. Otherwise it moves straight away from the
 * Dispersion point at 15 units per second (0.1 × 150).
 */
using UnityEngine;

using TalreLin.Geometry.Actions;

namespace TalreLin.Geometry.Menus.World
{
	public class CloudScript : MonoBehaviour
	{	
		public Vector3 Delta = Vector3.zero;
		
		public Vector3 Dispersion = Vector3.zero;
		// Use this for initialization
		void Start()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
			if(Dispersion == Vector3.zero)
			{
				Vector3 V = transform.position;
				V += 25 * Delta * Time.deltaTime; 
				V.x = (V.x + 200) % 400 -200;
				transform.position = V;
			}
			else
			{
				Vector3 V = transform.position ;
				V-= (Dispersion - V).normalized* 0.1f * Time.deltaTime*150 ;
				transform.position = V; 
			}
		}
	}
}
