/*
 * Active fences show and block; inactive ones hide and let things pass.
 */
using UnityEngine;

public class BlockingLaserFence : LaserFence {
	public override void OnActivate() {
		Show();
		collider.isTrigger = false;
	}
	public override void OnDeactivate() {
		collider.isTrigger = true;
		Hide();
	}
}
