/*
 * Adds engine-driven movement to Transport: setup methods fill the shared limits, the Move methods
 * pass horizontal, vertical and forward input through Apply methods that update the CURRENT_
 * velocities, and the resulting local velocity then goes to the controller. Rotation helpers ease
 * the body, the cannon, the whole transform or any given part toward a target with a per-frame
 * Slerp. A setup method should run before moving, since the limits it sets are what the Apply
 * methods compare against.
 */
using UnityEngine;


public class Spaceship : Transport
{

    public Transform SPACESHIP_BODY { get; set; }
    public Transform SPACESHIP_CANNON { get; set; }


    protected string ID { get; set; }
	protected float ENGINE_FORCE_VERTICAL { get; set; }
	protected float ENGINE_FORCE_HORIZONTAL { get; set; }
    protected float BRAKE_FORCE { get; set; }
    protected Vector2 OUTER_FORCE { get; set; }

    protected float AUTO_ENGINE_FORCE { get; set; }
    protected float CURRENT_VERTICAL_AUTO_ENGINE_VELOCITY { get; set; }
    protected float CURRENT_HORIZONTAL_AUTO_ENGINE_VELOCITY { get; set; }

    protected float ROTATION_SPEED { get; set; }
    protected float SPACESHIP_BODY_ROTATION_SPEED { get; set; }
    protected float SPACESHIP_CANNON_ROTATION_SPEED { get; set; }

    protected float X_LEAN_ANGLE { get; set; }
    protected float Y_LEAN_ANGLE { get; set; }
    protected float Z_LEAN_ANGLE { get; set; }

    protected float MAX_X_LEAN_ANGLE { get; set; }
    protected float MAX_Y_LEAN_ANGLE { get; set; }
    protected float MAX_Z_LEAN_ANGLE { get; set; }



	/// <summary>
	/// With maxSpeed 30 and minSpeed 10: vertical max 30, vertical min 30 - 19.8 = 10.2, backward
	/// 5, horizontal max 30, horizontal min 1, damping 15; forward velocity is reset to zero.
	/// </summary>
	protected void SetupVelocityBoundsPort2D(float maxSpeed, float minSpeed)
	{		
		MAX_VERTICAL_VELOCITY = maxSpeed;
		MIN_VERTICAL_VELOCITY = maxSpeed - (maxSpeed * 0.66f);
		BACKWARD_VELOCITY = minSpeed * 0.5f;
		
		MAX_HORIZONTAL_VELOCITY = maxSpeed;
		MIN_HORIZONTAL_VELOCITY = minSpeed * 0.1f;
		
		DAMPING_FORCE = maxSpeed * 0.5f;

        AUTO_ENGINE_FORCE = 0.1f;

		MASS = 100.0f;
		
		CURRENT_F_VELOCITY = 0.0f;
	}

    /// <summary>
    /// Forward limits are fixed at 30 to 60 whatever the arguments, and current horizontal and
    /// vertical velocities start at their minimums rather than zero.
    /// </summary>
    protected void SetupVelocityBoundsPort3D(float maxSpeed, float minSpeed)
    {
        MAX_FORWARD_VELOCITY = 60.0f;
        MIN_FORWARD_VELOCITY = 30.0f;
        MAX_VERTICAL_VELOCITY = maxSpeed;
        MIN_VERTICAL_VELOCITY = minSpeed;
        BACKWARD_VELOCITY = minSpeed * 0.5f;

        MAX_HORIZONTAL_VELOCITY = maxSpeed;
        MIN_HORIZONTAL_VELOCITY = minSpeed * 0.1f;

        DAMPING_FORCE = 2000.0f;

        AUTO_ENGINE_FORCE = 0.1f;

        MASS = 100.0f;

        CURRENT_H_VELOCITY = MIN_HORIZONTAL_VELOCITY;
        CURRENT_V_VELOCITY = MIN_VERTICAL_VELOCITY;
    }

    /// <summary>
    /// Zero input on an axis lets that axis decay through damping instead of engine force; y stays
    /// 0, so vertical velocity drives local z here.
    /// </summary>
    protected void MoveWithForce(float hForce, float vForce)
	{
		if ( hForce != 0.0f)
			ApplyHorizontalEngineForce(hForce);
		else
			ApplyHorizontalDampingForce();
		
		if ( vForce != 0.0f )
			ApplyVerticalEngineForce(vForce);
		else
			ApplyVerticalDampingForce();
		
		MoveControllerWithoutConstraints(new Vector3(CURRENT_H_VELOCITY, 0, CURRENT_V_VELOCITY));
	}

