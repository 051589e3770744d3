/*
 * Drives one entity's use of a scene Interactable. Interaction messages addressed to the entity
 * feed ISetData, which uses the item and the inventory to decide whether the interaction may
 * start. ICanExecute gates the start, and IExecute locks the entity's controls and objects, plays
 * the interaction animation and hands OnInteractionEnded to the item. When the item reports the
 * end, a 0.1 second timer runs OnCooldownFinished, which clears the state and re-enables controls.
 * isInteracting keeps IIsBusy true from IExecute until that cooldown ends, and a required item
 * matched in the inventory is removed from it when the interaction ends.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;
using static Constants;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Lets an Entity interact with an item in the scene
    /// </summary>
    public class InteractionComponent : BaseComponent
    {
        private AnimationsParseJsonData animationInteractionData;
        /// <summary>
        /// Both message objects are reused: their data is overwritten before every post, with false
        /// in IExecute and with true in OnCooldownFinished.
        /// </summary>
        private EG_MessageEnableDisableControls messageEnableDisableControls = new EG_MessageEnableDisableControls();
        private EG_MessageEnableDisableControls messageEnableDisableObjects = new EG_MessageEnableDisableControls();
        /// <summary>
        /// Id of the 0.1 second cooldown timer started in OnInteractionEnded, kept so IDestroy and
        /// IReset can stop it.
        /// </summary>
        private uint timerCooldownId;
        private bool canInteract;
        private bool isInteracting;
        private Interactable itemToInteract;
        private InventoryComponent inventoryComponent;
        private Pickable tmpPickupItem;
        /// <summary>
        /// 0 when no interaction is requested, 1 when one is requested, 2 when the item needs an
        /// object and a matching inventory item was found; ICanExecute plays the error sound only
        /// in state 1.
        /// </summary>
        private int isInInteraction;
        private CharacterAnimationsBase characterBaseAnimations;
        private EntityController entityController;
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            this.entityId = data.GetUniqueId;
            this.entityController = transform.gameObject.GetComponent<EntityController>();
            // Every instance receives every Interaction message; OnInteractionClbck filters them
            // by target id.
            EG_MessagesController<EG_MessageInteraction>.AddObserver((int)GameEnums.MessageTypes.Interaction, OnInteractionClbck);
            isInteracting = false;
            canInteract = false;
            isInInteraction = 0;
            // The loop keeps going after the inventory is found, so an animations component
            // listed after it is still picked up.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is InventoryComponent)
                {
                    inventoryComponent = (components[i] as InventoryComponent);
                    continue;
                }
                else if (components[i] is CharacterAnimationsBase)
                {
                    characterBaseAnimations = (components[i] as CharacterAnimationsBase);
                    // The animation data is looked up only once, from the first animations
                    // component in the list.
                    if (this.animationInteractionData == null)
                    {
                        this.animationInteractionData = characterBaseAnimations.GetAnimationByVariableName(NakedStrings.AnimationInteraction);
                    }
                }
            }
        }

        public override void IDestroy()
        {
            EG_MessagesController<EG_MessageInteraction>.RemoveObserver((int)GameEnums.MessageTypes.Interaction, OnInteractionClbck);
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerCooldownId);
            }
        }

        public override bool IIsBusy()
        {
            return (this.isInteracting);
        }

        public override void IReset()
        {

            canInteract = false;
            isInteracting = false;
            isInInteraction = 0;
            tmpPickupItem = null;
            itemToInteract = null;
            base.IReset();
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerCooldownId);
        }
        public override void ISetData(params object[] args)
        {
            bool call = false;
            // The last bool and the last Interactable in args win; if no Interactable is passed,
            // the item from an earlier call stays in itemToInteract.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is bool)
                {
                    call = (bool)args[i];
                }
                else if (args[i] is Interactable)
                {
                    itemToInteract = (Interactable)args[i];
                }
            }
            if (itemToInteract != null && call)
            {
                isInInteraction = 1;
                // The first inventory item the Interactable accepts is kept in tmpPickupItem so it
                // can be removed from the inventory when the interaction ends; within this
                // component only this path sets canExecuteComponent to true. This path needs
                // inventoryComponent to have been found in InitComponent.
                if (itemToInteract.GetNeedsObjectToInteract)
                {
                    canInteract = false;
                    for (int i = 0; i < this.inventoryComponent.GetInventoryItems.Count; i++)
                    {
                        if ((itemToInteract).ValidateObject(this.inventoryComponent.GetInventoryItems[i]))
                        {
                            isInInteraction = 2;
                            canInteract = true;
                            this.canExecuteComponent = true;
                            this.tmpPickupItem = this.inventoryComponent.GetInventoryItems[i];
                            break;
                        }
                    }
                }
                else
                {
                    canInteract = true;
                }
            }
            else
            {
                // A false flag or a missing item cancels the request, so ICanExecute refuses
                // without the error sound.
                isInInteraction = 0;
                canInteract = false;
            }
        }

        public override bool ICanExecute()
        {
            if (!this.canExecuteComponent)
            {
                return false;
            }
            if (canInteract && !isInteracting && !this.characterBaseAnimations.AnimIsBlocking)
            {
                return true;
            }
            // Example: the item needs a key and none is in the inventory, so ISetData left
            // canInteract false in state 1 and the error sound plays.
            if (isInInteraction == 1)
            {
                EG_Singleton<EG_Core>.GetInstance().PlayGenericSoundError();
            }
            return false;
        }
        public override void IExecute()
        {
            // Controls and scene objects are disabled for this entity id before the animation
            // starts; OnCooldownFinished posts the matching enable messages.
            messageEnableDisableControls.SetData(this.entityId, false);
            EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableControls, messageEnableDisableControls);
            messageEnableDisableObjects.SetData(this.entityId, false);
            EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableObjects, messageEnableDisableObjects);
            isInteracting = true;
            canInteract = false;
            this.characterBaseAnimations.AnimIsBlocking = true;
            this.characterBaseAnimations.StopAnimations();
            AnimationInteraction();
            // SetInteraction receives OnInteractionEnded as its completion callback; until it
            // runs, isInteracting stays true and AnimIsBlocking stays set.
            itemToInteract.SetInteraction(OnInteractionEnded);
        }

        private void OnInteractionEnded()
        {
            this.characterBaseAnimations.StopAnimations();
            this.characterBaseAnimations.AnimIsBlocking = false;
            // The timer gives this instance back through Context, which is cast to reach the
            // private OnCooldownFinished.
            timerCooldownId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this, (cacitemToPickup) =>
             {
                 ((InteractionComponent)cacitemToPickup.Context).OnCooldownFinished();

             });
            // Only an item matched in ISetData is removed; IRefreshData drops one inventory entry
            // with the same custom id.
            if (tmpPickupItem != null)
            {
                this.inventoryComponent.IRefreshData(tmpPickupItem);
            }
        }

        private void AnimationInteraction()
        {
            this.characterBaseAnimations.PlayAnimation(this.animationInteractionData);
        }

        private void OnCooldownFinished()
        {
            itemToInteract = null;
            tmpPickupItem = null;
            isInInteraction = 0;
            // The end trigger is fired before isInteracting is cleared and controls come back.
            this.characterBaseAnimations.SetTrigger(NakedStrings.AnimationEndInteraction);
            isInteracting = false;
            messageEnableDisableControls.SetData(this.entityId, true);
            EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableControls, messageEnableDisableControls);
            messageEnableDisableObjects.SetData(this.entityId, true);
            EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableObjects, messageEnableDisableObjects);
        }


        private void OnInteractionClbck(EG_MessageInteraction message)
        {
            // Item and CanInteract may come in any order, because ISetData picks the arguments out
            // by type.
            if (message.TargetId == this.entityId)
            {
                this.ISetData(message.Item, message.CanInteract);
            }
        }
    }
}
