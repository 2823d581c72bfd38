/*
 * Grabbable potato that hops around its spawn point until the player picks it up, drags back to
 * aim like a slingshot and releases to launch it under physics. Start places it near m_RootKeeper
 * and begins the hops, and StartAct and Updateanim then chain one hop after another. BecomeHold,
 * the held branch of Update and the release share m_MouseDown, m_IsFlying and m_FlyDir. They also
 * share PartyGame.Instance.m_SelectedBP, which limits the player to one held potato at a time.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Utilities;
using System;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class BoucingPotatoes : MonoBehaviour
	{
		public ComboGoalManager.ComboType m_PoatoesType = ComboGoalManager.ComboType.Tri;

		private Vector3 m_StartPos = Vector3.zero;

		private Vector2 m_StartPosAct = Vector2.zero;

		public Vector3 m_RootDecal = new Vector3(0f, 2.2f, 0f);

		public float m_JumpHeightMin = 1f;

		public float m_JumpHeightMax = 3.5f;

		public float m_JumpWidthMax = 1.5f;

		public float m_JumpDurationCoef = 1f;

		private float m_JumpDuration = 0.5f;

		private float m_JumpHeight = 100f;

		private float m_JumpWidth = 100f;

		public float m_ZPos = -65f;

		public float m_RandCoef = 1f;

		public Vector3 m_FlyDir = Vector3.zero;

		private Vector3 m_MouseStartPos = Vector3.zero;

		public float SpeedCoeff = 1.05f;

		private float m_StartTime;

		private float m_StartAnimTime;

		public bool m_IsStarted;

		public GameObject m_RootKeeper;

		private readonly string[] m_NameSnds = new string[4];

		public bool m_IsFlying;

		private bool m_MouseDown;

		private Vector3 m_RealPosStart = Vector3.zero;

		public bool m_CanFly;

		private Vector3 LastPos = Vector3.zero;

		/// <summary>
		/// Shared by all instances; the first one to start looks up the object named "Main Camera".
		/// </summary>
		private static Camera m_MainCam;

		public GameObject m_FXOnDestroy;

		public GameObject m_FXJustWinPoint;

		private ActionManager mActManager;

		private void Awake()
		{
			this.mActManager = new ActionManager();
			this.m_NameSnds[0] = "ya";
			this.m_NameSnds[1] = "yah2";
			this.m_NameSnds[2] = "yahu";
			this.m_NameSnds[3] = "havy";
		}

		private void Start()
		{
			if (m_MainCam == null)
			{
				m_MainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
			}
			if (this.m_RootKeeper == null)
			{
				this.m_RootKeeper = base.gameObject;
			}
			base.transform.GetComponent<Renderer>().material.mainTexture = Resources.Load(ComboGoalManager.ImageNameFromType(this.m_PoatoesType, "inZeGame", 1)) as Texture2D;
			this.Init(this.m_RootKeeper.transform.position);
			this.StartAct();
			// Gives each potato a random hue offset in [0, 2π).
			float value = UnityEngine.Random.Range(0f, 6.28318548f);
			base.GetComponent<Renderer>().material.SetFloat("_DecalHue", value);
		}

		public void UpdateState(ComboGoalManager.ComboType _type)
		{
			this.m_PoatoesType = _type;
			base.transform.GetComponent<Renderer>().material.mainTexture = Resources.Load(ComboGoalManager.ImageNameFromType(this.m_PoatoesType, "inZeGame", 1)) as Texture2D;
		}

		public void FXOnDestroy(bool showpoint = true)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.m_FXOnDestroy).transform.position = base.transform.position + new Vector3(0f, 0f, 2f);
		}

		/// <summary>
		/// Every type scores 1, and BossCollider uses this value as the gauge decrement.
		/// </summary>
		public int GetPointByType()
		{
			return 1;
		}

		private void Update()
		{
			this.mActManager.Update();
			if (this.m_IsStarted && !this.m_IsFlying)
			{
				this.Updateanim();
			}
			// m_StartPos is reset on grab, so a launched potato is destroyed once it is more than
			// 300 units from where it was picked up.
			if (Vector3.Distance(base.transform.position, this.m_StartPos) > 300f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			if (this.m_MouseDown)
			{
				if (UnityEngine.Input.GetMouseButtonUp(0))
				{
					// Launch only when the release comes in a later frame than the grab.
					if (Time.time - this.m_StartTime > 0f)
					{
						base.GetComponent<Rigidbody>().position = base.transform.position;
						base.GetComponent<Rigidbody>().useGravity = true;
						base.GetComponent<Rigidbody>().mass = 80f;
						// m_FlyDir is a displacement per frame, so dividing by deltaTime turns it
						// into a velocity: the largest aim of 4 at 60 fps gives about 240.
						base.GetComponent<Rigidbody>().velocity = this.m_FlyDir / Time.deltaTime;
						ActionPlaySound a = new ActionPlaySound("Sounds/" + this.m_NameSnds[UnityEngine.Random.Range(0, this.m_NameSnds.Length)], 0.6f, 0f);
						this.mActManager.Add(a);
					}
					PartyGame.Instance.m_SelectedBP = null;
					this.m_MouseDown = false;
				}
				else
				{
					// Aim points from the cursor back to the grab point, so dragging left throws
					// right; z is zeroed to keep the throw in the play plane.
					Vector3 a2 = this.m_StartPos - m_MainCam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
					a2.z = 0f;
					// Pull length is capped at 20 and then scaled by 0.2, so m_FlyDir never
					// exceeds 4.
					float num = Mathf.Min(a2.magnitude, 20f);
					this.m_FlyDir = a2.normalized * num * 0.2f;
				}
			}
		}

		private void StartAct()
		{
			this.m_StartAnimTime = Time.time;
			this.m_StartPosAct = new Vector2(base.transform.position.x, base.transform.position.y);
			// Sampling uniformly between the square roots and then squaring favours lower hops:
			// with the defaults 1 to 3.5, the middle sample 1.435 gives about 2.06, below the
			// linear middle of 2.25.
			this.m_JumpHeight = UnityEngine.Random.Range(Mathf.Sqrt(this.m_JumpHeightMin), Mathf.Sqrt(this.m_JumpHeightMax));
			this.m_JumpHeight *= this.m_JumpHeight;
			// Horizontal reach scales with the hop's height, then shifts 0.2 toward the spawn x so
			// the hops drift back toward it.
			this.m_JumpWidth = UnityEngine.Random.Range(-this.m_JumpWidthMax, this.m_JumpWidthMax) * this.m_JumpHeight / this.m_JumpHeightMax;
			if (this.m_StartPosAct.x > this.m_StartPos.x)
			{
				this.m_JumpWidth -= 0.2f;
			}
			else
			{
				this.m_JumpWidth += 0.2f;
			}
			// Duration grows with the square root of the height: a 2.25 hop lasts 1.5 / 4 = 0.375
			// s before m_JumpDurationCoef is applied.
			this.m_JumpDuration = Mathf.Sqrt(this.m_JumpHeight) / 4f;
			this.m_JumpDuration *= this.m_JumpDurationCoef;
			this.m_IsStarted = true;
		}

		public void Init(Vector3 _pos)
		{
			// The spawn x spread is asymmetric, from -6 to +3 times m_RandCoef, and z is forced to
			// m_ZPos before m_RootDecal is added.
			_pos.x += UnityEngine.Random.Range(-6f * this.m_RandCoef, 3f * this.m_RandCoef);
			_pos.z = this.m_ZPos;
			_pos += this.m_RootDecal;
			base.transform.position = _pos;
			this.m_StartPos = base.transform.position;
		}

		private void Updateanim()
		{
			float num = Time.time - this.m_StartAnimTime;
			if (num < this.m_JumpDuration)
			{
				// PingPong runs time up to half the duration and back down, so the vertical offset
				// rises and falls on the same curve while x advances over the whole hop.
				float t = Mathf.PingPong(num, this.m_JumpDuration / 2f);
				float num2 = InterpolationUtility.Interpol((num >= this.m_JumpDuration) ? InterpolationUtility.Equations.QuadEaseOut : InterpolationUtility.Equations.QuadEaseIn, t, 0f, this.m_JumpHeight, this.m_JumpDuration / 2f);
				float num3 = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, num, 0f, this.m_JumpWidth, this.m_JumpDuration);
				Vector2 b = new Vector2(num3, num2);
				Vector2 p = this.m_StartPosAct + b;
				this.SetPos(p);
			}
			else
			{
				// Land exactly on the hop's end point at the starting height, then begin the next
				// hop from there.
				this.SetPos(this.m_StartPosAct + new Vector2(this.m_JumpWidth, 0f));
				this.StartAct();
			}
		}

		private void SetPos(Vector2 _p)
		{
			Vector3 position = base.transform.position;
			position.x = _p.x;
			position.y = _p.y;
			base.transform.position = position;
		}

		/// <summary>
		/// Holding the button while the cursor passes over a potato also grabs it, so a press begun
		/// elsewhere can pick one up.
		/// </summary>
		private void OnMouseOver()
		{
			if (UnityEngine.Input.GetMouseButton(0))
			{
				this.BecomeHold();
			}
		}

		private void OnMouseDown()
		{
			this.BecomeHold();
		}

		private void BecomeHold()
		{
			// Only one potato may be held at a time; Update frees the slot on release.
			if (PartyGame.Instance.m_SelectedBP != null)
			{
				return;
			}
			// m_CanFly gates grabbing, and a potato that is already flying cannot be grabbed
			// again.
			if (!this.m_IsFlying && this.m_CanFly)
			{
				this.m_MouseDown = true;
				this.m_StartTime = Time.time;
				this.m_IsFlying = true;
				this.m_FlyDir = Vector3.zero;
				this.LastPos = m_MainCam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
				this.m_StartPos = base.transform.position;
				PartyGame.Instance.m_SelectedBP = this;
			}
		}
	}
}
