// Stand-in for NGUI's UIInput: a text value with selection, firing onChange on change and onSubmit on Submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    private static UIInput selection;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] private string mValue = "";

    public string value
    {
        get { return mValue; }
        // Setting value only stores the text and fires onChange, without the validation, character
        // limit or label update of NGUI's UIInput.
        set { Set(value, true); }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
        }
    }

    public void Set(string text, bool notify)
    {
        text = text ?? "";
        if (mValue == text)
        {
            return;
        }
        mValue = text;
        if (notify)
        {
            EventDelegate.Execute(onChange);
        }
    }

    public void Submit()
    {
        if (isActiveAndEnabled)
        {
            EventDelegate.Execute(onSubmit);
        }
    }

    protected virtual void OnDisable()
    {
        isSelected = false;
    }
}
