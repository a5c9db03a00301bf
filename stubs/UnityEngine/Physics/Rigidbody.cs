// Stand-in of the engine's Rigidbody and ConstantForce (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		// Sliding friction of a body against what it rests on (the engine's default material).
		const float friction = 0.6f;
		const float angularDrag = 0.05f;

		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		Vector3 linear, angular;
		[NonSerialized] Vector3 force, torque;
		[NonSerialized] internal bool sleeping;
		[NonSerialized] Vector3 sleepPosition;
		// The velocity this step brought the body in with, before what it hit stopped it.
		[NonSerialized] internal Vector3 impactVelocity;

		public Vector3 velocity { get { return linear; } set { linear = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return angular; } set { angular = value; sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { this.force += force; sleeping = false; }
		public void AddTorque(Vector3 torque) { this.torque += torque; sleeping = false; }
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForce(force);
			AddTorque(Vector3.Cross(position - transform.position, force));
		}

		// A push away from the explosion (its position lowered by upwardsModifier), fading to
		// nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 from = transform.position - explosionPosition;
			if (explosionRadius > 0f && from.magnitude > explosionRadius) return;
			float fade = explosionRadius > 0f ? 1f - from.magnitude / explosionRadius : 1f;
			Vector3 dir = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(dir * explosionForce * fade);
		}

		public void Sleep()
		{
			linear = angular = Vector3.zero;
			sleeping = true;
			sleepPosition = transform.position;
		}

		// One fixed step from where the body was when the step began (a moved parent body does
		// not carry it): gravity and forces change the velocity, the body moves by it and stops at
		// (slides along) the colliders it would enter. A sleeping body wakes when it is moved.
		internal void Step(float dt, List<Physics.Entry> world, Vector3 startPosition, Quaternion startRotation)
		{
			Vector3 f = force, tq = torque;
			force = torque = Vector3.zero;
			if (sleeping && startPosition != sleepPosition) sleeping = false;
			if (isKinematic || sleeping)
			{
				impactVelocity = isKinematic ? linear : Vector3.zero;
				return;
			}
			transform.position = startPosition;
			transform.rotation = startRotation;
			Vector3 v = linear;
			if (useGravity) v += Physics.gravity * dt;
			float m = Math.Max(mass, 1e-7f);
			v += f / m * dt;
			angular += tq / m * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			angular *= Mathf.Clamp01(1f - angularDrag * dt);
			impactVelocity = v;
			List<Collider> own = new List<Collider>();
			foreach (Physics.Entry e in world)
				if (e.body == (object)this && !e.collider.isTrigger) own.Add(e.collider);
			foreach (Physics.Hit hit in Physics.Sweep(transform, own, v * dt, world))
			{
				float into = Vector3.Dot(v, hit.normal);
				if (into >= 0f) continue;
				v -= hit.normal * into;
				float slide = v.magnitude;
				if (slide > 0f) v *= Math.Max(0f, slide + into * friction) / slide;
			}
			linear = v;
			if (angular.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(angular.magnitude * dt * Mathf.Rad2Deg, angular) * transform.rotation;
		}
	}

	// Adds its force (world, and relative to the body's facing) to the rigidbody each fixed step.
	public class ConstantForce : Behaviour
	{
		public Vector3 force;
		public Vector3 relativeForce;
	}
}
