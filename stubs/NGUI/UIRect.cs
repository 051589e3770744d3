// Stand-in for NGUI's UIRect: base of widgets and panels, with alpha and four anchor points kept as state.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public abstract float alpha { get; set; }

    public void SetAnchor(Transform left, Transform bottom, Transform right, Transform top,
        float leftRelative, int leftAbsolute, float bottomRelative, int bottomAbsolute,
        float rightRelative, int rightAbsolute, float topRelative, int topAbsolute)
    {
        // Anchors are only stored; nothing here moves or resizes the rect from them, as NGUI's
        // UIRect does when it updates its anchors.
        SetPoint(leftAnchor, left, leftRelative, leftAbsolute);
        SetPoint(bottomAnchor, bottom, bottomRelative, bottomAbsolute);
        SetPoint(rightAnchor, right, rightRelative, rightAbsolute);
        SetPoint(topAnchor, top, topRelative, topAbsolute);
    }

    private static void SetPoint(AnchorPoint point, Transform target, float relative, int absolute)
    {
        point.target = target;
        point.relative = relative;
        point.absolute = absolute;
    }
}
