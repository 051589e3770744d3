// Stand-in for NGUI's EnvelopContent: resizes the widget on its object to the bounds of the widgets under targetRoot.
using UnityEngine;

public class EnvelopContent : MonoBehaviour
{
    public Transform targetRoot;
    public int padLeft = 0;
    public int padRight = 0;
    public int padBottom = 0;
    public int padTop = 0;
    public bool ignoreDisabled = true;

    public void Execute()
    {
        UIWidget self = GetComponent<UIWidget>();
        if (self == null)
        {
            Debug.LogError("EnvelopContent needs a widget on " + name);
            return;
        }
        Transform root = targetRoot != null ? targetRoot : transform;
        bool any = false;
        float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>(!ignoreDisabled))
        {
            if (w == self || (ignoreDisabled && !w.enabled))
            {
                continue;
            }
            for (int corner = 0; corner < 4; corner++)
            {
                Vector3 local = new Vector3((corner % 2 == 0 ? -0.5f : 0.5f) * w.width, (corner < 2 ? -0.5f : 0.5f) * w.height, 0f);
                Vector3 p = transform.InverseTransformPoint(w.transform.TransformPoint(local));
                minX = any ? Mathf.Min(minX, p.x) : p.x;
                minY = any ? Mathf.Min(minY, p.y) : p.y;
                maxX = any ? Mathf.Max(maxX, p.x) : p.x;
                maxY = any ? Mathf.Max(maxY, p.y) : p.y;
                any = true;
            }
        }
        if (any)
        {
            // Only the size changes in this stub; NGUI's EnvelopContent sets the whole rect, so
            // the widget is also moved onto the bounds.
            self.SetDimensions(Mathf.RoundToInt(maxX - minX) + padLeft + padRight, Mathf.RoundToInt(maxY - minY) + padBottom + padTop);
        }
    }
}
