/*
 * Runs a damageable object that takes hits from messages, shows its health on a HUD, and runs a
 * death routine when destroyed. Init gives it a new id, fills a hit component and a death
 * component with Inspector data, sets up the HUD on the active camera, and subscribes to hit
 * messages. Hits go through the hit component first. Only the hit that takes it from alive to dead
 * triggers the death component, which is given the sender as killer. IOnRestart resets both
 * components.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.core;
using System.Runtime.ConstrainedExecution;

public class DestructableObject : MonoBehaviour, IHitableCharacter, IRestart, IInit, ITarget
{
    [SerializeField] 
    private int                                             health              = 100;
    [SerializeField] 
    private float                                           explosionRadius     = 3.0f;
    [SerializeField] 
    private int                                             damage              = 10;
    [SerializeField] 
    private CharacterVisualsGameobject                      characterVisualsAttachedGO;
    [SerializeField] 
    private GameEnums.MessageTypes                          explosionEffectId;

    private GetHitObjectsComponent                          getHitComponent     = new GetHitObjectsComponent();
    private DeathDestructableObjectComponent                deathComponent      = new DeathDestructableObjectComponent();
   

    private Camera                                          camera3D;

    private uint                                            id;

    public uint              IGetId             { get { return id; } }

    public void Init()
    {
        // Prefers the controller on the current scene when it is a GameplayScene, and otherwise
        // searches the loaded scene for one.
        GameplayController gameplayController = null;
        GameplayScene currentScene;

        if ((currentScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene) != null)
        {
            gameplayController = currentScene.GameplayController;
        }
        else
        {
            gameplayController = FindObjectOfType<GameplayController>();
        }

        // The id must be set before the components get it and before hits arrive, since messages
        // are matched against it.
        id = IdGenerator.GetNewUId();

        // The death component gets the transform, death type, id, radius, damage and effect id as
        // a single object array, in this order.
        deathComponent.ISetData(new object[] {this.transform, characterVisualsAttachedGO.GetDeathTypeId, id, explosionRadius, 
                                                                                       damage, explosionEffectId});

        getHitComponent.InitComponent(this.transform, null);
        getHitComponent.ISetData(new object[] {characterVisualsAttachedGO.GetEffectTypeId, characterVisualsAttachedGO.GetEffectGroupTypeId,
                                                                                              id, health, characterVisualsAttachedGO});

        camera3D = gameplayController.GetActiveCamera;

        characterVisualsAttachedGO.InitHudViewUI(camera3D);
        // The HUD starts hidden and is shown by the first hit received.
        characterVisualsAttachedGO.HideHudViewUI();

        // Hits are received only after Init. OnDestroy removes the same observer.
        EG_MessagesController<EG_MessageHitCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceivedDestructableObj);
    }

    private void OnDestroy()
    {
        EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceivedDestructableObj);

        getHitComponent.IDestroy();
        deathComponent.IDestroy();
    }

    public void IOnRestart()
    {
        getHitComponent.IReset();
        deathComponent.IReset();
    }

    public void IDestroy()
    {
        // Runs the same cleanup as Unity's destroy callback: it unsubscribes and destroys the
        // components.
        OnDestroy();
    }

    private void OnHitReceivedDestructableObj(EG_MessageHitCharacters message)
    {
        //Check if sender and receivers are correct
        if(IGetId == message.SenderId) { return; }
        // Every instance receives every hit message, so each one keeps only messages addressed to
        // its own id.
        if(IGetId != message.ReceiverId) { return; }

        if(!getHitComponent.IGetIsDead) 
        {
            getHitComponent.RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);
        
            characterVisualsAttachedGO.SetHealthValue(getHitComponent.GetHealth, getHitComponent.GetInitialHealth);
            characterVisualsAttachedGO.SetHit(getHitComponent.HitValue);

            characterVisualsAttachedGO.ShowHudViewUI();
            
            // Checked again after RefreshData, so only the hit that drops health to dead calls
            // SetIsDead. Later hits fail the alive check above.
            if(getHitComponent.IGetIsDead)
            {
                SetIsDead(message.SenderId);
            }
        }
    }

    private void SetIsDead(uint killerId)
    {
        deathComponent.SetKillerData(killerId);
        deathComponent.IExecute();
    }

     public Transform                                        IGetTransform                   
    { 
        get { return this.transform; } 
    }
    
    public Vector3                                          IGetCenterTransformPosition    
    { 
        // A point one unit above the pivot; for example, a position of (2, 0, 5) gives (2, 1, 5).
        get { return this.transform.position + new Vector3(0.0f,1.0f,0.0f); } 
    }

    public bool                                             IsAlive                         
    { 
        get 
        { 
            return !getHitComponent.IGetIsDead; 
        }
    }
    
    public GameEnums.GroupTypes                             IGetGroupType                   { get { return GameEnums.GroupTypes.MixedPlEne; } }

    //Gizmos calls
    private void OnDrawGizmos() 
    {
        Gizmos.color = new Color(255.0f, 255.0f, 60.0f, 120.0f);
        Gizmos.DrawWireSphere(transform.position, explosionRadius);    
    }
    
}
