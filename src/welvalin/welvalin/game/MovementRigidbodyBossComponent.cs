/*
 * Steers a boss entity's rigidbody. SetData supplies a force direction and, optionally, a point to
 * face. IUpdate either rotates toward that point while idle, or rotates and pushes the body with
 * force, braking once speed passes the squared limit. ISetData captures the rigidbody's starting
 * mass and aims directionTarget one unit ahead of the body. Stop and Pause set the mass to 1000,
 * while Start, Resume and both resets restore the captured mass, so ISetData must run before
 * IStart or Resume.
 */
using UnityEngine;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    public class MovementRigidbodyBossComponent : MovementBaseComponent
    {
	    /// <summary>
	    /// Point passed to RotateToDirection; the one-argument SetData sets it to Vector3.zero.
	    /// </summary>
	    private Vector3 directionTarget = Vector3.zero;
	    private Vector3 movementDelta = Vector3.zero;
	    /// <summary>
	    /// Rigidbody mass read in ISetData, restored whenever the component leaves the stopped or
	    /// paused state.
	    /// </summary>
	    private float initialMass;
	    private bool noRotationAllowed;

        public MovementRigidbodyBossComponent() {}
        public MovementRigidbodyBossComponent(MovementRigidbodyBossComponent data) : base(data)
        {
	        directionTarget = data.directionTarget;
	        movementDelta = data.movementDelta;
	        initialMass = data.initialMass;
        }

        public override MovementBaseComponent Clone() { return new MovementRigidbodyBossComponent(this); }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
	        noRotationAllowed= false;
	        float movementSpeed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
	        float rotationSpeed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
	        ISetData(data.GetUniqueId, transform.GetComponent<Transform>(), transform.GetComponent<Rigidbody>(), movementSpeed, rotationSpeed, movementSpeed);
        }
        public override void ISetData(params object[] args)
        {
	        Transform cameraTransform = null;
	        Rigidbody rb = null;

	        for (int i = 0; i < args.Length; i++)
	        {
		        if (args[i] is uint)
		        {
			        entityId = (uint) args[i];
			        continue;
		        }
		        if (args[i] is Transform)
		        {
			        // There is no name check here: any Transform is taken as the moving body. If
			        // none is passed, the position read after the loop throws.
			        cameraTransform = args[i] as Transform;
			        continue;
		        }
		        if (args[i] is Rigidbody)
		        {
			        rb = args[i] as Rigidbody;
			        continue;
		        }
		        if (args[i] is float)
		        {
			        if (moveSpeed == 0)
			        {
				        moveSpeed = (float) args[i];
				        continue;
			        }
			        if (rotateSpeed == 0)
			        {
				        rotateSpeed = (float) args[i];
				        continue;
			        }
			        if (maxSpeed == 0)
			        {
				        maxSpeed = (float) args[i];
			        }
		        }
	        }
	        maxSpeedClamped = MaxSpeed / 100;
	        SetInitialParameters(cameraTransform, rb);
	        // A point one unit ahead along the current forward, so the initial facing target
	        // matches the starting heading.
	        directionTarget = cameraTransform.position + cameraTransform.forward;
	        initialMass = rb.mass;
        }

        public override void IUpdateData(EntityData data)
        {
	        float movementSpeed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
	        float rotationSpeed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);

	        moveSpeed = movementSpeed;
	        rotateSpeed = rotationSpeed;
        }

        public override void IUpdate(float time = 0)
        {
	        if(gameIsPaused){
				return;
			}

			if(!canExecuteComponent){
				return;
			}
	        // Below a length of 0.01 the boss only turns in place. This branch rotates even when
	        // noRotationAllowed is set, unless the target is approximately
	        // Constants.Static_OutsideScreenPos.
	        if (movementDelta.magnitude < 0.01f)
	        {
		        if (Helpers.IsVectorApproximately(directionTarget, Constants.Static_OutsideScreenPos, 7))
			        return;
		        RotateToDirection(directionTarget, rotateSpeed);
		        return;
	        }

	        if (!noRotationAllowed)
	        {
		        RotateToDirection(directionTarget, rotateSpeed);
	        }
	        // The time argument is the speed multiplier: with the default 0, the added movement
	        // force is zero and only gravity is applied.
	        MoveRigidbodyWithForce(movementDelta, time);
        }

        public void SetData(Vector3 moveDirection, Vector3 directionTarget)
        {
	        movementDelta = moveDirection;
	        this.directionTarget = directionTarget;
	        noRotationAllowed = false;
        }
        /// <summary>
        /// Move-only variant: directionTarget becomes zero and rotation is switched off while the
        /// body is moving.
        /// </summary>
        public void SetData(Vector3 moveDirection)
        {
	        movementDelta = moveDirection;
	        this.directionTarget = Vector3.zero;
	        noRotationAllowed = true;
        }

        public override void IStop()
        {
	        base.IStop();
            if (rb != null)
            {
                // The mass is 1000 while stopped and velocities are zeroed. IStart puts
                // initialMass back, with no null check on rb.
                rb.mass = 1000f;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

	        movementDelta = Vector3.zero;
        }
        public override void IStart()
        {
            base.IStart();
            rb.mass = initialMass;
        }

        public override void Pause()
        {
            base.Pause();
            rb.mass = 1000f;
        }

        public override void Resume()
        {
            base.Resume();
            rb.mass = initialMass;
        }

        public override void IReset()
        {
            base.IReset();
	        movementDelta = Vector3.zero;
	        // The facing point goes back to one unit ahead along tr.forward, as after ISetData,
	        // and the mass and velocities are restored.
	        directionTarget = tr.position + tr.forward;
            if (rb != null)
            {
                rb.mass = initialMass;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }

        public override void IResetForPool()
        {
	        base.IResetForPool();
	        movementDelta = Vector3.zero;
	        directionTarget = tr.position + tr.forward;
	        if (rb != null)
	        {
		        rb.mass = initialMass;
		        rb.velocity = Vector3.zero;
		        rb.angularVelocity = Vector3.zero;
	        }
        }

        private void MoveRigidbodyWithForce(Vector3 force, float extraMovementSpeed = 1f)
        {
	        oldPosition = rb.transform.position;
	        Vector3 currentVelocity = rb.velocity;
	        // Below the squared limit, adds the scaled input force plus gravity. Otherwise it adds
	        // a horizontal force against the velocity, scaled by the squared-speed excess. For
	        // example, with sqrMaxVelocity 25 and velocity (6,0,0), the excess is 11 and the force
	        // is (-11, gravity.y, 0).
	        if (currentVelocity.sqrMagnitude < sqrMaxVelocity)
	        {
		        rb.AddForce(force * (moveSpeed * extraMovementSpeed));
		        rb.AddForce(Physics.gravity);
	        }
	        else
	        {
		        float maxDelta = currentVelocity.sqrMagnitude - sqrMaxVelocity;
		        Vector3 inverseNormalized = currentVelocity.normalized * maxDelta;
		        rb.AddForce(new Vector3(-inverseNormalized.x, Physics.gravity.y, -inverseNormalized.z));
	        }

	        // movement is the force scaled by speed and frame time. currentMovementSpeed is the
	        // body's actual speed clamped to 0..maxSpeedClamped.
	        movement = force * (moveSpeed * extraMovementSpeed * Time.deltaTime);
	        currentMovementSpeed = Mathf.Clamp(currentVelocity.magnitude, 0, maxSpeedClamped);
	        direction = force;
	        currentSpeed = moveSpeed * extraMovementSpeed;
	        isMoving = true;
        }
    }
}
