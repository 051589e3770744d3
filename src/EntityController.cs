/*
 * Runs one pooled character in a Unity scene. Init must run first: it builds the component list
 * from the names in the entity data through a factory, keeps the first health, combat and death
 * components it finds plus the animation component, and fills in the transform, data copy and
 * visuals that later calls use. Each frame, IOnUpdate runs the behaviour, then every component,
 * then passes the first movement component's state to the animator. The pool lifecycle is IStart,
 * IOnRestart or SetDead, IOnRemoveFromScene, and IDestroy. The boost-message subscription is added
 * in IStart and removed in the other calls.
 */
using System;
using System.Collections.Generic;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using welvalin.welvalin.factory;
using UnityEngine;

[Serializable]
public class EntityController : MonoBehaviour, IEntity, ITarget, IHitableCharacter
{
  [SerializeField]
  private GameObject characterAttachedGO;

  /// <summary>
  /// Set in Init from the source data's unique id; the uint is cast to int, so an id above
  /// int.MaxValue becomes negative.
  /// </summary>
  [SerializeField]
  private int IDCharacter;

  /// <summary>
  /// Built in Init with new EntityData(data) from the argument; components, attribute modifiers and
  /// Destroy all act on this instance, not on the caller's.
  /// </summary>
  private EntityData data;
  private CharacterVisualsGameobject characterVisualsAttachedGO;   
  private Camera activeCamera;
    
  private Transform tr;

  /// <summary>
  /// Set true in Init and by IOnRemoveFromScene and IDestroy; cleared by IStart and IOnRestart.
  /// </summary>
  private bool isDisabled;
  /// <summary>
  /// Per-entity pause from SetIsPaused; gamePaused below holds the global pause from IOnGamePaused,
  /// and either one stops IOnUpdate.
  /// </summary>
  private bool isPaused;
  private bool gamePaused;
    
  private EntityBehaviour behaviour;

  /// <summary>
  /// List order sets update order; the list itself is handed to every component in InitComponent,
  /// so components can see each other.
  /// </summary>
  private readonly List<BaseComponent> components = new List<BaseComponent>();

  private CharacterAnimationsBase characterBaseAnimations;
  private HealthComponent healthComponent;
  private CombatComponent combatComponent;
  private DeathComponent deathComponent;

  /// <summary>
  /// Filled in Init from the IEntityActions components on characterAttachedGO; SetActions replaces
  /// the whole list.
  /// </summary>
  private List<IEntityActions> actions = new List<IEntityActions>();

  /// <summary>
  /// Lowered by SetDead and set back to 1 by IOnRestart; IsAlive is true while this stays above
  /// zero.
  /// </summary>
  private int lives = 1;

  /// <summary>
  /// The hit animation found in Init; OnAnimationHitEnded compares its hash to unblock animation.
  /// </summary>
  private AnimationsParseJsonData animationHitData;

  private int level;

  public EntityBehaviour GetBehaviour
  {
    get { return behaviour; }
  }

  public GameObject GetCharacterAttached
  {
    get { return characterAttachedGO; }
  }

  public CharacterVisualsGameobject GetCharacterVisuals
  {
    get { return characterVisualsAttachedGO; }
  }

  public CharacterAnimationsBase GetCharacterAnimations
  {
    get { return characterBaseAnimations; }
  }

  //Get Components Attached
  public List<BaseComponent> GetIComponents
  {
    get { return components; }
  }

  public EntityData GetData
  {
    get { return data; }
  }

  public Camera GetActiveCamera
  {
    get { return activeCamera; }
  }

  public bool GetIsPaused
  {
    get { return isPaused; }
  }

  public int GetLevel
  {
    get { return level; }
  }

  /// <summary>
  /// Multiplies the per-frame step given to components; 1 is normal speed, and IOnRestart sets it
  /// back to 1.
  /// </summary>
  private float boostMovementValue = 1f;

  public void SetBoostMovement(float value)
  {
    boostMovementValue = value;
  }

  //GamePause
  public void SetIsPaused(bool value)
  {
    // Pausing stops the movement animations, but unpausing starts nothing here;
    // UpdateBaseAnimation drives them again on the next unpaused frame.
    isPaused = value;
    if (isPaused) StopAnimations();
  }

