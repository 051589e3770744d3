/*
 * Runs the pooled projectile system. On each Shoot message it takes a free bullet from a pool and
 * fires it, and atlas bullets also eject a shell casing from a separate ring of case objects. Each
 * frame, atlas bullets and casings are updated together and handed to a BulletRenderer as paired
 * entries before a single draw; GameObject-based secondary ammo is only updated. Hits come back
 * through callbacks installed in Init and become hit-character, hit-modifier or hit-effect
 * messages. Init must run before updating, restarting or destroying, since it copies the pools,
 * sizes the renderer and subscribes to messages; IDestroy removes those subscriptions.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Main weapon controller
    /// </summary>
    [Serializable]
    public class BulletController : IUpdateTimedSystems, IRestart
    {
        /// <summary>
        /// Filled by Unity serialization rather than by Init; Init, IOnUpdate and IOnRestart use it
        /// without a null check, while IDestroy checks it and then clears it.
        /// </summary>
        [SerializeField]
        private BulletRenderer bulletRenderer;

        /// <summary>
        /// Ring index into ammoBulletCaseList shared by both casing methods, so casings of either
        /// colour take turns in one pool.
        /// </summary>
        private int bulletCaseCounter;
        /// <summary>
        /// Gates IOnUpdate; set by ActiveController and by IOnGamePaused.
        /// </summary>
        private bool isActive;


        private int maxBullets;
        private int maxSecondaryAmmo;

        /// <summary>
        /// Filled in Init with shallow copies of the pool arrays: the arrays are new, but the
        /// BaseAmmo objects are the pool's own, so state changes made here are seen by the pool.
        /// </summary>
        private BaseAmmo[] ammoBullets;
        private BaseAmmo[] ammoBulletCaseList;
        private BaseAmmo[] secondaryAmmoBullets;

        AmmoData bulletCaseData;
        AmmoData bulletCaseDataEnemy;


        /// <summary>
        /// Slot where the next GetBullet scan begins; IncreaseBulletLoop keeps it between 0 and
        /// maxBullets - 3.
        /// </summary>
        private int previousIdBulletFired;
        PoolGameController poolGameController;

        public void ActiveController(bool _active)
        {
            isActive = _active;
        }

        /********
		 *Init 
		 *******/
        public void Init(PoolGameController pool)
        {
            this.poolGameController = pool;
            previousIdBulletFired = 0;

            maxBullets = poolGameController.GetTotalBulletsInPool;
            maxSecondaryAmmo = poolGameController.GetTotalSecondaryAmmoInPool;

            // The two casing presets are built the same way and differ only in colour. The first
            // is used for shots from entity ids 0 and 1, the second for every other id.
            bulletCaseData = new AmmoData();
            AtlasData atlasData = new AtlasData();
            atlasData.IdBullet = 4;
            atlasData.Size = 0.5f;
            atlasData.Color = new Color32(80, 199, 255, 255);
            bulletCaseData.Init(atlasData, null, null, GameEnums.BulletNameType.Atlas, 1.5f, 0, 0.5f, 0.0f, 1.0f, 0.3f, 0.0f, 0.0f, 0.1f, GameEnums.TypeMovementBullet.Max, 256);

            bulletCaseDataEnemy = new AmmoData();
            AtlasData atlasData2 = new AtlasData();
            atlasData2.IdBullet = 4;
            atlasData2.Size = 0.5f;
            atlasData2.Color = new Color32(100, 50, 0, 255);
            bulletCaseDataEnemy.Init(atlasData2, null, null, GameEnums.BulletNameType.Atlas, 1.5f, 0, 0.5f, 0.0f, 1.0f, 0.3f, 0.0f, 0.0f, 0.1f, GameEnums.TypeMovementBullet.Max, 256);


            bulletRenderer.InitBulletRenderer();
            // Reserves two renderer entries per main-pool index (bullet and casing) plus five
            // spare. With 10 bullets that is 25 slots, of which IOnUpdate fills 18 each frame.
            bulletRenderer.LoadBullets(maxBullets + maxBullets + 5);//bullets and shootcases
            ammoBullets = new BaseAmmo[poolGameController.GetAmmoPool.Length];
            ammoBullets = (BaseAmmo[])poolGameController.GetAmmoPool.Clone();
            ammoBulletCaseList = new BaseAmmo[poolGameController.GetAmmoCasesPool.Length];
            ammoBulletCaseList = (BaseAmmo[])poolGameController.GetAmmoCasesPool.Clone();

            secondaryAmmoBullets = new BaseAmmo[poolGameController.GetSecondaryAmmoPool.Length];
            secondaryAmmoBullets = (BaseAmmo[])poolGameController.GetSecondaryAmmoPool.Clone();


            // These subscriptions are how shots and explosive modifiers reach this controller;
            // IDestroy removes the same two handlers, so the two calls must stay paired.
            EG_MessagesController<EG_MessageShoot>.AddObserver((int)GameEnums.MessageTypes.Shoot, OnShootInfoReceived);
            EG_MessagesController<EG_MessageExplosiveModifier>.AddObserver((int)GameEnums.MessageTypes.ExplosiveModifier, OnExplosiveModifierReceived);


            // Must come after the arrays are copied, because it writes callbacks into the copied
            // pool objects.
            SetBulletsCallbacks();
        }

        private void SetBulletsCallbacks()
        {
            //we add to each ammo the callback function to execute
            for (int i = 0; i < maxBullets; i++)
            {
                // Main-pool bullets report single-target hits; secondary ammo reports area hits
                // through OnAreaOfDamageHitCallback.
                ammoBullets[i].OnBulletHitCallback = new BaseAmmo.onBulletHitCallback(OnBulletHitCallback);
            }
            for (int i = 0; i < maxSecondaryAmmo; i++)
            {
                secondaryAmmoBullets[i].OnBulletHitCallback = new BaseAmmo.onBulletHitCallback(OnAreaOfDamageHitCallback);
            }

        }
        /********
		 *IDestroy 
		 *******/
        public void IDestroy()
        {
            // Drops the casing presets and the reusable message objects before unsubscribing and
            // destroying the pooled ammo.
            bulletCaseData = null;
            bulletCaseDataEnemy = null;

            messageHitCharacters = null;
            messageEmptyHitFX = null;
            messageHitModifiers = null;

            EG_MessagesController<EG_MessageShoot>.RemoveObserver((int)GameEnums.MessageTypes.Shoot, OnShootInfoReceived);
            EG_MessagesController<EG_MessageExplosiveModifier>.RemoveObserver((int)GameEnums.MessageTypes.ExplosiveModifier, OnExplosiveModifierReceived);


            // Walks backwards over both main arrays with one index, so the casing array must be at
            // least maxBullets long.
            for (int i = maxBullets - 1; i > -1; i--)
            {
                if (ammoBullets[i] != null)
                    ammoBullets[i].Destroy();
                if (ammoBulletCaseList[i] != null)
                    ammoBulletCaseList[i].Destroy();

            }
            for (int i = maxSecondaryAmmo - 1; i > -1; i--)
            {
                if (secondaryAmmoBullets[i] != null)
                    secondaryAmmoBullets[i].Destroy();
            }

            if (bulletRenderer != null)
            {
                bulletRenderer.DestroyBulletRenderer();
                bulletRenderer = null;
            }


        }

        /********
		 *IOnRestart 
		 *******/
        public void IOnRestart()
        {
            // Resets both cursors, so the next shot scans from slot 0 and the next casing uses
            // slot 0.
            bulletCaseCounter = 0;
            previousIdBulletFired = 0;

            for (int i = 0; i < maxBullets; i++)
            {
                ammoBullets[i].AmmoDead();
            }
            // Casings are cleared over the full case array length, while bullets use maxBullets.
            for (int i = 0; i < ammoBulletCaseList.Length; i++)
            {
                ammoBulletCaseList[i].AmmoDead();
            }

            for (int i = 0; i < maxSecondaryAmmo; i++)
            {
                secondaryAmmoBullets[i].AmmoDead();
            }

            bulletRenderer.ClearRenderer();
        }

        /***********
		 *Shoot bullet
		 ***********/

        private void Shoot(Transform objToAvoid, BaseWeapon weapon, Camera camera, uint entityid, Vector3 pos, Vector3 directionToShoot, GameEnums.TypeMovementBullet typeBullet, GameEnums.GroupTypes group)
        {
            // The weapon's current pack decides the path: an Atlas id uses the main pool, and any
            // other id uses the secondary pool.
            AmmoData ammoData = weapon.AmmoPacks[weapon.CurrentPackSlot].Data;

            if (ammoData.Id == GameEnums.BulletNameType.Atlas)
            {
                BaseAmmo ammoBullet = GetBullet();
                // Null means no free slot was found from the scan start onward; the shot is
                // dropped and no casing is ejected.
                if (ammoBullet == null)
                {
                    return;
                }
                ammoBullet.Shoot(ammoData, camera, entityid, pos, directionToShoot, typeBullet, group);

                if (ammoData.Atlas != null)
                {//only the weapons with atlas will create shell casings
                    // Entity ids 0 and 1 get bulletCaseData and any other id gets the enemy
                    // preset. The casing starts from the weapon's first attack point whichever
                    // point fired the bullet.
                    if (entityid < 2)
                    {
                        BulletCaseShoot(pos, directionToShoot, weapon.WeaponGO.GetAttackPoints[0]);
                    }
                    else
                    {
                        BulletCaseShootEnemy(pos, directionToShoot, weapon.WeaponGO.GetAttackPoints[0]);
                    }
                }
            }
            else
            {//the bullet is a GO so is not atlas bullet
                // Secondary slots are matched by ammo id, so a shot only draws from slots built
                // for its ammo type. If none of them is free, nothing is fired.
                BaseAmmo ammoBullet = GetSecondaryBullet(ammoData.Id);
                if (ammoBullet == null)
                {
                    return;
                }
                // Each secondary shot binds a GameObject taken from the pool by prefab name before
                // firing.
                ammoBullet.SetTransform(poolGameController.GetWeaponAmmoFromPool(ammoData.Physical.PrefabName).transform);

                ammoBullet.Shoot(ammoData, camera, entityid, objToAvoid, pos, directionToShoot, group);
            }


        }

        public void IOnUpdate(float time = 0)
        {
            if (isActive)
            {


                int idRenderCounter = 0;

                // Covers indices 0 to maxBullets - 2. Each index updates one bullet and the casing
                // at the same index and gives the renderer two entries, with an empty entry
                // standing in for a dead or hidden object. With maxBullets 10 that is 9 indices
                // and 18 entries.
                for (int i = 0; i < maxBullets - 1; i++)
                {
                    BaseAmmo ammoBullet = ammoBullets[i];
                    ammoBullet.Update();

                    BaseAmmo ammoBulletCase = ammoBulletCaseList[i];
                    ammoBulletCase.Update();

                    // Bullets must also pass IsDrawable; casings only need to be alive.
                    if (ammoBullet.IsAlive && ammoBullet.IsDrawable())
                    {
                        bulletRenderer.UpdateRenderer(ammoBullet.Direction, ammoBullet.Position, ammoBullet.GetRotation(), ammoBullet.GetSize(), ammoBullet.GetDataBulletId(), ammoBullet.GetColor(), ref idRenderCounter);
                    }
                    else
                    {
                        bulletRenderer.UpdateEmptyRenderer(ref idRenderCounter);
                    }

                    if (ammoBulletCase.IsAlive)
                    {
                        bulletRenderer.UpdateRenderer(ammoBulletCase.Direction, ammoBulletCase.Position, ammoBulletCase.GetRotation(), ammoBulletCase.GetSize(), ammoBulletCase.GetDataBulletId(), ammoBulletCase.GetColor(), ref idRenderCounter);
                    }
                    else
                    {
                        bulletRenderer.UpdateEmptyRenderer(ref idRenderCounter);
                    }
                }

                // One draw after all of this frame's entries are written.
                bulletRenderer.DrawRenderer();

                // Secondary ammo gets no renderer entries; it is only updated, and only while
                // alive.
                for (int i = 0; i < maxSecondaryAmmo; i++)
                {
                    BaseAmmo ammoBullet = secondaryAmmoBullets[i];
                    if (ammoBullet.IsAlive)
                        ammoBullet.Update();
                }
            }
        }

        public void IOnGamePaused(bool ispaused)
        {
            // Pausing clears the flag IOnUpdate checks, and unpausing sets it even if
            // ActiveController(false) was called earlier.
            isActive = !ispaused;
        }

        private void IncreaseBulletLoop()
        {
            previousIdBulletFired++;
            // Wraps back to 0 when the cursor reaches maxBullets - 2. With 10 bullets the cursor
            // runs 0 to 7 and then returns to 0.
            if (previousIdBulletFired == maxBullets - 2)//bullet cases pool are the same size of the main pool
                previousIdBulletFired = 0;
        }

        private BaseAmmo GetSecondaryBullet(GameEnums.BulletNameType id)
        {
            // Returns the first dead slot whose ammo id matches, in array order; live slots of
            // that id are passed over.
            for (int i = 0; i < maxSecondaryAmmo; i++)
            {
                if (secondaryAmmoBullets[i].GetAmmoData.Id == id)
                {
                    BaseAmmo ammoBullet = secondaryAmmoBullets[i];
                    if (!ammoBullet.IsAlive)
                    {
                        return ammoBullet;
                    }
                }
            }
            return null;
        }


        private BaseAmmo GetBullet()
        {
            // Scans from the stored cursor to the end of the pool without wrapping, and advances
            // the cursor once per slot checked. With 10 bullets, cursor 6, slot 6 alive and slot 7
            // free: checking slot 6 moves the cursor to 7, checking slot 7 moves it to 8, which
            // wraps to 0, and slot 7 is returned.
            for (int i = previousIdBulletFired; i < maxBullets; i++)
            {
                BaseAmmo ammoBullet = ammoBullets[i];
                IncreaseBulletLoop();
                if (!ammoBullet.IsAlive)
                {
                    return ammoBullet;
                }

            }

            return null;
        }

        private void BulletCaseShoot(Vector3 position, Vector3 direction, Transform originTransform)
        {
            // Ring over the whole case array. A slot is shot again even if its casing is still
            // alive.
            if (bulletCaseCounter >= ammoBulletCaseList.Length)
                bulletCaseCounter = 0;

            BaseAmmo ammoBullet = ammoBulletCaseList[bulletCaseCounter];
            // Casings always pass entity 0 and group Max, whatever entity fired.
            ammoBullet.Shoot(bulletCaseData, originTransform, 0, position, direction, GameEnums.GroupTypes.Max);
            bulletCaseCounter++;

        }
        private void BulletCaseShootEnemy(Vector3 position, Vector3 direction, Transform originTransform)
        {
            if (bulletCaseCounter >= ammoBulletCaseList.Length)
                bulletCaseCounter = 0;

            BaseAmmo ammoBullet = ammoBulletCaseList[bulletCaseCounter];
            ammoBullet.Shoot(bulletCaseDataEnemy, originTransform, 0, position, direction, GameEnums.GroupTypes.Max);
            bulletCaseCounter++;

        }

        /// <summary>
        /// A single instance is refilled and posted for every non-character hit instead of
        /// allocating one per hit.
        /// </summary>
        EG_MessageHitFX messageEmptyHitFX = new EG_MessageHitFX();
        private void OnBulletHitCallback(CallbacksAmmo.AmmoCallback callback)
        {

            CallbacksAmmo.Bullet bullet = callback as CallbacksAmmo.Bullet;

            // What was hit decides the message: a transform with an IHitableCharacter gets damage
            // messages, and anything else gets a hit-effect message at the hit point and normal.
            IHitableCharacter hitableCharacter = bullet.Hit.transform.GetComponent<IHitableCharacter>();
            if (hitableCharacter != null)
            {
                //can be only character or helicopters cages.something hitted
                if (callback.Modifier != null)
                {
                    // With a modifier, plain damage is posted only when non-zero, but the modifier
                    // message is always posted, so a zero-damage modifier bullet still reports a
                    // modifier hit.
                    if (bullet.Damage != 0)
                    {
                        messageHitCharacters.SetData(bullet.IdEntityWhoShoot, bullet.Damage, hitableCharacter.IGetId, bullet.ImpactForce, bullet.Hit.point, bullet.Hit.normal, bullet.Group, bullet.BulletTypeName);
                        EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                    }
                    messageHitModifiers.SetData(bullet.IdEntityWhoShoot, hitableCharacter.IGetId, bullet.Damage, bullet.Modifier, bullet.Group, bullet.LayerMaskValue, bullet.Radius);
                    EG_MessagesController<EG_MessageHitModifierCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, messageHitModifiers);
                }
                else
                {

                    messageHitCharacters.SetData(bullet.IdEntityWhoShoot, bullet.Damage, hitableCharacter.IGetId, bullet.ImpactForce, bullet.Hit.point, bullet.Hit.normal, bullet.Group, bullet.BulletTypeName);
                    EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                }
            }
            else
            {
                //something else, send a message with the necessary information 
                messageEmptyHitFX.SetData(bullet.Hit, bullet.Hit.point, bullet.Hit.normal, 152);

                EG_MessagesController<EG_MessageHitFX>.Post((int)GameEnums.MessageTypes.HitFX, messageEmptyHitFX);
            }
        }

        /// <summary>
        /// Reused message instances shared by both hit callbacks and refilled before each post.
        /// </summary>
        EG_MessageHitCharacters messageHitCharacters = new EG_MessageHitCharacters();
        EG_MessageHitModifierCharacters messageHitModifiers = new EG_MessageHitModifierCharacters();

        private void OnAreaOfDamageHitCallback(CallbacksAmmo.AmmoCallback callback)
        {


            CallbacksAmmo.AreaOfDamage area = callback as CallbacksAmmo.AreaOfDamage;
            uint lastIdHit = 99999999;
            // Hits holds TotalColliders valid entries. An entry is skipped only when it belongs to
            // the same character as the previously accepted entry, so colliders of one character
            // in a row count once: ids A, A, B, A give hits to A, B and A.
            for (int i = 0; i < area.TotalColliders; i++)
            {
                IHitableCharacter hitableCharacter = area.Hits[i].transform.GetComponent<IHitableCharacter>();
                if (hitableCharacter != null && lastIdHit != hitableCharacter.IGetId)
                {
                    if (callback.Modifier != null)
                    {
                        if (area.Damage != 0)
                        {
                            // Area hits carry the area position and a zero normal instead of a
                            // contact point.
                            messageHitCharacters.SetData(area.IdEntityWhoShoot, area.Damage, hitableCharacter.IGetId, area.ImpactForce, area.Position, Vector3.zero, area.Group, area.BulletTypeName);
                            EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                        }
                        messageHitModifiers.SetData(area.IdEntityWhoShoot, hitableCharacter.IGetId, area.Damage, area.Modifier, area.Group, area.LayerMaskValue, area.Radius);
                        EG_MessagesController<EG_MessageHitModifierCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, messageHitModifiers);
                    }
                    else
                    {
                        messageHitCharacters.SetData(area.IdEntityWhoShoot, area.Damage, hitableCharacter.IGetId, area.ImpactForce, area.Position, Vector3.zero, area.Group, area.BulletTypeName);
                        EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
                    }

                    lastIdHit = hitableCharacter.IGetId;
                }
            }


        }

        private void OnShootInfoReceived(EG_MessageShoot attack)
        {
            // The fire position is the attack point at index TotalAttacks, and the direction is
            // the weapon's own Direction.
            Shoot(attack.ObjToAvoid, attack.Weapon, attack.Camera, attack.Weapon.GetCharacterId, attack.Weapon.WeaponGO.GetAttackPoints[attack.TotalAttacks].position, attack.Weapon.Direction, attack.TypeBullet, attack.Group);

        }

        private void OnExplosiveModifierReceived(EG_MessageExplosiveModifier message)
        {
            // Explosive modifiers reuse the area-hit path, so they post the same per-character
            // messages as secondary ammo.
            OnAreaOfDamageHitCallback(message.ExplosiveCallback);
        }

    }//bc

}
