/*
 * Base component for timed inventory items. Awake caches the Inventory and CharacterStatus of the
 * object tagged "Player", then runs the OnAwake hook. Activate stamps the start time and sets
 * running and activated before calling OnActivate, while Deactivate only calls OnDeactivate. On
 * destroy it runs OnItemDestroy and then reports to the inventory through ItemDestroyed.
 */
using UnityEngine;


public class ActivatedInventoryItem : MonoBehaviour
{
	public Texture2D	icon;
	
	public float	duration			= 10;
	
	protected	Inventory			inventory;
	protected	CharacterStatus		status;
	protected	GameObject			player;
	protected	bool				_activated;
	protected	bool				_running;
	protected	float				_startTime;
	
	private		string				_itemId;
	
	public		string				itemId
	{
		get
		{
			return _itemId;
		}
		set
		{
			_itemId	= value;
		}
	}
	
	void Awake()
	{
		player	= GameObject.FindWithTag("Player");
		inventory	= player.GetComponent<Inventory>();
		status	= player.GetComponent<CharacterStatus>();
		OnAwake();
	}

	public bool activated
	{
		get { return _activated; }
	}
	
	public bool running
	{
		get { return _running; }
	}
	
	public float progress
	{
		// With duration 10, four seconds after Activate this reads 0.4; it stays at 1 from ten
		// seconds on and is 0 until activated.
		get { return running ? Mathf.Clamp((Time.time - _startTime)/duration, 0, 1) : 0.0f; }
	}
	
	public void Activate()
	{
		_running = true;
		_startTime = Time.time;
		_activated = true;
		
		OnActivate();
	}
	
	public void Deactivate()
	{
		OnDeactivate();
	}
	
	void OnDestroy()
	{
		OnItemDestroy();
		// The inventory is fetched again here when Awake did not cache it, so that ItemDestroyed
		// can still be reached.
		if (inventory == null)
			inventory = GameObject.FindWithTag("Player").GetComponent<Inventory>();
		inventory.ItemDestroyed();
	}
	
	
	// Virtual functions to be overloaded
	
	protected virtual void OnAwake()
	{
	}
	protected virtual void OnActivate()
	{
	}
	protected virtual void OnDeactivate()
	{
	}
	protected virtual void OnItemDestroy()
	{
	}
}
