// Stand-in for Unity's ParticleSystem (no engine here: no particles, only the state it is told)
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] float _duration = 5f;
		[SerializeField] MinMaxGradient _colorOverLifetime = new MinMaxGradient(Color.white);

		public MainModule main => new MainModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		/// <summary>
		/// Play and Stop do nothing in this stub, whereas Unity's versions start and stop the
		/// particle emission.
		/// </summary>
		public void Play() { }
		public void Stop() { }

		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }

			public float duration { get => _system._duration; set => _system._duration = value; }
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

			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}
	}
}
