// Part of the stand-in for the Unity engine. Hermite curve through its keys, clamped before the first and after the last.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }

        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = value ?? new Keyframe[0]; } }
        public int length { get { return m_Keys.Length; } }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Equal start and end times divide by zero here, where Unity returns a curve of one key
        /// instead.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            // Both ends always clamp, since Unity's pre- and post-wrap modes are absent from this
            // stub.
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[m_Keys.Length - 1].time) return m_Keys[m_Keys.Length - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
