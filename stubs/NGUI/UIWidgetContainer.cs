// Stand-in for NGUI's UIWidgetContainer: the base of UIGrid and UITable, with the children they lay out.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
    public bool hideInactive = true;
    public bool repositionNow = false;

    public abstract void Reposition();

    // Repositions once when repositionNow was set.
    protected void RepositionIfAsked()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    // The children to lay out, in order (the active ones only when hideInactive is set).
    protected List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeInHierarchy)
            {
                list.Add(t);
            }
        }
        return list;
    }
}
