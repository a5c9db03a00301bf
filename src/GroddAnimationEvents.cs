/*
 * Handlers named like animation events play Grodd's sounds through the battle's sound collection,
 * positioned at parent; falldead also shakes the camera. Awake finds both the battle and the
 * shaker, so neither may be missing.
 */
using UnityEngine;

public class GroddAnimationEvents : MonoBehaviour {

	public GameObject parent;

	protected GroddBattle battle;
	private CameraShaker cs;
	// Use this for initialization
	void Awake () {
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
		cs = (CameraShaker)FindObjectOfType(typeof(CameraShaker));
	}
	private void footstep1() {
		battle.sounds.Play("groddfootstep1",parent);
	}

	private void footstep2() {
		battle.sounds.Play("groddfootstep2",parent);
	}

	private void footstep3() {
		battle.sounds.Play("groddfootstep3",parent);
	}

	private void attack() {
		battle.sounds.Play("groddSwing",parent);
	}
	
	private void grunt() {
		battle.sounds.Play("groddGrunt",parent);
	}

	private void chestbeat() {
		// For a value below 1, the floor gives 0, 1 or 2, so the clip number is 1 to 3; for
		// example, 0.7 gives 3.
		int which = (int)(Mathf.Floor(Random.value*3)+1);
		battle.sounds.Play("groddchestbeat"+which,parent);
	}

	private void falldead() {
		battle.sounds.Play("groddfalldead",parent);
		cs.Shake(Mathf.Min(0.5f,0.5f));
	}
}
