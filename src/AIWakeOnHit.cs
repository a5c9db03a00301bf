/*
 * On the first OnHit message, passes the player's PlayerEyesAndRange, found at Awake, to this
 * object's AIObject; later hits are ignored.
 */
using UnityEngine;

public class AIWakeOnHit : MonoBehaviour {

	
	public string playerTag ="Player";
	PlayerEyesAndRange batbotEyes;
	
	void Awake()
	{
		batbotEyes = GameObject.FindWithTag(playerTag).GetComponentInChildren<PlayerEyesAndRange>();
	}
	bool targetAcquired = false;
	void OnHit () 
	{
		if(targetAcquired)
			return;
		
		AIObject ai = 
			(AIObject)gameObject.GetComponent(typeof(AIObject));
		ai.OnTargetAcquired(batbotEyes);
		targetAcquired = true;
	}
}
