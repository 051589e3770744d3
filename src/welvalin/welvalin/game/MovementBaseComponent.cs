/*
 * Base for movement components that keeps the transform, an optional Rigidbody and colliders, the
 * speeds and the movement state exposed through getters. IUpdate, pausing and resets clear that
 * state, and a move method run afterwards sets it again. Moves turn stick input into a world
 * direction along the camera's flattened axes, then apply it through the Rigidbody when there is
 * one or to the transform otherwise, in some cases clamped inside the camera view. Rotations stay
 * on the horizontal plane. SetInitialParameters has to run before any move, because the moves use
 * the transform without a null check.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Shared state and moves of the movement components: the body (rb, tr), speeds, the state read
    /// by the animations (movement, speeds, isMoving) and the pause flag checked by IUpdate. Speeds
    /// come from the attributes, in units per second: a frame moves moveSpeed * extraMovementSpeed * Time.deltaTime,
    /// as the rigidbody movement components do.
    /// </summary>
    [Serializable]
    public abstract class MovementBaseComponent : BaseComponent
    {
        /// <summary>
        /// Positions are held between 0.05 and 0.95 of the view's width and height.
        /// </summary>
        private const float ViewportMargin = 0.05f;

        protected Rigidbody rb;
        protected Transform tr;
        /// <summary>
        /// Only colliders on the transform's own GameObject, as found by SetInitialParameters;
        /// EnableDisableCollider toggles these.
        /// </summary>
        protected Collider[] colliders;

        protected float moveSpeed;
        protected float rotateSpeed;
        protected float maxSpeed;
        protected float maxSpeedClamped;
        protected float currentSpeed;
        /// <summary>
        /// currentSpeed is moveSpeed times the input length; currentMovementSpeed is the input
        /// length alone, from 0 to 1.
        /// </summary>
        protected float currentMovementSpeed;

        /// <summary>
        /// Displacement of the last move.
        /// </summary>
        protected Vector3 movement;
        /// <summary>
        /// Last non-zero input direction, kept while standing still.
        /// </summary>
        protected Vector3 direction;
        protected Vector3 oldPosition;
        protected Vector3 initialPosition;
        protected Quaternion initialRotation = Quaternion.identity;

        protected bool isMoving;
        protected bool isKeyboard;
        protected bool gameIsPaused;

        public MovementBaseComponent()
        {
        }

        public MovementBaseComponent(MovementBaseComponent data) : base(data)
        {
            // The copy shares the same Rigidbody, Transform and collider array with the source.
            rb = data.rb;
            tr = data.tr;
            colliders = data.colliders;
            moveSpeed = data.moveSpeed;
            rotateSpeed = data.rotateSpeed;
            maxSpeed = data.maxSpeed;
            maxSpeedClamped = data.maxSpeedClamped;
            currentSpeed = data.currentSpeed;
            currentMovementSpeed = data.currentMovementSpeed;
            movement = data.movement;
            direction = data.direction;
            oldPosition = data.oldPosition;
            initialPosition = data.initialPosition;
            initialRotation = data.initialRotation;
            isMoving = data.isMoving;
            isKeyboard = data.isKeyboard;
            gameIsPaused = data.gameIsPaused;
        }

        public virtual MovementBaseComponent Clone()
        {
            return null;
        }

        #region Get

        protected float sqrMaxVelocity
        {
            // Squared so it can be compared with sqrMagnitude without a square root.
            get { return maxSpeedClamped * maxSpeedClamped; }
        }

        public Rigidbody GetRigidbody
        {
            get { return rb; }
        }

        public Transform GetTransform
        {
            get { return tr; }
        }

        public Vector3 Position
        {
            get { return tr.position; }
        }

        public Vector3 GetMovement
        {
            get { return movement; }
        }

        public bool GetIsMoving
        {
            get { return isMoving; }
        }

        public float GetCurrentSpeed
        {
            get { return currentSpeed; }
        }

        public float GetMovementSpeed
        {
            get { return currentMovementSpeed; }
        }

        public float MoveSpeed
        {
            get { return moveSpeed; }
        }

        public float MaxSpeed
        {
            get { return maxSpeed; }
        }

        public bool ICanExecuteComponent
        {
            get { return canExecuteComponent; }
        }

        #endregion

        #region IComponent

        public override void IUpdate(float time = 0)
        {
            // A frame in which no move method runs after this reports no movement.
            ClearMovementState();
        }

        public override void IStop()
        {
            base.IStop();
            ClearMovementState();
        }

        public override void IReset()
        {
            base.IReset();
            ClearMovementState();
        }

        public override void IResetForPool()
        {
            base.IResetForPool();
            ClearMovementState();
            // A pooled entity also leaves the paused state.
            gameIsPaused = false;
        }

        public override void IGamePaused(bool ispaused)
        {
            // Goes through the virtual Pause and Resume so that overrides also run here.
            if (ispaused)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }

        public virtual void Pause()
        {
            gameIsPaused = true;
            // Pausing clears the state so the entity reads as still; Resume does not restore it.
            ClearMovementState();
        }

        public virtual void Resume()
        {
            gameIsPaused = false;
        }

        #endregion

        #region Set

        protected void SetInitialParameters(Transform transform, Rigidbody rigidbody)
        {
            tr = transform;
            rb = rigidbody;
            if (tr != null)
            {
                colliders = tr.GetComponents<Collider>();
                // The start pose is captured here and is later changed only through the two
                // setters below.
                initialPosition = tr.position;
                initialRotation = tr.rotation;
                oldPosition = tr.position;
                // direction faces forward until the first move.
                direction = tr.forward;
            }
            // The state is cleared even when the transform is null.
            ClearMovementState();
        }

        public void SetInitialPosition(Vector3 position)
        {
            initialPosition = position;
        }

        public void SetInitialRotation(Quaternion rotation)
        {
            initialRotation = rotation;
        }

        public void SetNewPositionWithoutSync(Vector3 position)
        {
            if (tr == null)
            {
                return;
            }
            // Sets both the transform and the Rigidbody and zeroes its velocities, so the teleport
            // carries no leftover motion.
            tr.position = position;
            if (rb != null)
            {
                rb.position = position;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
            oldPosition = position;
        }

        public void SetNewRotation(Vector3 forward)
        {
            forward.y = 0;
            // Flattened to the horizontal plane; a forward that points straight up or down is
            // ignored, since LookRotation needs a non-zero vector.
            if (forward.sqrMagnitude < 0.0001f)
            {
                return;
            }
            // Applied at once, unlike the gradual Slerp turns.
            SetRotation(Quaternion.LookRotation(forward));
        }

        public void ResetOutsideScreen()
        {
            SetNewPositionWithoutSync(Constants.Static_OutsideScreenPos);
            ClearMovementState();
        }

        public void EnableGravity()
        {
            if (rb != null)
            {
                rb.useGravity = true;
            }
        }

        public void DisableGravity()
        {
            if (rb != null)
            {
                rb.useGravity = false;
                // Velocity is zeroed so a fall in progress stops when gravity is switched off.
                rb.velocity = Vector3.zero;
            }
        }

        public void EnableDisableCollider(bool enable)
        {
            if (colliders == null)
            {
                return;
            }
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = enable;
            }
        }

        #endregion

        #region Rotation

        /// <summary>
        /// Turns the entity on the horizontal plane toward a world point, by rotateSpeed per second.
        /// </summary>
        public void RotateToDirection(Vector3 targetPosition, float speed)
        {
            // The direction is measured from this entity's own transform, and the turn rate is the
            // speed argument.
            RotateToDirectionFromPosition(tr, targetPosition, speed);
        }

        public void RotateToDirectionFromPosition(Vector3 targetPosition, float speed)
        {
            RotateToDirectionFromPosition(tr, targetPosition, speed);
        }

        /// <summary>
        /// Like RotateToDirection, measuring the direction from another transform (a rotation pivot).
        /// </summary>
        public void RotateToDirectionFromPosition(Transform origin, Vector3 targetPosition, float speed)
        {
            if (tr == null || origin == null)
            {
                return;
            }
            Vector3 look = targetPosition - origin.position;
            look.y = 0;
            // The Slerp fraction is speed * deltaTime: speed 10 at 60 fps gives about 0.17, so
            // each frame covers about a sixth of the remaining angle and the turn slows near the
            // target; Slerp clamps the fraction at 1, which snaps.
            TurnTo(look, speed * Time.deltaTime);
        }

        private void TurnTo(Vector3 look, float amount)
        {
            // A near-zero look vector, such as idle input or a target at the same spot, keeps the
            // current heading.
            if (look.sqrMagnitude < 0.0001f)
            {
                return;
            }
            SetRotation(Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(look), amount));
        }

        private void SetRotation(Quaternion rotation)
        {
            if (rb != null)
            {
                // With a Rigidbody the rotation goes through MoveRotation and takes effect in the
                // physics step; otherwise the transform is set directly.
                rb.MoveRotation(rotation);
            }
            else if (tr != null)
            {
                tr.rotation = rotation;
            }
        }

        #endregion

        #region Moves

        /// <summary>
        /// Moves by the stick relative to the camera and faces the way it moves.
        /// </summary>
        protected void MoveAndRotate(Transform cameraTransform, float moveX, float moveZ, float time)
        {
            Vector3 move = CameraRelative(cameraTransform, moveX, moveZ);
            MoveStep(move, time);
            // Faces the way it moves; with no input the move is zero and the heading is kept.
            TurnTo(move, rotateSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Moves by the stick relative to the camera and faces the aim stick; with the aim inside the
        /// dead zone it faces the way it moves.
        /// </summary>
        protected void MoveAndRotatePosition(Transform cameraTransform, float deadZone, float moveX, float moveZ, float aimX, float aimZ, int turnRate, float time)
        {
            // Below the dead zone the input reads as zero: with deadZone 0.2, stick (0.1, 0.1) has
            // length about 0.14 and gives no move.
            Vector3 move = DeadZone(CameraRelative(cameraTransform, moveX, moveZ), deadZone);
            MoveStep(move, time);
            Vector3 aim = DeadZone(CameraRelative(cameraTransform, aimX, aimZ), deadZone);
            TurnTo(aim != Vector3.zero ? aim : move, turnRate * Time.deltaTime);
        }

        /// <summary>
        /// Moves by the stick relative to the camera and faces a world point.
        /// </summary>
        protected void MoveAndRotatePosition(Transform cameraTransform, float deadZone, float moveX, float moveZ, int turnRate, Vector3 targetPosition, float time)
        {
            Vector3 move = DeadZone(CameraRelative(cameraTransform, moveX, moveZ), deadZone);
            MoveStep(move, time);
            // Faces the target while moving independently of it, using the entity's own position.
            Vector3 look = targetPosition - tr.position;
            look.y = 0;
            TurnTo(look, turnRate * Time.deltaTime);
        }

        protected void MoveWithClampToViewport(Transform cameraTransform, Camera gameCamera, float moveX, float moveZ, float extraMovementSpeed)
        {
            Vector3 move = CameraRelative(cameraTransform, moveX, moveZ);
            oldPosition = tr.position;
            // The step is moveSpeed units per second times extraMovementSpeed times deltaTime:
            // moveSpeed 5, extra 1.2 and 0.02 s move 0.12 units at full input.
            Vector3 target = ClampToViewport(tr.position + move * (moveSpeed * extraMovementSpeed * Time.deltaTime), gameCamera);
            if (rb != null)
            {
                rb.MovePosition(target);
            }
            else
            {
                tr.position = target;
            }
            // Movement is the difference between the clamped target and the old position, not the
            // distance the body actually travels.
            SetMovementState(move, target - oldPosition);
        }

        protected void MoveKinematicWithinClampToViewPort(float moveX, float moveZ, Transform cameraTransform, Camera gameCamera, float extraMovementSpeed)
        {
            Vector3 move = CameraRelative(cameraTransform, moveX, moveZ);
            oldPosition = tr.position;
            // Writes the transform directly, even when a Rigidbody exists.
            tr.position = ClampToViewport(tr.position + move * (moveSpeed * extraMovementSpeed * Time.deltaTime), gameCamera);
            SetMovementState(move, tr.position - oldPosition);
        }

        private void MoveStep(Vector3 move, float time)
        {
            oldPosition = tr.position;
            // time is EntityController's step: the movement boost times the frame counted in 60 fps frames.
            Vector3 delta = move * (moveSpeed * time / 60f);
            if (rb != null)
            {
                rb.MovePosition(rb.position + delta);
            }
            else
            {
                tr.position += delta;
            }
            SetMovementState(move, delta);
        }

        private void SetMovementState(Vector3 move, Vector3 delta)
        {
            movement = delta;
            // isMoving follows the input, not the displacement, so a move stopped by the viewport
            // clamp still counts as moving.
            isMoving = move != Vector3.zero;
            if (isMoving)
            {
                direction = move;
            }
            // moveSpeed 6 with the stick pushed halfway gives 3.
            currentSpeed = moveSpeed * move.magnitude;
            currentMovementSpeed = move.magnitude;
        }

        private void ClearMovementState()
        {
            movement = Vector3.zero;
            currentSpeed = 0;
            currentMovementSpeed = 0;
            isMoving = false;
        }

        private static Vector3 CameraRelative(Transform cameraTransform, float x, float z)
        {
            Vector3 move;
            if (cameraTransform == null)
            {
                move = new Vector3(x, 0, z);
            }
            else
            {
                Vector3 forward = cameraTransform.forward;
                // Camera axes are flattened and then normalised so a tilted camera does not shrink
                // the push: a camera pitched 45 degrees has forward y about -0.71, and without
                // normalising forward input would reach only about 0.71 of full.
                forward.y = 0;
                Vector3 right = cameraTransform.right;
                right.y = 0;
                move = forward.normalized * z + right.normalized * x;
            }
            // Inputs longer than 1 are capped: stick (1, 1) has length 1.41 and becomes about
            // (0.71, 0.71), so diagonals are not faster, while shorter inputs keep their length
            // for analog speed.
            return move.sqrMagnitude > 1f ? move.normalized : move;
        }

        private static Vector3 DeadZone(Vector3 value, float deadZone)
        {
            return value.magnitude < deadZone ? Vector3.zero : value;
        }

        private static Vector3 ClampToViewport(Vector3 position, Camera gameCamera)
        {
            if (gameCamera == null)
            {
                return position;
            }
            // Clamps in viewport space and converts back at the same camera depth, then restores
            // the original height so the entity stays on its plane.
            Vector3 viewport = gameCamera.WorldToViewportPoint(position);
            viewport.x = Mathf.Clamp(viewport.x, ViewportMargin, 1f - ViewportMargin);
            viewport.y = Mathf.Clamp(viewport.y, ViewportMargin, 1f - ViewportMargin);
            Vector3 clamped = gameCamera.ViewportToWorldPoint(viewport);
            clamped.y = position.y;
            return clamped;
        }

        #endregion
    }
}
