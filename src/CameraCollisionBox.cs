/*
 * Trigger box that counts overlapping colliders outside ignoreLayers. It sends OnViewCompromised
 * to each registered object when the count leaves zero and OnViewCleared when the count returns to
 * zero. Create builds it on a new object, registers the caller and turns off collision with the
 * listed colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraCollisionBox : MonoBehaviour 
{
	BoxCollider box;
	Rigidbody rigid;
	List<GameObject> callbacks;

	int inCount;
	LayerMask ignoreLayers;

	public bool isCompromised
	{
		get
		{
			return inCount>0;
		}
	}

	void Awake()
	{
		inCount = 0;
		callbacks = new List<GameObject>(2);
		box = gameObject.AddComponent<BoxCollider>();
		rigid = gameObject.AddComponent<Rigidbody>();
		// A kinematic rigidbody lets trigger events fire while the box is moved by script.
		rigid.isKinematic = true;
		box.isTrigger = true;
	}

	public void SetBox(Vector3 center, Vector3 size)
	{
		box.size = size;
		box.center = center;
	}

	public void AddCallback(GameObject go)
	{
		callbacks.Add(go);
	}

	void OnTriggerEnter(Collider other)
	{
		if((Utils.GetLayer(other.gameObject.layer) & ignoreLayers) != 0)
			return;

		// Only the first overlap notifies; two walls entering in turn send a single message.
		if(inCount == 0)
		{
			foreach(GameObject target in callbacks)
				target.SendMessage("OnViewCompromised", SendMessageOptions.DontRequireReceiver);
		}
		inCount ++;
	}

	void OnTriggerExit(Collider other)
	{
		if((Utils.GetLayer(other.gameObject.layer) & ignoreLayers) != 0)
			return;

		// Notifies only when the last counted collider leaves.
		if(inCount == 1)
		{
			foreach(GameObject target in callbacks)
				target.SendMessage("OnViewCleared", SendMessageOptions.DontRequireReceiver);
		}
		inCount--;
	}

	public static CameraCollisionBox Create(LayerMask layer, LayerMask boxIgnoreLayers, Vector3 pos, Vector3 sz, GameObject caller, List<Collider> ignore)
	{
		GameObject newOne = new GameObject("CameraBox");
		newOne.layer = layer.ToLayerNumber();
		var component = newOne.AddComponent<CameraCollisionBox>();
		component.ignoreLayers = boxIgnoreLayers;
		component.SetBox(pos,sz);
		component.AddCallback(caller);
		foreach(Collider c in ignore)
			Physics.IgnoreCollision(component.collider, c);
		return component;
	}
}
