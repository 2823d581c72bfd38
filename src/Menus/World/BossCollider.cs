/*
 * Boss trigger that consumes potatoes thrown into it. It spawns their destroy effect, removes
 * them, lowers the party gauge by their points, raises BossHurt's flag and plays a hit sound.
 */
using TalreLin.Geometry.Core.Combos;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class BossCollider : MonoBehaviour
	{
		public AudioClip[] tab = new AudioClip[4];

		public AudioClip[] tching = new AudioClip[3];

		public float m_Lifetime;

		public float m_Timer;

		private bool m_Dead;

		private void Start()
		{
		}

		private void OnTriggerEnter(Collider _col)
		{
			if (_col.name.Contains("Potatoes"))
			{
				_col.GetComponent<BoucingPotatoes>().FXOnDestroy(true);
				// Destroy is deferred to the end of the frame, so the potato's component can still
				// be read below.
				Object.Destroy(_col.gameObject);
				PartyGame.Instance.gauge.Decrement(_col.GetComponent<BoucingPotatoes>().GetPointByType());
				BossHurt.isHurt = true;
				// One hit in four plays any of the four tab clips; otherwise the point value picks
				// a tching clip.
				if (UnityEngine.Random.Range(0, 4) == 0)
				{
					GetComponent<AudioSource>().clip = tab[UnityEngine.Random.Range(0, 4)];
				}
				else if (_col.GetComponent<BoucingPotatoes>().GetPointByType() <= 10)
				{
					GetComponent<AudioSource>().clip = tching[2];
				}
				else
				{
					// Casting a float in [0, 1.9999] to int yields index 0 or 1.
					GetComponent<AudioSource>().clip = tching[(int)UnityEngine.Random.Range(0f, 1.9999f)];
				}
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
