// Stand-in for the HUD Text add-on's UIFollowTarget: keeps a UI object over a world target by projecting it through the cameras.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
    public bool destroyWithTarget = true;

    private void LateUpdate()
    {
        if (target == null)
        {
            if (destroyWithTarget)
            {
                Destroy(gameObject);
            }
            return;
        }
        SetPosition();
    }

    public void SetPosition()
    {
        if (target == null)
        {
            return;
        }
        if (gameCamera == null)
        {
            return;
        }
        Camera ui = uiCamera != null ? uiCamera : FindUICamera();
        if (ui == null)
        {
            return;
        }
        // The object is placed even when the target is behind the game camera or off screen, while
        // the HUD Text add-on's UIFollowTarget can hide it then.
        Vector3 viewport = gameCamera.WorldToViewportPoint(target.position);
        transform.position = ui.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
        Vector3 local = transform.localPosition;
        local.z = 0f;
        transform.localPosition = local;
    }

    private Camera FindUICamera()
    {
        foreach (Camera cam in FindObjectsOfType<Camera>())
        {
            if (cam != gameCamera && cam.isActiveAndEnabled && cam.gameObject.layer == gameObject.layer)
            {
                return cam;
            }
        }
        return null;
    }
}
