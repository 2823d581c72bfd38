/*
 * Plays a named 2D clip through AudioManager after an optional delay and keeps running until the
 * clip's length has passed, then destroys the source's GameObject. The delay is measured in
 * Time.fixedTime from StartAction, while the playback length is measured in Time.time from the
 * moment of play.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;

namespace TalreLin.Geometry.Actions
{
	public class ActionPlaySound : ActionBase
	{
		private float m_StartTime;

		private float m_StartTimeStamp;

		private readonly float m_WaitLength;

		private readonly string m_SoundName;

		private readonly float m_Volume;

		private bool m_DoAction;

		private AudioSource m_SoundSource;

		private bool m_Started;

		public ActionPlaySound(string _SoundName, float _Volume = 1f, float _WaitLength = 0f)
		{
			this.m_SoundName = _SoundName;
			this.m_WaitLength = _WaitLength;
			this.m_Volume = _Volume;
		}

		public static ActionPlaySound CreatePlaySoundDefault(string _SoundName)
		{
			return new ActionPlaySound(_SoundName, 1f, 0f);
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.fixedTime;
			this.m_DoAction = true;
			this.m_Started = false;
		}

		public bool IsFinished()
		{
			// Reports false before the sound has been played, and true if it was played but the
			// source is already gone.
			if (this.m_SoundSource == null && !this.m_Started)
			{
				return false;
			}
			if (this.m_SoundSource == null && this.m_Started)
			{
				return true;
			}
			return Time.time - this.m_StartTimeStamp >= this.m_SoundSource.clip.length;
		}

		public override bool Update_LL()
		{
			// Plays once only: m_Started blocks this branch afterwards. The wait must strictly
			// exceed m_WaitLength.
			if (!this.m_Started && this.m_SoundSource == null && Time.fixedTime > this.m_StartTime + this.m_WaitLength)
			{
				this.m_SoundSource = AudioManager.PlayClip2D(this.m_SoundName, this.m_Volume, false);
				this.m_StartTimeStamp = Time.time;
				this.m_Started = true;
			}
			else if (this.m_Started && (this.m_SoundSource == null || Time.time - this.m_StartTimeStamp >= this.m_SoundSource.clip.length))
			{
				// The action ends when the source was destroyed elsewhere or when the clip's
				// length has elapsed since play.
				this.m_DoAction = false;
			}
			if (!this.m_DoAction)
			{
				this.EndAction();
			}
			return this.m_DoAction;
		}

		public void Stop()
		{
			if (this.m_SoundSource != null)
			{
				// Destroys the whole GameObject that holds the source, not only the AudioSource
				// component.
				UnityEngine.Object.Destroy(this.m_SoundSource.gameObject);
			}
		}

		public override void EndAction()
		{
			this.Stop();
		}
	}
}