  public void SetCamera(Camera cam)
  {
    activeCamera = cam;
  }

  //Add a new component
  public void AddNewComponent(string componentName)
  {
    // The factory returns null for an unknown name, and then nothing is added. The new component
    // gets the short InitComponent call with no weapons or pool, starts at once, and does not
    // replace the cached health, combat or death references.
    BaseComponent component = EG_Singleton<FactoryComponents>.GetInstance().GetCustomComponent(componentName);
    if (component != null)
    {
      components.Add(component);
      component.InitComponent(IGetTransform, data, components);
      component.IStart();
    }
  }

  //Add a new component at the beginnnig
  public void AddNewComponentFirst(string componentName)
  {
    BaseComponent component = EG_Singleton<FactoryComponents>.GetInstance().GetCustomComponent(componentName);
    if (component != null)
    {
      // Inserted at index 0, so it updates before every other component.
      components.Insert(0, component);
      component.InitComponent(IGetTransform, data, components);
      component.IStart();
    }
  }

  //Remove a component
  public void RemoveComponent(string componentName)
  {
    for (int i = 0; i < components.Count; i++)
    {
      BaseComponent component = components[i];
      // Matches the exact runtime type name without namespace; only the first match is stopped,
      // destroyed and removed.
      if (component.GetType().Name.Equals(componentName))
      {
        component.IStop();
        component.IDestroy();
        components.RemoveAt(i);
        return;
      }
    }
  }


  /// <summary>
  /// Entity is alive
  /// </summary>
  public bool IsAlive
  {
    // Depends on lives, not health: an entity whose health reached zero still counts as alive
    // until SetDead uses its last life.
    get { return !IGetIsDeadNoMoreLives; }
  }

  public Transform IGetTransform
  {
    get { return tr; }
  }

  public Vector3 IGetCenterTransformPosition
  {
    // Needs Init to have set the visuals reference.
    get { return characterVisualsAttachedGO.GetCenterTransformPosition; }
  }

  public GameEnums.GroupTypes IGetGroupType
  {
    get { return data.GetGroupType; }
  }

  public void Init(int level, PoolGameController pool, Camera camera, EntityData data, List<ControllersAnimationParseJsonData> controllerAnimations, List<BaseWeapon> weapons, List<BaseWeapon> secondaryWeapons)
  {
    tr = transform;
    isDisabled = true;
    this.level = level;

    this.data = new EntityData(data);
    // The id is taken from the argument, before the copy is used anywhere.
    IDCharacter = (int)data.GetUniqueId;

    activeCamera = camera;

    //Character visuals
    characterVisualsAttachedGO = characterAttachedGO.GetComponent<CharacterVisualsGameobject>();

    //Add components
    for (int i = 0; i < data.GetComponentNames.Count; i++)
    {
      // Names the factory can't build are skipped, so the list can be shorter than
      // GetComponentNames.
      BaseComponent component = EG_Singleton<FactoryComponents>.GetInstance().GetCustomComponent(data.GetComponentNames[i]);
      if (component != null)
      {
        components.Add(component);
      }
    }


    //Copy the weapons
    List<BaseWeapon> weaponsList = new List<BaseWeapon>(weapons);
    //Copy the secondary weapons
    List<BaseWeapon> secondaryWeaponsList = new List<BaseWeapon>(secondaryWeapons);

    //Create components
    for (int i = 0; i < components.Count; i++)
    {
      // Each component gets its own new copies of both weapon lists, so adding or removing entries
      // in one component's list leaves the others' lists unchanged; the weapon objects themselves
      // are shared.
      components[i].InitComponent(tr, this.data, components, new List<BaseWeapon>(weaponsList), new List<BaseWeapon>(secondaryWeaponsList), pool);

      // The else-if chain keeps only the first health, combat and death component found. A later
      // CharacterAnimationsBase replaces an earlier one, but animationHitData keeps the first
      // value found.
      if (components[i] is HealthComponent && healthComponent == null)
        healthComponent = components[i] as HealthComponent;
      else if (components[i] is CombatComponent && combatComponent == null)
        combatComponent = components[i] as CombatComponent;
      else if (components[i] is DeathComponent && deathComponent == null)
        deathComponent = components[i] as DeathComponent;
      else if (components[i] is CharacterAnimationsBase)
      {
        characterBaseAnimations = components[i] as CharacterAnimationsBase;
        // Uses the Animator on this controller's own GameObject.
        characterBaseAnimations.Init(IGetTransform.GetComponent<Animator>());
        characterBaseAnimations.InitAnimations(data.GetNameId, controllerAnimations);
        // The animator stays off until IStart turns it on.
        characterBaseAnimations.EnableAnimation(false);
        // Plain assignment, so this replaces any other handler on the callback.
        characterBaseAnimations.onAnimationEnded = OnAnimationHitEnded;
        if (animationHitData == null)
          animationHitData = characterBaseAnimations.GetAnimationByVariableName(Constants.NakedStrings.AnimationGothit);
      }
    }

    // The HUD is set up against the given camera and hidden until IStart or EnableControls shows
    // it.
    characterVisualsAttachedGO.InitHudViewUI(camera);
    characterVisualsAttachedGO.HideHudViewUI();

    // A behaviour exists only when the data names a current behaviour; otherwise every behaviour
    // call in this class is skipped.
    if (!string.IsNullOrEmpty(data.GetCurrentBehaviour))
    {
      behaviour = new EntityBehaviour();
      behaviour.SetController(this);
    }

    //Get actions
    List<IEntityActions> tempActions = new List<IEntityActions>();
    characterAttachedGO.GetComponents(tempActions);
    SetActions(tempActions);

  }

