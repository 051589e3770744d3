/*
 * Drives a Rigidbody by adding force along a movement vector while turning it toward a target
 * point. InitComponent reads the movement and rotation attributes and passes them to ISetData,
 * which captures the transform, the body, the speeds and the starting mass. Callers then feed
 * SetData each frame, and IUpdate applies rotation and force. IStop and Pause raise the body's
 * mass to 1000, while IStart, Resume and IReset put back the mass recorded at setup, so ISetData
 * must run before any of those.
 */
#region

using System.Collections.Generic;
using global::welvalin.welvalin.data;
using global::welvalin.welvalin.util;
using UnityEngine;

#endregion

namespace welvalin.welvalin.game
{
    public class MovementRigidbodyToDirectionComponent : MovementBaseComponent
    {
        /// <summary>
        /// Mass the body had when ISetData ran; it is restored whenever movement resumes or resets.
        /// </summary>
        private float initialMass;
        /// <summary>
        /// World point the body turns toward; it defaults to one unit ahead of the transform.
        /// </summary>
        private Vector3 directionTarget = Vector3.zero;
        /// <summary>
        /// Force direction for the next IUpdate; a length below 0.01 counts as standing still.
        /// </summary>
        private Vector3 movementDelta = Vector3.zero;

        public MovementRigidbodyToDirectionComponent()
        {
        }

        /// <summary>
        /// Copies the target, the delta and the recorded mass on top of the base state, so a clone
        /// continues the same motion.
        /// </summary>
        public MovementRigidbodyToDirectionComponent(MovementRigidbodyToDirectionComponent data) : base(data)
        {
            directionTarget = data.directionTarget;
            movementDelta = data.movementDelta;
            initialMass = data.initialMass;
        }

        public override MovementBaseComponent Clone()
        {
            return new MovementRigidbodyToDirectionComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args)
        {
            // Movement speed is passed twice. When the speed fields start at zero, ISetData puts
            // it in both moveSpeed and maxSpeed, and puts the rotation attribute in rotateSpeed.
            var speed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
            var rotate = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
            ISetData(data.GetUniqueId, transform.GetComponent<Transform>(), transform.GetComponent<Rigidbody>(), speed,
                rotate, speed);
        }

        public override void ISetData(params object[] args)
        {
            Transform transform = null;
            Rigidbody rigidbody = null;

            // Arguments are matched by type, not position. Each float fills the first of
            // moveSpeed, rotateSpeed and maxSpeed that is still zero, so a zero value leaves its
            // slot open for the next float, and floats beyond that are ignored.
            for (var index = 0; index < args.Length; index++)
            {
                if (args[index] is uint)
                {
                    entityId = (uint) args[index];
                }
                else if (args[index] is Transform)
                {
                    transform = args[index] as Transform;
                }
                else if (args[index] is Rigidbody)
                {
                    rigidbody = args[index] as Rigidbody;
                }
                else if (args[index] is float)
                {
                    if (moveSpeed == 0f)
                    {
                        moveSpeed = (float) args[index];
                    }
                    else if (rotateSpeed == 0f)
                    {
                        rotateSpeed = (float) args[index];
                    }
                    else if (maxSpeed == 0f)
                    {
                        maxSpeed = (float) args[index];
                    }
                }
            }

            maxSpeedClamped = MaxSpeed / 100f;
            SetInitialParameters(transform, rigidbody);
            // Needs transform and rigidbody to have been among the args. The target starts one
            // unit ahead so the first IUpdate keeps the current heading.
            directionTarget = transform.position + transform.forward;
            initialMass = rigidbody.mass;
        }

        public override void IUpdateData(EntityData data)
        {
            var speed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
            var rotate = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
            moveSpeed = speed;
            rotateSpeed = rotate;
        }

        public override void IUpdate(float time = 0)
        {
            if (gameIsPaused)
            {
                return;
            }

            if (!canExecuteComponent)
            {
                return;
            }

            // With no meaningful push the body only turns. It does nothing at all when the target
            // is approximately Constants.Static_OutsideScreenPos, using the tolerance 7 passed to
            // Helpers.IsVectorApproximately.
            if (movementDelta.magnitude < 0.01f)
            {
                if (Helpers.IsVectorApproximately(directionTarget, Constants.Static_OutsideScreenPos, 7))
                {
                    return;
                }

                RotateToDirection(directionTarget, rotateSpeed);
                return;
            }

            // The time argument is passed on as the multiplier on moveSpeed, not as a frame delta.
            RotateToDirection(directionTarget, rotateSpeed);
            MoveRigidbodyWithForce(movementDelta, time);
        }

        public void SetData(Vector3 movementDelta, Vector3 directionTarget)
        {
            this.movementDelta = movementDelta;
            this.directionTarget = directionTarget;
        }

        /// <summary>
        /// Without an explicit target, aim one unit ahead of the current facing so rotation holds
        /// still.
        /// </summary>
        public void SetData(Vector3 movementDelta)
        {
            this.movementDelta = movementDelta;
            directionTarget = tr.position + tr.forward;
        }

        public override void IStop()
        {
            // A mass of 1000 lets contacts barely shift the stopped body, and zeroed velocities
            // make it halt at once.
            movementDelta = Vector3.zero;
            base.IStop();
            if (rb != null)
            {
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
            // Pause only makes the body heavy; unlike IStop, it leaves the velocity as it is.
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
            directionTarget = tr.position + tr.forward;
            if (rb != null)
            {
                rb.mass = initialMass;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }

        private void MoveRigidbodyWithForce(Vector3 force, float extraMovementSpeed = 1)
        {
            // oldPosition is captured before any force is added this step.
            oldPosition = rb.transform.position;

            var velocity = rb.velocity;
            // Make sure that velocity is not too high
            if (velocity.sqrMagnitude < sqrMaxVelocity)
            {
                // Under the limit, the body is pushed along the force scaled by moveSpeed times
                // the multiplier, and Physics.gravity is added as an extra force.
                rb.AddForce(force * (moveSpeed * extraMovementSpeed));
                rb.AddForce(Physics.gravity);
            }
            else
            {
                // Over the limit, the excess in squared speed becomes a braking force against the
                // horizontal velocity, and there is no push along the force that frame. For
                // example, with sqrMaxVelocity 25 and velocity (6,0,0), the excess is 36-25=11,
                // giving a force of (-11, gravity.y, 0).
                var speed = velocity.sqrMagnitude - sqrMaxVelocity;
                var vel = velocity.normalized * speed;
                rb.AddForce(new Vector3(-vel.x, Physics.gravity.y, -vel.z));
            }

            // movement is the per-frame displacement estimate, and currentMovementSpeed is the
            // measured speed capped at maxSpeedClamped.
            movement = force * (moveSpeed * extraMovementSpeed * Time.deltaTime);
            currentMovementSpeed = Mathf.Clamp(velocity.magnitude, 0, maxSpeedClamped);
            direction = force;
            currentSpeed = moveSpeed * extraMovementSpeed;
            isMoving = true;
        }
    }
}
