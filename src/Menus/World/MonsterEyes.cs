/*
 * Drives one flying monster: each frame it moves the monster as an offset from the position it had
 * at Start, then adds a breathing scale wobble and a looping glow pulse. InitBehaviour sets up a
 * timed straight move or arc for a state, UpdateBehaviour advances it, and when its time runs out
 * EndBehaviour picks and starts the next state, so the three run in that cycle. Timed visual
 * effects go through a private ActionManager that is ticked at the top of Update. Hits from potato
 * objects flash the monster red and take a life. At zero lives, or after its final rise, it
 * destroys itself and decrements the spawner's shared monster count.
 */
using UnityEngine;

using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Actions;

namespace TalreLin.Geometry.Menus.World
{
	public class MonsterEyes : MonoBehaviour 
	{
		/// <summary>
		/// Motion phases. A plain monster runs GoesDown, Stay, GoesUp. One with isDoingLeftRight
		/// runs GoesDown and Left, then Right alternating with DoItAgain, then Center and GoesUp.
		/// SimpleCircle restarts itself forever.
		/// </summary>
		public enum MonsterState
		{
			GoesDown,
			Left,
			Right,
			Center,
			DoItAgain,
			GoesUp,
			Die,
			Stay,
			SimpleCircle
		}

		/// <summary>
		/// Breathing wobble: x scale swings between 1.1 and 1.2 times the start scale and z between
		/// 1.1 and 1.0, each way over 0.5 s (see Breath).
		/// </summary>
		private readonly float m_MaxDanceScale = 1.1f;
		private readonly float m_GrowScale = 1.1f;
		private readonly float m_AnimDuration = 0.5f;
		private Vector3 m_StartScale = Vector3.zero;
		private Vector3 m_NewScale = Vector3.zero;
		private float m_StartAnimTime;
		
		private bool m_Dead = false;
		/// <summary>
		/// Hits left; each potato hit removes one, and the monster dies when the count reaches
		/// exactly zero.
		/// </summary>
		public int PV = 1;
		
		public Vector3 PosStart = Vector3.zero;
		public Vector3 PosEnd = Vector3.zero;
		/// <summary>
		/// World position captured in Start. Every frame the monster is placed at RefPos plus
		/// currentOffset, so the motion states only write the offset.
		/// </summary>
		public Vector3 RefPos = Vector3.zero;
		public Vector3 currentOffset = Vector3.zero;

		/// <summary>
		/// Offsets for the straight moves: the monster drops from 50 units above RefPos down to
		/// RefPos and later rises back.
		/// </summary>
		public Vector3 UpPos = new Vector3(0, 50, 0);
		public Vector3 CenterPos = new Vector3(0, 0, 0);
		public Vector3 LeftPos = new Vector3(-15, 0, 0);
		public Vector3 RightPos = new Vector3(15, 0, 0);

		public MonsterState m_MonsterState;
		public float m_Timer;
		/// <summary>
		/// Start time and length of the current move, shared by straight and arc states;
		/// updateInterpolation treats zero in either as no move set up.
		/// </summary>
		public float TimeStart = 0;
		public float Duration = 0;
		
		public bool isDoingLeftRight;
		public bool isDoingJustCircle;
		/// <summary>
		/// Ellipse followed by updateCircle: Radius scaled separately on each axis by coeffX and
		/// coeffY.
		/// </summary>
		public class CircleParam
		{
			public float coeffX = 1.0f;
			public float coeffY = 1.0f;
			public Vector3 Center = Vector3.zero;
			public float Radius = 1.0f;
		}
		readonly CircleParam m_circle = new CircleParam();
		InterpolationUtility.Equations e;
		
		/// <summary>
		/// Number of Right swings before the monster leaves: with 3, Right ends twice into
		/// DoItAgain and the third time into Center.
		/// </summary>
		int halfcircleleft = 3;
		
		public GameObject GreenParticle;
		private static int id;
		private static int idcounter;
		
		
		private float m_AngleStart = 0;
		private float m_AngleEnd = 0;
		private GameObject m_Glow;
		private GameObject m_Quad;
		ActionManager mActManager;
		
