/*
 * Walks a Rigidbody toward a target point by turning it toward the point and stepping it forward
 * with MovePosition. ISetData sets up the speeds and references and ends with the component
 * stopped, so IStart must be called before it moves. SetData supplies the target and whether
 * stepping is allowed. Each IUpdate runs the base update, rotates toward the target, then steps
 * along the current facing, so the path bends as the rotation catches up.
 */
#region

using System.Collections.Generic;
using global::welvalin.welvalin.data;
using global::welvalin.welvalin.util;
using UnityEngine;

#endregion

namespace welvalin.welvalin.game
{
    public class MovementWaypointsComponent : MovementBaseComponent
    {
        /// <summary>
        /// When false, IUpdate only turns toward targetPosition without stepping.
        /// </summary>
        private bool canMove;
        private Vector3 targetPosition = Vector3.zero;

        public MovementWaypointsComponent()
        {
        }

        public MovementWaypointsComponent(MovementWaypointsComponent data) : base(data)
        {
            targetPosition = data.targetPosition;
            canMove = data.canMove;
        }

        public override MovementBaseComponent Clone()
        {
            return new MovementWaypointsComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args)
        {
            var speed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
            var rotate = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
            // Speed is passed twice and rotation once, so with zeroed fields moveSpeed and
            // maxSpeed get the speed and rotateSpeed gets the rotation.
            ISetData(data.GetUniqueId, transform.GetComponent<Transform>(), transform.GetComponent<Rigidbody>(), speed,
                rotate, speed);
        }

        public override void ISetData(params object[] args)
        {
            Transform transform = null;
            Rigidbody rigidbody = null;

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
            // Leaves the component stopped after setup; IStart is needed before IUpdate moves it.
            IStop();
        }

        public override void IStart()
        {
            base.IStart();
            // Starting also calls EnableDisableCollider(true) and EnableGravity after the base
            // start.
            EnableDisableCollider(true);
            EnableGravity();
        }

        public void SetData(Vector3 targetPosition, bool canMove)
        {
            this.targetPosition = targetPosition;
            this.canMove = canMove;
        }

        public override void IUpdate(float time = 0)
        {
            base.IUpdate(time);
            if (!canExecuteComponent)
            {
                return;
            }

            // Rotation happens whether or not canMove is set, so a waiting entity still faces its
            // target.
            RotateToDirection(targetPosition, rotateSpeed);

            if (!canMove)
            {
                return;
            }

            // The fixed 0.065 factor shrinks each step. For example, moveSpeed 100 over a 0.02 s
            // frame moves 100*0.065*0.02 = 0.13 units.
            MoveLocalKinematic(0.065f);
        }

        private void MoveLocalKinematic(float extraMovementSpeed = 1)
        {
            oldPosition = rb.transform.position;
            // Movement goes along tr.forward, not straight at the target.
            movement = tr.forward;
            direction = tr.forward;
            currentSpeed = moveSpeed;
            currentMovementSpeed = currentSpeed;
            rb.MovePosition(rb.transform.position + (tr.forward * (moveSpeed * extraMovementSpeed) * Time.deltaTime));
            isMoving = true;
        }
    }
}
