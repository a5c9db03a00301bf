using UnityEngine;
using System.Collections.Generic;



public class RagdollControl : MonoBehaviour
{
	public GameObject	zap;
	public Material		zapMaterial;
	public float		fadeInTime	= 0.4f;
	public float		fadeOutTime	= 0.4f;
	public float		zapFade		= 0.05f;
	
	
	
	/// <summary>
	/// Starts one fade coroutine per child renderer and returns only the last one started, so
	/// yielding on it waits for that renderer alone; with no renderers it returns null.
	/// </summary>
	public Coroutine AnimateDeath()
	{
		Coroutine	animationCoroutine	= null;
		
		Renderer[]	rs	= GetComponentsInChildren<Renderer>();
		
		foreach (Renderer r in rs)
		{
			animationCoroutine	= StartCoroutine(AnimateDeathImpl(r));
		}
		
		return animationCoroutine;
	}
	
	
	
	System.Collections.IEnumerator AnimateDeathImpl(Renderer r)
	{
		// Puts the zap material in front of each existing material, so a renderer with two
		// materials ends up with four.
		List<Material>	mats	= new List<Material>();
		foreach (Material m in r.materials)
		{
			if (zapMaterial != null)	mats.Add(zapMaterial);
			
			mats.Add(m);
		}
		
		r.materials	= mats.ToArray();
		
		
		Material	zap	= null;
		
		// Reads back through r.materials rather than mats, and the last material whose shader name
		// contains "Zap" wins.
		foreach (Material m in r.materials)
		{
			if ((m.shader != null) && (m.shader.name.Contains("Zap")))	zap	= m;
		}
		
		
		if (zap == null)
		{
			yield break;
		}
		else if (zap.HasProperty("_Zap") && zap.HasProperty("_Alpha"))
		{
			// ugly, but we need to cache access to all our animation properties
			
			Color	origZap	= zap.GetColor("_Zap");
			Color	origCol	= zap.GetColor("_Alpha");
			
			
			Color	newZap	= origZap;
			Color	newCol	= origCol;
			
			newZap.a	= 1;
			newCol.a	= 1;
			
			zap.SetColor("_Zap",	newZap);
			zap.SetColor("_Alpha",	newCol);
			
			// activate the Zap!
			// Uses zapMaterial directly; it was only added to the list when non-null, so reaching
			// here otherwise depends on a "Zap" shader already being on the renderer.
			Zap	z	= r.gameObject.AddComponent<Zap>().Init(zapMaterial.shader);
			
			// Both alphas start at 1 and drop by deltaTime / fadeInTime per frame, so at
			// fadeInTime 0.4 the loop ends after about 0.4 seconds.
			while (newZap.a > 0 || newCol.a > 0)
			{
				yield return null;
				
				// The material can be destroyed while the coroutine waits across frames, so every
				// later access is guarded.
				if (zap)
				{
					newZap.a	-= Time.deltaTime / fadeInTime;
					newCol.a	-= Time.deltaTime / fadeInTime;
					
					zap.SetColor("_Zap",	newZap);
					zap.SetColor("_Alpha",	newCol);
				}
			}
			
			if (zap)
			{
				zap.SetColor("_Zap",	origZap);
				zap.SetColor("_Alpha",	origCol);
			}
			
			z.Disable();
			yield return new WaitForSeconds(z.delay);
			
			if (!zap) yield break;
			
			// Only runs the fade-out when zapFade is above 0.1, and it stops once its own count of
			// zapFade reaches 0.1, so every renderer and every later call fades alike.
			float	fade	= zapFade;
			if (fade > 0.1)
			{
				newCol	= origCol;
				newCol.a	= 0;
				
				while (true)
				{
					// With zapFade 0.3 and fadeOutTime 0.4 the lerp is 0.75; the factor shrinks
					// toward the transparent colour as the count goes down.
					float	lerp	= fade / fadeOutTime;
					zap.SetColor("_Alpha", Color.Lerp(origCol, newCol, lerp));
					
					fade -= Time.deltaTime;
					
					if (fade <= 0.1)	break;
					
					yield return null;
				}
				
				zap.SetColor("_Alpha", newCol);
			}
		}
	}
	
	
	
	static GameObject SpawnRagdoll(Transform source, GameObject prefab, string boneRoot)
	{
		// Throws if boneRoot is not found under source, because root is used without a null check.
		Transform	root	= source.Find(boneRoot);
		GameObject	rd		= (GameObject)Object.Instantiate(prefab, root.position, root.rotation);
		
		RagdollUtils.CopyBones(root, rd.transform);
		
		// Random.Range with reversed bounds still returns a value between them, so the upward
		// component is always negative, between -7 and -4.
		foreach (Rigidbody r in rd.GetComponentsInChildren<Rigidbody>())
		{
			r.velocity	= Vector3.up * Random.Range(-4f,-7f) +  Vector3.forward * Random.Range(2f,-2f) + Vector3.right * Random.Range(2f,-2f);
		}
		
		return rd;
	}
	
	public static RagdollControl Create(Transform source, GameObject prefab, string boneRoot)
	{
		GameObject	rd		= SpawnRagdoll(source, prefab, boneRoot);
		
		return rd.GetComponent<RagdollControl>();
	}
}
