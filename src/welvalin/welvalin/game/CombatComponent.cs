/*
 * Manages an entity's primary and secondary weapons. It clones weapon templates into per-entity
 * instances, gives each a pooled GameObject parented to pivots from CombatVisualConfigurations,
 * tracks which primary weapon is selected, and passes ammo, reload and visibility calls on to the
 * BaseWeapon objects. Attacks enter through the DoAttack and DoAttackSecondary overloads, which
 * store a layer mask and then either fire every shot of a burst at once or schedule one EG_Core
 * timer per shot. Each shot scales the ammo damage, calls the weapon's Attack, posts a camera
 * shake, and counts down a burst counter; CheckAttack refuses new bursts while that counter is
 * above zero. InitComponent must run first because it sets the pool, visual config and timer id
 * arrays that the other methods use; IReset restores the idle state and IDestroy stops pending
 * timers.
 */
using UnityEngine;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using System.Collections.Generic;
using System;
using ValriRix;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Takes its lifecycle hooks (InitComponent, IReset, IDestroy, GetId) and the entityId and
    /// canExecuteComponent members it reads from BaseComponent.
    /// </summary>
    [System.Serializable]
    public class CombatComponent : BaseComponent
    {
        /// <summary>
        /// Per-entity clones of the primary weapons, in pivot order. Index 0 is treated as the base
        /// weapon: GetBaseWeapon returns it and RemoveWeapon never removes it.
        /// </summary>
        List<BaseWeapon> weaponsList = new List<BaseWeapon>();
        /// <summary>
        /// Per-entity clones of the secondary weapons. The parameterless secondary overloads and
        /// getters always use index 0.
        /// </summary>
        List<BaseWeapon> secondaryWeaponsList = new List<BaseWeapon>();

        /// <summary>
        /// Source of weapon GameObjects. It is taken from InitComponent's args and must be set
        /// before SetData or AddWeapon run.
        /// </summary>
        private PoolGameController poolGameController;

        /// <summary>
        /// Shots still pending in the current primary burst. It is set to TotalAttackToDo when a
        /// burst starts and counted down by DecreaseAttack, and CheckIfWeaponCanAttack refuses
        /// while it is non-zero.
        /// </summary>
        private int totalAttacks;
        private int totalSecondaryAttacks;

        /// <summary>
        /// Set from data.GetUniqueId in InitComponent. It is passed to every weapon's
        /// InitWeaponSettings and returned by GetId.
        /// </summary>
        private uint characterUniqueId;

        /// <summary>
        /// Index into weaponsList of the shown, active primary weapon. Every current-weapon getter
        /// indexes with it without a bounds check.
        /// </summary>
        private int currentWeaponSelected;

        private Camera activeCamera;

        /// <summary>
        /// -1 (all bits set) means no override. Any other value is passed to the current ammo
        /// pack's SetLayermask by the fire methods, and DecreaseAttack and DecreaseSecondaryAttack
        /// put it back to -1 when a burst ends.
        /// </summary>
        private LayerMask layerMaskToShoot = -1;

        /// <summary>
        /// Found on the attached character in InitComponent. It supplies pivot transforms by
        /// position and the weapon cap used by AddWeapon.
        /// </summary>
        private CombatVisualConfigurations visualConfig;

        public int GetCurrentWeaponId {
            get {
                return currentWeaponSelected;
            }
        }

        /// <summary>
        /// One message instance is reused for every ammo HUD post, both primary and secondary, and
        /// SetData overwrites it before each post.
        /// </summary>
        private EG_MessageUpdateAmmoHud messageUpdateAmmo = new EG_MessageUpdateAmmoHud();
        /// <summary>
        /// Size of the ring of stored timer ids per weapon group. Only the 30 most recent scheduled
        /// ids are kept; older ones are overwritten and are no longer reached by DoStopAttack.
        /// </summary>
        private int totalIdsInPool = 30;
        /// <summary>
        /// Ring buffers of EG_Core timer ids for delayed shots. They are allocated at the end of
        /// InitComponent, and DoStopAttack and DoResetAttack read their Length, so those methods
        /// need InitComponent to have run.
        /// </summary>
        private uint[] timerAttacksPrimaryId;
        private uint[] timerAttacksSecondaryId;
        /// <summary>
        /// Next write positions in the two rings. They wrap modulo totalIdsInPool, so 29 goes to 0.
        /// </summary>
        private int currentTimerIdPrimary = 0;
        private int currentTimerIdSecondary = 0;
        /// <summary>
        /// Reused message instances for the burst-finished posts of each weapon group.
        /// </summary>
        private EG_MessageShootSecondaryDone messageShootSecondaryDone = new EG_MessageShootSecondaryDone();
        private EG_MessageShootDone messageShootDone = new EG_MessageShootDone();

        /// <summary>
        /// Reused for the camera shake posted after every single shot.
        /// </summary>
        private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

        /// <summary>
        /// Indexes directly, so weaponsList must not be empty.
        /// </summary>
        public BaseWeapon GetCurrentWeapon()
        {
            return weaponsList[currentWeaponSelected];
        }

        /// <summary>
        /// Returns null instead of throwing when the index is outside the list.
        /// </summary>
        public BaseWeapon GetWeapon(int arrayPosition)
        {
            if (arrayPosition < 0 || arrayPosition >= weaponsList.Count)
            {
                return null;
            }

            return weaponsList[arrayPosition];
        }

        public BaseWeapon GetSecondaryWeapon(int arrayPosition)
        {
            if (arrayPosition < 0 || arrayPosition >= secondaryWeaponsList.Count)
            {
                return null;
            }

            return secondaryWeaponsList[arrayPosition];
        }

        /// <summary>
        /// Returns the weapon at index 0, or null when there are no primary weapons.
        /// </summary>
        public BaseWeapon GetBaseWeapon() {
            if (weaponsList.Count == 0) {
                return null;
            }

            return weaponsList[0];
        }

        public void SetCamera(Camera cam)
        {
            activeCamera = cam;
        }

        /// <summary>
        /// Indexes the current pack directly, so CurrentPackSlot must be within AmmoPacks here.
        /// </summary>
        public bool GetAmmoIsInfinite() {
            return weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].InfiniteAmmo;
        }

        /// <summary>
        /// Returns 0 when CurrentPackSlot points past the weapon's AmmoPacks. DecreaseAmmo also
        /// uses this value for the HUD.
        /// </summary>
        public int GetCurrentAmmoFromWeapon()
        {
            if (weaponsList[currentWeaponSelected].CurrentPackSlot >= weaponsList[currentWeaponSelected].AmmoPacks.Count) {
                return 0;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].CurrentAmmo;
        }

        /// <summary>
        /// Only the upper bound is checked, so indexSlot must not be negative. Slots at or past
        /// AmmoPacks.Count give 0.
        /// </summary>
        public int GetCurrentAmmoFromWeaponInSlot(int indexSlot)
        {
            if (indexSlot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return 0;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[indexSlot].CurrentAmmo;
        }

        /// <summary>
        /// Reads secondary weapon 0 with no count or slot check, so at least one secondary weapon
        /// must exist.
        /// </summary>
        public int GetCurrentAmmoFromSecondaryWeapon()
        {
            return secondaryWeaponsList[0].AmmoPacks[secondaryWeaponsList[0].CurrentPackSlot].CurrentAmmo;
        }

        /// <summary>
        /// Unlike GetCurrentAmmoFromWeapon, there is no slot bound check, so CurrentPackSlot must
        /// be valid. DecreaseAmmo sends this value to the HUD.
        /// </summary>
        public int GetMaxAmmoAmountFromWeapon()
        {
            return weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].MaxAmmo;
        }

        public int GetMaxAmmoAmountFromWeaponInSlot(int indexSlot)
        {
            if (indexSlot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return 0;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[indexSlot].MaxAmmo;
        }

        /// <summary>
        /// Returns 0 for an out-of-range current slot. Otherwise returns the per-clip capacity
        /// rather than the total maximum.
        /// </summary>
        public int GetMaxAmmoPerClipAmountFromWeapon()
        {
            if (weaponsList[currentWeaponSelected].CurrentPackSlot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return 0;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].MaxBulletsPerClip;
        }

        /// <summary>
        /// Assumes secondary weapon 0 exists and guards only its pack slot.
        /// </summary>
        public int GetMaxAmmoAmountFromSecondaryWeapon()
        {
            if (secondaryWeaponsList[0].CurrentPackSlot >= secondaryWeaponsList[0].AmmoPacks.Count)
            {
                return 0;
            }

            return secondaryWeaponsList[0].AmmoPacks[secondaryWeaponsList[0].CurrentPackSlot].MaxAmmo;
        }

        public int GetMaxAmmoPerClipAmountFromSecondaryWeapon()
        {
            if (secondaryWeaponsList[0].CurrentPackSlot >= secondaryWeaponsList[0].AmmoPacks.Count)
            {
                return 0;
            }

            return secondaryWeaponsList[0].AmmoPacks[secondaryWeaponsList[0].CurrentPackSlot].MaxBulletsPerClip;
        }

        /// <summary>
        /// Returns string.Empty when the current slot points past the packs.
        /// </summary>
        public string GetAmmopackName()
        {
            if (weaponsList[currentWeaponSelected].CurrentPackSlot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return string.Empty;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].ClassName;
        }

        /// <summary>
        /// Only the upper bound of slot is checked. The name is read from the selected primary
        /// weapon's pack in that slot.
        /// </summary>
        public string GetAmmopackName(int slot)
        {
            if (slot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return string.Empty;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[slot].ClassName;
        }

        /// <summary>
        /// Returns null for a slot at or past the pack count. A negative slot is not guarded.
        /// </summary>
        public AmmoPack GetAmmopack(int slot)
        {
            if (slot >= weaponsList[currentWeaponSelected].AmmoPacks.Count)
            {
                return null;
            }

            return weaponsList[currentWeaponSelected].AmmoPacks[slot];
        }

        public int GetDamage()
        {
            return weaponsList[currentWeaponSelected].GetDamage();
        }

        public float GetRadius()
        {
            return weaponsList[currentWeaponSelected].GetRadius();
        }

        public int GetTotalSlots()
        {
            return weaponsList[currentWeaponSelected].TotalSlots;
        }

        /// <summary>
        /// Drops references and destroys weapons, then stops every stored timer id if the EG_Core
        /// instance still exists. The ids are zeroed either way.
        /// </summary>
        public override void IDestroy()
        {
            layerMaskToShoot = -1;
            activeCamera = null;
            visualConfig = null;

            // Primary weapons are destroyed from the last index down and secondaries from the
            // first up. Both lists are cleared afterwards.
            for (int i = weaponsList.Count - 1; i > -1; i--)
            {
                weaponsList[i].Destroy();
            }
            weaponsList.Clear();

            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].Destroy();
            }
            secondaryWeaponsList.Clear();

            // The arrays are null if InitComponent never ran, so they are guarded here, unlike in
            // DoStopAttack.
            if (timerAttacksPrimaryId != null) {
                for (int i = 0; i < timerAttacksPrimaryId.Length; i++) {
                    if (EG_Core.GetInstance() != null) {
                        EG_Core.GetInstance().StopTimerWithID(timerAttacksPrimaryId[i]);
                    }

                    timerAttacksPrimaryId[i] = 0;
                }
            }

            if (timerAttacksSecondaryId != null) {
                for (int i = 0; i < timerAttacksSecondaryId.Length; i++) {
                    if (EG_Core.GetInstance() != null) {
                        EG_Core.GetInstance().StopTimerWithID(timerAttacksSecondaryId[i]);
                    }

                    timerAttacksSecondaryId[i] = 0;
                }
            }
        }

        /// <summary>
        /// Reads the camera from EntityController, sorts args, finds CombatVisualConfigurations on
        /// the attached character, builds the weapons through SetData, initialises each weapon, and
        /// allocates the timer rings last.
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            layerMaskToShoot = -1;

            entityId = data.GetUniqueId;

            Camera camera = transform.GetComponent<EntityController>().GetActiveCamera;

            List <BaseWeapon> weaponsData = null;
            List<BaseWeapon> secondaryWeaponsData = null;
            // The first List<BaseWeapon> in args becomes the primary list and the second the
            // secondary list; any further lists are ignored. If several PoolGameController values
            // are passed, the last one is kept. A primary list is required because SetData reads
            // its Count.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is List<BaseWeapon>) {
                    if (weaponsData == null) {
                        weaponsData = (List<BaseWeapon>)args[i];
                    } else if (secondaryWeaponsData == null) {
                        secondaryWeaponsData = (List<BaseWeapon>)args[i];
                    }
                }
                else if (args[i] is PoolGameController)
                {
                    poolGameController = (PoolGameController) args[i];
                }  
            }

            // visualConfig and poolGameController must both be set before SetData, which uses them
            // for every weapon.
            GameObject characterTransform = transform.GetComponent<EntityController>().GetCharacterAttached;
            visualConfig = characterTransform.GetComponent<CombatVisualConfigurations>();
            
            this.activeCamera = camera;

            characterUniqueId = data.GetUniqueId;

            // Every cloned weapon takes the entity's group type here, while AddWeapon always uses
            // Players.
            SetData(weaponsData, secondaryWeaponsData, data.GetGroupType);

            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].InitWeaponSettings(characterUniqueId, transform);
            }

            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].InitWeaponSettings(characterUniqueId, transform);
            }

            // These arrays exist only after this point, so no attack or stop method may be called
            // before InitComponent finishes.
            timerAttacksPrimaryId = new uint[totalIdsInPool];
            timerAttacksSecondaryId = new uint[totalIdsInPool];
        }

        /// <summary>
        /// Returns the same value as entityId, since both are set from data.GetUniqueId.
        /// </summary>
        public override uint GetId
        {
            get
            {
                return characterUniqueId;
            }
        }

        /// <summary>
        /// Stops any burst and its timers, re-parents every weapon GameObject to its pivot with an
        /// identity local transform, restarts each weapon, zeroes the counters, selects weapon 0
        /// and shows it, then calls IStart.
        /// </summary>
        public override void IReset()
        {
            layerMaskToShoot = -1;

            currentTimerIdPrimary = 0;
            currentTimerIdSecondary = 0;

            // Runs before the counters are reset. It cancels scheduled shots so none can fire into
            // the restarted weapons.
            DoResetAttack();

            // Pivots are fetched by list position, so weapon i always sits on pivot i, as in
            // SetData.
            for (int i = 0; i < weaponsList.Count; i++)
            {
                Transform weaponsPivot = visualConfig.GetWeaponPivotByPosition(i);
                weaponsList[i].WeaponGO.transform.parent = weaponsPivot;
                weaponsList[i].WeaponGO.transform.localScale = Vector3.one;
                weaponsList[i].WeaponGO.transform.localPosition = Vector3.zero;
                weaponsList[i].WeaponGO.transform.localRotation = Quaternion.identity;
                weaponsList[i].RestartWeapon();
            }

            if (secondaryWeaponsList.Count > 0)
            {
                for (int i = 0; i < secondaryWeaponsList.Count; i++)
                {
                    Transform weaponsPivot = visualConfig.GetSecondaryWeaponPivotByPosition(i);
                    secondaryWeaponsList[i].WeaponGO.transform.parent = weaponsPivot;
                    secondaryWeaponsList[i].WeaponGO.transform.localScale = Vector3.one;
                    secondaryWeaponsList[i].WeaponGO.transform.localPosition = Vector3.zero;
                    secondaryWeaponsList[i].WeaponGO.transform.localRotation = Quaternion.identity;
                    secondaryWeaponsList[i].RestartWeapon();
                }
            }

            // Already zeroed by DoResetAttack when the primary list is non-empty; this also covers
            // the empty-list case, where DoResetAttack returns early.
            totalAttacks = 0;
            totalSecondaryAttacks = 0;

            currentWeaponSelected = 0;
            ShowCurrentWeapon();

            // IStart is called last, after weapon 0 is shown and the counters are cleared.
            IStart();
        }

        /// <summary>
        /// Builds weapon instances from the template lists. Each template is cloned, a GameObject
        /// for the prefab named in WeaponStats comes from the pool, it is parented at position i
        /// with scale one, zero position and identity rotation, and the clone gets its GameObject,
        /// visuals pivot and group.
        /// </summary>
        private void SetData(List<BaseWeapon> weapons, List<BaseWeapon> secondaryWeapons, GameEnums.GroupTypes group)
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                Transform weaponsPivot = visualConfig.GetWeaponPivotByPosition(i);
                // The list keeps the Clone, not the passed template instance.
                BaseWeapon weaponsInfo = weapons[i].Clone();
                GameObject weaponGO = poolGameController.CreateWeaponGO(weaponsInfo.WeaponStats.PrefabName);
                weaponGO.transform.parent = weaponsPivot;
                weaponGO.transform.localScale = Vector3.one;
                weaponGO.transform.localPosition = Vector3.zero;
                weaponGO.transform.localRotation = Quaternion.identity;

                Transform visualsPivot = visualConfig.GetWeaponVisualsPivotByPosition(i);
                weaponsInfo.SetWeaponGO(weaponGO, visualsPivot);
                weaponsInfo.SetGroupType(group);
                weaponsList.Add(weaponsInfo);
            }

            // The secondary list is optional; when null, only primary weapons are built.
            if (secondaryWeapons != null)
            {
                for (int i = 0; i < secondaryWeapons.Count; i++)
                {
                    Transform weaponsPivot = visualConfig.GetSecondaryWeaponPivotByPosition(i);
                    BaseWeapon weaponsInfo = secondaryWeapons[i].Clone();
                    GameObject weaponGO = poolGameController.CreateWeaponGO(weaponsInfo.WeaponStats.PrefabName);
                    weaponGO.transform.parent = weaponsPivot;
                    weaponGO.transform.localScale = Vector3.one;
                    weaponGO.transform.localPosition = Vector3.zero;
                    weaponGO.transform.localRotation = Quaternion.identity;

                    Transform visualsPivot = visualConfig.GetSecondaryWeaponVisualsPivotByPosition(i);
                    weaponsInfo.SetWeaponGO(weaponGO, visualsPivot);
                    weaponsInfo.SetGroupType(group);
                    secondaryWeaponsList.Add(weaponsInfo);
                    // Indexing by i matches the entry just added only while secondaryWeaponsList
                    // starts empty. Secondaries start hidden until ShowSecondaryWeapon is called.
                    secondaryWeaponsList[i].ShowWeapon(false);
                }
            }

            // ShowCurrentWeapon reads weaponsList[0], so the primary template list must have at
            // least one entry.
            currentWeaponSelected = 0;
            ShowCurrentWeapon();
        }

        /// <summary>
        /// Adds one more primary weapon at runtime. It does nothing once the list reaches the pivot
        /// count from visualConfig, so the new weapon always has a pivot.
        /// </summary>
        public void AddWeapon(BaseWeapon weapon, Transform characterTransform)
        {
            if (weaponsList.Count >= visualConfig.GetMaxWeaponsDefined) {
                return;
            }

            // The current Count is the index of the pivot the new weapon will occupy. For example,
            // with one weapon held, the new one uses pivot 1.
            Transform weaponsPivot = visualConfig.GetWeaponPivotByPosition(weaponsList.Count);
            BaseWeapon weaponsInfo = weapon.Clone();
            GameObject weaponGO = poolGameController.CreateWeaponGO(weaponsInfo.WeaponStats.PrefabName);
            weaponGO.transform.parent = weaponsPivot;
            weaponGO.transform.localScale = Vector3.one;
            weaponGO.transform.localPosition = Vector3.zero;
            weaponGO.transform.localRotation = Quaternion.identity;

            Transform visualsPivot = visualConfig.GetWeaponVisualsPivotByPosition(weaponsList.Count);
            weaponsInfo.SetWeaponGO(weaponGO, visualsPivot);
            // The group is fixed to Players here, unlike SetData, which uses the entity's group.
            weaponsInfo.SetGroupType(GameEnums.GroupTypes.Players);
            weaponsList.Add(weaponsInfo);

            weaponsInfo.InitWeaponSettings(characterUniqueId, characterTransform);

            // The new weapon unlocks as many ammo slots as weapon 0 has. For example, if weapon 0
            // has 3 slots, UnlockAmmoSlot runs 3 times so both expose the same slots.
            int totalSlots = weaponsList[0].TotalSlots;
            for (int i = 0; i < totalSlots; i++) {
                weaponsInfo.UnlockAmmoSlot();
            }

            ShowCurrentWeapon();
        }

        /// <summary>
        /// Removes only the weapon at index 1, keeping the base weapon at 0. With one weapon or
        /// none it does nothing.
        /// </summary>
        public void RemoveWeapon () {
            if (weaponsList.Count <= 1) {
                return;
            }

            // Both the weapon's own Destroy and the destruction of its GameObject run before the
            // entry leaves the list.
            BaseWeapon weapon = weaponsList[1];
            weapon.Destroy();
            GameObject.Destroy(weapon.WeaponGO);

            weaponsList.RemoveAt(1);

            // Selection falls back to weapon 0, because the removed index may have been the
            // selected one.
            currentWeaponSelected = 0;
            ShowCurrentWeapon();
        }

        /// <summary>
        /// Hides every primary weapon first, then shows all secondaries. It does nothing when there
        /// are no secondaries.
        /// </summary>
        public void ShowSecondaryWeapon()
        {
            if (secondaryWeaponsList.Count < 1) {
                return;
            }

            HidePrimaryWeapons();

            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].ShowWeapon(true);
            }
        }

        /// <summary>
        /// Only hides secondaries. A primary weapon does not reappear until ShowCurrentWeapon is
        /// called.
        /// </summary>
        public void HideSecondaryWeapon()
        {
            if (secondaryWeaponsList.Count < 1)
            {
                return;
            }

            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].ShowWeapon(false);
            }
        }

        /// <summary>
        /// Shows the selected weapon without hiding the others. Callers that switch selection hide
        /// the old one first.
        /// </summary>
        public void ShowCurrentWeapon()
        {
            weaponsList[currentWeaponSelected].ShowWeapon(true);
        }

        public void HidePrimaryWeapons () {
            for (int i = 0; i < weaponsList.Count; i++) {
                weaponsList[i].ShowWeapon(false);
            }
        }

        /// <summary>
        /// Hides both lists. Nothing is shown again until ShowCurrentWeapon or ShowSecondaryWeapon
        /// is called.
        /// </summary>
        public void HideAllWeapons()
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].ShowWeapon(false);
            }

            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].ShowWeapon(false);
            }
        }

        public bool CanReload()
        {
            return weaponsList[currentWeaponSelected].CanReload();
        }

        public bool CanForceReload() {
            return weaponsList[currentWeaponSelected].CanForceReload();
        }

        public void ForceReloadWeapon () {
            weaponsList[currentWeaponSelected].ForceReload();
        }

        public void ReloadWeapon()
        {
            weaponsList[currentWeaponSelected].Reload();
        }

        /// <summary>
        /// Cycles to the next primary weapon and wraps at the end. For example, with 3 weapons,
        /// index 2 becomes 3 and 3 % 3 gives 0. Returns false without changing anything when there
        /// is at most one weapon.
        /// </summary>
        public bool ChangeCurrentWeapon()
        {
            if (weaponsList.Count <= 1)
            {
                return false;
            }

            weaponsList[currentWeaponSelected].ShowWeapon(false);
            currentWeaponSelected = ++currentWeaponSelected % weaponsList.Count;
            weaponsList[currentWeaponSelected].ShowWeapon(true);

            // Re-equalises the pack maxima across weapons after every switch.
            UpdateAmmoType();

            return true;
        }

        /// <summary>
        /// Ignores the call when there is only one weapon or the id is out of range. Otherwise it
        /// swaps visibility and re-equalises ammo maxima like ChangeCurrentWeapon.
        /// </summary>
        public void ChangeToWeapon(int id)
        {
            if (weaponsList.Count <= 1) {
                return;
            }

            if (id < 0 || id >= weaponsList.Count) {
                return;
            }

            weaponsList[currentWeaponSelected].ShowWeapon(false);
            currentWeaponSelected = id;
            weaponsList[id].ShowWeapon(true);

            UpdateAmmoType();
        }

        /// <summary>
        /// The direction goes to every primary weapon, not only the selected one, and the shared
        /// maxima are recomputed afterwards.
        /// </summary>
        public void ChangeAmmoType(int direction)
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].ChangeAmmoType(direction);
            }

            UpdateAmmoType();
        }

        /// <summary>
        /// The pack is added to the same slot on every primary weapon.
        /// </summary>
        public void AddAmmoPack(AmmoPack data, int slot)
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].AddAmmoPack(data, slot);
            }
        }

        public void ReplaceAmmoPack(AmmoPack data, int slot) {
            for (int i = 0; i < weaponsList.Count; i++) {
                weaponsList[i].ReplaceAmmoPack(data, slot);
            }
        }

        /// <summary>
        /// Each primary weapon unlocks one more slot, keeping slot counts in step as AddWeapon
        /// does.
        /// </summary>
        public void UnlockSlot()
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].UnlockAmmoSlot();
            }
        }

        /// <summary>
        /// Acts on every primary weapon's WeaponGO, whether shown or not.
        /// </summary>
        public void HideEffects()
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].WeaponGO.DisableEffects();
            }
        }

        public void ShowEffects()
        {
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].WeaponGO.ActiveEffects();
            }
        }        

        /// <summary>
        /// Unlike the other overloads, this one stores 0 in layerMaskToShoot. Because 0 is not -1,
        /// the fire step passes mask 0 to the ammo's SetLayermask.
        /// </summary>
        public bool DoAttack()
        {
            layerMaskToShoot = 0;
            return DoAttackGeneric(null, null, layerMaskToShoot);
        }

        /// <summary>
        /// These overloads differ only in which of objToAvoid, target and mask they pass; the mask
        /// not given falls back to the stored layerMaskToShoot.
        /// </summary>
        public bool DoAttack(LayerMask layermask)
        {
            return DoAttackGeneric(null, null, layermask);
        }

        public bool DoAttackWithTarget(Transform target, LayerMask layermask)
        {
            return DoAttackGeneric(null, target, layermask);
        }

        /// <summary>
        /// Uses the stored mask, which is -1 after a completed burst, so no override is applied in
        /// that case.
        /// </summary>
        public bool DoAttack(Transform objToAvoid)
        {
            return DoAttackGeneric(objToAvoid, null, layerMaskToShoot);
        }

        /// <summary>
        /// Fires the secondary weapon at weaponindex. The index is not checked here, so callers are
        /// expected to pass it through CheckSecondaryAttack first.
        /// </summary>
        public bool DoAttackSecondary(int weaponindex, Transform objToAvoid)
        {
            return DoAttackSecondaryGeneric(weaponindex, objToAvoid, null, layerMaskToShoot);
        }

        /// <summary>
        /// Always fires secondary weapon 0.
        /// </summary>
        public bool DoAttackSecondary(Transform objToAvoid)
        {
            return DoAttackSecondaryGeneric(objToAvoid, null, layerMaskToShoot);
        }

        public bool DoAttackSecondary(Transform objToAvoid, Transform target)
        {
            return DoAttackSecondaryGeneric(objToAvoid, target, layerMaskToShoot);
        }

        public bool DoAttackWithTarget(Transform target)
        {
            return DoAttackGeneric(null, target, layerMaskToShoot);
        }

        public bool DoAttack(Transform objToAvoid, Transform target)
        {
            return DoAttackGeneric(objToAvoid, target, layerMaskToShoot);
        }

        public bool DoAttack(Transform objToAvoid, LayerMask layermask)
        {
            return DoAttackGeneric(objToAvoid, null, layermask);
        }

        public bool DoAttack(Transform objToAvoid, Transform target, LayerMask layermask)
        {
            return DoAttackGeneric(objToAvoid, target, layermask);
        }

        /// <summary>
        /// Restores the current ammo pack's default mask, stores the requested one for the fire
        /// methods, and then starts either an immediate or a timer-driven burst with the selected
        /// weapon. It always returns true; whether an attack is allowed is decided separately by
        /// CheckAttack.
        /// </summary>
        private bool DoAttackGeneric(Transform objToAvoid, Transform target, LayerMask layermask)
        {
            // This must run before any shot so that a mask set by an earlier burst does not carry
            // over when layermask is -1.
            weaponsList[currentWeaponSelected].AmmoPacks[weaponsList[currentWeaponSelected].CurrentPackSlot].Data.RestoreDefaultLayerMask();
            layerMaskToShoot = layermask;

            // AttackAllAtOnce chooses between firing every shot now with one ammo decrease, and
            // scheduling one timer per shot with an ammo decrease on each.
            if (weaponsList[currentWeaponSelected].WeaponStats.AttackAllAtOnce) {
                PrepareAttackLogic(currentWeaponSelected, objToAvoid, target);
            }
            else {
                PrepareAttackLogicDelayed(currentWeaponSelected, objToAvoid, target);
            }

            return true;
        }

        /// <summary>
        /// Secondary version for a given index. It uses the same restore, store and branch order as
        /// DoAttackGeneric.
        /// </summary>
        private bool DoAttackSecondaryGeneric(int weaponIndex, Transform objToAvoid, Transform target, LayerMask layermask)
        {
            secondaryWeaponsList[weaponIndex].AmmoPacks[secondaryWeaponsList[weaponIndex].CurrentPackSlot].Data.RestoreDefaultLayerMask();
            layerMaskToShoot = layermask;

            if (secondaryWeaponsList[weaponIndex].WeaponStats.AttackAllAtOnce)
            {
                PrepareAttackSecondaryLogic(weaponIndex, objToAvoid, target);
            }
            else
            {
                PrepareAttackSecondaryLogicDelayed(weaponIndex, objToAvoid, target);
            }

            return true;
        }

        /// <summary>
        /// Same as the indexed secondary overload, fixed to secondary weapon 0.
        /// </summary>
        private bool DoAttackSecondaryGeneric(Transform objToAvoid, Transform target, LayerMask layermask)
        {
            secondaryWeaponsList[0].AmmoPacks[secondaryWeaponsList[0].CurrentPackSlot].Data.RestoreDefaultLayerMask();
            layerMaskToShoot = layermask;

            if (secondaryWeaponsList[0].WeaponStats.AttackAllAtOnce)
            {
                PrepareAttackSecondaryLogic(0, objToAvoid, target);
            }
            else
            {
                PrepareAttackSecondaryLogicDelayed(0, objToAvoid, target);
            }

            return true;
        }

        /// <summary>
        /// Cancels the current burst: stops the selected primary weapon, stops and zeroes every
        /// stored timer id in both rings, clears both burst counters and resets next-attack times
        /// on all weapons. Returns early with no primary weapons, leaving secondaries untouched.
        /// </summary>
        public void DoStopAttack()
        {
            if (weaponsList.Count == 0)
            {
                return;
            }

            weaponsList[currentWeaponSelected].StopAttack();

            // Timer ids may be stale or zero, and each is passed to StopTimerWithID regardless.
            // Zeroing marks the slot as free.
            for (int i = 0; i < timerAttacksPrimaryId.Length; i++) {
                if (EG_Core.GetInstance() != null) {
                    EG_Core.GetInstance().StopTimerWithID(timerAttacksPrimaryId[i]);
                }

                timerAttacksPrimaryId[i] = 0;
            }

            for (int i = 0; i < timerAttacksSecondaryId.Length; i++)
            {
                if (EG_Core.GetInstance() != null)
                {
                    EG_Core.GetInstance().StopTimerWithID(timerAttacksSecondaryId[i]);
                }

                timerAttacksSecondaryId[i] = 0;
            }

            // Clearing the counters lets CheckIfWeaponCanAttack and
            // CheckIfSecondaryWeaponCanAttack pass again.
            totalAttacks = 0;
            for (int i = 0; i < weaponsList.Count; i++)
            {
                weaponsList[i].ResetNextAttackTime();
            }

            totalSecondaryAttacks = 0;
            for (int i = 0; i < secondaryWeaponsList.Count; i++)
            {
                secondaryWeaponsList[i].StopAttack();
                secondaryWeaponsList[i].ResetNextAttackTime();
            }
        }

        /// <summary>
        /// Performs the same steps as DoStopAttack. It is called from IReset.
        /// </summary>
        private void DoResetAttack () {
            if (weaponsList.Count == 0) {
                return;
            }

            weaponsList[currentWeaponSelected].StopAttack();

            for (int i = 0; i < timerAttacksPrimaryId.Length; i++) {
                if (EG_Core.GetInstance() != null) {
                    EG_Core.GetInstance().StopTimerWithID(timerAttacksPrimaryId[i]);
                }

                timerAttacksPrimaryId[i] = 0;
            }

            for (int i = 0; i < timerAttacksSecondaryId.Length; i++) {
                if (EG_Core.GetInstance() != null) {
                    EG_Core.GetInstance().StopTimerWithID(timerAttacksSecondaryId[i]);
                }

                timerAttacksSecondaryId[i] = 0;
            }

            totalAttacks = 0;
            for (int i = 0; i < weaponsList.Count; i++) {
                weaponsList[i].ResetNextAttackTime();
            }

            totalSecondaryAttacks = 0;
            for (int i = 0; i < secondaryWeaponsList.Count; i++) {
                secondaryWeaponsList[i].StopAttack();
                secondaryWeaponsList[i].ResetNextAttackTime();
            }
        }

        public bool CheckAmmo()
        {
            return weaponsList[currentWeaponSelected].CheckAmmo();
        }

        /// <summary>
        /// No bounds check; weaponId must be a valid secondary index.
        /// </summary>
        public bool CheckSecondaryWeaponAmmo(int weaponId)
        {
            return secondaryWeaponsList[weaponId].CheckAmmo();
        }

        /// <summary>
        /// Each loop pass overwrites the result, so the value returned is the last primary weapon's
        /// answer, or false when there are no weapons.
        /// </summary>
        public bool CheckIfCanChangeAmmoType()
        {
            bool canChangeAmmo = false;
            for (int i = 0; i < weaponsList.Count; i++)
            {
                canChangeAmmo = weaponsList[i].CheckIfCanChangeAmmoType();
            }

            return canChangeAmmo;
        }

        public bool CheckIfCanAddMoreAmmo(int slot) {
            return weaponsList[currentWeaponSelected].CheckIfCanAddMoreAmmo(slot);
        }

        public bool CheckFirstAmmoPackAdded(int slot) {
            return weaponsList[currentWeaponSelected].CheckFirstAmmoPackAdded(slot);
        }

        /// <summary>
        /// Returns false with no weapons instead of indexing an empty list.
        /// </summary>
        public bool CheckIfIsAttacking()
        {
            if (weaponsList.Count == 0)
            {
                return false;
            }

            return weaponsList[currentWeaponSelected].CheckIfIsAttacking();
        }

        /// <summary>
        /// False for an empty list, an out-of-range id, or a weapon that is not throwable.
        /// </summary>
        public bool CheckIfWeaponIsThrowable(int weaponId)
        {
            if (secondaryWeaponsList.Count == 0)
            {
                return false;
            }

            if (weaponId < 0 || weaponId >= secondaryWeaponsList.Count)
            {
                return false;
            }

            if (!secondaryWeaponsList[weaponId].CheckIfIsThrowable())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The gates run in order: valid index, next-attack time, attack time, then ammo and no
        /// burst in progress. The first failure returns false.
        /// </summary>
        public bool CheckAttack(int weaponId)
        {
            if (!CheckWeapon(weaponId))
            {
                return false;
            }

            if (!CheckIfTimePassedForNextAttack(weaponId))
            {
                return false;
            }

            // CheckIfWeaponCanAttack also requires totalAttacks to be 0, so a second burst cannot
            // start while shots from the first are still pending.
            if (!CheckIfTimePassedForAttack(weaponId) || !CheckIfWeaponCanAttack(weaponId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors CheckAttack for the secondary list and the secondary burst counter.
        /// </summary>
        public bool CheckSecondaryAttack(int weaponId)
        {
            if (!CheckSecondaryWeapon(weaponId))
            {
                return false;
            }

            if (!CheckIfTimePassedForNextAttackSecondary(weaponId))
            {
                return false;
            }

            if (!CheckIfTimePassedForAttackSecondary(weaponId) || !CheckIfSecondaryWeaponCanAttack(weaponId))
            {
                return false;
            }

            return true;
        }

        private bool CheckWeapon(int weaponId)
        {
            if (weaponsList.Count == 0)
            {
                return false;
            }

            if(weaponId < 0 || weaponId >= weaponsList.Count)
            {
                return false;
            }

            return true;
        }

        private bool CheckSecondaryWeapon(int weaponId)
        {
            if (secondaryWeaponsList.Count == 0)
            {
                return false;
            }

            if (weaponId < 0 || weaponId >= secondaryWeaponsList.Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires ammo on the given weapon and no primary shots still pending.
        /// </summary>
        private bool CheckIfWeaponCanAttack(int weaponId)
        {
            if (!weaponsList[weaponId].CheckAmmo())
            {
                return false;
            }

            if (totalAttacks != 0)
            {
                return false;
            }

            return true;
        }

        private bool CheckIfSecondaryWeaponCanAttack(int weaponId)
        {
            if (!secondaryWeaponsList[weaponId].CheckAmmo())
            {
                return false;
            }

            if (totalSecondaryAttacks != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the MaxAmmo of pack slots 1 and 2 on every primary weapon to the smallest value
        /// found among the weapons that have that slot. For example, slot 1 maxima of 60 and 40
        /// both become 40. Slot 0 is never changed.
        /// </summary>
        private void UpdateAmmoType()
        {
            int minAmmoSlot1 = int.MaxValue;
            int minAmmoSlot2 = int.MaxValue;
            for (int i = 0; i < weaponsList.Count; i++)
            {
                // A weapon with more than two packs adds both slots 1 and 2 to the minimums; with
                // exactly two it adds only slot 1.
                if (weaponsList[i].AmmoPacks.Count > 2)
                {
                    if (weaponsList[i].AmmoPacks[2].MaxAmmo < minAmmoSlot2)
                    {
                        minAmmoSlot2 = weaponsList[i].AmmoPacks[2].MaxAmmo;
                    }

                    if (weaponsList[i].AmmoPacks[1].MaxAmmo < minAmmoSlot1)
                    {
                        minAmmoSlot1 = weaponsList[i].AmmoPacks[1].MaxAmmo;
                    }
                }
                else if (weaponsList[i].AmmoPacks.Count > 1)
                {
                    if (weaponsList[i].AmmoPacks[1].MaxAmmo < minAmmoSlot1)
                    {
                        minAmmoSlot1 = weaponsList[i].AmmoPacks[1].MaxAmmo;
                    }
                }
            }

            // A minimum still at int.MaxValue is never applied, because SetMax only runs on
            // weapons that have the slot, and such a weapon would have lowered that minimum.
            for (int i = 0; i < weaponsList.Count; i++)
            {
                if (weaponsList[i].AmmoPacks.Count > 2)
                {
                    weaponsList[i].AmmoPacks[2].SetMax(minAmmoSlot2);
                    weaponsList[i].AmmoPacks[1].SetMax(minAmmoSlot1);
                }
                else if (weaponsList[i].AmmoPacks.Count > 1)
                {
                    weaponsList[i].AmmoPacks[1].SetMax(minAmmoSlot1);
                }
            }
        }

        private bool CheckIfTimePassedForAttack(int weaponId)
        {
            return weaponsList[weaponId].CheckIfTimePassedForAttack();
        }

        private bool CheckIfTimePassedForNextAttack(int weaponId)
        {
            return weaponsList[weaponId].CheckIfTimePassedForNextAttack();
        }

        private bool CheckIfTimePassedForAttackSecondary(int weaponId)
        {
            return secondaryWeaponsList[weaponId].CheckIfTimePassedForAttack();
        }

        private bool CheckIfTimePassedForNextAttackSecondary(int weaponId)
        {
            return secondaryWeaponsList[weaponId].CheckIfTimePassedForNextAttack();
        }

        /// <summary>
        /// Immediate secondary burst. The counter is set to TotalAttackToDo, attack parameters are
        /// set once, ammo drops once, and then every shot fires in the same call.
        /// </summary>
        private void PrepareAttackSecondaryLogic(int weaponId, Transform objToAvoid, Transform target = null)
        {
            totalSecondaryAttacks = secondaryWeaponsList[weaponId].WeaponStats.TotalAttackToDo;
            secondaryWeaponsList[weaponId].SetAttackParameters();
            // Ammo drops once for the whole burst. For example, TotalAttackToDo 3 fires three
            // shots for one decrease.
            DecreaseSecondaryAmmo(weaponId);
            for (int i = 0; i < secondaryWeaponsList[weaponId].WeaponStats.TotalAttackToDo; i++) {
                FireSecondaryLogic(weaponId, objToAvoid, target);
            }
        }

        /// <summary>
        /// Delayed secondary burst. It schedules TotalAttackToDo timers spaced by AttackRate, and
        /// ammo drops per shot inside FireSecondaryLogicDelayed.
        /// </summary>
        private void PrepareAttackSecondaryLogicDelayed(int weaponId, Transform objToAvoid, Transform target = null)
        {
            totalSecondaryAttacks = secondaryWeaponsList[weaponId].WeaponStats.TotalAttackToDo;
            secondaryWeaponsList[weaponId].SetAttackParameters();
            for (int i = 0; i < secondaryWeaponsList[weaponId].WeaponStats.TotalAttackToDo; i++) {
                // The delay for shot i is AttackRate * i. For example, AttackRate 0.2 and 3 shots
                // give 0, 0.2 and 0.4. The callback reaches back through the context passed as
                // this, with weaponId, objToAvoid and target captured.
                timerAttacksSecondaryId[currentTimerIdSecondary] = EG_Singleton<EG_Core>.GetInstance().StartTimerId(secondaryWeaponsList[weaponId].WeaponStats.AttackRate * i, this,
                    (cacheAction) => {
                        (cacheAction.Context as CombatComponent).FireSecondaryLogicDelayed(weaponId, objToAvoid, target);
                    });

                // The ring position wraps, so after 30 scheduled shots new ids replace the oldest
                // stored ones.
                currentTimerIdSecondary = (currentTimerIdSecondary + 1) % totalIdsInPool;
            }
        }

        /// <summary>
        /// Immediate primary burst. The counter is set, parameters are set once, ammo drops once,
        /// and all shots fire synchronously; the last shot's DecreaseAttack ends the burst.
        /// </summary>
        private void PrepareAttackLogic(int weaponId, Transform objToAvoid, Transform target = null)
        {
            totalAttacks = weaponsList[weaponId].WeaponStats.TotalAttackToDo;
            weaponsList[weaponId].SetAttackParameters();
            // DecreaseAmmo also posts the HUD update, once per burst here.
            DecreaseAmmo(weaponId);

            for (int i = 0; i < weaponsList[weaponId].WeaponStats.TotalAttackToDo; i++) {
                FireLogic(weaponId, objToAvoid, target);
            }
        }

        /// <summary>
        /// Delayed primary burst. Unlike the secondary version, it does not call
        /// SetAttackParameters here; FireLogicDelayed calls it before each shot.
        /// </summary>
        private void PrepareAttackLogicDelayed(int weaponId, Transform objToAvoid, Transform target = null) {
            totalAttacks = weaponsList[weaponId].WeaponStats.TotalAttackToDo;

            for (int i = 0; i < weaponsList[weaponId].WeaponStats.TotalAttackToDo; i++) {
                // Shot i is scheduled at AttackRate * i, so the first shot has zero delay. Each id
                // is stored so DoStopAttack can cancel pending shots.
                timerAttacksPrimaryId[currentTimerIdPrimary] = EG_Singleton<EG_Core>.GetInstance().StartTimerId(weaponsList[weaponId].WeaponStats.AttackRate * i, this,
                    (cacheAction) => {
                        (cacheAction.Context as CombatComponent).FireLogicDelayed(weaponId, objToAvoid, target);
                    });

                // The write position wraps at totalIdsInPool, as in the secondary version.
                currentTimerIdPrimary = (currentTimerIdPrimary + 1) % totalIdsInPool;
            }
        }

        /// <summary>
        /// Fires one immediate secondary shot. It is skipped when the component may not execute,
        /// and a skipped shot does not count down totalSecondaryAttacks, which then stays non-zero
        /// until DoStopAttack or IReset clears it.
        /// </summary>
        private void FireSecondaryLogic(int weaponPositionId, Transform objToAvoid, Transform target = null)
        {
            if (!canExecuteComponent) {
                return;
            }

            // Applies the stored mask only when it holds an override, that is, anything other than
            // -1.
            if (layerMaskToShoot != -1)
            {
                secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.SetLayermask(layerMaskToShoot);
            }

            float finalAttackPower = 0f;

            if(JSManager.Instance.eltadexMode) {
                finalAttackPower = -500f;
            }
            else {
                finalAttackPower = secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.Damage * secondaryWeaponsList[weaponPositionId].WeaponStats.AttackPower;
            }

            // For example, Damage 8 and AttackPower 2 give 16, then 20 after the 1.25 factor.
            finalAttackPower *= 1.25f;

            // The value set by UpdateDamage is in place only for the Attack call, since
            // ResetDamage follows directly.
            secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.UpdateDamage((int)finalAttackPower, secondaryWeaponsList[weaponPositionId].WeaponStats.AttackPower);
            secondaryWeaponsList[weaponPositionId].Attack(activeCamera, objToAvoid, target);
            secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.ResetDamage();

            // Counts this shot. On the last one, DecreaseSecondaryAttack posts the burst-finished
            // message.
            DecreaseSecondaryAttack(weaponPositionId);

            // One shake is posted per shot with the weapon's shake settings, reusing the same
            // message instance.
            messageCameraShakeForcedEffect.SetData(secondaryWeaponsList[weaponPositionId].ShakeDuration, secondaryWeaponsList[weaponPositionId].ShakeAmount, secondaryWeaponsList[weaponPositionId].DecreaseShakeFactor, 0);
            EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);
        }

        /// <summary>
        /// Timer callback for one delayed secondary shot. It differs from FireSecondaryLogic in
        /// that ammo drops on every shot.
        /// </summary>
        private void FireSecondaryLogicDelayed(int weaponPositionId, Transform objToAvoid, Transform target = null)
        {
            if (!canExecuteComponent) {
                return;
            }

            if (layerMaskToShoot != -1)
            {
                secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.SetLayermask(layerMaskToShoot);
            }

            // Ammo is decreased and the HUD updated before the damage is computed and the attack
            // runs.
            DecreaseSecondaryAmmo(weaponPositionId);

            float finalAttackPower = 0f;

            if (JSManager.Instance.eltadexMode) {
                finalAttackPower = -500f;
            }
            else {
                finalAttackPower = secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.Damage * secondaryWeaponsList[weaponPositionId].WeaponStats.AttackPower;
            }

            finalAttackPower *= 1.25f;

            secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.UpdateDamage((int)finalAttackPower, secondaryWeaponsList[weaponPositionId].WeaponStats.AttackPower);
            secondaryWeaponsList[weaponPositionId].Attack(activeCamera, objToAvoid, target);
            secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].Data.ResetDamage();

            DecreaseSecondaryAttack(weaponPositionId);

            messageCameraShakeForcedEffect.SetData(secondaryWeaponsList[weaponPositionId].ShakeDuration, secondaryWeaponsList[weaponPositionId].ShakeAmount, secondaryWeaponsList[weaponPositionId].DecreaseShakeFactor, 0);
            EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);
        }

        /// <summary>
        /// Fires one immediate primary shot using the weapon at weaponPositionId. Ammo was already
        /// taken once by PrepareAttackLogic.
        /// </summary>
        private void FireLogic(int weaponPositionId, Transform objToAvoid, Transform target = null)
        {
            if (!canExecuteComponent) {
                return;
            }

            // The mask is written into the current pack's data before the attack, and
            // DoAttackGeneric restores the default at the start of the next burst.
            if (layerMaskToShoot != -1)
            {
                weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.SetLayermask(layerMaskToShoot);
            }

            float finalAttackPower = 0f;

            if (JSManager.Instance.eltadexMode) {
                finalAttackPower = -500f;
            }
            else {
                finalAttackPower = weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.Damage * weaponsList[weaponPositionId].WeaponStats.AttackPower;
            }

            // Final power is ammo Damage times WeaponStats.AttackPower times 1.25, truncated to
            // int when passed on. For example, Damage 10 and AttackPower 1.5 give 15, then 18.75,
            // then 18. In eltadexMode the base is -500 instead, so the value passed is -625.
            finalAttackPower *= 1.25f;

            // The int cast truncates the product before it reaches UpdateDamage, and AttackPower
            // is passed alongside it.
            weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.UpdateDamage((int)finalAttackPower, weaponsList[weaponPositionId].WeaponStats.AttackPower);
            weaponsList[weaponPositionId].Attack(activeCamera, objToAvoid, target);
            weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.ResetDamage();

            // Counts this shot toward the burst. Posting the camera shake afterwards means the
            // ShootDone post from the last shot comes before that shot's shake.
            DecreaseAttack(weaponPositionId);

            messageCameraShakeForcedEffect.SetData(weaponsList[weaponPositionId].ShakeDuration, weaponsList[weaponPositionId].ShakeAmount, weaponsList[weaponPositionId].DecreaseShakeFactor, 0);
            EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);
        }

        /// <summary>
        /// Timer callback for one delayed primary shot. It sets attack parameters and takes one
        /// ammo for every shot.
        /// </summary>
        private void FireLogicDelayed(int weaponPositionId, Transform objToAvoid, Transform target = null)
        {
            if (!canExecuteComponent) {
                return;
            }

            if (layerMaskToShoot != -1)
            {
                weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.SetLayermask(layerMaskToShoot);
            }

            // These run per shot here, whereas the immediate path runs them once per burst.
            weaponsList[weaponPositionId].SetAttackParameters();
            DecreaseAmmo(weaponPositionId);

            float finalAttackPower = 0f;

            if (JSManager.Instance.eltadexMode) {
                finalAttackPower = -500f;
            }
            else {
                finalAttackPower = weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.Damage * weaponsList[weaponPositionId].WeaponStats.AttackPower;
            }

            finalAttackPower *= 1.25f;

            weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.UpdateDamage((int)finalAttackPower, weaponsList[weaponPositionId].WeaponStats.AttackPower);
            weaponsList[weaponPositionId].Attack(activeCamera, objToAvoid, target);
            weaponsList[weaponPositionId].AmmoPacks[weaponsList[weaponPositionId].CurrentPackSlot].Data.ResetDamage();

            DecreaseAttack(weaponPositionId);

            messageCameraShakeForcedEffect.SetData(weaponsList[weaponPositionId].ShakeDuration, weaponsList[weaponPositionId].ShakeAmount, weaponsList[weaponPositionId].DecreaseShakeFactor, 0);
            EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);
        }

        /// <summary>
        /// Counts one primary shot down. While shots remain it returns. On the last shot it clears
        /// the mask override, clamps the counter at 0, resets the weapon's next-attack time and
        /// posts ShootDone with entityId in both fields.
        /// </summary>
        private void DecreaseAttack(int weaponId)
        {
            totalAttacks--;
            // A burst of 3 returns here after shots 1 and 2 and finishes on shot 3.
            if (totalAttacks > 0)
            {
                return;
            }

            // Clearing the mask means later overloads that pass the stored value apply no override
            // unless they set one.
            layerMaskToShoot = -1;
            totalAttacks = 0;
            weaponsList[weaponId].ResetNextAttackTime();

            messageShootDone.SetData(entityId, entityId);
            EG_MessagesController<EG_MessageShootDone>.Post((int)GameEnums.MessageTypes.ShootDone, messageShootDone);
        }

        /// <summary>
        /// Secondary counterpart of DecreaseAttack. It shares layerMaskToShoot with the primary
        /// path and posts SecondaryShootDone instead.
        /// </summary>
        private void DecreaseSecondaryAttack(int weaponId)
        {
            totalSecondaryAttacks--;
            if (totalSecondaryAttacks > 0)
            {
                return;
            }

            layerMaskToShoot = -1;
            totalSecondaryAttacks = 0;
            secondaryWeaponsList[weaponId].ResetNextAttackTime();

            messageShootSecondaryDone.SetData(entityId, entityId);
            EG_MessagesController<EG_MessageShootSecondaryDone>.Post((int)GameEnums.MessageTypes.SecondaryShootDone, messageShootSecondaryDone);
        }

        /// <summary>
        /// Decreases the weapon's ammo and posts UpdateAmmoUI.
        /// </summary>
        private void DecreaseAmmo(int weaponPositionId)
        {
            weaponsList[weaponPositionId].DecreaseAmmo();

            // The ammo figures come from the selected weapon through the getters, while the index
            // field carries weaponPositionId. DoAttackGeneric always passes currentWeaponSelected,
            // so both name the same weapon when the burst starts.
            messageUpdateAmmo.SetData(entityId, (uint)GetCurrentAmmoFromWeapon(), GetMaxAmmoAmountFromWeapon(), (uint)weaponPositionId);
            EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.UpdateAmmoUI, messageUpdateAmmo);
        }

        /// <summary>
        /// Reads the ammo figures straight from the given secondary weapon's current pack and posts
        /// them as UpdateSecondaryAmmoUI, reusing the same message object as the primary path.
        /// </summary>
        private void DecreaseSecondaryAmmo(int weaponPositionId)
        {
            secondaryWeaponsList[weaponPositionId].DecreaseAmmo();

            messageUpdateAmmo.SetData(entityId, (uint)secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].CurrentAmmo, secondaryWeaponsList[weaponPositionId].AmmoPacks[secondaryWeaponsList[weaponPositionId].CurrentPackSlot].MaxAmmo, (uint)weaponPositionId);
            EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.UpdateSecondaryAmmoUI, messageUpdateAmmo);
        }
    }
}
