/*
 * Handles the destruction of a placed object. ISetData stores the transform, effect ids, damage,
 * owner id and blast radius, builds a layer mask from the player, enemy and collidable layers, and
 * records the start position. On IExecute, Death posts a hit for each living target within the
 * radius whose id differs from the object's own, posts explosion and death effects, and moves the
 * transform off screen 0.1 s later. IReset puts the transform back at the recorded position.
 */
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class DeathDestructableObjectComponent : DeathComponent
    {
        private Transform tr;
        private int deathEffectId;

        private EG_MessageFX messageDeathFX = new EG_MessageFX();

        private int explosionEffectId;

        private uint id;
        private int damage;
        /// <summary>
        /// A fixed buffer of 20: OverlapSphereNonAlloc fills at most this many entries, so targets
        /// found beyond the twentieth are not hit.
        /// </summary>
        private Collider[] colliders = new Collider[20];
        private int totalCollidersFound;
        private float radiusExplosion;
        private LayerMask targetLayerMask;

        private EG_MessageFX explosionMessageFX = new EG_MessageFX();
        private EG_MessageHitCharacters messageHitCharacters = new EG_MessageHitCharacters();
        /// <summary>
        /// Set at the end of ISetData and restored by IReset, so ISetData must run before any
        /// reset.
        /// </summary>
        private Vector3 initialPosition = Vector3.zero;

        public DeathDestructableObjectComponent()
        {
        }

        public DeathDestructableObjectComponent(DeathDestructableObjectComponent data) : base(data)
        {
            tr = data.tr;
            messageDeathFX = data.messageDeathFX;
            deathEffectId = data.deathEffectId;
            explosionEffectId = data.explosionEffectId;
            id = data.id;
            damage = data.damage;
            colliders = data.colliders;
            totalCollidersFound = data.totalCollidersFound;
            radiusExplosion = data.radiusExplosion;
            targetLayerMask = data.targetLayerMask;
            explosionMessageFX = data.explosionMessageFX;
            messageHitCharacters = data.messageHitCharacters;
            initialPosition = data.initialPosition;
        }

        public DeathDestructableObjectComponent(int value)
        {
        }

        public override DeathComponent Clone()
        {
            return new DeathDestructableObjectComponent(this);
        }
        public override void IReset()
        {
            tr.position = initialPosition;
            base.IReset();
        }

        public override void IExecute()
        {
            base.IExecute();
            canExecuteComponent = true;
            Death();
        }

        /// <summary>
        /// Arguments are sorted by runtime type, so order matters only among ints. The first int
        /// fills deathEffectId and the next fills damage, and each slot counts as empty while it
        /// holds 0. For (tr, 5, 40, 3f) this gives effect 5, damage 40 and radius 3, and further
        /// ints are ignored once both slots are set.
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
                    if(deathEffectId == 0){
                        deathEffectId = (int)args[i];
                    }else if(damage == 0){
                        damage = (int)args[i];
                    }
                }
                else if (args[i] is GameEnums.MessageTypes)
                {
                    explosionEffectId = (int)(GameEnums.MessageTypes)args[i];
                }
                else if (args[i] is uint)
                {
                    id = (uint)args[i];
                }
                else if (args[i] is float)
                {
                    radiusExplosion = (float)args[i];
                }
            }

            LayerMask playerLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.PlayerLayer);
            LayerMask enemyLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.EnemyLayer);
            LayerMask collidableLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.CollidablesLayer);

            targetLayerMask = playerLayer;
            targetLayerMask |= enemyLayer;
            targetLayerMask |= collidableLayer;
            // This reads tr, so a Transform must be among the arguments of this call or an earlier
            // one.
            initialPosition = tr.position;
        }

        private void Death()
        {
            //Check for hit and push characters away
            totalCollidersFound = Physics.OverlapSphereNonAlloc(tr.position, radiusExplosion, colliders, targetLayerMask);

            int i = 0;
            for (i = 0; i < totalCollidersFound; i++)
            {
                ITarget targetHit = colliders[i].transform.GetComponent<ITarget>();
                // Targets without ITarget, dead targets and those sharing this object's id receive
                // no hit.
                if (targetHit != null && targetHit.IsAlive && targetHit.IGetId != id)
                {
                    messageHitCharacters.SetData(id,
                        damage,
                        targetHit.IGetId,
                        10,
                        tr.position,
                        Vector3.zero,
                        GameEnums.GroupTypes.MixedPlEne,
                        GameEnums.BulletNameType.BarrelExplosion);
                    EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                }
            }

            // Both effects use the transform's position at the moment of death, before it is moved
            // off screen.
            explosionMessageFX.SetData(explosionEffectId, tr.position, tr, 0);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.ExplosionsGroupFX, explosionMessageFX);

            messageDeathFX.SetData(deathEffectId, tr.position, tr, 0);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.DeathFX, messageDeathFX);

            // The move off screen happens 0.1 s after the hit and effect messages above have been
            // posted.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, delegate (EG_Timer cacheAction) {
                    (cacheAction.Context as DeathDestructableObjectComponent).MoveOutsideScreen(); ;
                }
            );
        }

        private void MoveOutsideScreen()
        {
            tr.position = Constants.Static_OutsideScreenPos;
        }
    }
}
