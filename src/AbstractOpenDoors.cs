/*
 * Runs a trigger-driven door that opens while something is inside its trigger and can be locked by
 * a key id. A key id of 0 means unlocked; any other value makes both trigger handlers return
 * early, and OpenDoor clears the lock only when given the matching id. A fixed pool of slots
 * records which colliders are inside, alongside a separate occupant count. The first occupant
 * opens the door, and the door closes when the count drops back to zero. Subclasses supply the
 * movement through AnimateOpen and AnimateClose.
 */
using System.Collections.Generic;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

public abstract class  AbstractOpenDoors : MonoBehaviour, IRestart
{
    [Header("Base")]
    [SerializeField] 
    private LayerMask                       layerPlayers;
    [SerializeField] 
    protected uint                          roomId;
    [SerializeField] 
    protected uint                          keyId;
    [SerializeField]
    protected BoxCollider                   doorTriggerCollider;
    
    [Header("Enabled indicators")]
    [SerializeField]
    protected ObjectVisualsBase             visuals;


    /// <summary>
    /// Holds the key set in the Inspector, so that restarts and ForceOpenDoor can return to it
    /// after OpenDoor or CloseDoor change keyId.
    /// </summary>
    private uint                                                initialKeyId;
    /// <summary>
    /// Occupant count, which can differ from the number of filled slots: it rises on every enter
    /// even when no slot was free.
    /// </summary>
    private int                                                 insideObjectsNumber;
    /// <summary>
    /// Set only by a successful OpenDoor and cleared by IOnRestart; ForceOpenDoor uses it to choose
    /// between unlocked and the initial key.
    /// </summary>
    private bool                                                wasOpen;
    /// <summary>
    /// One message instance is reused for every post; it is refilled with roomId each time.
    /// </summary>
    private EG_MessageDoorContent                               messageDoor = new EG_MessageDoorContent();
    private List<ObjectsInDoor>                                 objectsInDoor = new List<ObjectsInDoor>(20);

    /// <summary>
    /// One reusable slot that records a collider currently inside the trigger; isEmpty marks the
    /// slot as free.
    /// </summary>
    private class ObjectsInDoor
    {
        public Collider     thisCollider;
        public bool         isEmpty = true;
    }

    public                      uint        GetKeyId                { get { return keyId; }  }

    public void SetKeyId(uint id)
    {
        keyId = id;
    }

    public void SetRoomId(uint id)
    {
        roomId = id;
    }

    public BoxCollider          GetDoorCollider            { get { return doorTriggerCollider; } }

    public virtual void Init()
    {
      
    }

    protected virtual void Awake()
    {
        initialKeyId = keyId;
        
        wasOpen = false;

        // Preallocates 25 slots, so at most 25 colliders can be tracked at once; when all are
        // taken, further enters are still counted but not recorded.
        for(int i = 0; i < 25; i++)
        {
            ObjectsInDoor objectDoor = new ObjectsInDoor();       
            objectDoor.isEmpty = true;
            objectsInDoor.Add(objectDoor);
        }

        // Locked doors start with the Show indicator state and unlocked doors with Finish;
        // IOnRestart repeats this choice.
        if(initialKeyId != 0)
        {
            visuals.Show(null);
        }
        else
        {
            visuals.Finish(null);
        }   
    }

    /// <summary>
    /// Returns to the Inspector state: restores the initial key, forgets any key opening, sets the
    /// count to zero and frees every slot.
    /// </summary>
    public virtual void IOnRestart()
    {
        wasOpen = false;
        keyId = initialKeyId;

        insideObjectsNumber = 0;

        for(int i = 0; i < objectsInDoor.Count; i++)
        {
            objectsInDoor[i].isEmpty = true;
            objectsInDoor[i].thisCollider = null;
        }

        if(initialKeyId != 0)
        {
            visuals.Show(null);
        }
        else
        {
            visuals.Finish(null);
        }   
    }

    public virtual void IDestroy()
    {
        objectsInDoor.Clear();

        this.messageDoor = null;
        
    }

