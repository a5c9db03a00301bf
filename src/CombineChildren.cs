/*
 * Merges child meshes that use a single material into one combined mesh per material, parented
 * under this object, and hides the renderers it replaced. Start gathers the MeshFilters.
 * CreateCombiners wraps each one in a CombineItem and buckets it by its shared material.
 * CreateMeshes then builds one holder object per bucket.
 */
using UnityEngine;
using System.Collections.Generic;
public class CombineChildren : MonoBehaviour
{
	List<MeshFilter> meshes; 
	/// <summary>
	/// Keyed by shared material; each list holds the items drawn with that one material.
	/// </summary>
	Dictionary<Material,List<CombineItem>> combiners;

	void Start ()
	{		
		// These are gathered before any holder exists, so the combined meshes made later are not
		// collected again.
		meshes = new List<MeshFilter>(GetComponentsInChildren<MeshFilter>());
				 
		CreateCombiners();
		CreateMeshes();			
	} 
	
	void AddToList (CombineItem ci)
	{                                                   
		if (ci.renderer.sharedMaterials.Length > 1)
 		{
 			Debug.LogWarning("ignoring " + ci.transform.name +", as it has multiple materials...");           
 			return;
        }                
  		
        Material mat = ci.renderer.sharedMaterial;
		if (!combiners.ContainsKey(mat))
			combiners.Add(mat,new List<CombineItem>());

		combiners[mat].Add(ci);		 
	}
	
	void CreateCombiners ()
	{
		combiners = new Dictionary<Material, List<CombineItem>>();
		
		int i = 0;
		foreach (MeshFilter mf in meshes)
		{
			AddToList(new CombineItem(mf,i++));
		}		
	}

	void CreateMeshes ()
	{
		foreach (KeyValuePair<Material,List<CombineItem>> kp in combiners)
		{					  
			GameObject go = new GameObject("combine_for_"+kp.Key.name);
			go.layer = gameObject.layer;
			go.tag = gameObject.tag;
		
			go.transform.parent = this.transform;
			// The holder sits at the origin with no rotation, and the instance matrices are taken
			// into its space, so neither this object's offset nor its scale is applied twice.
			go.transform.position = Vector3.zero;
			go.transform.rotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		
			MeshFilter mf = go.AddComponent<MeshFilter>();
			Renderer renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = kp.Key;
			
			CombineInstance[] ci = new CombineInstance[kp.Value.Count];
		
			for (int i=0;i<kp.Value.Count;i++)
			{				
				ci[i].mesh = kp.Value[i].mesh;
				ci[i].transform = go.transform.localToWorldMatrix.inverse * kp.Value[i].transform.localToWorldMatrix;
				
				// Turning off each source renderer means every piece is drawn once, through the
				// combined mesh.
				kp.Value[i].renderer.enabled = false;
			}		
		
			mf.mesh = new Mesh();
			mf.mesh.CombineMeshes(ci);		
		}
	}
}
