/*
 * Moves the object along its own local forward axis at speed units per second, scaled by frame
 * time.
 */
using UnityEngine;

public class MoveForward : MonoBehaviour
{
    [SerializeField] private float speed = 5;

    private Transform tr;

    private void Awake()
    {
        tr = transform;
    }
    private void Update()
    {
        tr.Translate(Vector3.forward * speed * Time.deltaTime);
    }
}
