/*
 * Spins the object about the world up axis at RotationSpeed degrees per second; ResetRotation
 * restores the identity rotation.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField] private float RotationSpeed = 2f;

    public void ResetRotation()
    {
        transform.rotation = Quaternion.identity;
    }

    void Update()
    {
        transform.Rotate(Vector3.up * (RotationSpeed * Time.deltaTime), Space.World);
    }
}
