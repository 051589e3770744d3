/*
 * Holds the Pickable items an entity carries. Pickup messages addressed to the entity's id append
 * items through ISetData, and IRefreshData or SetData remove one entry per item by matching custom
 * id. InteractionComponent reads this list to find an item an Interactable accepts and removes
 * that item once the interaction ends.
 */
using System.Collections.Generic;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class InventoryComponent : BaseComponent
    {
        List<Pickable> pickableObjects = new List<Pickable>();
        /// <summary>
        /// Returns the live list, so a caller that changes it changes the inventory itself.
        /// </summary>
        public List<Pickable> GetInventoryItems
        {
            get
            {
                return pickableObjects;
            }
        }
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            this.entityId = data.GetUniqueId;
            EG_MessagesController<EG_MessagePickup>.AddObserver((int)GameEnums.MessageTypes.Pickup, OnPickupClbck);
        }

        public override void IDestroy()
        {
            EG_MessagesController<EG_MessagePickup>.RemoveObserver((int)GameEnums.MessageTypes.Pickup, OnPickupClbck);
            pickableObjects.Clear();
        }

        public override bool IIsBusy()
        {
            return false;
        }

        public override void IReset()
        {
            base.IReset();
            pickableObjects.Clear();
        }

        public override void ISetData(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is Pickable)
                {
                    // No duplicate check is made, so the same item can be added more than once.
                    pickableObjects.Add((Pickable)args[i]);
                }
            }
        }

        public override void IRefreshData(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is Pickable)
                {
                    Pickable itemToRefresh = (Pickable)args[i];
                    // Scanning from the end and stopping at the first match removes only the
                    // newest entry with that id: with [A, B, A] and A passed, the last A goes and
                    // the first stays.
                    for (int j = pickableObjects.Count - 1; j > -1; j--)
                    {
                        if (this.pickableObjects[j].GetCustomId == itemToRefresh.GetCustomId)
                        {
                            this.pickableObjects.RemoveAt(j);
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Removes rather than adds, using the same newest-match rule as IRefreshData.
        /// </summary>
        public void SetData(Pickable pickable)
        {
            for (int j = this.pickableObjects.Count - 1; j > -1; j--)
            {
                if (this.pickableObjects[j].GetCustomId == pickable.GetCustomId)
                {
                    this.pickableObjects.RemoveAt(j);
                    break;
                }
            }
        }

        /// <summary>
        /// Every instance receives every pickup message, so items meant for other entities are
        /// skipped here.
        /// </summary>
        private void OnPickupClbck(EG_MessagePickup message)
        {
            if (message.TargetId != this.entityId)
            {
                return;
            }
            ISetData(message.Item);
        }
    }
}
