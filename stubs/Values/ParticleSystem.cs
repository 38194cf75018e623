// Stand-in for Unity's ParticleSystem (no engine here: no particles, only the state it is told)
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] float _duration = 5f;
		[SerializeField] bool _loop = true;
		[SerializeField] MinMaxGradient _startColor = new MinMaxGradient(Color.white);
		[SerializeField] MinMaxGradient _colorOverLifetime = new MinMaxGradient(Color.white);
		bool _playing;

		public bool isPlaying => _playing;
		public bool isStopped => !_playing;

		public MainModule main => new MainModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		public void Play() { _playing = true; }
		public void Play(bool withChildren) { _playing = true; }
		public void Stop() { _playing = false; }
		public void Stop(bool withChildren) { _playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }

		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }

			public float duration { get => _system._duration; set => _system._duration = value; }
			public bool loop { get => _system._loop; set => _system._loop = value; }
			public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem _system;
			internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }

			public MinMaxGradient color { get => _system._colorOverLifetime; set => _system._colorOverLifetime = value; }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			[SerializeField] Color m_Color;
			[SerializeField] Gradient m_Gradient;

			public MinMaxGradient(Color color) { m_Color = color; m_Gradient = null; }
			public MinMaxGradient(Gradient gradient) { m_Color = Color.white; m_Gradient = gradient; }

			public Color color { get => m_Color; set => m_Color = value; }
			public Gradient gradient { get => m_Gradient; set => m_Gradient = value; }

			public Color Evaluate(float time) => m_Gradient != null ? m_Gradient.Evaluate(time) : m_Color;

			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}
	}
}
