/*
 * Pools visual effects and plays them in response to messages. InitPools must run before any
 * effect can play. It subscribes the handlers, instantiates each configured prefab the configured
 * number of times under this object, and stores the instances in two dictionaries keyed by effect
 * type id: one for BaseFX effects and one for bullet hit effects. Handlers take the first idle
 * instance of the requested id, or drop the request when none is free. Stop requests find an
 * instance by handler id. CleanUpPool and IRestart stop every pooled effect, while OnDestroy
 * unsubscribes and destroys all instances.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using Pixeye.Unity;
using UnityEngine;

namespace welvalin
{
    public class FXController : EG_Singleton<FXController>
    {
        /// <summary>
        /// Each prefab here needs a BulletHitEffect component. Its effectTypeId becomes the key in
        /// effectsBulletHitPoolDict.
        /// </summary>
        [Foldout("Prefabs Bullets on hit", true)] [SerializeField]
        private PrefabFxType[] fxBulletHitPrefabs;
        
        /// <summary>
        /// Each prefab here needs a BaseFX component. Its effectTypeId is both the pool key and a
        /// message id that OnFXReceived observes.
        /// </summary>
        [Foldout("FX types" ,false)] [SerializeField]
        private PrefabFxType[] fxPrefabs;

        /// <summary>
        /// Keyed by the effect type id cast to int. Each array's length equals the entry's amount
        /// and is never resized, so at most that many effects of one type can be active at once.
        /// </summary>
        private Dictionary<int, BaseFX[]> effectsPoolDict = new Dictionary<int, BaseFX[]>();
        private Dictionary<int, BulletHitEffect[]> effectsBulletHitPoolDict = new Dictionary<int, BulletHitEffect[]>();
        
        
        /// <summary>
        /// Ignores its argument and always forwards true to the singleton base.
        /// </summary>
        protected override void Initialize(bool dontdestroy = false)
        {
            base.Initialize(true);            
        }
        
        /// <summary>
        /// Unsubscribes first, so no handler runs against instances that are being destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            UnsubscribeEvents();
            
            foreach (KeyValuePair<int, BaseFX[]> pool in effectsPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    // Unity's overloaded == treats destroyed objects as null, so instances that
                    // were already destroyed are skipped.
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    // BaseFX instances get their own Destroy call before their GameObject is
                    // destroyed. Bullet hit effects only have their GameObject destroyed.
                    pool.Value[i].Destroy();
                    Destroy(pool.Value[i].gameObject);
                }
            }
            
            foreach (KeyValuePair<int, BulletHitEffect[]> pool in effectsBulletHitPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    Destroy(pool.Value[i].gameObject);
                }
            }
            
            // ReferenceEquals tests the field reference directly, bypassing Unity's overloaded
            // null comparison.
            if (!ReferenceEquals(effectsPoolDict, null))
            {
                effectsPoolDict.Clear();
            }

            if (!ReferenceEquals(effectsBulletHitPoolDict, null))
            {
                effectsBulletHitPoolDict.Clear();
            }
        }

        /// <summary>
        /// Stops every pooled effect without destroying it: CleanStop for BaseFX and Finish for
        /// bullet hits. The instances stay in their pools for reuse, and IRestart performs the same
        /// steps.
        /// </summary>
        public void CleanUpPool()
        {
            foreach (KeyValuePair<int, BaseFX[]> pool in effectsPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    pool.Value[i].CleanStop();
                }
            }
            
            foreach (KeyValuePair<int, BulletHitEffect[]> pool in effectsBulletHitPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    pool.Value[i].Finish();
                }
            }
        }
        
        public void InitPools()
        {
            SubscribeEvents();
            
            // Keyed by array index, so repeated entries are accepted here. The pool dictionary
            // below is keyed by effect type id, and its Add throws ArgumentException if two
            // entries share one, including on a second InitPools call.
            Dictionary<int, PrefabFxType> fx = new Dictionary<int, PrefabFxType>();

            for (int i = 0; i < fxPrefabs.Length; i++)
            {
                fx.Add(i, fxPrefabs[i]);
            }

            foreach (KeyValuePair<int, PrefabFxType> prefab in fx)
            {
                // amount fixes the pool size. An amount of 0 gives an empty pool, so every request
                // for that id returns null.
                BaseFX[] pool = new BaseFX[prefab.Value.amount];

                for (int i = 0; i < prefab.Value.amount; i++)
                {
                    // Instances start at the off-screen position and are parented to this
                    // controller, so they are destroyed with its GameObject.
                    GameObject newInstance = Instantiate(prefab.Value.prefab, Constants.Static_OutsideScreenPos,
                        Quaternion.identity);
                    newInstance.transform.parent = transform;

                    // GetComponent returns null when the prefab lacks BaseFX, and the Init call on
                    // the next line then throws.
                    pool[i] = newInstance.GetComponent<BaseFX>();
                    pool[i].Init();

                    // Deactivated after Init. The bullet hit instances below are left active.
                    newInstance.SetActive(false);
                }

                // OnFXReceived also listens under each prefab's own id, alongside the generic Fx
                // message. UnsubscribeEvents removes these same ids.
                EG_MessagesController<EG_MessageFX>.AddObserver((int)prefab.Value.effectTypeId, OnFXReceived);
                //add pool
                effectsPoolDict.Add((int)prefab.Value.effectTypeId, pool);
            }


            Dictionary<int, PrefabFxType> fxBulletHit = new Dictionary<int, PrefabFxType>();

            for (int i = 0; i < fxBulletHitPrefabs.Length; i++)
            {
                fxBulletHit.Add(i, fxBulletHitPrefabs[i]);
            }

            foreach (KeyValuePair<int, PrefabFxType> prefab in fxBulletHit)
            {
                BulletHitEffect[] pool = new BulletHitEffect[prefab.Value.amount];

                for (int i = 0; i < prefab.Value.amount; i++)
                {
                    GameObject newInstance = Instantiate(prefab.Value.prefab, Constants.Static_OutsideScreenPos,
                        Quaternion.identity);

                    pool[i] = newInstance.GetComponent<BulletHitEffect>();
                    newInstance.transform.parent = transform;
                    pool[i].Init();
                }
                
                // Same duplicate-key rule as the BaseFX pools: two bullet hit entries with one
                // effectTypeId make this Add throw.
                effectsBulletHitPoolDict.Add((int)prefab.Value.effectTypeId, pool);
            }
        }

        /// <summary>
        /// Performs the same steps as CleanUpPool.
        /// </summary>
        public void IRestart()
        {
            foreach (KeyValuePair<int, BaseFX[]> pool in effectsPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    pool.Value[i].CleanStop();
                }
            }
            
            foreach (KeyValuePair<int, BulletHitEffect[]> pool in effectsBulletHitPoolDict)
            {
                for (int i = pool.Value.Length - 1; i > -1; i--)
                {
                    if (pool.Value[i] == null)
                    {
                        continue;
                    }
                    
                    pool.Value[i].Finish();
                }
            }
        }

        private void SubscribeEvents()
        {
            // Any of these four subscriptions can be active only after InitPools has run, since
            // that is their only caller.
            EG_MessagesController<EG_MessageHitFX>.AddObserver((int)GameEnums.MessageTypes.HitFX, OnBulletHitEffectFXReceived);
            EG_MessagesController<EG_MessageGotHitFX>.AddObserver((int)GameEnums.MessageTypes.CharacterGotHitFX, OnGotHitFXReceived);
            EG_MessagesController<EG_MessageStopFX>.AddObserver((int)GameEnums.MessageTypes.StopFx, OnStopFX);
            EG_MessagesController<EG_MessageFX>.AddObserver((int)GameEnums.MessageTypes.Fx, OnFXReceived);
        }
        
        private void UnsubscribeEvents()
        {
            EG_MessagesController<EG_MessageHitFX>.RemoveObserver((int)GameEnums.MessageTypes.HitFX, OnBulletHitEffectFXReceived);
            EG_MessagesController<EG_MessageGotHitFX>.RemoveObserver((int)GameEnums.MessageTypes.CharacterGotHitFX, OnGotHitFXReceived);
            EG_MessagesController<EG_MessageStopFX>.RemoveObserver((int)GameEnums.MessageTypes.StopFx, OnStopFX);
            EG_MessagesController<EG_MessageFX>.RemoveObserver((int)GameEnums.MessageTypes.Fx, OnFXReceived);

            // Mirrors the per-type OnFXReceived registrations made in InitPools.
            for (int i = 0; i < fxPrefabs.Length; i++)
            {
                EG_MessagesController<EG_MessageFX>.RemoveObserver((int)fxPrefabs[i].effectTypeId, OnFXReceived);
            }
        }

        /// <summary>
        /// Linear scan that returns the first instance whose GetIsActive is false. Returns null
        /// when the id has no pool or every instance is active.
        /// </summary>
        private BaseFX GetEffectFromPool(int idType)
        {
            BaseFX[] pool ;
            if (effectsPoolDict.TryGetValue(idType, out pool))
            {
                for (int i = 0; i < pool.Length; i++)
                {
                    BaseFX fxInstance = pool[i];
                    if (!fxInstance.GetIsActive)
                    {
                        return fxInstance;
                    }
                }
            }
            
            return null;
        }
        
        private BaseFX GetActiveEffectFromPool(int idType, int handlerId)
        {
            BaseFX[] pool ;
            if (effectsPoolDict.TryGetValue(idType, out pool))
            {
                for (int i = 0; i < pool.Length; i++)
                {
                    BaseFX fxInstance = pool[i];
                    // Matches on the handler id the effect was played with, not on whether it is
                    // active. An id of -1 never matches, so a stop request carrying -1 finds
                    // nothing.
                    if (fxInstance.GetId == handlerId && fxInstance.GetId != -1)
                    {
                        return fxInstance;
                    }
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Returns the first instance whose IsAlive is false, or null when none is free or the id
        /// has no pool.
        /// </summary>
        private BulletHitEffect GetBulletHitEffectFromPool(int idType)
        {
            BulletHitEffect[] pool ;
            if (effectsBulletHitPoolDict.TryGetValue(idType, out pool))
            {
                for (int i = 0; i < pool.Length; i++)
                {
                    BulletHitEffect fxInstance = pool[i];
                    if (!fxInstance.IsAlive)
                    {
                        return fxInstance;
                    }
                }
            }
            
            return null;
        }
        
        
        /// <summary>
        /// Requests beyond the pool size are dropped silently. The transform is moved before
        /// PlayEffect, which also receives the handler id that OnStopFX later matches.
        /// </summary>
        private void OnFXReceived(EG_MessageFX message)
        {
            BaseFX fx = GetEffectFromPool(message.FXId);

            if (fx == null)
            {
                return;
            }
            
            fx.transform.position = message.Position;
            
            fx.PlayEffect(message.HandlerId, message.AnchorPoint);
        }
        
        private void OnHitModifierFXReceived(EG_MessageFX message)
        {
            BulletHitEffect hit = GetBulletHitEffectFromPool(message.FXId);

            if (hit != null)
            {
                hit.PlayHitEffect(message.Position, Vector3.zero);
            }
        }
        
        /// <summary>
        /// One hit can produce two effects. One plays on a BulletHitEffect attached to the struck
        /// object itself; the other is a pooled effect of FXId played with the hit point and
        /// normal.
        /// </summary>
        private void OnBulletHitEffectFXReceived(EG_MessageHitFX message)
        {
            BulletHitEffect surfaceMessage = message.Hit.transform.GetComponent<BulletHitEffect>();
            if (surfaceMessage != null)
            {
                surfaceMessage.PlayHitEffect(message.Hit.point, message.Hit.normal);
            }
            
            //hit from the collided spot
            BulletHitEffect hit = GetBulletHitEffectFromPool(message.FXId);

            if (hit != null)
            {
                hit.PlayHitEffect(message.Hit.point, message.Hit.normal);
            }
        }     
        
        /// <summary>
        /// Only a pooled effect plays here, with the position and normal taken from the message.
        /// </summary>
        private void OnGotHitFXReceived(EG_MessageGotHitFX message)
        {
            //hit from the collided enemy spot
            BulletHitEffect enemyHit = GetBulletHitEffectFromPool(message.FXId);

            if (enemyHit != null)
            {
                enemyHit.PlayHitEffect(message.PositionHit, message.NormalHit);
            }
        }
        
        /// <summary>
        /// Stops the instance that was played with this handler id. Nothing happens when no
        /// instance matches.
        /// </summary>
        private void OnStopFX(EG_MessageStopFX message)
        {
            BaseFX fx = GetActiveEffectFromPool(message.FXId, message.HandlerId);

            if (fx == null)
            {
                return;
            }
            
            fx.StopEffect();
        }
        
        
        /// <summary>
        /// amount is the pool size, effectTypeId is the pool key and message id, and prefab is the
        /// object instantiated amount times.
        /// </summary>
        [System.Serializable]
        public struct PrefabFxType
        {
            public int amount;
            public GameEnums.MessageTypes effectTypeId;
            public GameObject prefab;
        }
    }
}
