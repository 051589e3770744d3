/*
 * Lobs a Rigidbody shell along ammoMovement's arc and detonates once the transform's height is
 * within 0.4 of zero. Detonation reports colliders within RadiusCollision through
 * OnBulletHitCallback, posts a big explosion FX and calls AmmoDead. AmmoDead moves the object away
 * but leaves IsAlive true until a 0.1 s EG_Core timer runs DisableObjectAfterTime. isEnabled gates
 * Movement separately from IsAlive. As a result, the shell stops moving at once but cannot be shot
 * again until that delay has passed.
 */
namespace welvalin.welvalin.game 
{
	using UnityEngine;
	using global::welvalin.welvalin.data;
    using global::welvalin.welvalin.util;
	using global::welvalin.welvalin.core;

	[System.Serializable]
	public class MortarAmmo : BaseAmmo
	{
		private Transform tr;
		private Rigidbody rb;
		private int totalCollidersFound;
		/// <summary>
		/// This flag is separate from IsAlive, so a dead shell can stop moving while IsAlive still
		/// blocks Shoot.
		/// </summary>
		private bool isEnabled;
		/// <summary>
		/// Holds the id of the delayed-disable timer, and is reset to 0 once that timer has run.
		/// </summary>
		private uint timerAmmoDeadId;

		private Vector3 outsidePos = new Vector3( -40000,-40000,-30000);

		private Collider[] colliders = new Collider[30];
		private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
		private EG_MessageFX explosionMessage = new EG_MessageFX();

        private WeaponVisualEffect[] weaponEffects;

        public override void SetTransform(Transform _transform)
		{
			tr = _transform;
			rb = tr.GetComponent<Rigidbody>();
            if (weaponEffects == null) {
                weaponEffects = tr.GetComponents<WeaponVisualEffect>();
            }
		}

		public override void Destroy() {
            ammoData.ResetDamage();
			Position = outsidePos;
			IsAlive = false;
			IdWhoShoot = 0;
			OnBulletHitCallback = null;
			colliders = null;
			isEnabled = false;
			if(rb != null) {
				rb.MovePosition(outsidePos);
				if(tr != null) {
					tr.gameObject.SetActive(false);
				}
				tr = null;
			}
			// Stopping the timer keeps DisableObjectAfterTime from running after teardown.
			if(EG_Singleton<EG_Core>.GetInstance() != null) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAmmoDeadId);
			}
			base.Destroy();
		}

		public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
		{
			// Returning false while alive also covers the 0.1 s window after AmmoDead, before
			// DisableObjectAfterTime clears IsAlive.
			if(IsAlive == true)	{
				return false;
			}
			
			IdWhoShoot = entityID;
            ammoData.Init(bulletdefinition.Atlas,bulletdefinition.Physical,bulletdefinition.Modifier,bulletdefinition.Id, bulletdefinition.Speed,bulletdefinition.Damage,
				          bulletdefinition.Lifetime, bulletdefinition.RadiusCollision, bulletdefinition.ImpactForce, bulletdefinition.EffectSpeed, bulletdefinition.DirectionEffectSpeed,
				          bulletdefinition.Gravity, bulletdefinition.Thickness, bulletdefinition.TypeBullet, bulletdefinition.LayerMaskValue);
			
			IsAlive = true;
			Position = positionToShoot;
			Direction = directionShoot;
			oldPosition = Position;
			
			if(tr != null && rb != null) {
				tr.position = Position;
				tr.rotation = Quaternion.LookRotation(directionShoot);
				rb.MovePosition(Position);
				rb.MoveRotation(tr.rotation);
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
			
				float gravity = Physics.gravity.magnitude;
				// Uses the Speed that Init has just stored. As in the other shells, distance =
				// Speed / (2·Speed/g) = g/2, so with gravity 9.81 it is about 4.9 for any non-zero
				// Speed.
				float angle = Mathf.Sqrt (2 * gravity * ammoData.Speed);
				float flightDuration = 2 * ammoData.Speed / gravity;
				float distance = ammoData.Speed / flightDuration;
			
				ammoMovement.Init(Position, ammoData.Speed, Direction, angle, distance, 7.8f, ammoData.Gravity, ammoData.TypeBullet);
			}
			
			//area of damage callback
			explosiveCallback.IdEntityWhoShoot = IdWhoShoot;
			explosiveCallback.BulletId = this.Id;
			explosiveCallback.Damage = ammoData.Damage;
			explosiveCallback.Group = group;
			explosiveCallback.ImpactForce = ammoData.ImpactForce;
			explosiveCallback.Radius = ammoData.RadiusCollision;
			explosiveCallback.LayerMaskValue = ammoData.LayerMaskValue;
			
			totalCollidersFound = 0;
			// isEnabled is set only after every field is ready, so Movement never runs on a
			// half-initialised shot.
			isEnabled = true;

            if(weaponEffects != null) {
                for(int i = 0;i < weaponEffects.Length;i++) {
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

		public override void AmmoDead()
		{
			ammoData.ResetDamage();

			Position = outsidePos;
			isEnabled = false;
			IdWhoShoot = 0;
			// Only tr is tested before rb is used, so the two are assumed to be set together.
			if(tr != null) {
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				tr.position = outsidePos;
			}

            if(weaponEffects != null) {
                for(int i = 0;i < weaponEffects.Length;i++) {
                    weaponEffects[i].DisableEffect();
                }
			}

			// IsAlive is cleared only when this timer fires, so the slot stays reserved for 0.1 s
			// after detonation.
			timerAmmoDeadId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, 
			                                                                   true, 
			                                                                   this, 
			                                                                   (cacheAction) => {
				(cacheAction.Context as MortarAmmo).DisableObjectAfterTime();
			});
		}

		private void Movement()
		{
			if(isEnabled == false) {
				return;
			}
			
			// Velocity is rewritten every frame, and collisions or forces from the physics engine
			// last at most one step.
			rb.velocity = ammoMovement.Movement(out rotation);
			if(CheckGroundCollision() == true) {
				BulletTimeoutExplosion();
            }
		}

		private bool CheckGroundCollision() 
		{
			// Passes the world height, 0 and 0.4 to Helpers.IsApproximately. Its result alone
			// decides detonation, since Lifetime is not checked.
			return Helpers.IsApproximately(tr.position.y, 0, 0.4f);		
		}
		
		private void BulletTimeoutExplosion()
		{
			totalCollidersFound = Physics.OverlapSphereNonAlloc(rb.position, ammoData.RadiusCollision, colliders, ammoData.LayerMaskValue);
			if(totalCollidersFound > 0) {
				if(OnBulletHitCallback != null) {
					explosiveCallback.Hits = colliders;
					explosiveCallback.TotalColliders = totalCollidersFound;
					explosiveCallback.Position = tr.position;
					OnBulletHitCallback(explosiveCallback);
				}
			}
			// The FX is posted whether or not anything was hit, at the shell's position before
			// AmmoDead moves it away.
			explosionMessage.SetData((int)GameEnums.MessageTypes.ExplosionBigFX, tr.position, tr, 0);
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, explosionMessage);
			AmmoDead();
		}
		
		/// <summary>
		/// This is the final step of death. Clearing tr means Shoot will skip its transform and arc
		/// setup until SetTransform is called again.
		/// </summary>
		private void DisableObjectAfterTime() 
		{
			if(tr != null) {
				tr.gameObject.SetActive(false);
				tr = null;
			}
			timerAmmoDeadId = 0;
			IsAlive = false;
		}
	}
}
