/*
 * Collects completion reports from member interactables and chooses which member finishes the
 * sequence. Init registers OnFinishedObject as each member's callback. Each report raises
 * totalExecuted. Every report except the last tells the reporting member to finish without
 * continuing. The report that brings the count to the member total gets
 * OnObjectFinishedFromGroupInteraction(true) after finalObjectDelay.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableGroup : Interactable
{
    [SerializeField]
    float finalObjectDelay = 1.1f;

    [SerializeField]
    Interactable[] interactables = null;

    int totalExecuted = 0;

    public override void Init ()
    {
        base.Init();

        for (int i = 0; i < interactables.Length; i++)
        {
            interactables[i].SetFinishedInteractionCallback(OnFinishedObject);
        }
    }

    public override void IDestroy ()
    {
        interactables = null;
        
        base.IDestroy();
    }

    public override void IOnRestart ()
    {
        // Resets the tally so that a replay counts from zero.
        totalExecuted = 0;
        base.IOnRestart();
    }

    public override bool ValidateObject(Pickable item)
    {
        return true;
    }

    void OnFinishedObject (uint id)
    {
        // The loop does not stop at a match, so every member sharing the reported id is counted.
        for (int i = 0; i < interactables.Length; i++)
        {
            if (interactables[i].GetObjectId == id)
            {
                totalExecuted++;
                if (totalExecuted >= interactables.Length)
                {
                    // A copy of i is taken so that the lambda keeps this index and does not see
                    // the shared loop variable.
                    int internalId = i;
                    EG_Core.GetInstance().StartTimer(finalObjectDelay, this, (cacheAction) =>
                    {
                        (cacheAction.Context as InteractableGroup).UseLastObject(internalId);
                    });
                }
                else
                {
                    interactables[i].OnObjectFinishedFromGroupInteraction (false);
                }
            }
        }
    }

    void UseLastObject (int id)
    {
        interactables[id].OnObjectFinishedFromGroupInteraction(true);
    }
}