  //Actions
  public void SetActions(List<IEntityActions> actions)
  {
    this.actions = actions;
  }
  public void ExecuteActions(IEntityActions action, params object[] args)
  {
    for (int i = 0; i < actions.Count; i++)
    {
      // Matches by action name, not by instance, so every action that shares the name runs with
      // the same arguments.
      if (actions[i].IGetActionName.Equals(action.IGetActionName)) actions[i].IExecute(args);
    }
  }


  //IEntity
  public int IGetGamepadId
  {
    get
    {
      // Guards calls made before Init sets data.
      if (data == null) return 0;
      return data.GetGamepadId;
    }
  }

  /// <summary>
  /// Get Entity type
  /// </summary>
  public string IGetType
  {
    get
    {
      if (data == null) return string.Empty;
      return data.GetClassName;
    }
  }

  public bool IGetIsDisabled
  {
    get { return isDisabled; }
  }

  /// <summary>
  /// Gets the identifier.
  /// </summary>
  /// <value>The identifier.</value>
  public uint IGetId
  {
    get
    {
      if (data == null) return 0;
      return data.GetUniqueId;
    }
  }

  /// <summary>
  /// Sets the disabled.
  /// </summary>
  /// <param name="newState">If set to <c>true</c> new state.</param>
  public void ISetIsDisabled(bool newState)
  {
    isDisabled = newState;
  }

  /// <summary>
  /// Gets whether the entity is dead
  /// </summary>
  public bool IGetIsDead
  {
    // Reads the cached HealthComponent, so the entity's components must include one.
    get { return healthComponent.GetHealth <= 0; }
  }

  public bool IGetIsDeadNoMoreLives
  {
    get { return lives <= 0; }
  }

  public void IOnUpdate(float time = 0f)
  {
    if (isPaused || gamePaused) return;

    // The behaviour still updates after death; components and animation stop once health is zero
    // or below.
    if (behaviour != null) behaviour.Update();

    if (IGetIsDead) return;

    for (int i = 0; i < components.Count; i++)
    {
      // Time.deltaTime times 60 gives the step in 60-fps frames. At 30 fps, deltaTime is about
      // 0.0333, so the step is 2.0, and with a boost of 1.5 it is 3.0.
      components[i].IUpdate(boostMovementValue * (Time.deltaTime * 60.0f));
    }

    UpdateBaseAnimation();
  }

