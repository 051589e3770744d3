/*
 * Defines the ammunition side of weapons. AmmoPack tracks the loaded clip (CurrentAmmo) against a
 * reserve (MaxAmmo) and decides when a reload may happen. BaseAmmo and its three subclasses are
 * reusable projectile slots: a slot is free while IsAlive is false, a Shoot overload fills its
 * AmmoData from a definition and marks it alive, and Update then moves it each frame. It stops
 * when it hits, times out or, for bullets with a camera, leaves the view, and AmmoDead then parks
 * it far away and frees it, directly or after a short timer. Hits are reported through
 * OnBulletHitCallback with a payload object that each projectile keeps and refills on every shot.
 */
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using ValriRix;
using System;
using UnityEngine;


namespace welvalin.welvalin.game
{
    /// <summary>
    /// Ammo bookkeeping for one weapon: CurrentAmmo is what sits in the clip and MaxAmmo is the
    /// reserve that reloads draw from, capped by TotalMaxAmmo; with InfiniteAmmo the reserve is
    /// ignored and reloads just refill the clip to NumInitialBullets.
    /// </summary>
    [Serializable]
	public class AmmoPack
	{
        public string ClassName { get; private set; }
        public string NameId { get; private set; }
        public bool InfiniteAmmo { get; private set; }
        public int CurrentAmmo { get; private set; }
        public int Cost { get; private set; }
        public int NumInitialBullets { get; private set; }
        public int InitialClips { get; private set; }
        public int MaxBulletsPerClip { get; private set; }
        public int MaxAmmo { get; private set; }
        public AmmoData Data { get; private set; }
        public int TotalMaxAmmo { get; private set; }
        public int TotalClips { get; private set; }
        public int TotalClipsPurchased { get { return totalClipsPurchased; } }

        /// <summary>
        /// Counts packs bought since the reserve last emptied; AddPack and InitWithMax raise it,
        /// ReloadNormal recomputes it from the remaining reserve, and Restart rebuilds the reserve
        /// from it.
        /// </summary>
        private int totalClipsPurchased = 0;

        public AmmoPack()
        {
            Data = new AmmoData();
        }

        /// <summary>
        /// Field-by-field copy used by Clone; Data goes through AmmoData.Clone rather than being
        /// assigned directly.
        /// </summary>
        public AmmoPack(AmmoPack newData)
        {
            Data = newData.Data.Clone();
            ClassName = newData.ClassName;
            NameId = newData.NameId;
            InfiniteAmmo = newData.InfiniteAmmo;
            CurrentAmmo = newData.CurrentAmmo;
            Cost = newData.Cost;
            NumInitialBullets = newData.NumInitialBullets;
            InitialClips = newData.InitialClips;
            MaxBulletsPerClip = newData.MaxBulletsPerClip;
            MaxAmmo = newData.MaxAmmo;
            TotalMaxAmmo = newData.TotalMaxAmmo;
            TotalClips = newData.TotalClips;
            totalClipsPurchased = newData.totalClipsPurchased;
        }

        public AmmoPack Clone()
        {
            return new AmmoPack(this);
        }

        /// <summary>
        /// Starts a fresh pack with a full clip of numStartbullets and a reserve of numStartbullets
        /// times initialClips, so 10 bullets and 3 clips give MaxAmmo 30 and MaxBulletsPerClip 30 /
        /// 3 = 10; the purchase count starts at zero.
        /// </summary>
        public void Init(AmmoData data, int cost, bool infinite, string classname, string nameid, int numStartbullets, int initialClips, int totalMaxAmmo)
        {
            Data = new AmmoData(data);
            InfiniteAmmo = infinite;
            ClassName = classname;
            NameId = nameid;
            Cost = cost;
            InitialClips = initialClips;
            NumInitialBullets = numStartbullets;
            CurrentAmmo = numStartbullets;
            MaxAmmo = NumInitialBullets * InitialClips;
            MaxBulletsPerClip = MaxAmmo / InitialClips;
            TotalClips = initialClips;
            totalClipsPurchased = 0;
            TotalMaxAmmo = totalMaxAmmo;
        }