	/// <summary>
	/// Unlike MoveWithForce, zero input applies no damping, and the move clamps world z to the
	/// bound limits.
	/// </summary>
	protected void MoveWithForcePort2d(float hForce, float vForce)
	{
		ApplyHorizontalEngineForce(hForce);
		ApplyVerticalEngineForce(vForce);
		
		MoveControllerWithOpenPort(new Vector3(CURRENT_H_VELOCITY, 0, CURRENT_V_VELOCITY));
	}

    /// <summary>
    /// Horizontal, vertical and forward velocities map to local x, y and z, with no damping and no
    /// bound clamp.
    /// </summary>
    protected void MoveWithForcePort3d(float hForce, float vForce, float fForce)
    {
        ApplyHorizontalEngineForce(hForce);
        ApplyVerticalEngineForce(vForce);
        ApplyForwardEngineForce(fForce);

        MoveControllerWithoutConstraints(new Vector3(CURRENT_H_VELOCITY, CURRENT_V_VELOCITY, CURRENT_F_VELOCITY));
    }

    protected void ApplyVerticalEngineForce(float vForce)
	{
        // Skips when auto-engine input already holds at least the minimum while heading forward,
        // positive input is at or above the maximum, negative input reaches the backward velocity
        // while forward speed is zero, or negative input reaches the negative maximum while
        // forward speed is nonzero.
        if (vForce == AUTO_ENGINE_FORCE && CURRENT_V_VELOCITY >= MIN_VERTICAL_VELOCITY && VERTICAL_DIRECTION == Transport.Direction.Forward || (vForce > 0.0f && CURRENT_V_VELOCITY >= MAX_VERTICAL_VELOCITY || vForce < 0.0f && CURRENT_V_VELOCITY <= BACKWARD_VELOCITY && CURRENT_F_VELOCITY == 0.0f || vForce < 0.0f && CURRENT_V_VELOCITY <= -MAX_VERTICAL_VELOCITY && CURRENT_F_VELOCITY != 0.0f))
			return;

		if ( vForce != 0.0f )
		{
			// Gain is doubled and not scaled by Time.deltaTime: force 50 with MASS 100 adds 1.0
			// per call.
			float acceleration = vForce / MASS;
            CURRENT_V_VELOCITY += acceleration * 2.0f;
		}
	}

	protected void ApplyHorizontalEngineForce(float hForce)
	{
		if (hForce > 0.0f && CURRENT_H_VELOCITY >= MAX_HORIZONTAL_VELOCITY || hForce < 0.0f && CURRENT_H_VELOCITY <= -MAX_HORIZONTAL_VELOCITY)
			return;

		if ( hForce != 0.0f )
		{            
            if (hForce > 0.0f)
            {
                HORIZONTAL_DIRECTION = Direction.Right;

                // Speed below ENGINE_FORCE_HORIZONTAL in the input's direction snaps to it first,
                // so reversing from rightward motion jumps straight to the opposite starting speed
                // before the small acceleration is added.
                if (CURRENT_H_VELOCITY < ENGINE_FORCE_HORIZONTAL)
                {
                    CURRENT_H_VELOCITY = ENGINE_FORCE_HORIZONTAL;
                }
            }
            else if (hForce < 0.0f)
            {
                HORIZONTAL_DIRECTION = Direction.Left;
                if (CURRENT_H_VELOCITY > -ENGINE_FORCE_HORIZONTAL)
                {
                    CURRENT_H_VELOCITY = -ENGINE_FORCE_HORIZONTAL;
                }
            }

            float acceleration = hForce / MASS;
			CURRENT_H_VELOCITY += acceleration;
		}
	}

    protected void ApplyForwardEngineForce(float fForce)
    {
        // Auto-engine input pins forward speed at the minimum once reached, so returning to it
        // from 60 drops straight to 30; any larger input pins speed at the maximum once reached.
        if (fForce == AUTO_ENGINE_FORCE && CURRENT_F_VELOCITY >= MIN_FORWARD_VELOCITY)
        {
            CURRENT_F_VELOCITY = MIN_FORWARD_VELOCITY;
            return;
        }
        else if (fForce > AUTO_ENGINE_FORCE && CURRENT_F_VELOCITY >= MAX_FORWARD_VELOCITY)
        {
            CURRENT_F_VELOCITY = MAX_FORWARD_VELOCITY;
            return;
        }

        // Below those limits, forward force uses the same doubled, per-call gain as vertical.
        if (fForce != 0.0f)
        {
            float acceleration = fForce / MASS;
            CURRENT_F_VELOCITY += acceleration * 2.0f;
        }
    }

