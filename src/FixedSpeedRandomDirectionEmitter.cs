/*
 * Emits pulses of particles in random directions at one fixed speed, waiting between pulses. Once
 * every particle has died, it sends "EffectDone" to the object and its parents.
 */
using UnityEngine;
using System.Collections;

public class FixedSpeedRandomDirectionEmitter : MonoBehaviour {
	public Vector3 directionScale;
	public float speed = 4.0f;
	public float timeBetweenPulses = 1.0f;
	public float energy = 0.6f;
	public float size = 2.0f;
	public int particleCount = 40;
	public int pulses = 1;
	
	public Coroutine Pulse()
	{
		return StartCoroutine("EffectImpl");
	}
	
	IEnumerator EffectImpl(){
		ParticleEmitter emitter = particleEmitter;
		
		for(int pulse = 0; pulse < pulses; pulse++)
		{
			emitter.Emit(particleCount);
	        Particle[] parts = emitter.particles;
	
	        // The newest particleCount particles are taken from the end of the array. Scaling the
	        // random direction per axis and then normalizing changes only the direction, not the
	        // speed. For example, a directionScale of (1,0,1) keeps all motion horizontal.
	        for (int i = emitter.particles.Length - particleCount; i < parts.Length; i++) {
	            Vector3 dir = Random.onUnitSphere;
				dir.Scale(directionScale);
	            parts[i].energy = energy;
				parts[i].size = size;
	            parts[i].velocity = dir.normalized * speed;
	        }
			
	        emitter.particles = parts;
			
			yield return new WaitForSeconds(timeBetweenPulses);
		}
		
		while(emitter.particleCount > 0)
			yield return null;
		
		SendMessageUpwards("EffectDone");
	}
}