        /// <summary>
        /// Refills the clip and rebuilds the reserve from the purchase count, capped at
        /// TotalMaxAmmo: with NumInitialBullets 10, two packs bought and TotalMaxAmmo 15, MaxAmmo
        /// becomes 20 and is clamped to 15.
        /// </summary>
        public void Restart()
        {
            CurrentAmmo = InfiniteAmmo ? NumInitialBullets : MaxBulletsPerClip;
            MaxAmmo = NumInitialBullets * totalClipsPurchased;
            MaxAmmo = Mathf.Clamp(MaxAmmo, 0, TotalMaxAmmo);
        }

        /// <summary>
        /// Sets a new clip size, counts it as one more pack bought and empties the clip, so a
        /// reload is needed before firing; packs with InfiniteAmmo are left untouched.
        /// </summary>
        public void InitWithMax(int maxBulletsPerClip)
        {
            if (InfiniteAmmo) return;
            MaxBulletsPerClip = maxBulletsPerClip;
            totalClipsPurchased++;
            CurrentAmmo = 0;
        }

        /// <summary>
        /// Overwrites the reserve directly, without the TotalMaxAmmo clamp that AddPack and Restart
        /// apply.
        /// </summary>
        public void SetMax(int value)
        {
            MaxAmmo = value;
        }

        /// <summary>
        /// Adds bullets to the reserve, clamped to the range 0 to TotalMaxAmmo, and grows
        /// TotalClips by whole clips only: adding 25 bullets with a clip of 10 adds 2 clips.
        /// </summary>
        public void AddPack(int numBulletsToAdd)
        {
            if (InfiniteAmmo) return;
            MaxAmmo += numBulletsToAdd;
            MaxAmmo = Mathf.Clamp(MaxAmmo, 0, TotalMaxAmmo);
            TotalClips += numBulletsToAdd / MaxBulletsPerClip;
            totalClipsPurchased++;
        }

        /// <summary>
        /// Spends one bullet from the clip and never goes below zero; nothing is spent while the
        /// JSManager singleton has eltadexMode set.
        /// </summary>
        public void DecreaseAmmo()
        {
            if (Singleton<JSManager>.Instance.eltadexMode) return;
            CurrentAmmo--;
            if (CurrentAmmo <= 0)
            {
                CurrentAmmo = 0;
            }
        }

        /// <summary>
        /// isForced separates a reload asked for with a partly used clip from an automatic one that
        /// is allowed only once the clip is empty; InfiniteAmmo picks which rule set applies.
        /// </summary>
        public bool CanReload(bool isForced = false)
        {
            if (InfiniteAmmo) return CanReloadInfinite(isForced);
            return CanReloadNormal(isForced);
        }

        public void Reload()
        {
            if (InfiniteAmmo)
            {
                ReloadInfinite();
                return;
            }

            ReloadNormal();
        }

        /// <summary>
        /// Adding the missing count leaves CurrentAmmo exactly at NumInitialBullets, whatever it
        /// held before.
        /// </summary>
        private void ReloadInfinite()
        {
            int available = NumInitialBullets - CurrentAmmo;
            CurrentAmmo += available;
        }

        /// <summary>
        /// available is the free room in the clip. When the reserve holds more than that, the clip
        /// is filled from the reserve: clip 10, CurrentAmmo 3 and MaxAmmo 25 give CurrentAmmo 10,
        /// MaxAmmo 18, TotalClips 1 and 18 / 10 + 1 = 2 packs counted.
        /// </summary>
        private void ReloadNormal()
        {
            int available = MaxBulletsPerClip - CurrentAmmo;
            if (MaxAmmo - available > 0)
            {
                CurrentAmmo += available;
                MaxAmmo -= available;
                TotalClips = MaxAmmo / MaxBulletsPerClip;
                // Keeping TotalClips between 1 and 100 means a reserve smaller than one clip still
                // shows one clip.
                TotalClips = Mathf.Clamp(TotalClips, 1, 100);
                totalClipsPurchased = MaxAmmo <= 0 ? 0 : (MaxAmmo / NumInitialBullets) + 1;
            }
            else
            {
                // The reserve fits into the clip or fills it exactly, so all of it moves in:
                // CurrentAmmo 3 with MaxAmmo 5 ends at 8 with an empty reserve and the purchase
                // count reset.
                CurrentAmmo += MaxAmmo;
                MaxAmmo = 0;
                TotalClips = 1;
                totalClipsPurchased = 0;
            }
        }

