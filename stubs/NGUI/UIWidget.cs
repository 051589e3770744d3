// Stand-in for NGUI's UIWidget: colour, alpha, depth and size kept as state; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mDepth;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, 2); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, 2); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// Empty here; NGUI's UIWidget rounds its local position and resets its scale to one.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }

    public virtual void MarkAsChanged()
    {
    }

    public void RemoveAnchors()
    {
        leftAnchor.target = null;
        rightAnchor.target = null;
        bottomAnchor.target = null;
        topAnchor.target = null;
    }
}
