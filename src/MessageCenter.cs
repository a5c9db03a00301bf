/*
 * Routes named messages to subscribed components through a lazily created singleton that holds one
 * list per message name. Emit calls SendMessage on each subscriber's GameObject.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Messages/MessageCenter")]
public class MessageCenter : MonoBehaviour
{

	// Singleton
	static MessageCenter _instance;
	public static MessageCenter instance{
		get{
			if( _instance == null ){
				var go = new GameObject ("MessageCenter");
				_instance = (MessageCenter) go.AddComponent (typeof(MessageCenter));
				_instance.hash = new Hashtable ();
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Called when the object is disabled.  Cleans the singleton.
	/// </summary>
	void OnDisable()
	{
		// Clearing the reference lets the next access create a fresh instance and table.
		_instance = null;
	}
	
	Hashtable hash;
	
	// Utility functions
	public static void Subscribe( string type, Component c ){
		GetList(type).Add(c);
	}
	
	public static void Unsubscribe( string type, Component c ){
		((ArrayList) instance.hash[type]).Remove(c);
	}
	
	static ArrayList GetList( string message ){
		if( !instance.hash.ContainsKey(message) )
			instance.hash.Add(message, new ArrayList());
		return (ArrayList) instance.hash[message];
	}
	
	static ArrayList _temp = new ArrayList();
	public static void Emit( string message, System.Object param ){
		_temp.Clear();
		foreach( Component c in GetList(message) )
			if( c && !_temp.Contains(c.gameObject) ){
				c.gameObject.SendMessage( message, param );
				_temp.Add(c.gameObject);
			}
	}
	
}
