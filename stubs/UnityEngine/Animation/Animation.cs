// Stand-in for UnityEngine.Animation: which clip plays and for how long, over Time.time; the clips' curves are not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animation : Behaviour
    {
        // The clips by the names they play under (a list, so that Instantiate copies it).
        List<(string name, AnimationClip clip)> m_Clips = new List<(string, AnimationClip)>();
        string m_Playing;
        float m_PlayedAt;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            RemoveClip(newName);
            m_Clips.Add((newName, clip));
        }

        public void RemoveClip(string clipName)
        {
            m_Clips.RemoveAll(c => c.name == clipName);
            if (m_Playing == clipName) m_Playing = null;
        }

        public AnimationClip GetClip(string name) => m_Clips.Find(c => c.name == name).clip;

        /// <summary>Starts the named clip from its beginning; false when there is no clip of that name.</summary>
        public bool Play(string animation)
        {
            if (GetClip(animation) == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
                return false;
            }
            m_Playing = animation;
            m_PlayedAt = Time.time;
            return true;
        }

        /// <summary>True from Play until the clip's length has passed; a disabled component plays nothing.</summary>
        public bool isPlaying => m_Playing != null && IsPlaying(m_Playing);

        public bool IsPlaying(string name)
        {
            AnimationClip c = GetClip(name);
            if (m_Playing != name || !isActiveAndEnabled || c == null) return false;
            return Time.time - m_PlayedAt < c.length;
        }
    }
}
