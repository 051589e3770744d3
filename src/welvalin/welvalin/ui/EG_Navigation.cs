/*
 * Keeps an ordered list of EG_NavigationItem objects and one selected index, and moves that
 * selection in response to directional buttons or to actions the items report. Init, AddItem,
 * AddItemAtPosition and RemoveItem hand each item its list index as id together with two
 * callbacks, so OnActionItemCallback and OnSelectItem can map an item back to its position. A
 * reported action clears every item's selection visual, selects the reporting item and forwards
 * the action id and parameters to the listener given to SetActionsListener. Navigate either takes
 * the target index from the item itself or steps through the list with wrap-around, skipping items
 * marked NotForNavigation, and previousIndexSelected remembers where navigation last landed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.ui
{
  /// <summary>
  /// Main class that can create a navigation between elements
  /// </summary>
  [Serializable]
  public class EG_Navigation
  {
    /// <summary>
    /// Set by Init so a second call does not run setup on every item again.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Serialized so items can be assigned in the Inspector; Init sets these up, while items added
    /// at runtime are set up as they are added.
    /// </summary>
    [SerializeField]
    private List<EG_NavigationItem> items = new List<EG_NavigationItem>(10);
    /// <summary>
    /// Last index reached through Navigate or SelectFirstItem; Navigate falls back to it when the
    /// current item is NotForNavigation.
    /// </summary>
    private int previousIndexSelected = -1;
    /// <summary>
    /// -1 means no selection; SimulateClickEffect indexes the list with it unchecked, so it must
    /// only run while something is selected.
    /// </summary>
    private int indexSelected = -1;
    /// <summary>
    /// Only SelectFirstItem (to 0) and DeselectAllItems (to -1) write it; GetIndexSubItem reads it.
    /// </summary>
    private int indexSubItemSelected = -1;
    /// <summary>
    /// Receives only the action id and parameters; the reporting item's id is not passed, but
    /// SelectItem has already stored it, so the listener can read it with GetIndex.
    /// </summary>
    private Action<int, object[]> onActionDoneByItem;
    private Action<int> onSelectedItem;

    /// <summary>
    /// NONE matches no case in Navigate, so the current item is simply selected again.
    /// </summary>
    public enum Buttons
    {
      UP = 0,
      DOWN = 1,
      LEFT = 2,
      RIGHT = 3,
      NONE = 4,
    }

    public void Init()
    {
      if (this.isInit)
        return;
      this.isInit = true;
      this.UpdateWithNewItems();
    }

    /// <summary>
    /// Items are destroyed back to front before the list is cleared, and both listeners are
    /// dropped.
    /// </summary>
    public void Destroy()
    {
      if (this.items != null)
      {
        for (int index = this.items.Count - 1; index > -1; --index)
          this.items[index].Destroy();
        this.items.Clear();
      }
      this.onActionDoneByItem = null;
      this.onSelectedItem = null;
    }

    public void SetActionsListener(Action<int, object[]> callback)
    {
      this.onActionDoneByItem = callback;
    }

    public void SetOnSelectedListener(Action<int> callback)
    {
      this.onSelectedItem = callback;
    }

    /// <summary>
    /// Only the new item is set up, with id Count - 1, which equals its index because it was
    /// appended; the other items keep their ids.
    /// </summary>
    public void AddItem(EG_NavigationItem item)
    {
      this.items.Add(item);
      this.UpdateWithNewItem(item);
    }

    /// <summary>
    /// Insertion shifts every later item, so all items are set up again to give each the id of its
    /// new position, e.g. inserting X at 1 into [A, B] gives A=0, X=1, B=2.
    /// </summary>
    public void AddItemAtPosition(EG_NavigationItem item, int position)
    {
      this.items.Insert(position, item);
      this.UpdateWithNewItems();
    }

    public void RemoveItem(EG_NavigationItem item)
    {
      for (int index = 0; index < this.items.Count; ++index)
      {
        if (item == this.items[index])
        {
          this.items[index].Destroy();
          // The ids are renumbered so that each still matches its list index.
          this.items.RemoveAt(index);
          this.UpdateWithNewItems();
          break;
        }
      }
    }

    /// <summary>
    /// Resets both selection indexes, so Navigate returns at once until something is selected
    /// again.
    /// </summary>
    public void RemoveAllItems()
    {
      if (this.items != null && this.items.Count > 0)
      {
        for (int index = 0; index < this.items.Count; ++index)
          this.items[index].Destroy();
        this.items.Clear();
      }
      this.indexSelected = -1;
      this.previousIndexSelected = -1;
    }

    public int GetTotalNavigationItems()
    {
      return this.items.Count;
    }

    public EG_NavigationItem GetCurrentSelectedItem()
    {
      // Returns null only for -1; any other value indexes the list directly.
      return this.indexSelected == -1 ? null : this.items[this.indexSelected];
    }

    public EG_NavigationItem GetItem(int index)
    {
      return index > -1 && index < this.items.Count ? this.items[index] : null;
    }

    public EG_NavigationItem GetItem(string name)
    {
      EG_NavigationItem egNavigationItem = null;
      for (int index = 0; index < this.items.Count; ++index)
      {
        egNavigationItem = this.items[index];
        // Matches the GameObject name exactly and case-sensitively, unlike EnableControl(string),
        // which ignores case under the current culture.
        if (egNavigationItem.name.Equals(name))
          break;
      }
      return egNavigationItem;
    }

    public string GetItemSelectedName()
    {
      return this.indexSelected <= -1 || this.indexSelected >= this.items.Count ? string.Empty : this.items[this.indexSelected].GetName();
    }

    public string GetItemSelectedName(int index)
    {
      // No range check: an index outside 0..Count-1 makes the list throw
      // ArgumentOutOfRangeException.
      return this.items[index].GetName();
    }

    public int GetIndex()
    {
      return this.indexSelected;
    }

    public int GetIndexSubItem()
    {
      return this.indexSubItemSelected;
    }

    /// <summary>
    /// Detaches each item's widget listeners so user input stops reaching OnActionItemCallback
    /// until EnableControls or EnableControl attaches them again.
    /// </summary>
    public void DisableControls()
    {
      if (this.items == null)
        return;
      for (int index = 0; index < this.items.Count; ++index)
        this.items[index].RemoveListener();
    }

    public void EnableControls()
    {
      for (int index = 0; index < this.items.Count; ++index)
        this.items[index].SetListener();
    }

    public void EnableControl(int index)
    {
      if (index <= -1 || index >= this.items.Count)
        return;
      this.items[index].SetListener();
    }

    public void EnableControl(string name)
    {
      for (int index = 0; index < this.items.Count; ++index)
      {
        EG_NavigationItem egNavigationItem = this.items[index];
        if (egNavigationItem.name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
        {
          egNavigationItem.SetListener();
          break;
        }
      }
    }

    /// <summary>
    /// Init must run before InitItem, because items such as UINavItemTMPro fetch in Init the widget
    /// that InitItem then reads through UpdateObjectStats; the id passed is the list index.
    /// </summary>
    private void UpdateWithNewItems()
    {
      for (int index = 0; index < this.items.Count; ++index)
      {
        EG_NavigationItem egNavigationItem = this.items[index];
        egNavigationItem.Init();
        egNavigationItem.InitItem(new Action<int, int, object[]>(this.OnActionItemCallback), new Action<int>(this.OnSelectItem), index);
      }
    }

    private void UpdateWithNewItem(EG_NavigationItem newItem)
    {
      newItem.Init();
      newItem.InitItem(new Action<int, int, object[]>(this.OnActionItemCallback), new Action<int>(this.OnSelectItem), this.items.Count - 1);
    }

    /// <summary>
    /// Clearing all visuals first leaves only the reporting item shown as selected; SelectItem then
    /// stores its id and ignores ids outside the list.
    /// </summary>
    private void OnActionItemCallback(int idItemClick, int idaction, object[] parameters)
    {
      this.DeselectAllItems();
      if (this.items.Count <= 0)
        return;
      this.SelectItem(idItemClick);
      if (this.onActionDoneByItem == null)
        return;
      this.onActionDoneByItem(idaction, parameters);
    }

    private void OnSelectItem(int index)
    {
      // Ignores indexes outside the list and calls back only when a listener is set.
      if (index <= -1 || this.items.Count <= 0 || (index >= this.items.Count || this.onSelectedItem == null))
        return;
      this.onSelectedItem(index);
    }

    /// <summary>
    /// Plays the current item's selection effect again without changing any index.
    /// </summary>
    public void SimulateClickEffect()
    {
      this.MoveSelectionItem(this.items[this.indexSelected]);
    }

    /// <summary>
    /// Only the previously selected item is cleared, and previousIndexSelected is not updated, so
    /// Navigate's fallback still points at the last navigated index.
    /// </summary>
    public void SelectItem(int index)
    {
      if (index <= -1 || this.items.Count <= 0 || index >= this.items.Count)
        return;
      this.DeselectItem();
      this.indexSelected = index;
      this.MoveSelectionItem(this.items[this.indexSelected]);
    }

    /// <summary>
    /// Sets the sub-item index and both selection indexes to 0, which gives Navigate a valid
    /// fallback.
    /// </summary>
    public void SelectFirstItem()
    {
      if (this.items.Count <= 0)
        return;
      this.DeselectItem();
      this.indexSelected = 0;
      this.previousIndexSelected = 0;
      this.indexSubItemSelected = 0;
      this.MoveSelectionItem(this.items[this.indexSelected]);
    }

    public void DeselectItem()
    {
      if (this.items.Count <= 0 || this.indexSelected <= -1 || this.indexSelected >= this.items.Count)
        return;
      this.UnSelectItem(this.items[this.indexSelected]);
      this.indexSelected = -1;
    }

    /// <summary>
    /// Clears every item's visual regardless of indexSelected, and also resets the sub-item index
    /// that DeselectItem keeps.
    /// </summary>
    public void DeselectAllItems()
    {
      if (this.items.Count <= 0)
        return;
      for (int index = this.items.Count - 1; index > -1; --index)
        this.UnSelectItem(this.items[index]);
      this.indexSelected = -1;
      this.indexSubItemSelected = -1;
    }

    public void Navigate(EG_Navigation.Buttons button)
    {
      // Nothing happens without a selection; call SelectItem or SelectFirstItem first.
      if (this.indexSelected == -1)
        return;
      this.UnSelectItem(this.items[this.indexSelected]);
      EG_NavigationItem anItem = this.items[this.indexSelected];
      // A selection made with SelectItem on a NotForNavigation item moves from
      // previousIndexSelected instead, e.g. with previous 2 and a non-navigable item 5 selected,
      // DOWN starts from item 2.
      if (anItem.NotForNavigation)
      {
        this.indexSelected = this.previousIndexSelected;
        anItem = this.items[this.indexSelected];
      }
      switch (button)
      {
        case EG_Navigation.Buttons.UP:
          this.UP(anItem);
          break;
        case EG_Navigation.Buttons.DOWN:
          this.DOWN(anItem);
          break;
        case EG_Navigation.Buttons.LEFT:
          this.LEFT(anItem);
          break;
        case EG_Navigation.Buttons.RIGHT:
          this.RIGHT(anItem);
          break;
      }
      // Shows the selection at the new index; for NONE this is the item that was just unselected.
      this.MoveSelectionItem(this.items[this.indexSelected]);
    }

    private void UP(EG_NavigationItem item)
    {
      // The item may change its IndexNavigation inside NavigateUp before Decrease reads it; UP and
      // LEFT step backwards, DOWN and RIGHT forwards.
      int index = item.IndexNavigation;
      item.NavigateUp();
      this.Decrease(item, index);
    }

    private void DOWN(EG_NavigationItem item)
    {
      int index = item.IndexNavigation;
      item.NavigateDown();
      this.Increase(item, index);
    }

    private void LEFT(EG_NavigationItem item)
    {
      int index = item.IndexNavigation;
      item.NavigateLeft();
      this.Decrease(item, index);
    }

    private void RIGHT(EG_NavigationItem item)
    {
      int index = item.IndexNavigation;
      item.NavigateRight();
      this.Increase(item, index);
    }

    private void Increase(EG_NavigationItem item, int index)
    {
      // With NoNavigationDirection false the item decides: its IndexNavigation, which InitItem
      // sets to the item's own id, becomes the selection. Otherwise the index steps forward and
      // wraps, skipping NotForNavigation items; with 4 items at index 3 it becomes 0, or 1 if item
      // 0 is not navigable. At least one item must be navigable or the loop never ends.
      if (!item.NoNavigationDirection)
      {
        this.indexSelected = item.IndexNavigation;
      }
      else
      {
        this.indexSelected = this.indexSelected >= this.items.Count - 1 ? 0 : ++this.indexSelected;
        while (this.items[this.indexSelected].NotForNavigation)
          this.indexSelected = this.indexSelected >= this.items.Count - 1 ? 0 : ++this.indexSelected;
      }
      this.previousIndexSelected = this.indexSelected;
    }

    private void Decrease(EG_NavigationItem item, int index)
    {
      // Mirror of Increase stepping backwards: with 4 items at index 0 it wraps to 3, then keeps
      // moving down past NotForNavigation items.
      if (!item.NoNavigationDirection)
      {
        this.indexSelected = item.IndexNavigation;
      }
      else
      {
        this.indexSelected = this.indexSelected <= 0 ? this.items.Count - 1 : --this.indexSelected;
        while (this.items[this.indexSelected].NotForNavigation)
          this.indexSelected = this.indexSelected <= 0 ? this.items.Count - 1 : --this.indexSelected;
      }
      this.previousIndexSelected = this.indexSelected;
    }

    private void UnSelectItem(EG_NavigationItem anItem)
    {
      anItem.UnSelectItem();
    }

    private void MoveSelectionItem(EG_NavigationItem anItem)
    {
      anItem.SelectItem();
    }
  }
}
