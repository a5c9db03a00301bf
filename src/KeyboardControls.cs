/*
 * Moves a CharacterController each frame using the Horizontal and Vertical axes along the camera's
 * right and forward, flattened to the ground plane. It supports an optional jump and reports
 * whether the character is idle, running, jumping or falling.
 */
using UnityEngine;

public class KeyboardControls : MonoBehaviour, MovementScript
{
    public float moveVelocity = 10;
    public Transform targetCam;

    public float jumpSpeed = 0.4f;

    public bool enableJump = false;
    private bool grounded = false;

    private CharacterController controller;
    private float upwardSpeed;
    private MovementMode mode;
    public MovementMode movementMode { get { return mode; } }
    public MoveDirection moveDirection { get { return MoveDirection.forwards; } }
    void Start()
    {
        controller = GetComponent<CharacterController>();
    }



    void Update()
    {
        // The mode is rebuilt from idle every frame.
        mode = MovementMode.idle;
        var horiz = Input.GetAxis("Horizontal");
        var vert = Input.GetAxis("Vertical");

        Vector3 sideways = targetCam.right * horiz;
        Vector3 forward = targetCam.forward * vert;

        // Dropping the vertical part keeps a tilted camera from pushing the character into or off
        // the ground.
        sideways.y = 0;
        forward.y = 0;


        // grounded comes from the previous frame's Move, so a jump can only start after one
        // grounded frame.
        if (enableJump && grounded && Input.GetButtonDown("Jump"))
        {
            upwardSpeed = jumpSpeed;
        }

        // increment it slowly so that we can get some curved movements, if need be
        upwardSpeed += Physics.gravity.y * Time.deltaTime * 0.2f;

        // The input is normalized, so diagonals and partial axis values both move at full
        // moveVelocity. upwardSpeed is added per frame and not scaled by deltaTime: with gravity
        // -9.81 at 60 fps it drops about 0.033 per frame, so a 0.4 jump rises for about 12 frames.
        CollisionFlags f = controller.Move((sideways + forward).normalized * Time.deltaTime * moveVelocity + Vector3.up * upwardSpeed);

        grounded = (f & CollisionFlags.Below) != 0;

        if(grounded)
        {
            upwardSpeed = 0;

            if(Mathf.Abs(horiz) + Mathf.Abs(vert)>0)
            {
                mode |= MovementMode.running;

                // The facing is changed only while grounded and moving, so it stays fixed in the
                // air.
                transform.forward = (sideways + forward);
            }
        }
        else if(controller.velocity.y>0)
        {
            mode |= MovementMode.jumping;
        }
        else
        {
            mode |= MovementMode.falling;
        }

    }
} // end
