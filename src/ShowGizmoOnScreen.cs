/*
 * Draws an editor gizmo for the object: a sphere at its position and a short line showing which
 * way it faces.
 */
using UnityEngine;

public class ShowGizmoOnScreen : MonoBehaviour
{
    [SerializeField] private Color gizmoColor = Color.red;
    [SerializeField] private float radius = 0.5f;

    private void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(transform.position, radius);
        // Both ends are raised 0.1 in Y, and transform.forward has unit length, so the line is one
        // unit long.
        Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), transform.forward + new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z));
    }
}
