using UnityEngine;

/// <summary>
/// Keeps a fast projectile from passing through thin colliders between two physics steps: when
/// the path of the last step crosses a collider on layerMask, the body is put back just before
/// the hit, so that it collides there on the next step.
/// </summary>
public class BulletControl : MonoBehaviour
{
	public LayerMask layerMask = -1;

	private Vector3 previousPosition;
	// A step shorter than the body's smallest half size cannot jump past anything.
	private float minimumExtent;

	private void Awake()
	{
		previousPosition = rigidbody.position;
		Vector3 extents = collider.bounds.extents;
		minimumExtent = Mathf.Min(Mathf.Min(extents.x, extents.y), extents.z);
	}

	private void FixedUpdate()
	{
		Vector3 movement = rigidbody.position - previousPosition;
		float distance = movement.magnitude;
		RaycastHit hit;
		if (distance > minimumExtent && Physics.Raycast(previousPosition, movement, out hit, distance, layerMask.value) && hit.collider != collider)
		{
			rigidbody.position = hit.point - movement / distance * (minimumExtent * 0.9f);
		}
		previousPosition = rigidbody.position;
	}
}
