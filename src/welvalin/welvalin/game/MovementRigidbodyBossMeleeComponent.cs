/*
 * Steers a melee boss's rigidbody from a force direction and a facing point given through
 * IRefreshData. IUpdate turns toward the point and, when the direction is at least 0.01 long,
 * pushes the body with force, braking past the squared speed limit. ISetData captures the body's
 * starting mass and aims one unit ahead. Stop and Pause set the mass to 1000, and Start, Resume
 * and IReset restore the captured value, so ISetData must run first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    public class MovementRigidbodyBossMeleeComponent : MovementBaseComponent
    {
	    private Vector3 directionTarget = Vector3.zero;
	    private Vector3 movementDelta = Vector3.zero;
	    /// <summary>
	    /// Captured from the rigidbody in ISetData and restored by IStart, Resume and IReset.
	    /// </summary>
	    private float initialMass;

        public MovementRigidbodyBossMeleeComponent() {}
        public MovementRigidbodyBossMeleeComponent(MovementRigidbodyBossMeleeComponent data) : base(data)
        {
	        directionTarget = data.directionTarget;
	        movementDelta = data.movementDelta;
	        initialMass = data.initialMass;
        }

        public override MovementBaseComponent Clone() { return new MovementRigidbodyBossMeleeComponent(this); }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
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
		        // Any Transform is taken as the moving body; without one, the position read after
		        // the loop throws.
		        if (args[i] is Transform)
		        {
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
	        // Aims one unit ahead, so the initial facing target lies along the current forward.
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
	        if (movementDelta.magnitude < 0.01f)
	        {
		        // When idle, the body turns toward the target unless the target is approximately
		        // Constants.Static_OutsideScreenPos.
		        if (Helpers.IsVectorApproximately(directionTarget, Constants.Static_OutsideScreenPos, 7))
			        return;
		        RotateToDirection(directionTarget, rotateSpeed);
		        return;
	        }

	        RotateToDirection(directionTarget, rotateSpeed);
	        // The time argument is the force multiplier; with the default 0, the movement force is
	        // zero and only gravity is added.
	        MoveRigidbodyWithForce(movementDelta, time);
        }

        public override void IRefreshData(params object[] args)
        {
	        // args[0] must be a boxed Vector3 or the unboxing throws. An optional args[1] sets the
	        // facing point; otherwise the point is placed one unit ahead along tr.forward.
	        movementDelta = (Vector3) args[0];
	        if (args.Length > 1)
	        {
		        directionTarget = (Vector3) (args[1]);
		        return;
	        }

	        directionTarget = tr.position + tr.forward;
        }

        public override void IStop()
        {
	        // Movement and facing are cleared before base.IStop. The null check skips the facing
	        // reset when tr is not set.
	        movementDelta = Vector3.zero;
	        if (tr != null)
	        {
		        directionTarget = tr.position + tr.forward;
	        }
	       
	        base.IStop();
            if (rb != null)
            {
                // The mass is 1000 while stopped, with velocities zeroed; IStart restores
                // initialMass.
                rb.mass = 1000f;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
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
	        // Unlike IStop and IRefreshData, this sets the facing point to Vector3.zero rather
	        // than to a point ahead.
	        directionTarget = Vector3.zero;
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
	        // Under the squared speed limit, the scaled force and gravity are added. Above it, a
	        // horizontal counter-force scaled by the squared-speed excess replaces them, with
	        // gravity.y as its vertical part. For example, with sqrMaxVelocity 16 and velocity
	        // (0,0,5), the excess of 9 gives the force (0, gravity.y, -9).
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

	        // movement estimates this frame's displacement, and currentMovementSpeed reports the
	        // actual speed clamped to maxSpeedClamped.
	        movement = force * (moveSpeed * extraMovementSpeed * Time.deltaTime);
	        currentMovementSpeed = Mathf.Clamp(currentVelocity.magnitude, 0, maxSpeedClamped);
	        direction = force;
	        currentSpeed = moveSpeed * extraMovementSpeed;
	        isMoving = true;
        }
    }
}
