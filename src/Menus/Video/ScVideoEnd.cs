/*
 * Shows the video plane and enables its audio, then after 20.5 seconds loads the ScWorldMap level
 * through the shared base instance.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.Geometry.Menus.Video
{
	public class ScVideoEnd : ScBase
	{
		public GameObject VideoPlane;

		private void Start()
		{
			VideoPlane.SetActive(true);
			GetComponent<AudioSource>().enabled = true;
			StartCoroutine("AutoEnd");
		}

		private IEnumerator AutoEnd()
		{
			yield return new WaitForSeconds(20.5f);
			m_ScBaseInst.LoadLevel("ScWorldMap", true);
		}
	}
}