        /// <summary>
        /// A forced reload is allowed while the clip holds fewer than NumInitialBullets; an
        /// automatic one only when the clip is empty.
        /// </summary>
        private bool CanReloadInfinite(bool isForced = false)
        {
            if (isForced)
            {
                if (CurrentAmmo >= NumInitialBullets) return false;
                return true;
            }
            return CurrentAmmo <= 0;
        }

        /// <summary>
        /// Both cases need a non-empty reserve; a forced reload also needs room in the clip, and an
        /// automatic one needs the clip empty.
        /// </summary>
        private bool CanReloadNormal(bool isForced = false)
        {
            if (isForced)
            {
                if (CurrentAmmo < MaxBulletsPerClip && MaxAmmo > 0)
                {
                    return true;
                }
            }
            else
            {
                if (CurrentAmmo <= 0 && MaxAmmo > 0)
                {
                    return true;
                }
            }            
            return false;
        }
	}

    /// <summary>
    /// Per-frame trajectory state for a projectile; Movement returns a position for the
    /// straight-flying types but, for Grenade, a vector that GrenadeAmmo assigns as a Rigidbody
    /// velocity.
    /// </summary>
    [Serializable]
    public class AmmoMovement
    {
        private float speed;
        private float rotation;
        private float verticalSpeed;
        private float horizontalSpeed;
        private float gravity;
        private float verticalFallOff;
        private Vector3 direction;
        private Vector3 position;
        private GameEnums.TypeMovementBullet typeBullet;

        public void Init(Vector3 position, float speed, Vector3 direction, float verticalSpeed, float horizontalSpeed, float gravity, float verticalFallOff, GameEnums.TypeMovementBullet typeBullet)
        {
            this.position = position;
            this.speed = speed;
            this.direction = direction;
            this.horizontalSpeed = horizontalSpeed;
            this.verticalSpeed = verticalSpeed;
            this.gravity = gravity;
            this.verticalFallOff = verticalFallOff;
            this.typeBullet = typeBullet;
        }

        /// <summary>
        /// Straight, Missile and any unlisted type advance the stored position by direction * speed
        /// * deltaTime, so speed 50 at 0.02 s per frame moves 1 unit; Mine returns only that
        /// single-frame step without adding it to the previous position.
        /// </summary>
        public Vector3 Movement(out float rotation)
        {
            switch (typeBullet)
            {
                case GameEnums.TypeMovementBullet.Straight:
                    position += direction * speed * Time.deltaTime;
                    break;
                case GameEnums.TypeMovementBullet.Grenade:
                    // The horizontal part follows direction.x and direction.z scaled by
                    // horizontalSpeed + speed and ignores direction.y; the vertical part is
                    // verticalSpeed scaled by verticalFallOff, and verticalSpeed then drops by
                    // horizontalSpeed * gravity per second, bending the arc downward.
                    position = new Vector3(direction.x * (horizontalSpeed + speed), verticalSpeed * verticalFallOff, direction.z * (horizontalSpeed + speed));
                    verticalSpeed -= horizontalSpeed * (Time.deltaTime * gravity);
                    break;
                case GameEnums.TypeMovementBullet.Mine:
                    position = direction * speed * Time.deltaTime;
                    break;
                case GameEnums.TypeMovementBullet.Missile:
                    position += direction * speed * Time.deltaTime;
                    break;
                default:
                    position += direction * speed * Time.deltaTime;
                    break;
           }
           rotation = this.rotation;
           return position;
        }
    }

    /// <summary>
    /// Base for pooled projectile slots. Each subclass overrides only the Shoot overload it
    /// supports while the others return false or do nothing, so a caller must use the overload that
    /// matches the concrete type.
    /// </summary>
    [Serializable]
	public abstract class BaseAmmo
	{
        protected AmmoData ammoData = new AmmoData();
        protected AmmoMovement ammoMovement = new AmmoMovement();
        protected Vector3 oldPosition;
        protected float rotation;
        protected float size;
        protected int id;
        /// <summary>
        /// Color returned by GetColor when the data has no Atlas.
        /// </summary>
        private Color32 emptyColor;
        protected BaseAmmo()
        {
        }

