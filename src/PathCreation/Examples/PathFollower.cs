/*
 * Moves the object along a PathCreator path while DOTween scales it up and changes its speed. Init
 * resets the transform and distance, starts both tweens and hooks OnPathFinished onto the path.
 * Update then advances distanceTravelled by currentSpeed each frame and samples position and
 * rotation at that distance. Stop halts movement, kills the tweens and unhooks the callbacks, so
 * Init must run again to restart.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace PathCreation.Examples {
    public class PathFollower : MonoBehaviour
    {
        [SerializeField] private PathCreator pathCreator = null;
        [SerializeField] private EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Stop;
        [SerializeField] private float speed = 5f;
        [SerializeField] private float boostSpeed = 30f;
        [SerializeField] private float scaleTime = 9f;
        [SerializeField] private float delayToStartScale = 2f;
        [SerializeField] private Vector3 finalScaleShip = Vector3.one;
        [SerializeField] private float delayToDecreaseSpeed = 3f;
        [SerializeField] private float totalTimeToDecreaseSpeed = 9f;
        
        private float currentSpeed;
        private float distanceTravelled = 0f;
        private bool start = false;
        private Action onFinished;
        /// <summary>
        /// Lookup step handed by ref to both path queries each frame; it is reset to zero whenever
        /// distanceTravelled restarts from zero.
        /// </summary>
        private float currentDistanceStep = 0f;
        private Transform tr = null;
        private Vector3 initialPosition = Vector3.zero;
        private Vector3 initialScale = Vector3.zero;
        private float newCalculatedSpeed = 0f;

        private void Awake()
        {
            // Caches the transform and its starting pose, so Init and Stop rely on Awake having
            // run first.
            tr = transform;
            initialPosition = transform.position;
            initialScale = tr.localScale;
        }

        public void Init(Action onfinished)
        {
            tr.position = initialPosition;
            tr.rotation = Quaternion.identity;
            distanceTravelled = 0f;
            currentDistanceStep = 0f;
            currentSpeed = speed;
            start = true;
            onFinished = onfinished;
            pathCreator.path.onPathFinished = OnPathFinished;
            tr.localScale = initialScale;
            tr.DOScale(finalScaleShip, scaleTime).SetDelay(delayToStartScale).SetEase(Ease.Linear);
            // Target speed of the slowdown, as a percentage of speed: with speed 5 and boostSpeed
            // 30 it is 5 * (30 / 100) = 1.5.
            newCalculatedSpeed = speed * (boostSpeed / 100);
            // The tween drives this field and has this follower as target, not tr, so only Stop kills
            // it. It starts after delayToDecreaseSpeed and runs for totalTimeToDecreaseSpeed seconds.
            DOTween.To(() => currentSpeed, (x) => currentSpeed = x, newCalculatedSpeed, totalTimeToDecreaseSpeed).SetDelay(delayToDecreaseSpeed).SetTarget(this).OnComplete(OnRestoreSpeed);
        }

        public void Stop()
        {
            start = false;
            tr.DOKill();
            DOTween.Kill(this);
            onFinished = null;
            pathCreator.path.onPathFinished = null;
            currentSpeed = speed;
            currentDistanceStep = 0f;
        }
        private void Update()
        {
            if (!start) return;

            distanceTravelled += currentSpeed * Time.deltaTime;
            tr.position = pathCreator.path.GetPointAtDistance(distanceTravelled, ref currentDistanceStep, endOfPathInstruction);
            tr.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, ref currentDistanceStep, endOfPathInstruction);
        }
        
        private void OnPathFinished()
        {
            tr.DOKill();
            // onFinished is cleared after its call, so a second path-finished report for the same
            // Init does nothing. Movement itself is not stopped here, because start stays true.
            if (onFinished != null)
            {
                onFinished();
                onFinished = null;
            }
        }
        private void OnRestoreSpeed()
        {
            // Runs when the speed tween completes: with speed 5 the follower jumps from 1.5 to 55.
            currentSpeed = speed + 50;
        }
    }
}
