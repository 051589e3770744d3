/*
 * Moves a Rigidbody by pushing it along the ground plane and spinning it with matching torque, so
 * the body rolls in the direction it is driven. InitComponent passes the movement and rotation
 * attributes to ISetData, which records the transform, the body and the starting mass and raises
 * the body's angular speed cap. Each IUpdate sends movementDelta, set through SetData, to one
 * force-and-torque step. IStop, Pause, IStart, Resume and IReset switch the mass between 1000 and
 * the recorded value.
 */
#region

using System.Collections.Generic;
using global::welvalin.welvalin.data;
using global::welvalin.welvalin.util;
using UnityEngine;

#endregion

namespace welvalin.welvalin.game
{
    public class MovementRigidbodyTorqueComponent : MovementBaseComponent
    {
        /// <summary>
        /// Mass read in ISetData; IStart, Resume and IReset restore it after IStop or Pause made
        /// the body heavy.
        /// </summary>
        private float initialMass;

        // Only for setting direction
        private Vector3 directionTarget = Vector3.zero;
        /// <summary>
        /// Drive vector applied on every IUpdate; only its x and z parts push the body.
        /// </summary>
        private Vector3 movementDelta = Vector3.zero;

        public MovementRigidbodyTorqueComponent()
        {
        }

        public MovementRigidbodyTorqueComponent(MovementRigidbodyTorqueComponent data) : base(data)
        {
        }

        public override MovementBaseComponent Clone()
        {
            return new MovementRigidbodyTorqueComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args)
        {
            var speed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
            var rotate = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
            // Speed is passed twice, filling moveSpeed and then maxSpeed, while rotate fills
            // rotateSpeed, as long as those fields start at zero.
            ISetData(data.GetUniqueId, transform.GetComponent<Transform>(), transform.GetComponent<Rigidbody>(), speed,
                rotate, speed);
        }

        public override void ISetData(params object[] args)
        {
            Transform transform = null;
            Rigidbody rigidbody = null;

            // Arguments are matched by type; each float goes to the first of moveSpeed,
            // rotateSpeed and maxSpeed still at zero, and floats beyond that are ignored.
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
            initialMass = rigidbody.mass;
            // Raises Unity's angular speed limit on the body so the torque applied below can spin
            // it fast.
            rigidbody.maxAngularVelocity = 300f;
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

            // There is no dead zone here: a zero movementDelta still runs the step, adding
            // gravity, a zero push and a zero torque.
            MoveRigidbodyWithForceAndTorque(movementDelta, time);
        }

        public void SetData(Vector3 movementDelta, Vector3 directionTarget)
        {
            this.movementDelta = movementDelta;
            this.directionTarget = directionTarget;
        }

        public override void IStop()
        {
            movementDelta = Vector3.zero;
            directionTarget = Vector3.zero;
            base.IStop();
            if (rb != null)
            {
                // A heavy body with zeroed velocities stays put when other bodies touch it.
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
            // Pause only raises the mass; the current velocity is kept.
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
            directionTarget = Vector3.zero;
            // rb must already be set by ISetData when this runs.
            rb.mass = initialMass;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        private void MoveRigidbodyWithForceAndTorque(Vector3 force, float extraMovementSpeed = 1)
        {
            oldPosition = rb.transform.position;
            // Make sure that velocity is not too high
            var velocity = rb.velocity;
            if (velocity.sqrMagnitude < sqrMaxVelocity)
            {
                // The vertical part of the force is dropped so the push stays horizontal; gravity
                // is added separately.
                rb.AddForce(new Vector3(force.x * (moveSpeed * extraMovementSpeed),
                    0,
                    force.z * (moveSpeed * extraMovementSpeed)
                ));

                rb.AddForce(Physics.gravity);

                // The torque axis is Vector3.up crossed with the force, which is the axis a body
                // turns on when rolling along that force. For example, force (0,0,1) with a scale
                // of 10 gives torque (10,0,0).
                rb.AddTorque(new Vector3(force.z * (moveSpeed * extraMovementSpeed),
                    0,
                    force.x * -(moveSpeed * extraMovementSpeed)
                ));
            }
            else
            {
                // Over the limit, the body is braked by a force opposite its horizontal velocity,
                // sized by the excess squared speed, plus a torque against the roll. For example,
                // sqrMaxVelocity 25 and velocity (0,0,6) give an excess of 11, a force of (0,
                // gravity.y, -11) and a torque of (-11,0,0).
                var speed = velocity.sqrMagnitude - sqrMaxVelocity;
                var vel = velocity.normalized * speed;
                rb.AddForce(new Vector3(-vel.x, Physics.gravity.y, -vel.z));
                rb.AddTorque(new Vector3(-vel.z, 0, vel.x));
            }

            // State read through the base class: the displacement estimate, the speed clamped to
            // maxSpeedClamped, the drive direction and the nominal speed.
            movement = force * (moveSpeed * extraMovementSpeed) * Time.deltaTime;
            currentMovementSpeed = Mathf.Clamp(velocity.magnitude, 0, maxSpeedClamped);
            direction = force;
            currentSpeed = moveSpeed * extraMovementSpeed;
            isMoving = true;
        }
    }
}
