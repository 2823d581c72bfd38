/*
 * Spawns monsters at this object's position, one live monster per spawner, and draws a line from
 * the drop point to the monster it spawned. All spawners share a static monster count capped at
 * m_MonsterMax. MonsterEyes decrements the count when a monster leaves or dies, which lets
 * spawning resume.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class MonsterSpawner : MonoBehaviour 
	{
		/// <summary>
		/// Live monsters from all spawners together.
		/// </summary>
		public static int m_MonsterCount;
		public static int m_MonsterMax = 5;

		public GameObject m_Monster1Prefab;
	    public GameObject m_Monster2Prefab;
        public GameObject m_Monster3Prefab;
        MonsterEyes m_Monster;
		public MonsterEyes m_Spawned;
		
		bool spawnedonce = false;
		// Use this for initialization
		void Start () 
		{
			GetComponent<Renderer>().enabled = false;
		}

		void Update()
		{
            // A destroyed monster compares equal to null in Unity, so this branch ends once the
            // spawned monster dies or leaves.
            if (m_Spawned != null)
            {
                if (gameObject.GetComponent<LineRenderer>() != null)
                {
                    GetComponent<LineRenderer>().enabled = true;
                    // The line end follows the monster 10 units along -z, and 8 units higher for
                    // names containing 2.
                    if (m_Spawned.name.Contains("1"))
                        gameObject.GetComponent<LineRenderer>().SetPosition(1, (m_Spawned.transform.position + new Vector3(0, 0, -10)));
                    if (m_Spawned.name.Contains("2"))
                        gameObject.GetComponent<LineRenderer>().SetPosition(1, (m_Spawned.transform.position + new Vector3(0, 8, -10)));
                }
            }
			else 
			{
				if (m_MonsterCount < m_MonsterMax)
				{
					// Outside chapter 7, each free frame spawns with a 0.5% chance, about once
					// every 200 frames on average; in chapter 7 it spawns at once.
					if (Random.value > 0.995f || PartyGame.Instance.m_ChapterToActive == 7)
					{
						Vector3 pos = transform.position;
						
						Spawn(pos);
					}
				}
				if (gameObject.GetComponent<LineRenderer>() != null)
					gameObject.GetComponent<LineRenderer>().enabled = false;
			}
		}

		public void Spawn(Vector3 _pos)
		{
            //temporary code to avoid multiple spawns at chap 7, starting point
            if(spawnedonce && PartyGame.Instance.m_ChapterToActive == 7)
                return;

            MonsterEyes go = null;
            spawnedonce = true;

			// Integer Random.Range excludes the upper bound, so rand is 0 or 1 with equal odds.
			int rand = Random.Range(0,2);

            if (PartyGame.Instance.m_ChapterToActive != 7)
            {
                if (rand == 0)
                {
                    go = GameObject.Instantiate(m_Monster1Prefab).GetComponent<MonsterEyes>();
                }
                if (rand == 1)
                {
                    go = GameObject.Instantiate(m_Monster2Prefab).GetComponent<MonsterEyes>();
                    go.GetComponent<MonsterEyes>().isDoingLeftRight = true;
                }
                // The line start sits at the top of the drop path, UpPos above the spawner.
                if (gameObject.GetComponent<LineRenderer>() != null)
                    gameObject.GetComponent<LineRenderer>().SetPosition(0, (transform.position + go.UpPos + new Vector3(0, 0, -10)));
            }
            else
            {
                // Counted before the new instance exists: with 6 slot children and 2 monsters
                // already present, the new one gets 1/6 * 2 * 360 = 120 degrees.
                MonsterEyes[] monsters = FindObjectsOfType<MonsterEyes>();
                go = GameObject.Instantiate(m_Monster3Prefab).GetComponent<MonsterEyes>();
                Transform slot = GameObject.Find("EyeSlot").transform.Find("EyeChapter_7");
	            go.GetComponent<MonsterEyes>().coeffOffset = 1.0f/slot.childCount * monsters.Length * 360.0f;
            }

			// Set here, before the monster's Start runs after this frame's Instantiate, because
			// Start reads the position as RefPos.
			go.transform.rotation = Quaternion.Euler(90, 0, 0);
			go.transform.position = _pos;
			m_MonsterCount++;
			m_Spawned = go;
		}
	}
}
