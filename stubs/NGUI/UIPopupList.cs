// Stand-in for NGUI's UIPopupList: items and a selected value firing onChange; Show opens a list of labels, one per item.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    private static UIPopupList openList;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] private string mSelectedItem;

    private GameObject dropDown;
    private readonly List<UILabel> labels = new List<UILabel>();
    private UILabel highlighted;

    public static bool isOpen
    {
        get { return openList != null && openList.dropDown != null; }
    }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            if (mSelectedItem != null)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }

    public List<UILabel> GetLabels
    {
        get { return labels; }
    }

    public void Show()
    {
        if (dropDown != null || items.Count == 0 || !isActiveAndEnabled)
        {
            return;
        }
        if (openList != null && openList != this)
        {
            openList.CloseSelf();
        }
        // The drop-down here is only an object holding one label per item, with no background,
        // highlight sprite, placement or animation as in NGUI's UIPopupList.
        dropDown = new GameObject("Drop-down List");
        dropDown.layer = gameObject.layer;
        dropDown.transform.SetParent(transform.parent, false);
        for (int i = 0; i < items.Count; i++)
        {
            UILabel label = NGUITools.AddChild<UILabel>(dropDown);
            label.text = items[i];
            labels.Add(label);
        }
        int index = items.IndexOf(mSelectedItem);
        highlighted = labels[index >= 0 ? index : 0];
        openList = this;
    }

    public void Select(UILabel label)
    {
        if (label != null && labels.Contains(label))
        {
            highlighted = label;
        }
    }

    public void CloseSelf()
    {
        if (dropDown != null)
        {
            // The list closes at once; NGUI's UIPopupList fades an animated list out before
            // destroying it.
            dropDown.SetActive(false);
            Destroy(dropDown);
            dropDown = null;
        }
        labels.Clear();
        highlighted = null;
        if (openList == this)
        {
            openList = null;
        }
    }

    protected virtual void OnDisable()
    {
        CloseSelf();
    }
}
