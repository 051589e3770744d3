/*
 * Ties several spawner triggers together so that activating any one of them deactivates the whole
 * group, including the one that fired.
 */
using welvalin;
using UnityEngine;

public class TriggerSpawnersGroup : MonoBehaviour, IRestart
{
    [SerializeField] TriggerSpawners[] triggersGroup = null;


    private void Start()
    {
        for(int i=0;i< triggersGroup.Length;i++)
        {
            // Registration happens in Start, so a trigger activated before Start reports to no
            // one.
            triggersGroup[i].SetFinishedInteractionCallback(OnFinishedObject);
        }
    }

    public virtual void IDestroy()
    {

    }

    public virtual void IOnRestart()
    {

    }

    void OnFinishedObject(uint id)
    {
        for(int i=0;i< triggersGroup.Length;i++)
        {
            triggersGroup[i].Deactivate();
        }
    }
}
