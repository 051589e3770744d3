/*
 * Base for one entry in EG_Navigation: it stores the id and the two callbacks it receives in
 * InitItem, exposes its navigation flags and neighbours, and leaves selection visuals, widget
 * listeners, values and actions to subclasses. EG_Navigation calls Init and then InitItem, and
 * InitItem passes the stored totalNavigationPoints and navigationType on to UpdateObjectStats.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.ui
{
  /// <summary>
  /// As a MonoBehaviour each item lives on a GameObject, whose name EG_Navigation.GetItem(string)
  /// and EnableControl(string) match against.
  /// </summary>
  [Serializable]
  public abstract class EG_NavigationItem : MonoBehaviour
  {
    /// <summary>
    /// When set, Navigate skips this item while stepping, and if it is the current selection,
    /// starts from previousIndexSelected instead.
    /// </summary>
    [SerializeField]
    protected bool notForNavigation;
    /// <summary>
    /// These neighbour references only feed the GetIfCanNavigate properties, which are true when
    /// the reference is set.
    /// </summary>
    [SerializeField]
    protected EG_NavigationItem itemUp;
    [SerializeField]
    protected EG_NavigationItem itemDown;
    [SerializeField]
    protected EG_NavigationItem itemLeft;
    [SerializeField]
    protected EG_NavigationItem itemRight;
    [SerializeField]
    protected INavigationItemEffect[] navigationItemEffects;
    [Tooltip("The effect of this item when is selected/clicked whatever")]
    [SerializeField]
    private string AddItemEffect = "Remember to add an item effect";
    /// <summary>
    /// Starts at -1 and is set to the list index by InitItem; when NoNavigationDirection is false,
    /// EG_Navigation moves the selection to this value.
    /// </summary>
    protected int indexNavigation = -1;
    /// <summary>
    /// -1 until a subclass sets it; reported as the action id with every action.
    /// </summary>
    protected int idAction = -1;
    protected bool noNavigationDirection;
    protected int totalNavigationPoints;
    protected EG_NavigationItem.Navigation navigationType = EG_NavigationItem.Navigation.None;
    protected Action<int, int, object[]> onActionDone;
    protected Action<int> onSelected;

    public bool NotForNavigation
    {
      get
      {
        return this.notForNavigation;
      }
    }

    public int NavigationSubItemIndex { get; set; }

    public int NavigationItemId { get; private set; }

    public bool GetIfCanNavigateLeft
    {
      get
      {
        return this.itemLeft != null;
      }
    }

    public bool GetIfCanNavigateRight
    {
      get
      {
        return this.itemRight != null;
      }
    }

    public bool GetIfCanNavigateUp
    {
      get
      {
        return this.itemUp != null;
      }
    }

    public bool GetIfCanNavigateDown
    {
      get
      {
        return this.itemDown != null;
      }
    }

    public int IndexNavigation
    {
      get
      {
        return this.indexNavigation;
      }
    }

    public bool NoNavigationDirection
    {
      get
      {
        return this.noNavigationDirection;
      }
    }

    /// <summary>
    /// Unity calls this when the component or its GameObject is destroyed; listeners are removed
    /// and references cleared so no further callbacks run.
    /// </summary>
    private void OnDestroy()
    {
      this.RemoveListener();
      this.totalNavigationPoints = 0;
      this.itemDown = null;
      this.itemUp = null;
      this.itemRight = null;
      this.itemLeft = null;
      this.onActionDone = null;
      this.onSelected = null;
    }

    /// <summary>
    /// Effects are gathered only while the array is null, so repeated Init calls from EG_Navigation
    /// do not fetch them again; they are sorted by GetId ascending before each Init, e.g. ids 3, 1,
    /// 2 are initialised as 1, 2, 3.
    /// </summary>
    public virtual void Init()
    {
      if (this.navigationItemEffects != null)
        return;
      this.navigationItemEffects = this.GetComponents<INavigationItemEffect>();
      Array.Sort<INavigationItemEffect>(this.navigationItemEffects, (q1, q2) => q1.GetId.CompareTo(q2.GetId));
      for (int index = 0; index < this.navigationItemEffects.Length; ++index)
        this.navigationItemEffects[index].Init();
    }

    /// <summary>
    /// NavigationItemId and indexNavigation both become id, the item's index in EG_Navigation's
    /// list, which every later action reports back.
    /// </summary>
    public void InitItem(Action<int, int, object[]> onaction, Action<int> onselected, int id)
    {
      this.onActionDone = onaction;
      this.onSelected = onselected;
      this.NavigationItemId = id;
      this.indexNavigation = id;
      this.UpdateObjectStats(this.totalNavigationPoints, this.navigationType);
    }

    /// <summary>
    /// Called by EG_Navigation when the item is removed or the navigation is torn down; unlike
    /// OnDestroy it keeps the neighbour references.
    /// </summary>
    public virtual void Destroy()
    {
      this.onActionDone = null;
      this.onSelected = null;
      this.RemoveListener();
    }

    /// <summary>
    /// Called internally by the EG_Navigation
    /// </summary>
    public virtual void UpdateObjectStats(int totalNavPoints, EG_NavigationItem.Navigation navigationType)
    {
    }

    /// <summary>
    /// Called by the developer to avoid user action in this particular item. It's useful to keep this click active for
    /// graphic purposes, but set some value internal
    /// </summary>
    public virtual void SetItemValue<T>(T value)
    {
    }

    /// <summary>
    /// Called by the developer to requiere the value set in this particular item.
    /// </summary>
    public virtual T GetValue<T>()
    {
      // Base items hold no value, so callers get default(T), e.g. 0, false or null.
      return default (T);
    }

    public abstract void DoAction(int idAction);

    public virtual int GetNumberOfSubItems()
    {
      return 0;
    }

    public virtual Vector3 GetPivotPosition()
    {
      return Vector3.zero;
    }

    public virtual Transform GetPivotTransform(int index)
    {
      return null;
    }

    public abstract void SelectItem();

    public abstract void UnSelectItem();

    public virtual void NavigateDown()
    {
    }

    public virtual void NavigateUp()
    {
    }

    public virtual void NavigateRight()
    {
    }

    public virtual void NavigateLeft()
    {
    }

    public abstract string GetName();

    public abstract void SetListener();

    public abstract void RemoveListener();

    /// <summary>
    /// Layout kind a subclass reports through UpdateObjectStats.
    /// </summary>
    public enum Navigation
    {
      None,
      Horizontal,
      Vertical,
      Grid,
    }
  }
}
