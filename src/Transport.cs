/*
 * Holds the velocity state and limits shared by moving objects, together with the steps that
 * change and apply them. Force methods raise the CURRENT_ velocities up to their limits, damping
 * methods pull them back toward floor speeds chosen by direction, and the Move methods turn a
 * local velocity into one frame's displacement. MASS comes from the base class and divides every
 * force.
 */
using UnityEngine;

public class Transport : CoreElement
{
    protected enum Direction
    {
        None = 0,
        Forward = 1,
        Backward = 2,
        Right = 3,
        Left = 4
    }

    public Transform MY_TRANSFORM { get; set; }
    public CharacterController MY_CONTROLLER { get; set; }

    protected float BOUND_LIMITS_PV { get; set; }
    protected float BOUND_LIMITS_NV { get; set; }

    protected float MAX_FORWARD_VELOCITY { get; set; }
    protected float MIN_FORWARD_VELOCITY { get; set; }


    protected float MAX_VERTICAL_VELOCITY { get; set; }
    protected float MIN_VERTICAL_VELOCITY { get; set; }
    protected float BACKWARD_VELOCITY { get; set; }
    protected float MAX_BACKWARD_VELOCITY { get; set; }
    protected float MIN_BACKWARD_VELOCITY { get; set; }

    protected float MAX_HORIZONTAL_VELOCITY { get; set; }
    protected float MIN_HORIZONTAL_VELOCITY { get; set; }

    protected float CURRENT_V_VELOCITY { get; set; }
    protected float CURRENT_H_VELOCITY { get; set; }
    protected float CURRENT_F_VELOCITY { get; set; }

    protected float DAMPING_FORCE { get; set; }

    protected Direction HORIZONTAL_DIRECTION { get; set; }
    protected Direction VERTICAL_DIRECTION { get; set; }

    protected void ApplyVerticalForce(float vForce)
    {
        // Negative force stops at MAX_BACKWARD_VELOCITY rather than a negated maximum; both limits
        // are checked before adding, so one call can end past a limit by one step.
        if (vForce > 0.0f && CURRENT_V_VELOCITY >= MAX_VERTICAL_VELOCITY || vForce < 0.0f && CURRENT_V_VELOCITY <= MAX_BACKWARD_VELOCITY)
            return;

        float acceleration = vForce / MASS;
        CURRENT_V_VELOCITY += acceleration * 2.0f;
    }

    protected void ApplyHorizontalForce(float hForce)
    {
        if (hForce > 0.0f && CURRENT_H_VELOCITY >= MAX_HORIZONTAL_VELOCITY || hForce < 0.0f && CURRENT_H_VELOCITY <= -MAX_HORIZONTAL_VELOCITY)
            return;

        // Zero force leaves the velocity unchanged; this method has no damping branch.
        if (hForce != 0.0f)
        {
            if (hForce > 0.0f)
            {
                // fast start on slide
                if (CURRENT_H_VELOCITY < 15.0f)
                {
                    CURRENT_H_VELOCITY = 15.0f;
                }
            }
            else if (hForce < 0.0f)
            {
                if (CURRENT_H_VELOCITY > -15.0f)
                {
                    CURRENT_H_VELOCITY = -15.0f;
                }
            }
            
            float acceleration = hForce / MASS;
            CURRENT_H_VELOCITY += acceleration;
        }
    }

    protected void ApplyVerticalDampingForce()
    {
        // Heading forward, speed is held at MIN_VERTICAL_VELOCITY once at or below it; heading
        // backward, it is held at BACKWARD_VELOCITY once at or above it.
        if (VERTICAL_DIRECTION == Direction.Forward)
        {
            if (CURRENT_V_VELOCITY <= MIN_VERTICAL_VELOCITY)
            {
                CURRENT_V_VELOCITY = MIN_VERTICAL_VELOCITY;
                return;
            }
        }
        else if (VERTICAL_DIRECTION == Direction.Backward)
        {
            if (CURRENT_V_VELOCITY >= BACKWARD_VELOCITY)
            {
                CURRENT_V_VELOCITY = BACKWARD_VELOCITY;
                return;
            }
        }

        // Otherwise speed changes by DAMPING_FORCE / MASS per second, for example 15 / 100 = 0.15
        // after the 2D setup with maxSpeed 30; between MIN_BACKWARD_VELOCITY and
        // MIN_VERTICAL_VELOCITY it does not change.
        float acceleration = 0.0f;
        if (CURRENT_V_VELOCITY > MIN_VERTICAL_VELOCITY)
            acceleration = -DAMPING_FORCE / MASS;
        else if (CURRENT_V_VELOCITY < MIN_BACKWARD_VELOCITY)
            acceleration = DAMPING_FORCE / MASS;

        CURRENT_V_VELOCITY += acceleration * Time.deltaTime;
    }

    protected void ApplyHorizontalDampingForce()
    {
        // Direction stays as the last engine input set it, so after a rightward push speed settles
        // at MIN_HORIZONTAL_VELOCITY rather than zero.
        if (HORIZONTAL_DIRECTION == Direction.Right)
        {
            if (CURRENT_H_VELOCITY <= MIN_HORIZONTAL_VELOCITY)
            {
                CURRENT_H_VELOCITY = MIN_HORIZONTAL_VELOCITY;
                return;
            }
        }
        else if (HORIZONTAL_DIRECTION == Direction.Left)
        {
            if (CURRENT_H_VELOCITY >= -MIN_HORIZONTAL_VELOCITY)
            {
                CURRENT_H_VELOCITY = -MIN_HORIZONTAL_VELOCITY;
                return;
            }
        }

        // With Direction.None, speed damps toward zero from either side and can cross zero by one
        // step.
        float acceleration = 0.0f;
        if (CURRENT_H_VELOCITY > 0.0f)
            acceleration = -DAMPING_FORCE / MASS;
        else if (CURRENT_H_VELOCITY < 0.0f)
            acceleration = DAMPING_FORCE / MASS;

        CURRENT_H_VELOCITY += acceleration * Time.deltaTime;
    }
    
    /// <summary>
    /// TransformDirection turns the local velocity into world space; after the move, world z is
    /// clamped between BOUND_LIMITS_NV and BOUND_LIMITS_PV by setting the position directly,
    /// outside the controller's Move.
    /// </summary>
    protected void MoveControllerWithOpenPort(Vector3 velocity)
    {
        velocity = MY_TRANSFORM.TransformDirection(velocity);
        MY_CONTROLLER.Move(velocity * Time.deltaTime);
        MY_TRANSFORM.position = new Vector3(MY_TRANSFORM.position.x, MY_TRANSFORM.position.y, Mathf.Clamp(MY_TRANSFORM.position.z, BOUND_LIMITS_NV, BOUND_LIMITS_PV));
    }

    protected void MoveControllerWithoutConstraints(Vector3 velocity)
    {
        velocity = MY_TRANSFORM.TransformDirection(velocity);
        MY_CONTROLLER.Move(velocity * Time.deltaTime);
    }

    /// <summary>
    /// Translate works in the transform's local space by default and skips both the controller and
    /// the bound clamp.
    /// </summary>
    protected void MoveTransformWithOpenPort(Vector3 velocity)
    {
        MY_TRANSFORM.Translate(velocity * Time.deltaTime);
    }
}
