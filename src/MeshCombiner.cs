/*
 * Combines meshes found under objects tagged "MeshCombine" into nearby clusters, with several
 * meshes per material. For each material, CreateMesh measures every pairwise distance and averages
 * the smallest share of them. A multiple of that average becomes the closeness threshold.
 * MergeMeshes then repeatedly combines the best-connected item with its close neighbours into a
 * new holder, until no cluster of two remains. Leftover items keep their own renderers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MeshCombiner : MonoBehaviour
{
	List<MeshFilter> meshes; 
	Dictionary<Material,List<CombineItem>> combiners;
	 
	public bool debug = false;
	public float distanceMultiplier = 3.0f;
	public float minDistanceAverage = 0.1f;
		
	/// <summary>
	/// Pairwise distances for the current material's items only; CreateMesh clears it before
	/// filling it for each material.
	/// </summary>
	Dictionary<DPair,float> dTable = new Dictionary<DPair, float>();
	
	struct DPair
	{
		public CombineItem a,b;
		
		public DPair (CombineItem ap, CombineItem bp)
		{
			// Ordering the two items by sorter makes (x, y) and (y, x) the same key. Sorter values
			// are distinct because CreateCombiners numbers items with a running counter.
			a = ap.sorter >= bp.sorter ? bp : ap;
			b = ap.sorter >= bp.sorter ? ap : bp;
		}
	}
		
	void Start ()
	{		
		GatherFilters();
		CreateCombiners();
		CreateMeshes();			
	} 
	
	void GatherFilters ()
	{
		meshes = new List<MeshFilter>();

		if (GameObject.FindGameObjectsWithTag("MeshCombine") != null)
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("MeshCombine"))
			{
				foreach (MeshFilter mf in go.GetComponentsInChildren<MeshFilter>())
				{
					if (!meshes.Contains(mf))
					{
						meshes.Add(mf);
					}
				}
			}
		}	
	}
	
	void AddToList (CombineItem ci)
	{                                                   
		if (ci.renderer.sharedMaterials.Length > 1)
 		{
 			Debug.LogWarning("ignoring " + ci.transform.name +" it has multiple materials...");           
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
	
	void BuildMesh (Transform parent, Material mat, List<CombineItem> ci)
	{
		GameObject go = new GameObject("CombinedMesh");
		go.transform.parent = parent;
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
		
		MeshFilter mf = go.AddComponent<MeshFilter>();
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = mat;

		Mesh m = new Mesh();
		CombineInstance[] combine = new CombineInstance[ci.Count];		
		for (int i=0;i<combine.Length;i++)
		{
			combine[i] = ci[i].ToInstance();
			// Taken into the holder's space, so a scale of this object is not applied twice.
			combine[i].transform = go.transform.localToWorldMatrix.inverse * combine[i].transform;
			// With debug set, the source renderers stay visible beside the combined mesh.
			ci[i].renderer.enabled = debug;
		}
		
		m.CombineMeshes(combine);
		mf.sharedMesh = m;
	}
	
	/// <summary>
	/// Returns the item with the most neighbours closer than threshold, followed by those
	/// neighbours. Ties go to the lowest index, since only a strictly higher score replaces the
	/// best. With no close pairs, the result holds just ci[0]. Each lookup finds a key because
	/// CreateMesh stored every pair of this list.
	/// </summary>
	List<CombineItem> FindBestFit (List<CombineItem> ci, float threshold)
	{
		List<CombineItem> outgoing = new List<CombineItem>(0);
		int score = 0, besti=-1, bestScore=-1;
		// look up all the combinations in ci to see which 
		// combiner can closest to all the others...
		
		for (int i=0;i<ci.Count;i++)
		{
			score = 0;
			for (int j=0;j<ci.Count;j++)
			{
				if (j != i)
				{
					if(dTable[new DPair(ci[i],ci[j])] < threshold)
					{
						score++;
					}
				}
			}
			if (score > bestScore)
			{
				bestScore = score;
				besti = i;
			}
		}
			
		outgoing.Add(ci[besti]);
		
		for (int i=0;i<ci.Count;i++)
		{
			if (i != besti)
			{
				if(dTable[new DPair(ci[besti],ci[i])] < threshold)
				{
					outgoing.Add(ci[i]);					
				}
			}
		}
		
		return outgoing;
	}
	
	/// <summary>
	/// Returns true only after two or more items were combined and removed from ci. The loop in
	/// CreateMesh therefore shrinks the list each round and stops once no item has a neighbour
	/// within the threshold.
	/// </summary>
	bool MergeMeshes(Material m, List<CombineItem> ci, float avg)
	{
		if (ci.Count < 2)
			return false;
		
		GameObject go = new GameObject("CombinedMesh - "+m.name);
		go.transform.parent = transform;
		
		// For example, an average of 1.5 with distanceMultiplier 3 counts pairs closer than 4.5 as
		// neighbours.
		List<CombineItem> outgoing = FindBestFit(ci,avg * distanceMultiplier);
		
		if (outgoing.Count > 1)
		{		
			BuildMesh(go.transform,m,outgoing);	
			
			foreach(CombineItem o in outgoing)
			{				
				ci.Remove(o);
			}						
			
			return true;
		}
		
		return false;
	}
	
	void CreateMesh (Material mat, List<CombineItem> ci)
	{		       	
		dTable.Clear();
		
		if (ci.Count < 2)
			return;
		
		List<float> collect = new List<float>();

		// collect distances!
		int i,j;
		float d,avg;
		for (i=0;i<ci.Count-1;i++)
		{
			for (j=i+1;j<ci.Count;j++)
			{
				d = Vector3.Distance(ci[i].transform.position,ci[j].transform.position);
												
				dTable.Add(new DPair(ci[i],ci[j]), d);
				
				collect.Add(d);
			}
		}
		// collect only the smallest distances
		collect.Sort();
		// For example, 10 items give 45 distances, and 0.1 of 45 gives smallestCount = 4, the four smallest.
		// The clamp keeps at least one, so the division below never divides by zero.
		int smallestCount = (int)(minDistanceAverage * collect.Count);
		smallestCount = Mathf.Clamp(smallestCount,1,collect.Count);
		avg = 0.0f;
		for (i=0;i<smallestCount;i++)
			avg += collect[i];
		avg /= smallestCount;
		
		while (MergeMeshes(mat,ci,avg)) ;
	}	
	
	void CreateMeshes ()
	{
		foreach (KeyValuePair<Material,List<CombineItem>> kp in combiners)
		{					  
			CreateMesh(kp.Key,kp.Value);	
		}		
	}
}