    /// <summary>
    /// Each frame, frees any slot whose collider was destroyed or disabled while inside and counts
    /// it as an exit, so the door can still close when no exit event arrives for it.
    /// </summary>
    private void Update() 
    {
        for(int i = 0; i < objectsInDoor.Count; i++)
        {
            ObjectsInDoor objectsInDoorAux = objectsInDoor[i];

            if(!objectsInDoorAux.isEmpty)
            {
                if(objectsInDoorAux.thisCollider == null || !objectsInDoorAux.thisCollider.enabled)
                {
                    objectsInDoorAux.isEmpty = true;
                    RemoveObjectFromDoor();
                }
            }
        }    
    }

    /// <summary>
    /// Sets keyId to a nonzero value, so the trigger handlers stop reacting and OpenDoor succeeds
    /// only when passed that exact value.
    /// </summary>
    public void CloseDoor()
    {
        keyId = 999999;
        AnimateClose();
        insideObjectsNumber = 0;
        visuals.Restart();
    }

    /// <summary>
    /// Restores the lock state without moving the door: unlocked if a key ever opened it, otherwise
    /// the initial key, with the indicator updated to match.
    /// </summary>
    public void ForceOpenDoor()
    {
        if(wasOpen)
        {
            keyId = 0; 
        }
        else
        {
            keyId = initialKeyId; 
        }

        insideObjectsNumber = 0;

        if(keyId == 0)
        {
            visuals.Finish(null);
        }
        else
        {
            visuals.Show(null);
        }

       
    }

    public void OpenDoor(uint keyid)
    {
        // Opens only when the passed id matches the current key. Once keyId is 0, a further
        // OpenDoor(0) also matches and calls Use again.
        if(keyid != keyId) { return; }
        
        wasOpen = true;
        keyId = 0;

        visuals.Use(null);
    }

    private void OnTriggerEnter(Collider other) 
    {
        // Occupants are tracked only while the door is unlocked.
        if(keyId != 0){ return; }

        for(int i = 0; i < objectsInDoor.Count; i++)
        {
            ObjectsInDoor objectsInDoorAux = objectsInDoor[i];

            if(objectsInDoorAux.isEmpty)
            {
                objectsInDoorAux.isEmpty = false;
                objectsInDoorAux.thisCollider = other;
                break;
            }
        }

        insideObjectsNumber++;
        
        // Only the move from zero to one occupant opens the door. For example, two entries give a
        // count of 2 and open once; the first exit leaves 1, and the second exit reaches 0 and
        // calls AnimateClose.
        if(insideObjectsNumber != 1) { return; }

        // Only a player-layer first occupant posts the room message; any other first occupant
        // opens the door silently.
        if(other.gameObject.layer == EG_Singleton<InspectorStorage>.GetInstance().GetLayerNumber(Constants.NakedStrings.PlayerLayer))
        {
            SendDoorMessage();    
        }
        
        AnimateOpen();
    }

    private void OnTriggerExit(Collider other) 
    {
        if(keyId != 0){ return; }
        
        // Frees every slot that holds this collider. The count is decremented once even when no
        // slot matched.
        for(int i = 0; i < objectsInDoor.Count; i++)
        {
            ObjectsInDoor objectsInDoorAux = objectsInDoor[i];

            if(!objectsInDoorAux.isEmpty)
            {
                if(objectsInDoorAux.thisCollider == other)
                {      
                    objectsInDoorAux.isEmpty = true;
                }
            }
        }

        RemoveObjectFromDoor();
    }

    private void RemoveObjectFromDoor()
    {   
        insideObjectsNumber--;

        // Clamping at zero stops extra exits, such as an exit after CloseDoor reset the count,
        // from making later enters miss the open threshold.
        if(insideObjectsNumber < 0)
        {
            insideObjectsNumber = 0;
        }
        
        if(insideObjectsNumber == 0)
        {
            AnimateClose();
        }
    }

    protected abstract void AnimateOpen();
    protected abstract void AnimateClose();

    private void SendDoorMessage()
    {
        // Posts roomId as the message payload under the OpenDoorContents type, for any observer
        // registered on it.
        messageDoor.SetData(0, roomId);
        
        EG_MessagesController<EG_MessageDoorContent>.Post((int)GameEnums.MessageTypes.OpenDoorContents, messageDoor);
    }
}
