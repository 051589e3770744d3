// Stand-in for NGUI's UIGrid: lays its children out in fixed-size cells on Reposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        CellSnap,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;

    /// <summary>
    /// Children are laid out only after repositionNow is set; NGUI's UIGrid also lays them out when
    /// it starts.
    /// </summary>
    protected virtual void Update()
    {
        RepositionIfAsked();
    }

    public override void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            Vector3 p = list[i].localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0f) p.x = (float)Math.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0f) p.y = (float)Math.Round(p.y / cellHeight) * cellHeight;
            }
            else
            {
                int along = maxPerLine > 0 ? i % maxPerLine : i;
                int line = maxPerLine > 0 ? i / maxPerLine : 0;
                if (arrangement == Arrangement.Horizontal)
                {
                    p.x = along * cellWidth;
                    p.y = -line * cellHeight;
                }
                else
                {
                    p.x = line * cellWidth;
                    p.y = -along * cellHeight;
                }
            }
            list[i].localPosition = p;
        }
    }
}