		/// <summary>
		/// Degrees added to both ends of the SimpleCircle loop so that several monsters share one
		/// circle, spaced apart; the spawner sets it before Start runs.
		/// </summary>
		public float coeffOffset;
		
		// Use this for initialization
		void Awake () 
		{
			// Awake runs during Instantiate, so the scale captured here is the prefab's and
			// becomes the base for Breath.
			mActManager = new ActionManager();

			m_StartScale = transform.localScale;
			m_NewScale = m_StartScale;
			m_StartAnimTime = Time.time;
		}


		void Start () 
		{
			id = idcounter;
			idcounter++;

			m_Timer = Time.time;
			// Taken here, after the spawner has set the position, so each monster moves around its
			// own spawn point.
			RefPos = transform.position;
			
			if (isDoingJustCircle)
			{
				InitBehaviour(MonsterState.SimpleCircle);
			}
			else
			{
				InitBehaviour(MonsterState.GoesDown);
			}
			// At zero elapsed time this places the monster at the start of its first move before
			// the first frame, e.g. 50 units above RefPos for GoesDown.
			UpdateBehaviour();
			
			transform.position = RefPos + currentOffset;

			GetComponentInChildren<Renderer>().enabled = true;
			GetComponentInChildren<Collider>().enabled = true;

            // Names containing 3 get a round path of radius 25. All others get radius 10 stretched
            // twice as wide, so their swings span x from -20 to 20 around RefPos.
            if (this.name.Contains("3"))
            {
                m_circle.coeffX = 1;
                m_circle.coeffY = 1;

                m_circle.Center = RefPos + new Vector3(0, 50, 0);
                m_circle.Radius = 25;

            }
            else
            {
                m_circle.coeffX = 2;
                m_circle.coeffY = 1;

                m_circle.Center = RefPos - new Vector3(0, 10, 0);
                m_circle.Radius = 10;
             
            }
			// Expects children named Glow and Quad. Glow is used just below, and ComputeTouched
			// uses Quad.
			foreach(Transform child in transform)
			{
				if (child.gameObject.name == "Glow")
				{
					m_Glow = child.gameObject;
				}

				if (child.gameObject.name == "Quad")
				{
					m_Quad = child.gameObject;
				}
			}
			m_Glow.GetComponent<Renderer>().enabled = true;
			ComputeGlowAction();
		}
		
		/// <summary>
		/// Queues one glow pulse that scales the Glow child by a factor running 1, 0.75, 1.25 and
		/// back to 1, relative to the scale read when the pulse starts. The final delegate calls
		/// this method again, so the pulse repeats for the monster's lifetime. Each pulse ends at
		/// factor 1, so re-reading the scale does not drift.
		/// </summary>
		void ComputeGlowAction()
		{
			Vector3 LocalScale = m_Glow.transform.localScale;
			ActionSerie SerieActionGlow = new ActionSerie();
			
			ActionInterpolate ActInt1 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1, 0.75f, 0.5f);
			ActInt1.updateValueCallback += () =>
			{
				m_Glow.transform.localScale = LocalScale * ActInt1.GetValue();
			};
			
			ActionInterpolate ActInt2 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.75f, 1.25f, 1f);
			ActInt2.updateValueCallback += () =>
            {
                m_Glow.transform.localScale = LocalScale * ActInt2.GetValue();
            };
			
