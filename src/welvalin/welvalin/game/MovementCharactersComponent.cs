/*
 * Drives a character entity each frame from input given through SetData. InitComponent reads
 * movement and rotation speeds from the entity's attributes and the active camera from its
 * EntityController, then passes them to ISetData. ISetData sorts its arguments by type into entity
 * id, camera transform, body transform, rigidbody and speeds, then calls SetInitialParameters.
 * IStart turns on the collider and gravity. IUpdate then picks one of three base-class movement
 * calls, depending on whether an aim direction, the keyboard flag or a target position is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace welvalin.welvalin.game
{
    public class MovementCharactersComponent : MovementBaseComponent
    {
        private Vector3 targetPos = Vector3.zero;
        private Vector3 aimDirection = Vector3.zero;
        private Vector3 moveAxisDirection = Vector3.zero;
        /// <summary>
        /// Set only by ISetData, from a Transform whose name contains "Camera". It is the camera
        /// transform passed to every movement call in IUpdate.
        /// </summary>
        private Transform cameraTransform;

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args)
        {
            EntityController target_entity_controller = transform.GetComponent<EntityController>();
            float movementSpeed =
                data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr);
            float rotationSpeed = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
            Transform cameraTransform = target_entity_controller.GetActiveCamera.transform;
            Camera cameraComponent = target_entity_controller.GetActiveCamera;
            // The movement speed is passed twice so that the third float fills maxSpeed. The
            // Camera component matches none of the type checks in ISetData, so it is ignored.
            ISetData(data.GetUniqueId, transform.GetComponent<Transform>(), transform.GetComponent<Rigidbody>(),
                cameraTransform, cameraComponent, movementSpeed, rotationSpeed, movementSpeed);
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
                    if ((args[i] as Transform).name.Contains("Camera"))
                    {
                        this.cameraTransform = args[i] as Transform;
                        continue;
                    }
                    else
                    {
                        cameraTransform = args[i] as Transform;
                        continue;
                    }
                }

                if (args[i] is Rigidbody)
                {
                    rb = args[i] as Rigidbody;
                    continue;
                }

                // Floats fill moveSpeed, rotateSpeed and maxSpeed in that order, and each only
                // while it is still zero. A zero value leaves its slot open, so the floats (0, 5,
                // 0) end with moveSpeed 5 and rotateSpeed 0.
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

            SetInitialParameters(cameraTransform, rb);
        }

        public override void IStart()
        {
            base.IStart();
            EnableDisableCollider(true);
            EnableGravity();
        }

        public override void IRefreshData(params object[] args)
        {
        }

        public override void IUpdate(float time = 0)
        {
            base.IUpdate(0);

            if (!canExecuteComponent)
            {
                return;
            }

            // Vector3.zero means "none" for both aim and target, so a target exactly at the world
            // origin falls through to plain MoveAndRotate.
            if (aimDirection != Vector3.zero || isKeyboard)
                MoveAndRotatePosition(cameraTransform, 0.05f, moveAxisDirection.x, moveAxisDirection.z, aimDirection.x,
                    aimDirection.z, 35, time);
            else if (targetPos != Vector3.zero)
                MoveAndRotatePosition(cameraTransform, 0.05f, moveAxisDirection.x, moveAxisDirection.z, 35, targetPos,
                    time);
            else
                MoveAndRotate(cameraTransform, moveAxisDirection.x, moveAxisDirection.z, time);
        }

        public void SetData(Vector3 moveAxisDirection, Vector3 aimDirection, Vector3 targetPosition, bool _isKeyboard)
        {
            this.moveAxisDirection = moveAxisDirection;
            this.aimDirection = aimDirection;
            targetPos = targetPosition;
            isKeyboard = _isKeyboard;
        }
    }
}