        //Properties
        public uint IdWhoShoot { get; protected set; } 
        public bool IsAlive { get; protected set; } 
        public Vector3 Direction { get; protected set; }
        public Vector3 Position { get; protected set; }
        public int Id { get { return id; } }
        public AmmoData GetAmmoData { get { return ammoData; } }

        /// <summary>
        /// Raised by subclasses on a hit or an explosion; the payload passed belongs to the
        /// projectile and is reused, so its fields are overwritten by the next shot.
        /// </summary>
        public delegate void onBulletHitCallback(CallbacksAmmo.AmmoCallback callback);
        public onBulletHitCallback OnBulletHitCallback;

        /// <summary>
        /// Prepares a slot with its pool id and new data and movement objects; the slot starts
        /// dead, so it can be fired.
        /// </summary>
        public void Init(int id)
        {
            IsAlive = false;
            this.id = id;
            ammoData = new AmmoData();
            ammoMovement = new AmmoMovement();
        }

        /// <summary>
        /// -1 marks a definition without an Atlas.
        /// </summary>
        public int GetDataBulletId()
        {
            if (ammoData.Atlas == null) return -1;
            return ammoData.Atlas.IdBullet;
        }

        public float GetSize()
        {
            return size;
        }

        public Color32 GetColor()
        {
            if (ammoData.Atlas == null) return emptyColor;
            return ammoData.Atlas.Color;
        }

        public int GetDamage()
        {
            return ammoData.Damage;
        }

        public float GetRotation()
        {
            return rotation;
        }

        /// <summary>
        /// Only projectiles whose data has an Atlas are drawn, in line with the fallbacks in
        /// GetDataBulletId and GetColor.
        /// </summary>
        public bool IsDrawable()
        {
            if (ammoData.Atlas == null) return false;
            return true;
        }

        /// <summary>
        /// A slot can be fired only while it is not alive; every Shoot override checks IsAlive the
        /// same way.
        /// </summary>
        public bool CheckIfCanShootBullet()
        {
            if (!IsAlive) return true;
            return false;
        }

        /// <summary>
        /// Drops all hit subscribers; the subclass overrides park the projectile before calling
        /// this.
        /// </summary>
        public virtual void Destroy()
        {
            OnBulletHitCallback = null;
        }

        public virtual void SetTransform(Transform _transform)
        {
        }

        public virtual bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.TypeMovementBullet overrideType, GameEnums.GroupTypes group)
        {
            return false;
        }

        public virtual bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {
            return false;
        }

        public virtual bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {
            return false;
        }

