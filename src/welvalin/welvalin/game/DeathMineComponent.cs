/*
 * Explodes a mine entity. ISetData stores the transform, explosion effect, damage and radius,
 * clears the killer id and builds a layer mask; InitComponent takes the entity and uses its id as
 * the source of hits. Death posts a hit for each hitable character in range except the mine's own
 * transform, lowers health, stops the first movement component and posts the explosion and
 * scene-removal messages. After 0.15 s, it moves the mine off screen and posts RemoveEnemy with
 * counting turned off. IReset and IDestroy cancel the pending timers.
 */
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class DeathMineComponent : DeathComponent
    {
        private EntityController entity;
        /// <summary>
        /// Id of the 0.15 s timer that moves the mine off screen.
        /// </summary>
        private uint timerId;
        private uint timerDisabledId;

        private EG_MessageRemoveEnemy messageRemoveEnemy = new EG_MessageRemoveEnemy();
        private Transform tr;

        private int explosionEffectId;

        private uint id;
        private int damage;
        /// <summary>
        /// A fixed buffer of 20: OverlapSphereNonAlloc fills at most this many entries, so
        /// characters beyond the twentieth found are not hit.
        /// </summary>
        private Collider[] colliders = new Collider[20];
        private int totalCollidersFound;
        private float radiusExplosion;
        private LayerMask targetLayerMask;

        private EG_MessageFX explosionMessageFX = new EG_MessageFX();
        private EG_MessageHitCharacters messageHitCharacters = new EG_MessageHitCharacters();
        private EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new EG_MessageRemoveEnemyFromScene();

        public DeathMineComponent()
        {
        }

        public DeathMineComponent(DeathMineComponent data) : base(data)
        {
            entity = data.entity;
            timerId = data.timerId;
            timerDisabledId = data.timerDisabledId;
            tr = data.tr;
            messageRemoveEnemy = data.messageRemoveEnemy;
            explosionEffectId = data.explosionEffectId;
            id = data.id;
            damage = data.damage;
            colliders = data.colliders;
            totalCollidersFound = data.totalCollidersFound;
            radiusExplosion = data.radiusExplosion;
            targetLayerMask = data.targetLayerMask;
            explosionMessageFX = data.explosionMessageFX;
            messageHitCharacters = data.messageHitCharacters;
            messageRemoveEnemyFromScene = data.messageRemoveEnemyFromScene;
        }

        public DeathMineComponent(int value)
        {
        }

        public override DeathComponent Clone()
        {
            return new DeathMineComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);
            entity = transform.gameObject.GetComponent<EntityController>();
            // Hit messages name this id as their source; ISetData here has no uint branch, so the
            // id comes only from the entity.
            id = entity.IGetId;
        }

        public override void IDestroy()
        {
            base.IDestroy();

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
            }
        }

        public override void IReset()
        {
            base.IReset();

            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
        }

        public override void IExecute()
        {
            base.IExecute();
            canExecuteComponent = true;
            Death();
        }

        /// <summary>
        /// The first int fills explosionEffectId while it is 0, and every later int overwrites
        /// damage. For (tr, 4, 25, 2.5f) this gives effect 4, damage 25 and radius 2.5, and a
        /// further int 30 would change damage to 30.
        /// </summary>
        public override void ISetData(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is Transform)
                {
                    tr = (args[i] as Transform);
                }
                else if (args[i] is int)
                {
                    if(explosionEffectId == 0){
                        explosionEffectId = (int)args[i];
                    }else{
                        damage = (int)args[i];
                    }
                }
                else if (args[i] is float)
                {
                    radiusExplosion = (float)args[i];
                }
            }
            // The killer id is cleared on every setup, so RemoveEnemy reports 0 unless
            // SetKillerData runs afterwards.
            killerId = 0;


            LayerMask playerLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.PlayerLayer);
            LayerMask enemyLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.EnemyLayer);
            LayerMask collidableLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.CollidablesLayer);

            targetLayerMask = playerLayer;
            targetLayerMask |= enemyLayer;
            targetLayerMask |= collidableLayer;
        }

        private void Death()
        {
            //Check for hit and push characters away
            totalCollidersFound = Physics.OverlapSphereNonAlloc(tr.position, radiusExplosion, colliders, targetLayerMask);

            int i = 0;
            for (i = 0; i < totalCollidersFound; i++)
            {
                // Only the collider on the mine's own transform is skipped; unlike the
                // destructable object, there is no alive or id check, so every IHitableCharacter
                // in range is sent a hit.
                if (colliders[i].transform.GetInstanceID() != tr.GetInstanceID())
                {
                    IHitableCharacter characterHit = colliders[i].transform.GetComponent<IHitableCharacter>();
                    if(characterHit != null)
                    {
                        messageHitCharacters.SetData(id,
                            damage,
                            characterHit.IGetId,
                            10,
                            tr.position,
                            Vector3.zero,
                            GameEnums.GroupTypes.MixedPlEne,
                            GameEnums.BulletNameType.Empty);
                        EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                    }
                }
            }

            // SetData receives minus twice the current health: a health of 10 is passed as -20.
            int amount = healthComponent.GetHealth * 2;
            healthComponent.SetData(-amount);

            for (int i2 = 0; i2 < entity.GetIComponents.Count; i2++)
            {
                if (entity.GetIComponents[i2] is MovementBaseComponent)
                {
                    MovementBaseComponent move = entity.GetIComponents[i2] as MovementBaseComponent;
                    move.IStop();
                    move.DisableGravity();
                    move.EnableDisableCollider(false);
                    // Because of the break, only the first movement component found is stopped and
                    // loses gravity and its collider.
                    break;
                }
            }

            explosionMessageFX.SetData(explosionEffectId, tr.position, tr, 0);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.ExplosionsGroupFX, explosionMessageFX);

            // The timer is started before the scene-removal message is posted, but its callback
            // runs 0.15 s later.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.15f, this, delegate (EG_Timer cacheAction) {
                    (cacheAction.Context as DeathMineComponent).MoveOutsideScreen(); ;
                }
            );

            messageRemoveEnemyFromScene.SetData(entity.IGetId, entity.IGetId);
            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, messageRemoveEnemyFromScene);
        }

        private void MoveOutsideScreen()
        {
            tr.position = Constants.Static_OutsideScreenPos;
            // The count flag is passed as false regardless of countThisEnemy.
            messageRemoveEnemy.SetData(entity.IGetId, entity.IGetId, killerId, entity.GetCharacterVisuals.GetScore, false);
            EG_MessagesController <EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, messageRemoveEnemy);

            // Health is reset only after the RemoveEnemy message has been posted.
            healthComponent.IReset();
        }
    }
}
