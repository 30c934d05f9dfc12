// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public MainModule main { get; } = new MainModule();

		public EmissionModule emission { get; } = new EmissionModule();

		public ShapeModule shape { get; } = new ShapeModule();

		public InheritVelocityModule inheritVelocity { get; } = new InheritVelocityModule();

		public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();

		public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();

		public RotationOverLifetimeModule rotationOverLifetime { get; } = new RotationOverLifetimeModule();

		// No particles are simulated or drawn.
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public struct MinMaxCurve
		{
			private readonly float myMin;
			private readonly float myMax;

			public MinMaxCurve(float min, float max)
			{
				myMin = min;
				myMax = max;
			}

			public float constant
			{
				get
				{
					return myMax;
				}
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant, constant);
			}
		}

		/// <summary>
		/// Every setting starts at zero or false, while a new Unity particle system starts with
		/// settings such as a looping 5-second duration, 1000 maximum particles and a simulation
		/// speed of 1.
		/// </summary>
		public sealed class MainModule
		{
			public float duration { get; set; }

			public bool loop { get; set; }

			public MinMaxCurve startLifetime { get; set; }

			public MinMaxCurve startSpeed { get; set; }

			public MinMaxCurve startSize { get; set; }

			public MinMaxCurve gravityModifier { get; set; }

			public int maxParticles { get; set; }

			public float simulationSpeed { get; set; }

			public bool useUnscaledTime { get; set; }

			public ParticleSystemSimulationSpace simulationSpace { get; set; }

			public ParticleSystemScalingMode scalingMode { get; set; }

			public ParticleSystemStopAction stopAction { get; set; }
		}

		/// <summary>
		/// Emission starts disabled with no rate here, while Unity's starts enabled and emits
		/// particles.
		/// </summary>
		public sealed class EmissionModule
		{
			public bool enabled { get; set; }

			public MinMaxCurve rateOverTime { get; set; }

			public MinMaxCurve rateOverDistance { get; set; }
		}

		public sealed class ShapeModule
		{
			public bool enabled { get; set; }

			public ParticleSystemShapeType shapeType { get; set; }

			public float radius { get; set; }

			public Vector3 scale { get; set; }

			public float randomDirectionAmount { get; set; }
		}

		public sealed class InheritVelocityModule
		{
			public bool enabled { get; set; }

			public ParticleSystemInheritVelocityMode mode { get; set; }

			public float curveMultiplier { get; set; }
		}

		public sealed class SizeOverLifetimeModule
		{
			public bool enabled { get; set; }

			public MinMaxCurve size { get; set; }
		}

		public sealed class ColorOverLifetimeModule
		{
			public bool enabled { get; set; }

			public Gradient color { get; set; }
		}

		public sealed class RotationOverLifetimeModule
		{
			public bool enabled { get; set; }

			public bool separateAxes { get; set; }

			public MinMaxCurve z { get; set; }

			public float zMultiplier { get; set; }
		}
	}
}