    /// <summary>
    /// Each axis with input leans to its maximum, with the sign opposite to the input (positive
    /// input gives the negative maximum); an axis without input returns to its resting
    /// X/Y/Z_LEAN_ANGLE.
    /// </summary>
    protected void RotateSSB(float xDirection, float yDirection, float zDirection)
    {
        float x = X_LEAN_ANGLE;
        if (xDirection != 0.0f)
        {
            if (xDirection > 0.0f)
                x = -MAX_X_LEAN_ANGLE;
            else
                x = MAX_X_LEAN_ANGLE;
        }

        float y = Y_LEAN_ANGLE;
        if (yDirection != 0.0f)
        {
            if (yDirection > 0.0f)
                y = -MAX_Y_LEAN_ANGLE;
            else
                y = MAX_Y_LEAN_ANGLE;
        }

        float z = Z_LEAN_ANGLE;
        if (zDirection != 0.0f)
        {
            if (zDirection > 0.0f)
                z = -MAX_Z_LEAN_ANGLE;
            else
                z = MAX_Z_LEAN_ANGLE;
        }

        Quaternion newRotation = Quaternion.Euler(x, y, z);

        SPACESHIP_BODY.localRotation = Quaternion.Slerp(SPACESHIP_BODY.localRotation, newRotation, SPACESHIP_BODY_ROTATION_SPEED * Time.deltaTime);

        // A Slerp by a per-frame fraction only approaches the target, so within 0.1 degrees it
        // snaps to finish exactly.
        if (Quaternion.Angle(SPACESHIP_BODY.localRotation, newRotation) < 0.1f)
            SPACESHIP_BODY.localRotation = newRotation;
    }

	/// <summary>
	/// Keeps world up as the up axis; each call moves only a ROTATION_SPEED * deltaTime fraction of
	/// the way, so facing the point takes repeated calls.
	/// </summary>
	protected void FaceTarget (Vector3 targetPosition)
	{
		Quaternion rotation = Quaternion.LookRotation(targetPosition - MY_TRANSFORM.position, Vector3.up);
		MY_TRANSFORM.rotation = Quaternion.Slerp(MY_TRANSFORM.rotation, rotation, ROTATION_SPEED * Time.deltaTime);
	}

    /// <summary>
    /// Works on local rotation, unlike the point overload, which sets world rotation.
    /// </summary>
    protected void FaceTarget(Quaternion newRotation)
    {
        MY_TRANSFORM.localRotation = Quaternion.Slerp(MY_TRANSFORM.localRotation, newRotation, ROTATION_SPEED * Time.deltaTime);
    }

    /// <summary>
    /// Same easing as FaceTarget, applied to the cannon's world rotation at the cannon's own speed.
    /// </summary>
    protected void MakeCannonFaceTarget(Vector3 targetPosition)
    {
        Quaternion rotation = Quaternion.LookRotation(targetPosition - SPACESHIP_CANNON.position, Vector3.up);
        SPACESHIP_CANNON.rotation = Quaternion.Slerp(SPACESHIP_CANNON.rotation, rotation, SPACESHIP_CANNON_ROTATION_SPEED * Time.deltaTime);
    }

    protected void MakeCannonFaceTarget(Quaternion targetRotation)
    {
        SPACESHIP_CANNON.rotation = Quaternion.Slerp(SPACESHIP_CANNON.rotation, targetRotation, SPACESHIP_CANNON_ROTATION_SPEED * Time.deltaTime);
    }

    /// <summary>
    /// General form for any part, with the caller supplying the rate.
    /// </summary>
    protected void MakeCustomPartFaceTarget(Transform customPart, Vector3 targetPosition, float rotationSpeed)
    {
        Quaternion rotation = Quaternion.LookRotation(targetPosition - customPart.position, Vector3.up);
        customPart.rotation = Quaternion.Slerp(customPart.rotation, rotation, rotationSpeed * Time.deltaTime);
    }
}
