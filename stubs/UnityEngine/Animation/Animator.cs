// Stand-in for Unity's Animator and AnimationCurve: the animator keeps the trigger last set on it (nothing
// is animated); a curve evaluates its keys with Hermite interpolation, as Unity's does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>The trigger last set by name (the state the animator would go to next).</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name) => lastTrigger = name;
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

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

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
