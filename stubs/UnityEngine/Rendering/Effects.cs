// Stand-in of the engine's Light, Projector, ParticleEmitter, Particle and ParticleAnimator (UnityEngine, old 3.x/4.x API), written from their callers in src/. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class Projector : Behaviour
	{
		public Material material;
		public float orthographicSize = 2f;
	}

	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float energy;
		public float size;
	}

	// Particles live while their energy (seconds) lasts and move by their velocity. While emit is
	// on, the emitter adds minEmission..maxEmission particles a second at its position.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f, maxEmission = 50f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minSize = 0.1f, maxSize = 0.1f;
		[NonSerialized] List<Particle> live = new List<Particle>();
		[NonSerialized] float owed;
		[NonSerialized] internal bool emitted;
		// Its own random numbers, so that emitting leaves the game's Random sequence alone.
		readonly System.Random random = new System.Random(1);

		public int particleCount { get { return live.Count; } }
		public Particle[] particles
		{
			get { return live.ToArray(); }
			set { live = new List<Particle>(value); }
		}

		float Range(float min, float max) { return min + (max - min) * (float)random.NextDouble(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				live.Add(new Particle { position = transform.position, energy = Range(minEnergy, maxEnergy), size = Range(minSize, maxSize) });
			if (count > 0) emitted = true;
		}

		internal override void EngineUpdate()
		{
			float dt = Time.deltaTime;
			for (int i = live.Count - 1; i >= 0; i--)
			{
				Particle p = live[i];
				p.energy -= dt;
				if (p.energy <= 0f) { live.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				live[i] = p;
			}
			if (!emit) return;
			owed += dt * Range(minEmission, maxEmission);
			int n = (int)owed;
			owed -= n;
			Emit(n);
		}
	}

	public class ParticleAnimator : Component
	{
		// Destroys the object once its emitter has emitted, stopped emitting and has no particles left.
		public bool autodestruct;

		internal override void EngineUpdate()
		{
			if (!autodestruct) return;
			ParticleEmitter emitter = GetComponent<ParticleEmitter>();
			if (emitter != null && emitter.emitted && !emitter.emit && emitter.particleCount == 0) Destroy(gameObject);
		}
	}
}
