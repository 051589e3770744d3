/*
 * Turns gamepad and keyboard callbacks into actions on the other components of a player entity.
 * InitComponent finds the sibling components in the supplied list, sets up its own reload and
 * shooting-animation helpers, and creates a ControlsComponent that calls back into the button
 * handlers here; it also subscribes to ammo messages, and IDestroy removes that subscription.
 * Stick and direction callbacks only store aim, target and move vectors, and IUpdate passes them
 * to the movement component every frame unless a roll is busy. Button callbacks run single actions
 * (shoot, reload, switch weapon or ammo, heal, roll, interact) and post HUD messages through
 * EG_MessagesController, reusing message objects kept in fields. Every handler ignores input while
 * the entity is dead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.game{
    public class EntityInputActionsComponent : BaseComponent
    {
        #region Variables

        /// <summary>
        /// Aim vector on the ground plane, set by Button_AXISRIGHT from the right stick or from the
        /// mouse's screen offset to the entity, with screen y stored in z.
        /// </summary>
        Vector3 aimDirection = Vector3.zero;
        /// <summary>
        /// Screen-space offset from the entity to the mouse, set only when the controller reports
        /// isKeyboard; it is zero otherwise.
        /// </summary>
        Vector3 targetPosition = Vector3.zero;
        /// <summary>
        /// Movement input: the left stick writes both x and z, while the four direction handlers
        /// each write one axis.
        /// </summary>
        Vector3 moveAxisDirection = Vector3.zero;
        Vector3 mouseAim = Vector3.zero;

        EntityController entity;
        Transform tr;
        ControlsComponent controls;
        /// <summary>
        /// Last usingKeyboard value reported to Button_AXISRIGHT; Move and Roll pass it on to the
        /// movement component.
        /// </summary>
        bool usingKeyboard;
        Camera cam;
        CombatComponent combat;
        RollComponent roll;
        InteractionComponent interaction;
        MovementCharactersComponent movementBase;
        InventoryComponent  inventoryComponent;
        HealthComponent healthComponent;
        CharacterAnimationsCharacters characterAnimationsCharacters;
        /// <summary>
        /// These three helpers are created here and initialised in InitComponent; they belong to
        /// this component and are not taken from the component list.
        /// </summary>
        ReloadComponent reload = new ReloadComponent();
        ShootAnimationComponent shootAnimation = new ShootAnimationComponent();
        ShootSecondaryAnimationComponent shootSecondaryAnimation = new ShootSecondaryAnimationComponent();

        /// <summary>
        /// Blocks another heal from the moment a health item is used until the heal animation
        /// callback plus a 0.15 s timer set it back to true.
        /// </summary>
        bool canHeal = true;

        /// <summary>
        /// Message objects are reused: each post first calls SetData on the same instance and then
        /// posts it.
        /// </summary>
        EG_MessageUpdateAmmoTypeHud messageUpdateAmmoType = new EG_MessageUpdateAmmoTypeHud();
        EG_MessageUpdateHealthHud messageUpdateHealthHud = new EG_MessageUpdateHealthHud();
        EG_MessageChangeWeaponUI messageChangeWeaponUi = new EG_MessageChangeWeaponUI();
        EG_MessagePlayerShoot messagePlayerShoot = new EG_MessagePlayerShoot();
        EG_MessagePickupHealth messagePickupHealth = new EG_MessagePickupHealth();
        EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

        #endregion

        #region Initialize

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            // The achievement message data is fixed once here; HealPressed posts this same message
            // on every heal.
            messageAchievementUnlocked.SetData(0, Constants.NakedStrings.UseHealthPackAchievement, Constants.NakedStrings.None, false);

            tr = transform;
            entity = transform.GetComponent<EntityController>();
            entityId = entity.IGetId;

            canHeal = true;

            // If the list holds two components of the same type, the later one wins. A type that
            // is missing leaves its field null, and a missing RollComponent makes the ISetData
            // call below throw.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is RollComponent)
                {
                    roll = components[i] as RollComponent;
                }
                if (components[i] is MovementCharactersComponent)
                {
                    movementBase = components[i] as MovementCharactersComponent;
                }
                if (components[i] is CombatComponent)
                {
                    combat = components[i] as CombatComponent;
                }
                if (components[i] is InteractionComponent)
                {
                    interaction = components[i] as InteractionComponent;
                }
                if (components[i] is InventoryComponent)
                {
                    inventoryComponent = components[i] as InventoryComponent;
                }
                if (components[i] is HealthComponent)
                {
                    healthComponent = components[i] as HealthComponent;
                }
                if (components[i] is CharacterAnimationsCharacters)
                {
                    characterAnimationsCharacters = components[i] as CharacterAnimationsCharacters;
                }
            }
            roll.ISetData(combat);

			// The helpers get the same transform, data and component list as this component, then
			// are bound to the combat component; each shooting helper gets its own animation name.
			reload.InitComponent(tr,data,components);
			reload.ISetData(combat);

			shootAnimation.InitComponent(tr,data,components);
			shootAnimation.ISetData(combat,Constants.NakedStrings.AnimationShoot1);
			
			shootSecondaryAnimation.InitComponent(tr,data,components);
			shootSecondaryAnimation.ISetData(combat,Constants.NakedStrings.AnimationSecondaryShoot);

            // ControlsComponent receives the gamepad, this entity's gamepad id and unique id, and
            // two arrays of callbacks: first the button and stick handlers, then the four
            // direction handlers.
            controls = new ControlsComponent();
            controls.ISetData(EG_Core.GetInstance().GetGamepad(), data.GetGamepadId, (int)data.GetUniqueId, false, null, null, new System.Action<EG_Gamepad.ControllerBase>[]
                {
                    Button_A,
                    Button_Y,
                    Button_X,
                    Button_RT,
                    Button_RB,
                    Button_LT,
                    Button_LB,
                    Button_AXISLEFT,
                    Button_AXISRIGHT,
                    Button_DPAD_LEFT,
                    Button_DPAD_RIGHT
                },
                new System.Action<EG_Gamepad.ControllerBase>[] {
                    Button_UP,
                    Button_DOWN,
                    Button_LEFT,
                    Button_RIGHT
                });
            // The shoot message carries only this entity's id, so it is filled once and posted
            // unchanged by Shoot.
            messagePlayerShoot.SetData(0, entityId);

            // An UpdateAmmoUI message with value 0 triggers a reload through OnUpdateAmmo. The
            // same handler must be removed in IDestroy, as done there.
            EG_MessagesController<EG_MessageUpdateAmmoHud>.AddObserver((int)GameEnums.MessageTypes.UpdateAmmoUI, OnUpdateAmmo);
        }

        #endregion

        #region Destroy

        public override void IDestroy()
        {
            EG_MessagesController<EG_MessageUpdateAmmoHud>.RemoveObserver((int)GameEnums.MessageTypes.UpdateAmmoUI, OnUpdateAmmo);

            if (controls != null)
            {
                controls.IDestroy();
            }

            // Clears the sibling references. Any button callback that arrives after this would
            // dereference null entity or component fields.
            entity = null;
            healthComponent = null;
            inventoryComponent = null;
            roll = null;
            combat = null;
            interaction = null;
            shootAnimation = null;
            shootSecondaryAnimation = null;
        }

        #endregion

        #region Update

        public override void IUpdate(float value = 0)
        {
            if (!canExecuteComponent)
            {
                return;
            }
            
            // The stored vectors persist between frames, so the last input keeps being sent until
            // a callback overwrites it or DisableControls/IReset clears it.
            Move(aimDirection, moveAxisDirection, targetPosition);
        }

        /// <summary>
        /// Pausing goes through DisableControls, which also zeroes the vectors so movement stops
        /// while paused.
        /// </summary>
        public override void IGamePaused(bool ispaused)
        {
            if (ispaused == false)
            {
                EnableControls();
            }
            else
            {
                DisableControls();
            }
        }
        
        #endregion

        #region Set

        public override void IRefreshData(params object[] args)
        {
            base.IRefreshData(args);
            // controls exists only after InitComponent, so refreshing data before initialisation
            // throws.
            controls.IRefreshData(args);
        }

        public override void IStart()
        {
            base.IStart();

            // The camera is looked up only once; mouse aiming in Button_AXISRIGHT uses it, so it
            // needs IStart to have run first.
            if (cam == null)
            {
                GameplayController gameplayController = FindObjectOfType<GameplayController>();
                cam = gameplayController.GetGameplayCamera.GetCameraReadOnly;
            }
            // The callback reaches this instance through the timer's Context instead of capturing
            // it, and re-posts the weapon UI message 0.2 s after start.
            EG_Core.GetInstance().StartTimer(0.2f, this, (EG_Timer cacheAction) =>
            {
                (cacheAction.Context as EntityInputActionsComponent).RestoreUISettingsAfterStart();
            });

            canHeal = true;
        }

        public override void IReset()
        {
            base.IReset();
            canHeal = true;
            aimDirection = Vector3.zero;
            targetPosition = Vector3.zero;
            moveAxisDirection = Vector3.zero;
        }

        public void EnableControls()
        {
            controls.EnableControls();
        }

        public void DisableControls()
        {
            controls.DisableControls();
            // Zeroing the inputs here means the next IUpdate sends no movement or aim, even if a
            // stick was held when controls were turned off.
            moveAxisDirection = Vector3.zero;
            aimDirection = Vector3.zero;
            targetPosition = Vector3.zero;
        }

        #endregion

        #region Keyboard and Gamepad Listeners

        private void Button_AXISLEFT(EG_Gamepad.ControllerBase controller)
        {
            if(entity.IGetIsDead)
            {
                return;
            }

            // Keyboard movement does not come through here; it comes through
            // Button_UP/DOWN/LEFT/RIGHT.
            if (!controller.isKeyboard)
            {
                moveAxisDirection = new Vector3(controller.analogAxisXValue, 0, controller.analogAxisYValue);
            }
        }

        private void Button_AXISRIGHT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                // A dead entity loses its aim so that movement stops turning toward the last
                // target.
                targetPosition = Vector3.zero;
                aimDirection = Vector3.zero;
                return;
            }

            usingKeyboard = controller.usingKeyboard;

            // Three cases: gamepad aim from the stick (cursor hidden), mouse aim relative to the
            // entity on screen (cursor shown), or, when isKeyboard, a screen target offset with
            // aim zeroed.
            if (!controller.isKeyboard)
            {
                targetPosition = Vector3.zero;
                if (usingKeyboard)
                {
                    if (!Cursor.visible)
                    {
                        Cursor.visible = true;
                    }
                    Vector3 mousePos = new Vector3(Input.mousePosition.x, 0, Input.mousePosition.y);
                    // For example, mouse at (800,450) with the entity drawn at (640,360) gives
                    // aimDirection (160,0,90): screen x maps to x and screen y maps to z.
                    Vector3 camPos = new Vector3(cam.WorldToScreenPoint(entity.transform.position).x, 0, cam.WorldToScreenPoint(entity.transform.position).y);
                    aimDirection = mousePos - camPos;
                }
                else
                {
                    if (Cursor.visible)
                    {
                        Cursor.visible = false;
                    }
					
                    aimDirection = new Vector3(controller.analogAxisXValue, 0,  controller.analogAxisYValue);
                }

            }
            else
            {
                aimDirection = Vector3.zero;
                // Unlike the mouse aim above, this keeps screen y in y. Its z is the negative of
                // the camera depth returned by WorldToScreenPoint, because Input.mousePosition has
                // z 0.
                targetPosition = Input.mousePosition - cam.WorldToScreenPoint(tr.position);
            }
        }

        private void Button_UP(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            // UP and DOWN both copy analogAxisYValue, so the sign comes from the controller value
            // rather than from which handler ran; LEFT and RIGHT do the same for x.
            moveAxisDirection.z = controller.analogAxisYValue;
        }
        private void Button_DOWN(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            moveAxisDirection.z = controller.analogAxisYValue;
        }
        private void Button_LEFT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            moveAxisDirection.x = controller.analogAxisXValue;
        }
        private void Button_RIGHT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }
            moveAxisDirection.x = controller.analogAxisXValue;
        }

        private void Button_DPAD_LEFT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            // Only press events count; d-pad left steps the ammo type by -1 and right by +1.
            if (controller.pressed)
            {
                ChangeAmmoType(-1);
            }
        }

        private void Button_DPAD_RIGHT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            if (controller.pressed)
            {
                ChangeAmmoType(1);
            }
        }

        private void Button_A(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            if (controller.pressed)
            {
                Interaction();
            }
        }

        private void Button_X(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            // At full health (GetHealth equal to GetInitialHealth) the press is ignored, so no
            // health item is used up.
            if (controller.pressed && canHeal && healthComponent.GetHealth < healthComponent.GetInitialHealth)
            {
                HealPressed();
            }
        }

        private void Button_Y(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            // The animation-blocking check here is repeated inside ChangeWeapon.
            if (controller.pressed && !characterAnimationsCharacters.AnimIsBlocking)
            {
                ChangeWeapon();
            }
        }

        private void Button_RT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            // Any callback without pressed ends shooting, which stops and restarts the shoot
            // animation helper.
            if (controller.pressed)
            {
                Shoot();
            }
            else
            {
                EndShoot();
            }
        }

        private void Button_LT(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            if (controller.pressed)
            {
                ShootSecondary();
            }
        }

        private void Button_LB(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            if (controller.pressed)
            {
                // The roll uses the current movement input, so a player who is standing still does
                // not roll, because Roll returns on a zero vector.
                Roll(moveAxisDirection);
            }
        }

        private void Button_RB(EG_Gamepad.ControllerBase controller)
        {
            if (entity.IGetIsDead)
            {
                return;
            }

            if (controller.pressed)
            {
                ForceReload();
            }
        }

        #endregion

        #region Actions

        private void Interaction()
        {
            // A busy interaction is never restarted; a new one starts only when it is not busy and
            // ICanExecute allows it.
            if (interaction.IIsBusy())
            {
                return;
            }

            if (interaction.ICanExecute())
            {
                interaction.IExecute();
            }
        }

        private void Move(Vector3 aimingDirection, Vector3 movementDelta, Vector3 targetposition)
        {
            // While a roll is busy, no new data is sent, so the direction given by Roll is not
            // overwritten by stick input until the roll ends.
            if (roll.IIsBusy())
            {
                return;
            }            

            movementBase.SetData(movementDelta, aimingDirection, targetposition, usingKeyboard);
        }

        private void Roll(Vector3 directionRoll)
        {
            if(directionRoll == Vector3.zero)
            {
                return;
            }

            if (roll.ICanExecute())
            {
                roll.IExecute();
                // The roll direction is sent as the movement delta in place of the stick value,
                // together with the current aim and target.
                movementBase.SetData(directionRoll, aimDirection, targetPosition, usingKeyboard);
            }
        }

        private void Shoot()
        {
            // When shooting is not possible, the trigger press tries a reload instead.
            if (shootAnimation.ICanExecute())
            {
                EG_MessagesController<EG_MessagePlayerShoot>.Post((int)GameEnums.MessageTypes.PlayerShoot, messagePlayerShoot);
                shootAnimation.IExecute();
            }
            else
            {
                Reload();
            }
        }

        private void EndShoot()
        {
            shootAnimation.IStop();
            shootAnimation.IStart();
        }

        /// <summary>
        /// Returns whether a reload started; ChangeWeapon uses this to decide whether to play the
        /// change sound. Both shooting helpers are stopped first and are restarted only in
        /// OnReloadEnded.
        /// </summary>
        private bool ForceReload()
        {
            if(!reload.ICanForceReload())
            {
                return false;
            }
            shootAnimation.IStop();
            shootSecondaryAnimation.IStop();
            reload.IExecuteWithResponse(OnReloadEnded);
            return true;
        }

        /// <summary>
        /// Same sequence as ForceReload but gated by ICanExecute and with no result. Shoot and the
        /// empty-ammo message call it.
        /// </summary>
        private void Reload()
        {
            if (!reload.ICanExecute())
            {
                return;
            }
            shootAnimation.IStop();
            shootSecondaryAnimation.IStop();
            reload.IExecuteWithResponse(OnReloadEnded);
        }

        private void OnReloadEnded()
        {
            shootAnimation.IStart();
            shootSecondaryAnimation.IStart();
        }

        private void ShootSecondary()
        {
            if (shootSecondaryAnimation.ICanExecute())
            {
                shootSecondaryAnimation.IExecute();
            }
        }

        private void ChangeWeapon()
        {
            if (characterAnimationsCharacters.AnimIsBlocking)
            {
                return;
            }

            // If the weapon does not change, no sound is played and no UI messages are sent.
            if(!combat.ChangeCurrentWeapon())
            {
                return;
            }

            // Either a reload starts or the new weapon's change sound plays, never both.
            if (!ForceReload())
            {
                combat.GetCurrentWeapon().WeaponGO.PlayChangeWeaponSound();
            }

            // The weapon UI message is posted first, then the ammo-type message with direction 0,
            // meaning the ammo type was not stepped.
            messageChangeWeaponUi.SetData(entityId, combat.GetCurrentWeapon().WeaponName, (uint)combat.GetMaxAmmoAmountFromWeapon(),
                combat.GetAmmoIsInfinite());
            EG_MessagesController<EG_MessageChangeWeaponUI>.Post((int)GameEnums.MessageTypes.ChangeWeaponUI, messageChangeWeaponUi);

            messageUpdateAmmoType.SetData(entityId, (uint)combat.GetCurrentAmmoFromWeapon(), (uint)combat.GetMaxAmmoAmountFromWeapon(),
                combat.GetAmmopackName(), combat.GetAmmoIsInfinite(), 0);
            EG_MessagesController<EG_MessageUpdateAmmoTypeHud>.Post((int)GameEnums.MessageTypes.UpdateAmmoTypeUI, messageUpdateAmmoType);
        }

        /// <summary>
        /// The ForceReload result is ignored here; the ammo message carries the step direction, -1
        /// or +1.
        /// </summary>
        private void ChangeAmmoType(int direction)
        {
            if(!combat.CheckIfCanChangeAmmoType())
            {
                return;
            }

            combat.ChangeAmmoType(direction);
            ForceReload();

            messageUpdateAmmoType.SetData(entityId, (uint)combat.GetCurrentAmmoFromWeapon(), (uint)combat.GetMaxAmmoAmountFromWeapon(), combat.GetAmmopackName(), combat.GetAmmoIsInfinite(), direction);
            EG_MessagesController<EG_MessageUpdateAmmoTypeHud>.Post((int)GameEnums.MessageTypes.UpdateAmmoTypeUI, messageUpdateAmmoType);
        }

        /// <summary>
        /// Uses the first PickableHealth in the inventory and returns at once, so one press uses at
        /// most one item. With no health item nothing changes and canHeal stays true.
        /// </summary>
        private void HealPressed()
        {
            for (int i = 0; i < inventoryComponent.GetInventoryItems.Count; i++)
            {
                PickableHealth pickableHealth = inventoryComponent.GetInventoryItems[i] as PickableHealth;
                if (pickableHealth != null)
                {
                    canHeal = false;
                    pickableHealth.PlayEndInteractionSound();
                    healthComponent.SetData(pickableHealth.GetHealthValue);
                    // OnAnimationHealingFinished is passed as the bar animation's completion
                    // callback, which starts the re-enable chain for canHeal.
                    entity.GetCharacterVisuals.SetHealthValue(healthComponent.GetHealth, healthComponent.GetInitialHealth, true, OnAnimationHealingFinished);
                    entity.GetCharacterVisuals.ShowHudViewUI();
                    entity.GetCharacterVisuals.ShowHealth();
                    
                    // The health HUD message carries -1 for this entity under the UpdateHealthPack
                    // message type.
                    messageUpdateHealthHud.SetData(entityId, -1);
                    EG_MessagesController<EG_MessageUpdateHealthHud>.Post((int)GameEnums.MessageTypes.UpdateHealthPack, messageUpdateHealthHud);
                    inventoryComponent.SetData(pickableHealth);
                    EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
                    return;
                }
            }
        }

        /// <summary>
        /// Healing is allowed again 0.15 s after the bar animation ends; for example, an animation
        /// ending 0.5 s after the press re-enables healing at 0.65 s.
        /// </summary>
        private void OnAnimationHealingFinished()
        {
            EG_Core.GetInstance().StartTimer(0.15f, this, (EG_Timer cacheAction) =>
            {
                (cacheAction.Context as EntityInputActionsComponent).OnFinishedHealingCooldown();
            });
        }

        private void OnFinishedHealingCooldown()
        {
            canHeal = true;
        }

        /// <summary>
        /// Sends only the weapon UI message, using the weapon currently selected in the combat
        /// component.
        /// </summary>
        private void RestoreUISettingsAfterStart()
        {
            messageChangeWeaponUi.SetData(entityId, combat.GetCurrentWeapon().WeaponName, (uint)combat.GetMaxAmmoAmountFromWeapon(),
                combat.GetAmmoIsInfinite());
            EG_MessagesController<EG_MessageChangeWeaponUI>.Post((int)GameEnums.MessageTypes.ChangeWeaponUI, messageChangeWeaponUi);
        }

        private void OnUpdateAmmo(EG_MessageUpdateAmmoHud message)
        {
            // A value of exactly 0 triggers a reload, which still has to pass reload.ICanExecute.
            if(message.Value == 0)
            {
                Reload();
            }
        }

        #endregion
    }
}
