// Stand-in for the studio profiles kit's sessions: a local, in-memory session per profile; playing means a play session is open.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Kahoot.Profiles.Session
{
    public interface IPlaySession
    {
    }

    public interface IProfileSession
    {
        IProfile Profile { get; }
        IPlaySession PlaySession { get; }
        bool IsPlaying();

        /// <summary>Closes the play session, enters the profile again and opens a new play session.</summary>
        UniTask Reload();
    }

    public interface IProfileSessionManager
    {
        IProfileSession GetCurrent();
        IProfileSession GetOrCreate(IProfile profile);

        /// <summary>Raised as a profile's session is entered (again), before its play session opens.</summary>
        event Action<IProfileSession> Resuming;
    }

    public class PlaySession : IPlaySession
    {
    }

    public class ProfileSession : IProfileSession
    {
        readonly Func<IProfileSession, UniTask> m_Enter;

        public ProfileSession(IProfile profile, Func<IProfileSession, UniTask> enter)
        {
            Profile = profile;
            m_Enter = enter;
        }

        public IProfile Profile { get; }
        public IPlaySession PlaySession { get; private set; }

        public bool IsPlaying() => PlaySession != null;

        public async UniTask Play()
        {
            PlaySession = null;
            await m_Enter(this);
            PlaySession = new PlaySession();
        }

        public void Stop()
        {
            PlaySession = null;
        }

        public UniTask Reload() => Play();
    }

    /// <summary>Keeps one session per profile id; entering a profile is the work given to the constructor (e.g. loading its scene).</summary>
    public class ProfileSessionManager : IProfileSessionManager
    {
        readonly Dictionary<string, ProfileSession> m_Sessions = new Dictionary<string, ProfileSession>();
        readonly Func<IProfileSession, UniTask> m_Enter;
        ProfileSession m_Current;

        public ProfileSessionManager(Func<IProfileSession, UniTask> enter)
        {
            m_Enter = enter;
        }

        public event Action<IProfileSession> Resuming;

        public IProfileSession GetCurrent() => m_Current;

        public IProfileSession GetOrCreate(IProfile profile)
        {
            if (!m_Sessions.TryGetValue(profile.Id, out ProfileSession session))
                m_Sessions[profile.Id] = session = new ProfileSession(profile, Enter);
            return session;
        }

        UniTask Enter(IProfileSession session)
        {
            Resuming?.Invoke(session);
            return m_Enter(session);
        }

        /// <summary>Makes the profile's session the current one and starts playing it.</summary>
        public UniTask Play(IProfile profile)
        {
            m_Current?.Stop();
            m_Current = (ProfileSession)GetOrCreate(profile);
            return m_Current.Play();
        }

        /// <summary>Stops playing; the current session stays selected.</summary>
        public void Stop()
        {
            m_Current?.Stop();
        }
    }
}
