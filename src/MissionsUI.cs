/*
 * Shows primary and secondary mission rows in a panel that opens and closes through an
 * IOpenCloseEffects component on the same object. Start creates a fixed pool of hidden rows.
 * AddMission and AddSecondaryMission each activate the first free row, Init it and record its
 * MissionItemUI, then use EG_Core timers to reposition the tables. MissionCompleted and
 * MissionUpdate find rows by id. A completion plays the sound, opens the panel, restarts the
 * shared auto-close timer in timerId and finishes the row in the open-effect callback. IOnRestart
 * hides rows so they can be reused, and IDestroy destroys them.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using System.Collections.Generic;
using UnityEngine;

public class MissionsUI : MonoBehaviour, IRestart
{
    #region INSPECTOR

    /// <summary>
    /// Passed to StartTimerId for the timer whose callback calls Hide. It is used both by
    /// Show(true) and after a mission completes.
    /// </summary>
    [SerializeField]
    private float autoCloseTime = 3.0f;
    [SerializeField]
    private GameObject missionItemPrefab = null;
    [SerializeField]
    private Transform missionsPivot = null;
    [SerializeField]
    private Transform missionsSecondaryPivot = null;
    [SerializeField]
    private UITable layoutMissions = null;
    [SerializeField]
    private UITable layoutSecondaryMissions = null;

    [HeaderAttribute("Sound")]
    [SerializeField]
    private AudioFile missionCompletedSound = null;

    #endregion

    #region FIELDS

    private IOpenCloseEffects openCloseEffect = null;
    /// <summary>
    /// Pool of row objects created in Start. A row counts as free when it is inactive in the
    /// hierarchy.
    /// </summary>
    private List<GameObject> missionItemsGO = new List<GameObject>();
    private List<GameObject> missionSecondaryItemsGO = new List<GameObject>();
    /// <summary>
    /// Only the rows currently in use, in the order they were activated. idCompleted is an index
    /// into this list or its secondary twin, so the list must not be reordered between ShowFinished
    /// and FinishOnOpenCompletedMission.
    /// </summary>
    private List<MissionItemUI> missionItems = new List<MissionItemUI>();
    private List<MissionItemUI> secondaryMissionItems = new List<MissionItemUI>();
    /// <summary>
    /// Together with idCompleted, this flag records which row FinishOnOpenCompletedMission must
    /// finish.
    /// </summary>
    private bool isSecondaryMission = false;
    /// <summary>
    /// Starts true. Hide returns early while it is false, so the close effect only runs from the
    /// open state.
    /// </summary>
    private bool isOpen = true;
    /// <summary>
    /// Id of the one auto-close timer being tracked. Each new timer is started only after the
    /// previous one is stopped, so at most one tracked Hide is pending.
    /// </summary>
    private uint timerId = 0;
    private int idCompleted = 0;

    #endregion

    #region PROPERTIES
    public bool GetIsOpen
    {
        get
        {
            return isOpen;
        }
    }
    #endregion

    #region AWAKE

    /// <summary>
    /// The cached effect is used without a null check in Show, Hide and ShowFinished, so those
    /// calls need the component to be present.
    /// </summary>
    private void Awake()
    {
        openCloseEffect = gameObject.GetComponent<IOpenCloseEffects>();
    }

    private void Start()
    {
        // The pool holds ten primary rows here and five secondary rows below. When every row is
        // active, AddMission finds nothing to fill but still schedules the table reposition.
        for (int i = 0; i < 10; i++)
        {
            GameObject missionTaskItemGO = NGUITools.AddChild(missionsPivot.gameObject, missionItemPrefab);
            missionItemsGO.Add(missionTaskItemGO);

            missionTaskItemGO.SetActive(false);
        }

        for (int i = 0; i < 5; i++)
        {
            // Secondary rows are parented to the secondary table's object, so that UITable lays
            // them out.
            GameObject missionTaskItemGO = NGUITools.AddChild(layoutSecondaryMissions.gameObject, missionItemPrefab);
            missionSecondaryItemsGO.Add(missionTaskItemGO);

            missionTaskItemGO.SetActive(false);
        }

        // Invoke looks up EnableSound by its string name after 3 seconds, so renaming the method
        // breaks this call without a compile error.
        Invoke("EnableSound", 3f);
        
    }

    /// <summary>
    /// Resets the effect and then runs IDestroy, which resets it a second time when the effect
    /// exists.
    /// </summary>
    private void OnDestroy()
    {
        if (openCloseEffect != null)
        {
            openCloseEffect.DoReset();
        }

        IDestroy();
    }

    private void EnableSound()
    {
        EG_Core.GetInstance().SetId(missionCompletedSound);
    }

    #endregion

    #region INTERFACE

    /// <summary>
    /// Restarts each row, then deactivates every pooled object so later Add calls can reuse them.
    /// The in-use lists are cleared but the pool lists are kept. isOpen is set directly because the
    /// close effect gets no callback here. The timer is stopped only when an EG_Core instance
    /// exists.
    /// </summary>
    public void IOnRestart()
    {
        for (int i = missionItems.Count - 1; i > -1; i--)
        {
            missionItems[i].IOnRestart();            
        }

        for (int i = secondaryMissionItems.Count - 1; i > -1; i--)
        {
            secondaryMissionItems[i].IOnRestart();
        }

        for (int i = missionItemsGO.Count -1; i > -1; i--)
        {
            missionItemsGO[i].SetActive(false);
        }

        for (int i = missionSecondaryItemsGO.Count - 1; i > -1; i--)
        {
            missionSecondaryItemsGO[i].SetActive(false);
        }

        missionItems.Clear();
        secondaryMissionItems.Clear();

        if (openCloseEffect != null)
        {
            openCloseEffect.DoCloseEffect();
        }

        isOpen = false;

        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerId);
        }
    }

    /// <summary>
    /// Destroys all pooled objects and empties all four lists. After this, AddMission and
    /// AddSecondaryMission find no row to activate.
    /// </summary>
    public void IDestroy()
    {
        for (int i = missionItems.Count - 1; i > -1; i--)
        {
            missionItems[i].IDestroy();
        }

        for (int i = secondaryMissionItems.Count - 1; i > -1; i--)
        {
            secondaryMissionItems[i].IDestroy();
        }

        for (int i = missionItemsGO.Count - 1; i > -1; i--)
        {
            Destroy(missionItemsGO[i]);
        }

        for (int i = missionSecondaryItemsGO.Count - 1; i > -1; i--)
        {
            Destroy(missionSecondaryItemsGO[i]);
        }

        missionItemsGO.Clear();
        missionSecondaryItemsGO.Clear();
        missionItems.Clear();
        secondaryMissionItems.Clear();

        missionItemPrefab = null;
        missionsPivot = null;
        layoutMissions = null;

        if (openCloseEffect != null)
        {
            openCloseEffect.DoReset();
        }

        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerId);
        }
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Places the secondary pivot 90 units below the last primary row's local y, or below the
    /// secondary table's own y when there are no primary rows. For example, a last row at y -180
    /// puts the pivot at -270. The secondary table is then asked to reposition.
    /// </summary>
    private void SetPivotSecondary()
    {
        if (missionItems.Count == 0)
        {
            missionsSecondaryPivot.transform.localPosition = new Vector3(0f, layoutSecondaryMissions.gameObject.transform.localPosition.y - 90f, 0f);
        } else
        {
            missionsSecondaryPivot.transform.localPosition = new Vector3(0f, missionItems[missionItems.Count - 1].transform.localPosition.y - 90f, 0f);
        }

        layoutSecondaryMissions.repositionNow = true;
    }
    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Uses the first inactive pooled row. Its scale is reset to one before Init, and break limits
    /// each call to a single row.
    /// </summary>
    public void AddMission(string missiontext, uint missionId, uint maxAmount)
    {
        for (int i = 0; i < missionItemsGO.Count; i++)
        {
            if (!missionItemsGO[i].activeInHierarchy)
            {
                missionItemsGO[i].SetActive(true);
                missionItemsGO[i].transform.localScale = Vector3.one;

                MissionItemUI missionItemUI = missionItemsGO[i].GetComponent<MissionItemUI>();
                missionItemUI.Init(missiontext, missionId, maxAmount);

                missionItems.Add(missionItemUI);

                break;
            }
        }

        // Each timer gets this instance as its context, and the callback casts Context back to
        // MissionsUI to reach the private methods. The pivot update uses the larger value, 0.12
        // against 0.08.
        EG_Core.GetInstance().StartTimer(0.08f, this, (EG_Timer cacheAction) =>
        {
            (cacheAction.Context as MissionsUI).UpdateMissionsTable();
        });

        EG_Core.GetInstance().StartTimer(0.12f, this, (EG_Timer cacheAction) =>
        {
            (cacheAction.Context as MissionsUI).SetPivotSecondary();
        });
    }

    public void AddSecondaryMission(string missiontext, uint missionId, uint maxAmount)
    {
        // The secondary pivot is positioned from the current primary rows before the new secondary
        // row is activated.
        SetPivotSecondary();

        for (int i = 0; i < missionSecondaryItemsGO.Count; i++)
        {
            if (!missionSecondaryItemsGO[i].activeInHierarchy)
            {
                missionSecondaryItemsGO[i].SetActive(true);
                missionSecondaryItemsGO[i].transform.localScale = Vector3.one;
                
                MissionItemUI missionItemUI = missionSecondaryItemsGO[i].GetComponent<MissionItemUI>();
                missionItemUI.Init(missiontext, missionId, maxAmount);

                secondaryMissionItems.Add(missionItemUI);

                break;
            }
        }

        EG_Core.GetInstance().StartTimer(0.08f, this, (EG_Timer cacheAction) =>
        {
            (cacheAction.Context as MissionsUI).UpdateSecondaryMissionsTable();
        });
    }

    /// <summary>
    /// Searches the primary rows from the end and calls ShowFinished on a match. The break only
    /// leaves the first loop, so the secondary rows are still searched, and a match there
    /// overwrites the flag and index and calls ShowFinished again.
    /// </summary>
    public void MissionCompleted(uint id)
    {        
        for (int i = missionItems.Count - 1; i > -1; i--)
        {
            if (missionItems[i].GetId == id)
            {
                isSecondaryMission = false;
                idCompleted = i;

                ShowFinished();

                break;
            }
        }

        for (int i = secondaryMissionItems.Count - 1; i > -1; i--)
        {
            if (secondaryMissionItems[i].GetId == id)
            {
                isSecondaryMission = true;
                idCompleted = i;

                ShowFinished();
                return;
            }
        }
    }

    /// <summary>
    /// Plays the completion sound on every call, then passes the new value to the matching row in
    /// each list.
    /// </summary>
    public void MissionUpdate(uint id, uint value)
    {
        EG_Core.GetInstance().PlaySound(missionCompletedSound, missionCompletedSound.GetVolume());

        for (int i = missionItems.Count - 1; i > -1; i--)
        {
            if (missionItems[i].GetId == id)
            {
                missionItems[i].UpdateAmount(value);

                break;
            }
        }

        for (int i = secondaryMissionItems.Count - 1; i > -1; i--)
        {
            if (secondaryMissionItems[i].GetId == id)
            {
                secondaryMissionItems[i].UpdateAmount(value);
                return;
            }
        }
    }

    /// <summary>
    /// With auto-close, any pending tracked timer is replaced with a new one that calls Hide.
    /// OnIsOpen is handed to the open effect and sets isOpen.
    /// </summary>
    public void Show(bool withAutoClose = false)
    {
        if (withAutoClose)
        {
            EG_Core.GetInstance().StopTimerWithID(timerId);
            timerId = EG_Core.GetInstance().StartTimerId(autoCloseTime, this, (EG_Timer cacheAction) =>
            {
                (cacheAction.Context as MissionsUI).Hide();
            });
        }

        openCloseEffect.DoOpenEffect(OnIsOpen);
    }

    /// <summary>
    /// The close effect receives OnIsClosed, which is what sets isOpen to false.
    /// </summary>
    public void Hide()
    {
        if (!isOpen)
        {
            return;
        }

        openCloseEffect.DoCloseEffect(OnIsClosed);
    }

    #endregion

    #region PRIVATE METHODS

    private void UpdateMissionsTable()
    {
        layoutMissions.repositionNow = true;
    }

    private void UpdateSecondaryMissionsTable()
    {
        layoutSecondaryMissions.repositionNow = true;
    }

    /// <summary>
    /// Stops the previous auto-close timer, plays the sound and starts a new timer. isOpen is set
    /// before the open effect runs, so a Hide from that timer is not skipped.
    /// </summary>
    private void ShowFinished()
    {
        EG_Core.GetInstance().StopTimerWithID(timerId);

        EG_Core.GetInstance().PlaySound(missionCompletedSound, missionCompletedSound.GetVolume());

        timerId = EG_Core.GetInstance().StartTimerId(autoCloseTime, this, (EG_Timer cacheAction) =>
        {
            (cacheAction.Context as MissionsUI).Hide();
        });

        isOpen = true;

        openCloseEffect.DoOpenEffect(FinishOnOpenCompletedMission);
    }

    /// <summary>
    /// Handed to DoOpenEffect in ShowFinished. It reads isSecondaryMission and idCompleted when it
    /// runs, so a later completion changes which row gets Finish.
    /// </summary>
    private void FinishOnOpenCompletedMission()
    {
        isOpen = true;

        if (isSecondaryMission)
        {
            secondaryMissionItems[idCompleted].Finish();
        } else
        {
            missionItems[idCompleted].Finish();
        }
    }

    private void OnIsOpen()
    {
        isOpen = true;
    }

    private void OnIsClosed()
    {
        isOpen = false;
    }

    #endregion
}
