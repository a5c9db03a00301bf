using UnityEngine;

/// <summary>
/// Player controller that moves along the registered navigation mesh, or freely when ignoreMesh is
/// set, and publishes its movement mode and direction each frame.
/// </summary>
public class RobotMovement : NavigatorBase, MovementScript
{
	public float walkVelocity = 5.0f;

	public float runVelocity = 10.0f;

	public float strafeVelocity = 4.0f;

	public float rotateSpeed = 15.0f;

	public bool ignoreMesh;

	public bool enableJump;

	public float jumpSpeed = 10.0f;

	public bool runMode = true;

	CharacterController controller;

	float upwardSpeed;

	bool grounded;

	MovementMode mode;

	MoveDirection direction;

	public MovementMode movementMode
	{
		get
		{
			return mode;
		}
	}

	public MoveDirection moveDirection
	{
		get
		{
			return direction;
		}
	}

	void Awake ()
	{
		isActive = true;
		controller = GetComponent<CharacterController>();
	}

	void Start ()
	{
		NavigationMesh.RegisterNavigator(this);
		// Stays disabled until a StartMoving message arrives, so no input is read before then.
		enabled = false;
	}

	void Die()
	{
		enabled = false;
	}

	void StartMoving()
	{
		enabled = true;
	}

	public void SetInputState(bool on)
	{
		enabled = on;
	}

	/// <summary>
	/// Moves by the full vector and returns only the horizontal displacement actually achieved,
	/// with y dropped so that gravity does not count as part of the move.
	/// </summary>
	Vector3 ClampMoveVectorWithCollision (Vector3 moveVector, Vector3 yComponent, out CollisionFlags flags)
	{
		Vector3 oldPos = cachedTransform.position;
		flags = controller.Move(moveVector+yComponent);
		Vector3 difference = cachedTransform.position - oldPos;
		difference.y = 0.0f;

		return difference;
	}

	void Update ()
	{
		// While paused, input is not read and mode and direction keep their last values.
		if(Time.timeScale == 0.0f)
			return;

		float translation = 0.0f;
		float strafing = 0.0f;
		float vel = runMode?runVelocity:walkVelocity;

		mode = MovementMode.idle;
		direction = MoveDirection.none;

		if(enableJump && grounded && Input.GetButtonDown("Jump"))
		{
			upwardSpeed = jumpSpeed;
		}

		strafing = Input.GetAxis("Horizontal")*strafeVelocity*Time.deltaTime;
		translation = (Input.GetAxis("Vertical"))*vel*Time.deltaTime;
		// Gravity is scaled to a fifth. upwardSpeed is used as a per-frame distance and is not
		// multiplied by deltaTime again.
		upwardSpeed += Physics.gravity.y * Time.deltaTime * 0.2f;

		Vector3 forward = Camera.main.transform.forward.FlattenY();
		// With the camera looking straight up or down the flattened forward is zero, so the
		// current facing is kept to avoid slerping toward zero.
		if(forward == Vector3.zero)
			forward = cachedTransform.forward;
		cachedTransform.forward = Vector3.Slerp(cachedTransform.forward, forward, rotateSpeed*Time.deltaTime);
		Vector3 move = cachedTransform.forward * translation + cachedTransform.right * strafing;

		CollisionFlags collisionFlags;

		if(ignoreMesh) // free movement, just use raw control
			collisionFlags = controller.Move(move + Vector3.up * upwardSpeed);
		else // systematic movement
		{

			// restrict move direction and apply it
			if(move != Vector3.zero)
				move = currentMesh.ClampMoveVector(this, move);
			Vector3 rejectedMove = ClampMoveVectorWithCollision(move, Vector3.up * upwardSpeed, out collisionFlags);

			// Now what we want to do here is see if that rejected move was being rejected in the SAME direction as the movement we did WANT to take. 
			// If so, that means we are banging our head against something that isn't a navigation mesh, and we should cancel the rest of our move.
			// If not, that means there is an obstruction we can work around, and we should use the shortcut.
			if(Vector3.Project(rejectedMove, move) != rejectedMove)  // they're going in separate directions.
				controller.Move(-rejectedMove); // move us back and then only do the base move
		}

		grounded = (collisionFlags & CollisionFlags.Below) != 0;

		// Landing clears vertical speed; otherwise it would keep growing while standing.
		if(grounded)
		{
			upwardSpeed = 0.0f;
			if(strafing != 0.0f)
			{
				mode |= MovementMode.strafing;
				direction |= strafing<0.0f?MoveDirection.left:MoveDirection.right;
			}
			if(translation != 0.0f)
			{
				mode |= runMode?MovementMode.running:MovementMode.walking;
				direction |= translation<0.0f?MoveDirection.backwards:MoveDirection.forwards;
			}
				
			// Turning is reported only when standing still and the facing is more than 0.1 away
			// from the camera direction.
			if(translation == 0.0f && strafing == 0.0f &&
				!Utils.ApproximatelyEqual(cachedTransform.forward, forward, 0.1f))
			{
				mode |= MovementMode.turning;
			}
		}
		else if(controller.velocity.y > 0.0f)
			mode |= MovementMode.jumping;
		else
			mode |= MovementMode.falling;
	}
}
