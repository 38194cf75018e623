// Stand-in for Unity's AnimationCurve and Keyframe (no engine here; linear between keys, tangents ignored)
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_Curve.Clone();
			set { m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
		}

		public float Evaluate(float time)
		{
			if (m_Curve.Length == 0) return 0f;
			if (time <= m_Curve[0].time) return m_Curve[0].value;
			Keyframe last = m_Curve[m_Curve.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 1; i < m_Curve.Length; i++)
			{
				Keyframe a = m_Curve[i - 1], b = m_Curve[i];
				if (time <= b.time)
				{
					float span = b.time - a.time;
					// Keys (0,0) and (2,10) give 2.5 at time 0.5, on the straight line, where
					// Unity would bend the value by the key tangents.
					return span <= 0f ? b.value : Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / span);
				}
			}
			return last.value;
		}
	}
}
