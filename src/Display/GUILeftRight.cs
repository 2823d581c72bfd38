/*
 * For right-handed players, mirrors the two bottom GUI anchors and ShepGo horizontally at start
 * and swaps the anchors' corners.
 */
using UnityEngine;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Display
{
	public class GUILeftRight : MonoBehaviour
	{
		void Start ()
		{
			if(ProgressionStatusManager.Instance.Status.IsRightHanded)
			{
				GameObject _AnchorDownRight = GameObject.Find("AnchorDownRight");
				GUIAnchor _DownRightAnchor = _AnchorDownRight.GetComponent<GUIAnchor>();
				_AnchorDownRight.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				// The z of 16 is the camera distance passed to ViewportToWorldPoint, and x 0 moves
				// this anchor to the bottom-left corner.
				_DownRightAnchor.m_ViewportPosition = new Vector3(0.0f, 0.0f,16);

				GameObject _AnchorDownLeft = GameObject.Find("AnchorDownLeft");
				_DownRightAnchor = _AnchorDownLeft.GetComponent<GUIAnchor>();
				_AnchorDownLeft.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				_DownRightAnchor.m_ViewportPosition = new Vector3(1.0f, 0.0f,16);
				GameObject.Find("ShepGo").transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			}
		}
		
		void Update () {
		}
	}
}