  public void IDestroy()
  {
    // Unsubscribes first, so no boost message arrives during teardown.
    DisableMessages();

    if (characterBaseAnimations != null)
    {
      // Dropping the callback removes the animation component's reference back to this controller.
      characterBaseAnimations.onAnimationEnded = null;
      if (characterBaseAnimations.GetAnimator != null)
      {
        characterBaseAnimations.SetMovement(0.0f);
        characterBaseAnimations.EnableAnimation(false);
      }
    }

    if (behaviour != null) behaviour.Destroy();

    //Components
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IStop();
      components[i].IDestroy();
    }

    if (data != null)
    {
      data.Destroy();
    }

    // The lists are cleared only after each component has been stopped and destroyed.
    actions.Clear();
    components.Clear();

    ISetIsDisabled(true);

    gamePaused = false;
  }

  public void IOnGamePaused(bool isgamepaused)
  {
    gamePaused = isgamepaused;
    // While the entity has its own pause set, the global state is recorded but not passed to
    // animations, components or visuals.
    if (isPaused) return;

    if (characterBaseAnimations != null) characterBaseAnimations.IGamePaused(gamePaused);

    for (int i = 0; i < components.Count; i++)
    {
      components[i].IGamePaused(gamePaused);
    }

    if (gamePaused)
    {
      StopAnimations();
    }

    characterVisualsAttachedGO.IOnGamePaused(gamePaused);
  }

  /// <summary>
  /// Init the entity in the character pool
  /// </summary>
  public void IStart(params object[] args)
  {
    // This subscription is removed by DisableMessages in IOnRestart, SetDead and IDestroy.
    EnableMessages();

    ISetIsDisabled(false);

    if (characterBaseAnimations != null)
    {
      characterBaseAnimations.EnableAnimation(true);
      characterBaseAnimations.ResetAllAnimationParameters();
      characterBaseAnimations.AnimIsBlocking = false;
    }

    if (deathComponent != null)
    {
      // The death component receives the second bool in args. For args (5, true, false), the first
      // bool (true) is startSameAnimation below and false goes to SetData. With only one bool,
      // SetData is not called.
      bool firstBoolFound = false;
      for (int i = 0; i < args.Length; i++)
      {
        if (args[i] is bool)
        {
          if (firstBoolFound)
          {
            bool aux = (bool)args[i];
            deathComponent.SetData(aux);
            break;
          }
          firstBoolFound = true;
        }
      }
    }

    if (behaviour != null)
    {
      behaviour.SetData(args);
    }

    // Takes the first bool in args, and defaults to true when args holds none.
    bool startSameAnimation = true;
    for (int i = 0; i < args.Length; i++)
    {
      if (args[i] is bool)
      {
        startSameAnimation = (bool)args[i];
        break;
      }
    }

    if (startSameAnimation)
    {
      characterVisualsAttachedGO.ShowHudViewUI();

      // After 0.18 seconds, the callback takes this controller back from the timer's Context,
      // plays the init-to-idle animation, then resets and starts each component.
      EG_Singleton<EG_Core>.GetInstance().StartTimer(0.18f, this, timer =>
      {
        EntityController context = (timer.Context as EntityController);
        context.StartComponentsWithResetAnimation();
      });
    }
    else
    {
      // The other path stops the components, hides the weapons and hides the shield.
      StopComponents();
      characterVisualsAttachedGO.HideShield();
    }

    if (behaviour != null)
    {
      behaviour.Start();
    }

    characterVisualsAttachedGO.RestoreShaders();
    // Both pause flags are cleared last, so IStart always leaves the entity unpaused.
    isPaused = false;
    gamePaused = false;
  }

  public void StartComponentsWithResetAnimation()
  {
    if (characterBaseAnimations != null)
    {
      characterBaseAnimations.PlayAnimation(Constants.NakedStrings.AnimationInitToIdle);
    }

    StartComponentsDelayed();

  }

  public void StartComponentsDelayed()
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IReset();
      components[i].IStart();
    }

    // Hiding every weapon and then showing the current one leaves only the current weapon visible.
    DisableObjects();
    EnableObjects();
  }

  /// <summary>
  /// Starts components without IReset, unlike StartComponentsDelayed, and also shows the shield.
  /// </summary>
  public void StartComponents()
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IStart();
    }

    DisableObjects();
    EnableObjects();
    characterVisualsAttachedGO.ShowShield();
  }

  public void StopComponents()
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IStop();
    }

    DisableObjects();
  }

  /// <summary>
  /// Resets the entity
  /// </summary>
  public void IOnRestart()
  {
    // Clears the boost subscription, movement boost, lives and active attribute modifiers, and
    // stops and destroys the behaviour, so IStart must run again before messages are handled.
    DisableMessages();

    ISetIsDisabled(false);
    characterVisualsAttachedGO.RestartHudViewUI();
    SetBoostMovement(1);

    //Entity data
    lives = 1;
    data.GetAttributesController.RemoveAllActiveModifiers();

    if (behaviour != null) behaviour.Stop();
    if (behaviour != null) behaviour.Destroy();
  }

  public void IOnReset()
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IStop();
      components[i].IResetForPool();
    }
  }

  public void IOnRemoveFromScene()
  {
    characterVisualsAttachedGO.IOnReset();

    // With health at zero or below, the animator is turned on just long enough to reset its
    // parameters and set the restart trigger, then turned off again.
    if (healthComponent.GetHealth <= 0)
    {
      if (characterBaseAnimations != null)
      {
        characterBaseAnimations.ResetAllAnimationParameters();
        characterBaseAnimations.EnableAnimation(true);
        characterBaseAnimations.SetTrigger(Constants.NakedStrings.AnimationRestart);
        characterBaseAnimations.EnableAnimation(false);
      }
    }

    if (characterBaseAnimations != null) characterBaseAnimations.EnableAnimation(false);

    for (int i = 0; i < components.Count; i++)
    {
      components[i].IReset();
    }

    // Unlike ISetStartingPoint and UpdateBaseAnimation, this loop acts on every movement
    // component, not just the first.
    for (int i = 0; i < components.Count; i++)
    {
      MovementBaseComponent movementComponent;
      if ((movementComponent = components[i] as MovementBaseComponent) != null)
      {
        movementComponent.DisableGravity();
        movementComponent.EnableDisableCollider(false);
        movementComponent.ResetOutsideScreen();
      }
    }

    ISetIsDisabled(true);
  }

  public void IOnStop()
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].IStop();
    }
  }

  /// <summary>
  /// Ignores args and re-runs the short InitComponent on every component with the current data and
  /// list.
  /// </summary>
  public void IUpdateData(params object[] args)
  {
    for (int i = 0; i < components.Count; i++)
    {
      components[i].InitComponent(IGetTransform, data, components);
    }
  }

  /// <summary>
  /// Sets if have dead
  /// </summary>
  public void SetDead()
  {
    // Unsubscribes even when no lives are left; only then does the no-lives check return.
    DisableMessages();

    if (IGetIsDeadNoMoreLives) return;

    // With the starting single life, lives goes from 1 to 0, so IsAlive turns false and any later
    // SetDead returns early.
    lives--;

    data.GetAttributesController.RemoveAllActiveModifiers();
    characterVisualsAttachedGO.HideHudViewUI();

    if (deathComponent != null) deathComponent.IExecute();
  }

  public void SetKillerId(uint killerId)
  {
    if (deathComponent != null) deathComponent.SetKillerData(killerId);
  }

  //Set the new starting position
  public void ISetStartingPoint(Vector3 position, Vector3 direction)
  {
    for (int i = 0; i < components.Count; i++)
    {
      MovementBaseComponent movementComponent;
      if ((movementComponent = components[i] as MovementBaseComponent) != null)
      {
        // The GameObject is activated only when a movement component exists.
        gameObject.SetActive(true);

        movementComponent.SetInitialPosition(position);
        movementComponent.SetNewPositionWithoutSync(position);
        movementComponent.SetNewRotation(direction);
        // The initial rotation is read from the rigidbody after SetNewRotation, so it records the
        // rotation that call produced.
        movementComponent.SetInitialRotation(movementComponent.GetRigidbody.rotation);
        movementComponent.EnableDisableCollider(true);
        movementComponent.EnableGravity();

        break;
      }
    }
  }

  private void OnAnimationHitEnded(int hash)
  {
    // Only the end of the hit animation clears the blocking flag; other finished animations are
    // ignored.
    if (animationHitData.Hash != hash) return;
    characterBaseAnimations.AnimIsBlocking = false;
  }

  private void UpdateBaseAnimation()
  {
    if (characterBaseAnimations == null) return;
    // Only the first movement component drives the animator; a stationary one zeroes the
    // multiplier and stops the movement animations.
    for (int i = 0; i < components.Count; i++)
    {
      MovementBaseComponent movementComponent;
      if ((movementComponent = components[i] as MovementBaseComponent) != null)
      {
        if (!movementComponent.GetIsMoving)
        {
          characterBaseAnimations.SetMovementMultiplier(0.0f);
          characterBaseAnimations.StopMovements();
          return;
        }

        // The current speed is mapped over the range 0 to MoveSpeed.
        float velocidad = Helpers.Map01(movementComponent.GetCurrentSpeed, 0.0f, movementComponent.MoveSpeed);

        characterBaseAnimations.SetMovement(velocidad);

        // deltaTime times targetFrameRate scales the multiplier by frame time. With a target of 60
        // at a real 60 fps, the factor is 1, so the multiplier equals the movement speed; at 30
        // fps it doubles.
        characterBaseAnimations.SetMovementMultiplier(movementComponent.GetMovementSpeed * Time.deltaTime * Application.targetFrameRate);

        // Converts the world movement vector into the character's local space, so x is sideways
        // and z is forward for the animator.
        Vector3 movements = movementComponent.GetTransform.InverseTransformDirection(movementComponent.GetMovement);
        characterBaseAnimations.SetMovements(movements.x, movements.z);
        break;
      }
    }
  }

  private void StopAnimations()
  {
    if (characterBaseAnimations == null) return;
    characterBaseAnimations.StopMovements();
    characterBaseAnimations.SetMovementMultiplier(0.0f);
  }

  //Enable control
  public void EnableControls()
  {
    for (int i = 0; i < components.Count; i++)
    {
      // Only the first input component is toggled, and the HUD is shown along with it.
      EntityInputActionsComponent entityInputManager = components[i] as EntityInputActionsComponent;
      if (entityInputManager != null)
      {
        entityInputManager.EnableControls();
        break;
      }
    }

    characterVisualsAttachedGO.ShowHudViewUI();
  }

  //Disable controls
  public void DisableControls()
  {
    for (int i = 0; i < components.Count; i++)
    {
      EntityInputActionsComponent entityInputManager = components[i] as EntityInputActionsComponent;
      if (entityInputManager != null)
      {
        entityInputManager.DisableControls();
        break;
      }
    }

    characterVisualsAttachedGO.HideHudViewUI();
  }

  //Disable objects
  public void DisableObjects()
  {
    if (combatComponent != null) combatComponent.HideAllWeapons();
  }

  //Enable objects
  public void EnableObjects()
  {
    if (combatComponent != null) combatComponent.ShowCurrentWeapon();
  }

  public void CancelAttack()
  {
    if (combatComponent != null) combatComponent.DoStopAttack();
  }

  //Updates the modifiers
  public void UpdateModifiers()
  {
    for (int i = 0; i < components.Count; i++)
    {
      // Pushes the current data, with its modifiers, to each component.
      components[i].IUpdateData(data);
    }
  }

  /// <summary>
  /// Enables the messages
  /// </summary>
  private void EnableMessages()
  {
    // The observer is registered for the message type; OnSetBoostMovement then filters by sender.
    EG_MessagesController<EG_MessageSetBoostMovement>.AddObserver((int)GameEnums.MessageTypes.SetRollingBoostSpeed, OnSetBoostMovement);
  }

  /// <summary>
  /// Disables the messages
  /// </summary>
  private void DisableMessages()
  {
    EG_MessagesController<EG_MessageSetBoostMovement>.RemoveObserver((int)GameEnums.MessageTypes.SetRollingBoostSpeed, OnSetBoostMovement);
  }

  /// <summary>
  /// Set the boost to the character
  /// </summary>
  /// <param name="message">Message</param>
  private void OnSetBoostMovement(EG_MessageSetBoostMovement message)
  {
    // Messages of this type reach every subscribed entity; only one whose SenderId equals this
    // entity's unique id takes the value.
    if (message.SenderId != IGetId)
      return;

    SetBoostMovement(message.Value);
  }
}
