/*
 * Wraps one UGUI or TextMeshPro control on the same GameObject (a Button, Toggle, Slider,
 * TMP_Dropdown or TMP_InputField) as a navigation item. Each method looks the control up with
 * GetComponent on the RectTransform found in Init and acts on the first type it finds in its own
 * checking order, so a GameObject carrying two of these controls is handled as only one of them.
 * SetListener wires the control's UnityEvent to an On* handler, which reports NavigationItemId,
 * the last idAction and the new value to EG_Navigation through onActionDone. Selection is shown by
 * moving the itemSelectionTR marker onto the pivot and pulsing its scale with a DOTween tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.ui
{
  public class UINavItemTMPro : EG_NavigationItem
  {
    [Tooltip("If none set, the object itself will be the pivot")]
    public Transform pivotTransform;
    [Tooltip("The object that acts as selection item")]
    public Transform itemSelectionTR;

    /// <summary>
    /// Scale the marker tweens to on selection, before RestoreScale sets it back to one.
    /// </summary>
    private Vector3 _pressed = new Vector3(1.3f, 1.3f, 1.3f);

    /// <summary>
    /// Set in UpdateObjectStats; stays 0 for a Button, Toggle or input field.
    /// </summary>
    private int NumberOfSubItems { get; set; }

    /// <summary>
    /// RectTransform of this GameObject, found in Init; SetListener and RemoveListener log an error
    /// and stop while it is null, but the other methods call GetComponent on it without a check.
    /// </summary>
    private RectTransform widget;

    public override void Init()
    {
      // Clears the selection visual and resolves widget and pivot; must run before InitItem,
      // SetListener or any method that reads widget.
      MoveSelectionAway();

      widget = GetComponent<RectTransform>();

      if (pivotTransform == null)
      {
        //no pivot set
        //get the transform of this object
        pivotTransform = transform;
      }
    }

    /// <summary>
    /// Called by the EG_Navigation for INTERNAL purposes
    /// </summary>
    public override void UpdateObjectStats(int totalNavPoints, EG_NavigationItem.Navigation navigationType)
    {
      if (widget.GetComponent<Slider>() != null)
      {
        Slider comp = widget.GetComponent<Slider>();
        // The slider's maxValue is truncated to int, e.g. 10.7 gives 10, and once pivotTransform
        // is replaced by handleRect the marker follows the handle.
        this.NumberOfSubItems = (int) comp.maxValue;
        if (comp.handleRect != null)
          this.pivotTransform = comp.handleRect.transform;
        if (comp.direction == Slider.Direction.RightToLeft || comp.direction == Slider.Direction.LeftToRight)
          navigationType = EG_NavigationItem.Navigation.Horizontal;
        else
          navigationType = EG_NavigationItem.Navigation.Vertical;
        totalNavPoints = (int) comp.maxValue;
      }
      else if (widget.GetComponent<GridLayoutGroup>() != null)
      {
        GridLayoutGroup comp = widget.GetComponent<GridLayoutGroup>();
        // For a grid, constraintCount is the count.
        this.NumberOfSubItems = comp.constraintCount;
        navigationType = EG_NavigationItem.Navigation.Grid;
        totalNavPoints = comp.transform.childCount;
      }
      else if (widget.GetComponent<TMP_Dropdown>() != null)
      {
        TMP_Dropdown comp = widget.GetComponent<TMP_Dropdown>();
        // A dropdown counts its options.
        this.NumberOfSubItems = comp.options.Count;
        navigationType = EG_NavigationItem.Navigation.None;
        totalNavPoints = comp.options.Count;
      }
    }

    /// <summary>
    /// Called by the EG_Navigation for INTERNAL purposes
    /// </summary>
    public override void SelectItem()
    {
      MoveSelectionItem();
    }

    public override void UnSelectItem()
    {
      MoveSelectionAway();
    }

    public override void SetItemValue<T>(T _value)
    {
      // The runtime type of the value picks the control: bool sets a Toggle, float a Slider, int a
      // dropdown index and string an input field; other types, or a missing control, change
      // nothing. Setting Toggle.isOn, Slider.value or TMP_Dropdown.value raises their
      // onValueChanged, so while SetListener is active the change is also reported through
      // onActionDone.
      if (_value is bool)
      {
        Toggle comp = widget.GetComponent<Toggle>();
        if (comp != null)
        {
          try
          {
            comp.isOn = System.Convert.ToBoolean((object) _value);
          }
          catch (System.FormatException)
          {
            comp.isOn = false;
          }
        }
      }
      else if (_value is float)
      {
        Slider comp = widget.GetComponent<Slider>();
        if (comp != null)
        {
          try
          {
            comp.value = System.Convert.ToSingle((object) _value);
          }
          catch (System.FormatException)
          {
            comp.value = 0.0f;
          }
        }
      }
      else if (_value is int)
      {
        TMP_Dropdown comp = widget.GetComponent<TMP_Dropdown>();
        if (comp != null)
        {
          try
          {
            comp.value = System.Convert.ToInt32((object) _value);
          }
          catch (System.FormatException)
          {
            comp.value = 0;
          }
        }
      }
      else
      {
        if (!(_value is string))
          return;
        TMP_InputField comp = widget.GetComponent<TMP_InputField>();
        if (comp != null)
        {
          try
          {
            comp.text = System.Convert.ToString((object) _value);
          }
          catch (System.FormatException)
          {
            comp.text = "";
          }
        }
      }
    }

    /// <summary>
    /// t type needed. only works for basic types
    /// </summary>
    public override T GetValue<T>()
    {
      // Checks Slider, Toggle, dropdown and input field in that order and converts the first found
      // with Convert.ChangeType, e.g. GetValue<int>() on a slider at 3.6 gives 4 and
      // GetValue<string>() on a toggle gives "True"; an impossible conversion such as
      // GetValue<int>() on text "abc" throws, and with none of these controls default(T) is
      // returned.
      Slider slider = widget.GetComponent<Slider>();
      if (slider != null)
        return (T) System.Convert.ChangeType(slider.value, typeof (T));
      Toggle toggle = widget.GetComponent<Toggle>();
      if (toggle != null)
        return (T) System.Convert.ChangeType(toggle.isOn, typeof (T));
      TMP_Dropdown dropdown = widget.GetComponent<TMP_Dropdown>();
      if (dropdown != null)
        return (T) System.Convert.ChangeType(dropdown.value, typeof (T));
      TMP_InputField inputField = widget.GetComponent<TMP_InputField>();
      return inputField != null ? (T) System.Convert.ChangeType(inputField.text, typeof (T)) : default (T);
    }

    public override Vector3 GetPivotPosition()
    {
      GridLayoutGroup comp = widget.GetComponent<GridLayoutGroup>();
      // For a grid the first child's position is used, so the grid needs at least one child; any
      // other item uses the pivot.
      return comp != null ? comp.transform.GetChild(0).position : this.pivotTransform.position;
    }

    public override Transform GetPivotTransform(int index)
    {
      GridLayoutGroup comp = widget.GetComponent<GridLayoutGroup>();
      // index must be a valid child index of the grid; items without a grid return null.
      return comp != null ? comp.transform.GetChild(index) : null;
    }

    public override int GetNumberOfSubItems()
    {
      return this.NumberOfSubItems;
    }

    public override string GetName()
    {
      // widget sits on this GameObject, so this is the item's own GameObject name.
      return this.widget.name;
    }

    public override void DoAction(int idAction)
    {
      // Stored before the control is triggered so every handler reports this action id, including
      // later callbacks from the control.
      this.idAction = idAction;
      Button button = widget.GetComponent<Button>();
      if (button != null)
      {
        button.Select();
        this.OnClickDefault();
      }
      else
      {
        Toggle toggle = widget.GetComponent<Toggle>();
        if (toggle != null)
        {
          toggle.Select();
          // Flipping isOn reports nothing directly; the change arrives through OnSetToggleValue
          // only while SetListener is active.
          toggle.isOn = !toggle.isOn;
        }
        else
        {
          Slider slider = widget.GetComponent<Slider>();
          if (slider != null)
          {
            slider.Select();
            // Reports the slider's current value.
            this.OnSliderChangeValue(slider.value);
          }
          else
          {
            TMP_Dropdown dropdown = widget.GetComponent<TMP_Dropdown>();
            if (dropdown != null)
            {
              dropdown.Select();
              // Opens the list and at once reports the current index; a choice made later in the
              // list arrives through OnDropdownChangeValue.
              dropdown.Show();
              this.OnDropdownChangeValue(dropdown.value);
            }
            else
            {
              TMP_InputField inputField = widget.GetComponent<TMP_InputField>();
              if (inputField == null)
                return;
              inputField.Select();
              // Focuses the field and reports its current text; edited text arrives later through
              // onEndEdit.
              inputField.ActivateInputField();
              this.OnInputfieldChangeValue(inputField.text);
            }
          }
        }
      }
    }

    public override void SetListener()
    {
      if (this.widget == null)
      {
        Debug.LogError("widget is null in SetListener");
      }
      else
      {
        Button button = widget.GetComponent<Button>();
        if (button != null)
        {
          // Clearing before adding keeps repeated SetListener calls from stacking handlers;
          // RemoveAllListeners removes only listeners added from code, not those set in the
          // Inspector.
          button.onClick.RemoveAllListeners();
          button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickDefault));
        }
        else
        {
          Toggle toggle = widget.GetComponent<Toggle>();
          if (toggle != null)
          {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.OnSetToggleValue));
          }
          else
          {
            Slider slider = widget.GetComponent<Slider>();
            if (slider != null)
            {
              slider.onValueChanged.RemoveAllListeners();
              slider.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(this.OnSliderChangeValue));
            }
            else
            {
              TMP_Dropdown dropdown = widget.GetComponent<TMP_Dropdown>();
              if (dropdown != null)
              {
                dropdown.onValueChanged.RemoveAllListeners();
                dropdown.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<int>(this.OnDropdownChangeValue));
              }
              else
              {
                TMP_InputField inputField = widget.GetComponent<TMP_InputField>();
                if (inputField == null)
                  return;
                inputField.onEndEdit.RemoveAllListeners();
                inputField.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnInputfieldChangeValue));
              }
            }
          }
        }
      }
    }

    public override void RemoveListener()
    {
      // Checks the controls in the same order as SetListener, so the same event is cleared;
      // Inspector listeners stay.
      if (this.widget == null)
      {
        Debug.LogError("widget is null in RemoveListener");
      }
      else
      {
        Button button = widget.GetComponent<Button>();
        if (button != null)
        {
          button.onClick.RemoveAllListeners();
        }
        else
        {
          Toggle toggle = widget.GetComponent<Toggle>();
          if (toggle != null)
          {
            toggle.onValueChanged.RemoveAllListeners();
          }
          else
          {
            Slider slider = widget.GetComponent<Slider>();
            if (slider != null)
            {
              slider.onValueChanged.RemoveAllListeners();
            }
            else
            {
              TMP_Dropdown dropdown = widget.GetComponent<TMP_Dropdown>();
              if (dropdown != null)
              {
                dropdown.onValueChanged.RemoveAllListeners();
              }
              else
              {
                TMP_InputField inputField = widget.GetComponent<TMP_InputField>();
                if (inputField == null)
                  return;
                inputField.onEndEdit.RemoveAllListeners();
              }
            }
          }
        }
      }
    }

    private void OnClickDefault()
    {
      if (this.onActionDone == null)
        return;
      // A button carries no value, so the parameter array is null.
      this.onActionDone(this.NavigationItemId, this.idAction, null);
    }

    private void OnSetToggleValue(bool _isOn)
    {
      if (this.onActionDone == null)
        return;
      // Each value handler boxes its value into a one-element array, so the EG_Navigation listener
      // receives parameters[0] as bool, float, int or string.
      this.onActionDone(this.NavigationItemId, this.idAction, new object[1]
      {
        _isOn
      });
    }

    private void OnSliderChangeValue(float _value)
    {
      if (this.onActionDone == null)
        return;
      this.onActionDone(this.NavigationItemId, this.idAction, new object[1]
      {
        _value
      });
    }

    private void OnDropdownChangeValue(int _idPositionInList)
    {
      if (this.onActionDone == null)
        return;
      this.onActionDone(this.NavigationItemId, this.idAction, new object[1]
      {
        _idPositionInList
      });
    }

    private void OnInputfieldChangeValue(string _value)
    {
      if (this.onActionDone == null)
        return;
      this.onActionDone(this.NavigationItemId, this.idAction, new object[1]
      {
        _value
      });
    }

    private void MoveSelectionAway()
    {
      // Clears the selection visual by repositioning the marker instead of deactivating it; does
      // nothing without a marker.
      if (this.itemSelectionTR == null)
        return;
      this.itemSelectionTR.position = new Vector3(9000f, 9000f, 0.0f);
    }

    private void MoveSelectionItem()
    {
      if (this.itemSelectionTR == null)
        return;
      // pivotTransform is set in Init, so Init must have run; the position is in world space, so
      // the marker can sit anywhere in the hierarchy.
      this.itemSelectionTR.position = this.pivotTransform.position;
      // Scales to _pressed over 0.1 seconds linearly, after which RestoreScale sets the local
      // scale back to one.
      this.itemSelectionTR.DOScale(this._pressed, 0.1f).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.RestoreScale));
    }

    private void RestoreScale()
    {
      if (this.itemSelectionTR == null)
        return;
      this.itemSelectionTR.localScale = Vector3.one;
    }
  }
}
