/*
 * Loops an object back and forth along a PathCreator path on a chain of timed Invoke calls. Start
 * waits two seconds to call Init, which resets the position and schedules StartForward. Each leg
 * sets the child's rotation, tweens the scale and lets Update advance the object, then hooks a
 * finish handler four seconds in. Each finish handler unhooks itself, halts movement and schedules
 * the other leg after timeStoppedAtReverse.
 */
using UnityEngine;
using DG.Tweening;

namespace PathCreation.Examples {
    public class PathFollowerMenu : MonoBehaviour
    {
        [SerializeField] private PathCreator pathCreator = null;
        [SerializeField] private EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Stop;
        [SerializeField] private float speed = 5f;
        [SerializeField] private float scaleTime = 9f;
        [SerializeField] private float delayToStartScale = 2f;
        [SerializeField] private Vector3 finalScaleShip = Vector3.one;
        [SerializeField] private float timeStoppedAtReverse = 1f;
        [SerializeField] private Transform childFollowerTr = null;
        [SerializeField] private float delayToStart = 1f;
        [SerializeField] private Vector3 rotationForward = Vector3.zero;
        [SerializeField] private Vector3 rotationReverse = Vector3.zero;
        
        
        private float currentSpeed;
        private float distanceTravelled = 0f;
        private bool start = false;
        private float currentDistanceStep = 0f;
        private Transform tr = null;
        private Vector3 initialPosition = Vector3.zero;
        private Vector3 initialScale = Vector3.zero;

        private void Awake()
        {
            tr = transform;
            initialPosition = tr.position;
            initialScale = tr.localScale;
        }
        private void Start()
        {
            // Invoke looks methods up by their name string, so renaming Init, StartForward,
            // StartReversePath or the SetCallbacks methods silently breaks the chain.
            Invoke("Init", 2);
        }
        private void Init()
        {
            tr.position = initialPosition;
            Invoke("StartForward",delayToStart);
        }

        public void Stop()
        {
            tr.DOKill();
            start = false;
            pathCreator.path.onPathFinished = null;
            currentSpeed = speed;
            currentDistanceStep = 0f;
        }
        private void StartForward()
        {
            childFollowerTr.localRotation = Quaternion.Euler(rotationForward);
            distanceTravelled = 0f;
            currentDistanceStep = 0f;
            currentSpeed = speed;
            tr.localScale = initialScale;
            tr.DOKill();
            tr.DOScale(finalScaleShip, scaleTime).SetDelay(delayToStartScale).SetEase(Ease.Linear);
            start = true;
            // The finish handler is assigned only four seconds after movement starts, so no
            // path-finished report is handled during that window.
            Invoke("SetCallbacks", 4);
        }
        private void StartReversePath()
        {
            childFollowerTr.localRotation = Quaternion.Euler(rotationReverse);
            tr.DOKill();
            tr.DOScale(initialScale, scaleTime).SetDelay(1.5f).SetEase(Ease.Linear);
            start = true;
            Invoke("SetCallbacksReverse", 4);
        }
        private void Update()
        {
            if (!start) return;

            distanceTravelled += currentSpeed * Time.deltaTime;
            tr.position = pathCreator.path.GetPointAtDistance(distanceTravelled, ref currentDistanceStep, endOfPathInstruction);
            tr.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, ref currentDistanceStep, endOfPathInstruction);
        }
        private void SetCallbacks()
        {
            pathCreator.path.onPathFinished = OnPathFinished;
        }
        private void SetCallbacksReverse()
        {
            pathCreator.path.onPathFinished = OnPathFinishedReverse;
        }
       
        private void OnPathFinished()
        {
            tr.DOKill();
            // Clearing the handler first makes each leg's handler run once; SetCallbacksReverse
            // later installs the next one.
            pathCreator.path.onPathFinished = null;
            start = false;
            Invoke("StartReversePath", timeStoppedAtReverse);
        }
       
        private void OnPathFinishedReverse()
        {
            tr.DOKill();
            pathCreator.path.onPathFinished = null;
            start = false;
            Invoke("StartForward", timeStoppedAtReverse);
        }
    }
}
