/*
 * Base for a menu subscene that draws and updates itself from Unity's OnGUI and Update only while
 * it both handles itself and is focused; otherwise the public DoGUI and DoUpdate are left for
 * other code to call. Subclasses ask for a screen change by setting targetScreen.
 */
using UnityEngine;

public class BatcaveSubscene : MonoBehaviour {
	protected bool focused;
	protected BatcaveMenuSystem menuSystem;
	
	public BatcaveMenuSystem MenuSystem { get { return menuSystem; } set { menuSystem = value; } }
	public bool Focused { get { return focused; } set { focused = value; } }

	protected bool acceptInput = true;
	public bool AcceptInput { get { return acceptInput; } set { acceptInput = value; } }

	protected bool handleSelf = true;
	/// <summary>
	/// Setting this also toggles the nonSelfHandlingDeactivate objects, which stay active only
	/// while the subscene handles itself.
	/// </summary>
	public bool HandleSelf { get { return handleSelf; } set { handleSelf = value; SetupSelfHandling(); } }

	protected BatcaveMenuSystem.Screen targetScreen = BatcaveMenuSystem.Screen.None;
	public BatcaveMenuSystem.Screen TargetScreen { get { return targetScreen; } set { targetScreen = value; } }

	protected BatcaveMenuSystem.Screen lastScreen = BatcaveMenuSystem.Screen.None;
	public BatcaveMenuSystem.Screen LastScreen { get { return lastScreen; } set { lastScreen = value; } }
	
	public GameObject[] nonSelfHandlingDeactivate;
	
	protected virtual void SetupSelfHandling() {
		foreach (GameObject go in nonSelfHandlingDeactivate)
			go.SetActiveRecursively(handleSelf);
	}
	
	public virtual void DoGUI() { }
	public virtual void DoUpdate() { }
	
	void OnGUI() {
		if (handleSelf && focused) DoGUI();
	}
	
	void Update() {
		if (handleSelf && focused) DoUpdate();
	}
	
	/// <summary>
	/// Goes through HandleSelf rather than the field so the listed objects are reactivated too.
	/// </summary>
	public void Reset() {
		lastScreen   = BatcaveMenuSystem.Screen.None;
		targetScreen = BatcaveMenuSystem.Screen.None;
		HandleSelf   = true;
		acceptInput  = true;
		focused      = true;
	}
	
	void Awake() {
		Reset();
	}
}
