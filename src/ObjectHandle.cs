/*
 * Makes a target follow this object's position and rotation, also in edit mode. On first use it
 * adds a MeshRenderer carrying every distinct material found under the target.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ObjectHandle : MonoBehaviour
{
	public Transform target;
	
	void Update()
	{
		if( target != null ){
			if( renderer == null ){
			    gameObject.AddComponent<MeshRenderer>();
				var materialList = new List<Material>();
				var rendererList = target.GetComponentsInChildren<Renderer>();
				foreach( var r in rendererList )
					foreach( var m in r.sharedMaterials )
						if( !materialList.Contains( m ) )
							materialList.Add( m );
				
				renderer.sharedMaterials = materialList.ToArray();
			}
			
			target.position = transform.position;
			target.rotation = transform.rotation;
		}
	}
}