			ActionInterpolate ActInt3 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1.25f, 1f, 0.5f);
			ActInt3.updateValueCallback += () =>
            {
                m_Glow.transform.localScale = LocalScale * ActInt3.GetValue();
            };
			
			ActionDelegate ActDelCompute = new ActionDelegate();
			ActDelCompute.StartActionEvent += ComputeGlowAction;
			
			SerieActionGlow.AddAction(ActInt1);
			SerieActionGlow.AddAction(ActInt2);
			SerieActionGlow.AddAction(ActInt3);
			SerieActionGlow.AddAction(ActDelCompute);
			
			mActManager.Add(SerieActionGlow);
		}
		
	
		// Update is called once per frame
		void Update () 
		{
			// Actions run first, then the move and position, then the scale. A move ending here
			// may already have called Destroy, which Unity carries out only after the frame.
			mActManager.Update();
            UpdateBehaviour();
            transform.position = RefPos + currentOffset;

			Breath();
		}

		/// <summary>
		/// Sets the state and starts its timed move from now. Straight states pass start and end
		/// offsets, and arc states pass angles in degrees. Stay lasts 4 to 7 s because integer
		/// Random.Range excludes its upper bound.
		/// </summary>
		public void InitBehaviour(MonsterState s)
		{
			m_MonsterState = s;

			switch (m_MonsterState)
			{
				case MonsterState.GoesDown:
				{
                    // Bounce easing makes the drop from UpPos settle onto RefPos.
                    initInterpolation(UpPos, CenterPos, 2.0f, InterpolationUtility.Equations.BounceEaseOut);
					break;
				}
				case MonsterState.Stay:
				{
                    initInterpolation(CenterPos, CenterPos, 4 + Random.Range(0, 4), InterpolationUtility.Equations.QuadEaseInOut);
                    break;
				}
				case MonsterState.GoesUp:
				{
                    initInterpolation(CenterPos, UpPos, 2, InterpolationUtility.Equations.QuadEaseInOut);
                    break;
				}
				case MonsterState.Left:
				{
					// Arc angles: 180 is the lowest point (offset 0,0), and 90 and 270 are the -x
					// and +x ends at height Radius. Left swings from the bottom out to +x. Right
					// sweeps back across the bottom to -x. DoItAgain sweeps across to +x again,
					// and Center returns to the bottom where GoesUp starts.
					initCircle(180, 270, 1.5f + Random.Range(0, 1), InterpolationUtility.Equations.QuadEaseInOut);
					break;
				}
				case MonsterState.Right:
				{
					initCircle(270, 90, 3 + Random.Range(0, 1.5f), InterpolationUtility.Equations.QuadEaseInOut);
					break;
				}
				case MonsterState.Center:
				{
					initCircle( 90, 180, 1.5f + Random.Range(0, 1), InterpolationUtility.Equations.QuadEaseInOut);
					break;
				}
				case MonsterState.DoItAgain:
				{
					initCircle(90, 270, 3 + Random.Range(0, 1.5f), InterpolationUtility.Equations.QuadEaseInOut);
					break;
				}
				case MonsterState.SimpleCircle:
				{
					// One full turn in 6 s at constant speed, starting from the top of the circle
					// when coeffOffset is 0.
					initCircle(0 + coeffOffset, 360 + coeffOffset, 6, InterpolationUtility.Equations.Linear);
					break;
				}
			}
		}

		/// <summary>
		/// Straight states ease between two offsets and arc states follow the ellipse; either can
		/// hand over to EndBehaviour once its time is up.
		/// </summary>
		public void UpdateBehaviour()
		{
			switch (m_MonsterState)
			{
				case MonsterState.GoesDown:
				{
					updateInterpolation();
					break;
				}
				case MonsterState.Stay:
				{
					updateInterpolation();
					break;
				}
				case MonsterState.GoesUp:
				{
					updateInterpolation();
					break;
				}
				case MonsterState.Left:
				{
                    updateCircle();
                    break;
				}
				case MonsterState.Right:
				{
					updateCircle();
					break;
				}
				case MonsterState.Center:
				{
					updateCircle();
					break;
				}
				case MonsterState.DoItAgain:
				{
					updateCircle();
					break;
				}
				case MonsterState.SimpleCircle:
				{
					updateCircle();
					break;
				}
			}
		}

		/// <summary>
		/// Picks the next state from m_MonsterState and starts it at once, so the next move begins
		/// on the same frame the last one ended.
		/// </summary>
		public void EndBehaviour(MonsterState s)
		{
			switch (m_MonsterState)
			{
				case MonsterState.GoesDown:
				{
					if (!isDoingLeftRight)
					{
                        InitBehaviour(MonsterState.Stay);
                    }
					else
					{
						InitBehaviour(MonsterState.Left);
					}
					break;
				}
				case MonsterState.Stay:
				{
					InitBehaviour(MonsterState.GoesUp);
					break;
				}
				case MonsterState.GoesUp:
				{
					// Leaving by the top removes the monster without particles and frees a place
					// in the shared spawn count.
					MonsterSpawner.m_MonsterCount--;
					GameObject.Destroy(this.gameObject);
					m_Dead = true;
					break;
				}
				case MonsterState.Left:
				{
					InitBehaviour(MonsterState.Right);
					break;
				}
				case MonsterState.Right:
				{
					halfcircleleft--;
					if (halfcircleleft <= 0)
						InitBehaviour(MonsterState.Center);
					else
						InitBehaviour(MonsterState.DoItAgain);
					break;
				}
				case MonsterState.Center:
				{
					InitBehaviour(MonsterState.GoesUp);
					break;
				}
				case MonsterState.DoItAgain:
				{
					InitBehaviour(MonsterState.Right);
					break;
				}
				case MonsterState.SimpleCircle:
				{
					InitBehaviour(MonsterState.SimpleCircle);
					break;
				}
			}
		}

		public void initInterpolation(Vector3 _start, Vector3 _end, float _duration, InterpolationUtility.Equations _e = InterpolationUtility.Equations.QuadEaseInOut)
		{
			Duration = _duration;
			PosStart = _start;
			PosEnd = _end;
			TimeStart = Time.time;
			e = _e;
		}

		public void updateInterpolation()
		{
			// Zero start time or zero duration means no move is set up; the duration check also
			// prevents a division by zero.
			if (TimeStart == 0)
			{
				return;
			}

			if (Duration == 0)
			{
				return;
			}

			// Elapsed time as a fraction of the move: 0.5 s into a 2 s drop gives 0.25. At 1 or
			// more the state ends, and the offset keeps its last value until the next state's
			// first update.
			float Timer = Time.time - TimeStart;
			Timer /= Duration;
			
			if (Timer >= 1)
			{
				EndBehaviour(m_MonsterState);
				return;
			}
			Vector3 res = Vector3.zero;
			// Each axis is eased separately from its start value by end minus start over a unit
			// duration, e.g. GoesDown's y runs from 50 toward 0.
			res.x = InterpolationUtility.Interpol(e, Timer, PosStart.x, PosEnd.x - PosStart.x, 1);
			res.y = InterpolationUtility.Interpol(e, Timer, PosStart.y, PosEnd.y - PosStart.y, 1);
			res.z = InterpolationUtility.Interpol(e, Timer, PosStart.z, PosEnd.z - PosStart.z, 1);

			currentOffset = res;
		}
		public void initCircle(float AngleStart, float AngleEnd, float _duration, InterpolationUtility.Equations _e = InterpolationUtility.Equations.QuadEaseInOut)
		{
			Duration = _duration;
			// The 90-degree shift makes input angle 0 the top of the path and 180 the bottom.
			m_AngleStart = (AngleStart + 90) * 0.01745329251f; //deg2rad
			m_AngleEnd = (AngleEnd + 90) * 0.01745329251f; //deg2rad
			TimeStart = Time.time;
			e = _e;
		}
		
		public void updateCircle()
		{
			Vector2 res = Vector2.zero;
			
			float Timer = Time.time - TimeStart;
			Timer /= Duration;
			
			if (Timer >= 1)
			{
				EndBehaviour(m_MonsterState);
				return;
			}
			
			// The time fraction is eased to 0..1 and then mapped linearly onto the angle range, so
			// the easing shapes the speed along the arc.
			Timer = InterpolationUtility.Interpol(e, Timer, 0, 1, 1);
			float newAngle = m_AngleStart + (m_AngleEnd - m_AngleStart) * Timer;
			res.x = m_circle.coeffX * Mathf.Cos(newAngle) * m_circle.Radius;
			res.y = m_circle.coeffY * Mathf.Sin(newAngle) * m_circle.Radius;
			// Adding Radius to y lifts the path so that its lowest point is at offset zero. With
			// radius 10 and coeffX 2, input angle 270 gives (20, 10, 0) and 180 gives (0, 0, 0).
			currentOffset = new Vector3(res.x, res.y + m_circle.Radius, 0);
		}

		public void BurstGreenParticles()
		{
            // The burst appears 10 units along -z from the monster and plays at ten times normal
            // speed.
            GameObject go = GameObject.Instantiate(GreenParticle, transform.position + new Vector3(0, 0, -10), Quaternion.identity);
			go.GetComponent<ParticleSystem>().playbackSpeed = 10;
			go.GetComponent<ParticleSystem>().Play();
		}
		
		private void OnTriggerEnter(Collider _col)
		{
			// The red flash runs even when m_Dead is set. m_Dead keeps later hits in the same
			// frame from counting after Die, because Destroy only takes effect at the end of the
			// frame. For the same reason, the potato's component can still be read after its
			// Destroy call.
			if (_col.name.Contains("Potatoes"))
			{
				ComputeTouched();
				if (!m_Dead)
				{
					ActionPlaySound Act = new ActionPlaySound("Sounds/Gameplay/Sound_Enemy1_Hit_Die");
					ScWorldMap.MActManager.Add(Act);

	                _col.GetComponent<BoucingPotatoes>().FXOnDestroy(true);
					GameObject.Destroy(_col.gameObject);
					PV--;
					if (PV == 0)
					{
						PartyGame.Instance.gauge.Decrement(_col.GetComponent<BoucingPotatoes>().GetPointByType());
						Die();
					}
				}
			}
		}
	
		/// <summary>
		/// Each call decrements the shared count. m_Dead makes trigger hits later in the same frame
		/// skip the life loss.
		/// </summary>
		public void Die()
		{
			BurstGreenParticles();
			MonsterSpawner.m_MonsterCount--;
			m_Dead = true;
			Destroy(this.gameObject);
		}
		
		/// <summary>
		/// PingPong runs t from 0 to 0.5 and back, and the eased coefficient follows from 0 to 0.1.
		/// At t 0 both x and z are 1.1 times the start scale; at t 0.5 x is 1.2 and z 1.0. y keeps
		/// the start scale because m_NewScale was copied from it in Awake.
		/// </summary>
		void Breath()
		{
			float newScaleComp = Mathf.PingPong(Time.time - m_StartAnimTime, m_AnimDuration);
			float totalScaleAmount = m_MaxDanceScale - 1f;
			float coeff = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, newScaleComp, 0f, totalScaleAmount, m_AnimDuration); 
			m_NewScale.x = m_StartScale.x * (m_GrowScale + coeff);
			m_NewScale.z = m_StartScale.z * (m_GrowScale - coeff);

			transform.localScale = m_NewScale;
		}

		/// <summary>
		/// Flashes the Quad's _TintColor and the Glow's _Color to red and back, 0.15 s each way,
		/// both at once through a parallel action. Base colors are read at hit time, so a hit
		/// during an earlier flash starts from the partly red color.
		/// </summary>
		void ComputeTouched()
		{

			ActionParallel ActPar = new ActionParallel();

			ActionSerie SerieActionQuad = new ActionSerie();
			Color base_col = m_Quad.GetComponent<Renderer>().material.GetColor("_TintColor");

			
			ActionInterpolateTintColor Act1 = new ActionInterpolateTintColor(mActManager, m_Quad, base_col, Color.red, 0.15f, InterpolationUtility.Equations.Linear);
			ActionInterpolateTintColor Act2 = new ActionInterpolateTintColor(mActManager, m_Quad, Color.red, base_col, 0.15f, InterpolationUtility.Equations.Linear);
			SerieActionQuad.AddAction(Act1);
			SerieActionQuad.AddAction(Act2);
			
			
			ActionSerie SerieActionGlow = new ActionSerie();
			
            Color base_col2 = m_Glow.GetComponent<Renderer>().material.GetColor("_Color");
			ActionInterpolateTintColor Act3 = new ActionInterpolateTintColor(mActManager, m_Glow, base_col2, Color.red, 0.15f, InterpolationUtility.Equations.Linear);
			Act3.m_ColorName = "_Color";
            ActionInterpolateTintColor Act4 = new ActionInterpolateTintColor(mActManager, m_Glow, Color.red, base_col2, 0.15f, InterpolationUtility.Equations.Linear);
			Act4.m_ColorName = "_Color";
            SerieActionGlow.AddAction(Act3);
			SerieActionGlow.AddAction(Act4);
            
			ActPar.AddAction(SerieActionQuad);
			ActPar.AddAction(SerieActionGlow);
			mActManager.Add(ActPar);
		}
	}
}
