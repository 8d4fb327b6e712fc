// Stand-in for Unity's Animator and AnimationCurve: the animator keeps its parameters and the triggers set
// on it (nothing is animated); a curve evaluates its keys with Hermite interpolation, as Unity's does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>The trigger last set by name (the state the animator would go to next).</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            SetTrigger(StringToHash(name));
        }
        public void SetTrigger(int id) => m_Triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);

        // As in Unity, GetBool also tells whether a trigger is set.
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Triggers.Contains(id) || m_Bools.TryGetValue(id, out bool v) && v;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(StringToHash(name), out float v) ? v : 0f;
        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public int GetInteger(string name) => (int)GetFloat(name);
        public void SetInteger(string name, int value) => SetFloat(name, value);
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { m_Keys.AddRange(keys); }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set => m_Keys = new List<Keyframe>(value);
        }

        public int length => m_Keys.Count;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                float t = (time - a.time) / dt;
                float t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                       + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
    }
}
