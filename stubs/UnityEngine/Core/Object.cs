// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's null
// semantics (a destroyed object compares equal to null), Destroy, Instantiate and Find.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId = 1;

        internal int m_InstanceId = s_NextId++;
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;

        public virtual string name { get; set; } = "";

        /// <summary>
        /// The stub uses the short type name, giving "Cube (GameObject)". Unity prints the full
        /// name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xa = IsAlive(x), ya = IsAlive(y);
            if (!xa || !ya) return xa == ya;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        public override int GetHashCode() => m_InstanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Runtime.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Runtime.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_Scene = Runtime.DontDestroyScene;
        }

        // Called when the object is destroyed; engine objects release what they hold here.
        internal virtual void OnEngineDestroy() { }

        // Copies a non-scene object (material, texture...): field values and a new identity.
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextId++;
            copy.m_Destroyed = false;
            copy.m_DestroyQueued = false;
            copy.name = name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        public static Object Instantiate(Object original)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Runtime.CloneGameObject(go);
            if (original is Component c)
            {
                GameObject clone = Runtime.CloneGameObject(c.gameObject);
                int index = c.gameObject.m_Components.IndexOf(c);
                return clone.m_Components[index];
            }
            return original.CloneAsset();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T tg) found.Add(tg);
                foreach (Component c in go.m_Components)
                {
                    if (c is T tc && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(tc);
                }
            }
            return found.ToArray();
        }
    }
}