        public virtual bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.TypeMovementBullet overrideType, GameEnums.GroupTypes group)
        {
            return false;
        }

        public virtual void Shoot(AmmoData bulletdefinition, Transform originTransform, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {
        }

        public abstract void Update();

        public abstract void AmmoDead();
	}

    /// <summary>
    /// Fast projectile that sweeps a sphere along each frame's movement and dies on its first hit,
    /// on leaving the camera view, or when its lifetime runs out.
    /// </summary>
    [Serializable]
    public class BulletAmmo : BaseAmmo
    {
        private int totalHits;
        private Camera camera;

        public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {
            // Uses the movement type of the new bullet definition.
            return ShootInternal(bulletdefinition, camera, entityID, positionToShoot, directionShoot, bulletdefinition.TypeBullet, group);
        }

        /// <summary>
        /// Same as the other overload, but the caller picks the movement type instead of the
        /// definition's TypeBullet.
        /// </summary>
        public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.TypeMovementBullet typeBullet, GameEnums.GroupTypes group)
        {
            return ShootInternal(bulletdefinition, camera, entityID, positionToShoot, directionShoot, typeBullet, group);
        }

        public override void Update()
        {
            Movement();
        }

        /// <summary>
        /// Loads the definition into this slot's own ammoData through Init instead of keeping
        /// bulletdefinition, and fills the reusable hit payload once per shot, so a hit only has to
        /// add the RaycastHit.
        /// </summary>
        private bool ShootInternal(AmmoData bulletdefinition, Camera camera, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.TypeMovementBullet typeBullet, GameEnums.GroupTypes group)
        {
            if (IsAlive) return false;

            this.camera = camera;
            totalHits = 0;
            size = 0.0f;
            if(bulletdefinition.Atlas != null)
            {
                // Size varies by 0.1 either side of the atlas size, so 0.5 gives a value from 0.4
                // to 0.6; without an Atlas it stays 0.
                size = UnityEngine.Random.Range(bulletdefinition.Atlas.Size - 0.1f, bulletdefinition.Atlas.Size + 0.1f);
            }
            IdWhoShoot = entityID;
            ammoData.Init(bulletdefinition.Atlas, bulletdefinition.Physical, bulletdefinition.Modifier, bulletdefinition.Id, bulletdefinition.Speed, bulletdefinition.Damage, bulletdefinition.Lifetime, bulletdefinition.RadiusCollision, bulletdefinition.ImpactForce, bulletdefinition.EffectSpeed,
                bulletdefinition.DirectionEffectSpeed, bulletdefinition.Gravity, bulletdefinition.Thickness, bulletdefinition.TypeBullet, bulletdefinition.LayerMaskValue);
            IsAlive = true;
            // Starting the sweep origin at the muzzle makes the first frame's sphere cast cover
            // the path from the muzzle.
            oldPosition = positionToShoot;
            Position = positionToShoot;
            Direction = directionShoot;
            rotation = 0.0f;
            
            callbackBullet.Modifier = ammoData.Modifier;
            callbackBullet.IdEntityWhoShoot = IdWhoShoot;
            callbackBullet.BulletId = Id;
            callbackBullet.Damage = ammoData.Damage;
            callbackBullet.Group = group;
            callbackBullet.ImpactForce = ammoData.ImpactForce;
            callbackBullet.LayerMaskValue = ammoData.LayerMaskValue;
            callbackBullet.Radius = ammoData.RadiusCollision;
            SetMovementType(typeBullet);

            return true;        
        }

        /// <summary>
        /// Only position, speed, direction and type matter for these bullets; the grenade-only
        /// parameters are passed as zero.
        /// </summary>
        private void SetMovementType(GameEnums.TypeMovementBullet typeBullet)
        {
            ammoMovement.Init(Position, ammoData.Speed, Direction, 0.0f, 0.0f, 0.0f, 0.0f, typeBullet);
        }
        /// <summary>
        /// Lifetime is counted down first, then the new position comes from ammoMovement and the
        /// frame's displacement is kept in calculatedDirection.
        /// </summary>
        private void Movement()
        {
            if (!IsAlive) return;
            ammoData.ChangeLifeTime(-Time.deltaTime);
            Position = ammoMovement.Movement(out rotation);
            
            calculatedDirection = Position - oldPosition;
            if (camera != null)
            {
                // Leaving the camera view kills the bullet without any hit callback; with no
                // camera the check is skipped.
                if (!Helpers.IsWithinViewport(camera, Position))
                {
                    AmmoDead();
                    return;
                }
            }

            if (calculatedDirection.magnitude > 0.0f)
            {
                // The sweep starts at last frame's position, uses the data's Thickness as radius
                // and reaches 0.06 past the displacement, so moving 1 unit casts 1.06; the buffer
                // holds at most three hits and only hits[0] is reported.
                totalHits = Physics.SphereCastNonAlloc(oldPosition, ammoData.Thickness, calculatedDirection.normalized, hits, calculatedDirection.magnitude + 0.06f, (int)ammoData.LayerMaskValue);
                if (totalHits > 0)
                {
                    if (OnBulletHitCallback != null)
                    {
                        callbackBullet.Hit = hits[0];
                        OnBulletHitCallback(callbackBullet);
                    }
                    AmmoDead();
                    return;
                }
            }
            // oldPosition advances only after the sweep so the next frame casts from here; the
            // lifetime check comes last, so the final frame still moves and tests for hits.
            oldPosition = Position;          
            if (ammoData.Lifetime <= 0.0f)
            {
                AmmoDead();
            }
        }

        /// <summary>
        /// Parks the bullet at outsidePos, far from the play area, and frees the slot for the next
        /// Shoot.
        /// </summary>
        public override void AmmoDead()
        {
            Position = outsidePos;
            oldPosition = outsidePos;
            IdWhoShoot = 0;
            ammoData.ResetDamage();
            IsAlive = false;
        }

        /// <summary>
        /// Same parking as AmmoDead, plus dropping the hit subscribers here and again in the base.
        /// </summary>
        public override void Destroy()
        {
            Position = outsidePos;
            oldPosition = outsidePos;
            IdWhoShoot = 0;
            ammoData.ResetDamage();
            OnBulletHitCallback = null;
            IsAlive = false;
            base.Destroy();
        }
        private Vector3 outsidePos = new Vector3(-40000.0f, -40000.0f, -30000.0f);
        /// <summary>
        /// Reused buffer for SphereCastNonAlloc, so each frame's sweep allocates no array.
        /// </summary>
        RaycastHit[] hits = new RaycastHit[3];
        private Vector3 calculatedDirection = Vector3.positiveInfinity;
        private CallbacksAmmo.Bullet callbackBullet = new CallbacksAmmo.Bullet();
    }

    /// <summary>
    /// Ejected casing: flies straight in world space, spins and shrinks until its lifetime ends,
    /// with no collision test and no hit callback.
    /// </summary>
    [Serializable]
    public class BulletCaseAmmo : BaseAmmo
    {
        private Vector3 outsidePos = new Vector3(-40000.0f, -40000.0f, -30000.0f);
        private Vector3 dirBullets = Vector3.zero;
        private float rotationSpeed = 1.0f;

        /// <summary>
        /// Offsets are applied in originTransform's local space and converted back to world space,
        /// so the casing appears beside and ahead of the weapon however it faces: the local
        /// position gets x in the range -0.2 to 0 and z plus 0.7, and the local direction gets
        /// (ranDirY, -5, -0.5) added.
        /// </summary>
        public override void Shoot(AmmoData bulletdefinition, Transform originTransform, uint entityID, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {
            if (IsAlive) return; 

            float ranDirX = UnityEngine.Random.Range(-0.2f, 0.0f);
            float ranDirY = UnityEngine.Random.Range(-0.8f, 0.2f);

            rotationSpeed = UnityEngine.Random.Range(1.0f, 15.0f);
            dirBullets = new Vector3(ranDirY, -5.0f, -0.5f);
            rotation = 0.0f;
            IdWhoShoot = entityID;

            // RadiusCollision and ImpactForce are fixed at 0 and 1 here instead of being taken
            // from the definition.
            ammoData.Init(bulletdefinition.Atlas, bulletdefinition.Physical, bulletdefinition.Modifier, bulletdefinition.Id, bulletdefinition.Speed, bulletdefinition.Damage, bulletdefinition.Lifetime, 0.0f, 1.0f, bulletdefinition.EffectSpeed,
                bulletdefinition.DirectionEffectSpeed, bulletdefinition.Gravity, bulletdefinition.Thickness, bulletdefinition.TypeBullet, bulletdefinition.LayerMaskValue);
            oldPosition = positionToShoot;

            Vector3 localPosBullets = originTransform.InverseTransformPoint(positionToShoot);
            localPosBullets += new Vector3(ranDirX, 0.0f, 0.7f);
            Position = originTransform.TransformPoint(localPosBullets);

            Vector3 localDirection = originTransform.InverseTransformDirection(directionShoot);
            localDirection += dirBullets;
            Direction = originTransform.TransformDirection(localDirection);
            // Atlas.Size is read without the null check that BulletAmmo makes, so the definition
            // needs an Atlas; the size is then randomized from 80% of it to 0.05 above it, so 0.5
            // gives 0.4 to 0.55.
            size = bulletdefinition.Atlas.Size;
            size = UnityEngine.Random.Range(size * 0.8f, size + 0.05f);
            IsAlive = true;
        }

        public override void Update()
        {
            Movement();
        }

        /// <summary>
        /// rotation grows each second by rotationSpeed, which is picked between 1 and 15 at shot
        /// time.
        /// </summary>
        private void Movement()
        {
            if (!IsAlive) return;
            ammoData.ChangeLifeTime(-Time.deltaTime);
            Position += Direction * (ammoData.Speed * Time.deltaTime);
            oldPosition = Position;
            rotation += rotationSpeed * Time.deltaTime;
            // Shrinks toward 0.01 by a fraction of deltaTime * Lifetime * 6.5 per frame, so
            // shrinking slows as lifetime runs out: at 0.02 s and Lifetime 1 the fraction is 0.13,
            // taking 0.5 to about 0.436.
            size = Mathf.Lerp(size, 0.01f, Time.deltaTime * ammoData.Lifetime * 6.5f);
            if (ammoData.Lifetime <= 0.0f)
            {
                AmmoDead();
            }
        }

        /// <summary>
        /// Parks and frees the casing; unlike BulletAmmo it leaves damage as it is.
        /// </summary>
        public override void AmmoDead()
        {
            Position = outsidePos;
            oldPosition = outsidePos;
            IsAlive = false;
            IdWhoShoot = 0;
        }
    }

    /// <summary>
    /// Grenade backed by a scene object with a Rigidbody: its velocity is set each frame from an
    /// arc, and once the fuse runs out, Lifetime seconds after the throw, it collects the colliders
    /// within RadiusCollision, reports them and posts an explosion effect message.
    /// </summary>
    [Serializable]
    public class GrenadeAmmo : BaseAmmo
    {
        private Vector3 outsidePos = new Vector3(-40000.0f, -40000.0f, -30000.0f);
        private Transform tr;
        private Rigidbody rb;
        private Collider[] colliders = new Collider[20];
        private int totalCollidersFound;
        private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
        private double timer;
        private EG_MessageFX explosionMessage = new EG_MessageFX();

        private uint timerAmmoDeadId;

        private WeaponVisualEffect[] weaponEffects;
        private bool isEnabled;
        /// <summary>
        /// Must run before Shoot for the grenade to move, since Shoot sets up the body and
        /// trajectory only when tr and rb exist; the visual effects are looked up only the first
        /// time.
        /// </summary>
        public override void SetTransform(Transform _transform)
        {
            tr = _transform;            
            rb = tr.GetComponent<Rigidbody>();
            if(weaponEffects == null)
            {
                weaponEffects = tr.GetComponents<WeaponVisualEffect>();
            }
        }

        /// <summary>
        /// Parks and hides the object, drops its references, and stops any pending disable timer so
        /// DisableObjectAfterTime cannot run afterwards.
        /// </summary>
        public override void Destroy()
        {
            ammoData.ResetDamage();
            Position = outsidePos;
            IsAlive = false;
            isEnabled = false;
            IdWhoShoot = 0;
            OnBulletHitCallback = null;
            if (rb != null)
            {
                rb.MovePosition(outsidePos);
                if (tr != null)
                {
                    tr.gameObject.SetActive(false);
               }
                tr = null;
                rb = null;
            }

            if(EG_Core.GetInstance() != null)
            {
                EG_Core.GetInstance().StopTimerWithID(timerAmmoDeadId);
            }
           
            base.Destroy();
        }

        /// <summary>
        /// The body is placed at the muzzle facing the throw direction, with all velocity cleared
        /// before the arc starts.
        /// </summary>
        public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
        {    
            if (IsAlive) return false;
            IdWhoShoot = entityID;
            ammoData.Init(bulletdefinition.Atlas, bulletdefinition.Physical, bulletdefinition.Modifier, bulletdefinition.Id, bulletdefinition.Speed, bulletdefinition.Damage, bulletdefinition.Lifetime, bulletdefinition.RadiusCollision, bulletdefinition.ImpactForce, bulletdefinition.EffectSpeed,
                bulletdefinition.DirectionEffectSpeed, bulletdefinition.Gravity, bulletdefinition.Thickness, bulletdefinition.TypeBullet, bulletdefinition.LayerMaskValue);
            IsAlive = true;
            Position = positionToShoot;
            Direction = directionShoot;
            oldPosition = Position;
            if (tr != null && rb != null)
            {
                tr.position = Position;
                tr.rotation = Quaternion.LookRotation(directionShoot);
                rb.MovePosition(Position);
                rb.MoveRotation(tr.rotation);
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;

                // Vy is the launch speed that reaches a height of Speed under gravity g, and Vx =
                // Speed / (2 * Speed / g) always equals g / 2: with g 9.81 and Speed 5, Vy is
                // about 9.9 and Vx about 4.9.
                float gravity = Physics.gravity.magnitude;
                float Vy = Mathf.Sqrt(2.0f * gravity * ammoData.Speed);
                float time = 2.0f * ammoData.Speed / gravity;
                float Vx = ammoData.Speed / time;
                // Vy and Vx become the arc's vertical and horizontal speeds with a fixed drop
                // factor of 7.8; the data's Gravity is passed as verticalFallOff and scales the
                // vertical velocity.
                ammoMovement.Init(Position, ammoData.Speed, Direction, Vy, Vx, 7.8f, ammoData.Gravity, ammoData.TypeBullet);
            }

         
            explosiveCallback.IdEntityWhoShoot = IdWhoShoot;
            explosiveCallback.BulletId = Id;
            explosiveCallback.BulletTypeName = ammoData.Id;
            explosiveCallback.Damage = ammoData.Damage;
            explosiveCallback.Group = group;
            explosiveCallback.ImpactForce = ammoData.ImpactForce;
            explosiveCallback.Radius = ammoData.RadiusCollision;
            explosiveCallback.LayerMaskValue = ammoData.LayerMaskValue;
            // Start of the fuse; Movement compares the elapsed Time.time with Lifetime instead of
            // counting the lifetime down.
            timer = Time.time;
            totalCollidersFound = 0;
            isEnabled = true;
            // Effects are switched off and on again for every throw, including a grenade reused
            // from the pool.
            if (weaponEffects != null)
            {
                for (int i = 0; i < weaponEffects.Length; i++)
                {
                    weaponEffects[i].DisableEffect();
                    weaponEffects[i].EnableEffect();
                }
            }
            return true;
        }

        public override void Update()
        {
            Movement();
        }

        /// <summary>
        /// Stops and parks the grenade but leaves IsAlive true; the slot is freed only when the 0.1
        /// s timer calls DisableObjectAfterTime, so Shoot refuses it until then.
        /// </summary>
        public override void AmmoDead()
        {       
            ammoData.ResetDamage();
            Position = outsidePos;
            isEnabled = false;
            IdWhoShoot = 0;
            if (tr != null)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                tr.position = outsidePos;
            }

            if (weaponEffects != null)
            {
                for (int i = 0; i < weaponEffects.Length; i++)
                {
                    weaponEffects[i].DisableEffect();
                }
            }
            // The lambda reaches the grenade only through the timer's Context, passed here as
            // this, and the returned id is kept so that Destroy can stop the timer.
            timerAmmoDeadId = EG_Core.GetInstance().StartTimerId(0.1f, true, this, (EG_Timer cacheAction) =>
              {
                 (cacheAction.Context as GrenadeAmmo).DisableObjectAfterTime();
              });
        }

        /// <summary>
        /// Gated by isEnabled rather than IsAlive, so a grenade waiting for its disable timer no
        /// longer moves or explodes again.
        /// </summary>
        private void Movement()
        {
            if (!isEnabled) return;
           
            if ((Time.time - timer) >= ammoData.Lifetime)
            {
                BulletTimeoutExplosion();
                return;
            }
            // The arc drives the Rigidbody's velocity, and the physics step moves the body.
            rb.velocity = ammoMovement.Movement(out rotation);
        }

        /// <summary>
        /// colliders is a shared buffer of 20; the callback gets the whole array together with
        /// TotalColliders, and only that many leading entries belong to this explosion. The effect
        /// message is posted even when nothing was found.
        /// </summary>
        private void BulletTimeoutExplosion()
        {
            totalCollidersFound = Physics.OverlapSphereNonAlloc(rb.position, ammoData.RadiusCollision, colliders, (int)ammoData.LayerMaskValue);

            if (totalCollidersFound > 0)
            {
                if(OnBulletHitCallback != null)
                {
                    explosiveCallback.Hits = colliders;
                    explosiveCallback.TotalColliders = totalCollidersFound;
                    explosiveCallback.Position = tr.position;
                    OnBulletHitCallback(explosiveCallback);
                }                
            }
            explosionMessage.SetData((int)GameEnums.MessageTypes.ExplosionNormalFX, tr.position, tr, 0);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.ExplosionsGroupFX, explosionMessage);
            AmmoDead();
        }

        /// <summary>
        /// Hides the object and drops tr and rb, so SetTransform has to supply them again before
        /// the next throw can move anything; clearing IsAlive finally frees the slot.
        /// </summary>
        private void DisableObjectAfterTime()
        {
            if (tr != null)
            {
                tr.gameObject.SetActive(false);
                tr = null;
                rb = null;
            }
            timerAmmoDeadId = 0;
            IsAlive = false;
        }
    }
}
