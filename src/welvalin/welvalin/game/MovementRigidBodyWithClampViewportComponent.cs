/*
 * Moves an entity through its rigidbody along a stored input direction while keeping it inside the
 * camera viewport. InitComponent is empty, so the owner must call ISetData. ISetData sorts its
 * arguments by type into id, camera transform, body transform, rigidbody, Camera and speeds. The
 * floats fill move, rotate and max speed in order, each only while it is still zero. SetDirection
 * updates the direction read on each IUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace welvalin.welvalin.game
{
    public class MovementRigidBodyWithClampViewportComponent : MovementBaseComponent
    {
	    private Vector3 moveAxisDirection;
	    private Transform cameraTransform;
	    private Camera gameCamera;

        public MovementRigidBodyWithClampViewportComponent() { }

        /// <summary>
        /// Copies the direction, camera transform and Camera on top of the base copy, so Clone
        /// yields an equally configured component.
        /// </summary>
        public MovementRigidBodyWithClampViewportComponent(MovementRigidBodyWithClampViewportComponent data) : base((MovementBaseComponent) data)
        {
	        moveAxisDirection = data.moveAxisDirection;
	        cameraTransform = data.cameraTransform;
	        gameCamera = data.gameCamera;
        }

        public override MovementBaseComponent Clone()
        {
            return new MovementRigidBodyWithClampViewportComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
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

		        if (args[i] is Camera)
		        {
			        gameCamera = args[i] as Camera;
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

	        // Derived from MaxSpeed after parsing; a MaxSpeed of 300 gives 3.
	        maxSpeedClamped = MaxSpeed / 100;
	        SetInitialParameters(cameraTransform, rb);
        }

        public void SetDirection(Vector3 direction)
        {
	        moveAxisDirection = direction;
        }

        public override void IUpdate(float time = 0)
        {
			// Only the pause flag gates movement here. Unlike the kinematic variant,
			// canExecuteComponent is not checked in this method.
			if(gameIsPaused){
				return;
			}

	        // Passes only the x and z parts of the direction; y is ignored.
	        MoveWithClampToViewport(cameraTransform, gameCamera, moveAxisDirection.x, moveAxisDirection.z, 1f);
        }
    }
}
