// Stand-in for NGUI's UITable: lays its children out in rows and columns sized by their widgets.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public enum Direction
    {
        Down,
    }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;

    protected virtual void LateUpdate()
    {
        RepositionIfAsked();
    }

    public override void Reposition()
    {
        List<Transform> list = GetChildList();
        if (list.Count == 0)
        {
            return;
        }
        int cols = columns > 0 ? columns : list.Count;
        int rows = (list.Count + cols - 1) / cols;
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        Vector2[] sizes = new Vector2[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            // A child's size comes only from a UIWidget on the child itself, and a child without
            // one counts as zero; NGUI's UITable measures the bounds of all widgets under the
            // child.
            UIWidget w = list[i].GetComponent<UIWidget>();
            sizes[i] = w != null ? new Vector2(w.width, w.height) : Vector2.zero;
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], sizes[i].x + padding.x * 2f);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], sizes[i].y + padding.y * 2f);
        }
        for (int i = 0; i < list.Count; i++)
        {
            float x = 0f;
            float y = 0f;
            for (int c = 0; c < i % cols; c++) x += colWidth[c];
            for (int r = 0; r < i / cols; r++) y += rowHeight[r];
            Vector3 p = list[i].localPosition;
            p.x = x + padding.x + sizes[i].x * 0.5f;
            p.y = y + padding.y + sizes[i].y * 0.5f;
            if (direction == Direction.Down) p.y = -p.y;
            list[i].localPosition = p;
        }
    }
}
