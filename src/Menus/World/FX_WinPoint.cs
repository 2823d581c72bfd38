/*
 * Floating text effect: over two seconds the TextMesh fades from opaque white to transparent while
 * rising three units, then the object destroys itself.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class FX_WinPoint : MonoBehaviour 
	{
		readonly float Duration = 2.0f;
		
		float TimeStart;
		Vector3 PositionStart;
		// Use this for initialization
		void Start () 
		{
			PositionStart = transform.position;
			TimeStart = Time.time;
		}
		
		// Update is called once per frame
		void Update () 
		{
			float deltaT = Time.time - TimeStart;
			// For example, at 1 s deltaT is 0.5, giving alpha 0.5 and a rise of 1.5 units.
			deltaT /= Duration;
			
			GetComponent<TextMesh>().color = new Color(1,1,1,1-deltaT);
			transform.position = PositionStart + new Vector3(0,deltaT * 3,0);
			
			if(deltaT > 1)
				Destroy(gameObject);
		}
	}
}
