/*
 * Flies a missile by writing ammoMovement's position straight to the transform each frame. It
 * sweeps a sphere from the previous position to catch anything passed between frames. A sweep hit
 * leads to an area query over RadiusCollision. Only when that query finds colliders does the
 * missile report them, post an explosion FX and die; otherwise it keeps flying. When Lifetime runs
 * out, it reports whatever is in range and explodes regardless. WeaponVisualEffect components on
 * the transform are restarted on Shoot and turned off on death.
 */
namespace welvalin.welvalin.game 
{
	using UnityEngine;
	using global::welvalin.welvalin.data;
    using global::welvalin.welvalin.util;

	[System.Serializable]
	public class MissileAmmo : BaseAmmo
	{
		private Transform tr;
		private int totalCollidersFound;
		private int totalHits;
		/// <summary>
		/// Shoot sets this false, and AmmoDead and Destroy set it true. Movement checks it so the
		/// lifetime explosion can fire only once per shot.
		/// </summary>
		private bool wasDestroyed;

		/// <summary>
		/// Only whether the sweep hit anything is used, so two slots are enough.
		/// </summary>
		private RaycastHit[] hits = new RaycastHit[2];
		private Collider[] colliders = new Collider[20];

		private Vector3 outsidePos = new Vector3( -40000,-40000,-30000);
		private Vector3 calculatedDirection = Vector3.positiveInfinity;

        private WeaponVisualEffect[] weaponEffects;
        
        private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
		private EG_MessageFX explosionMessage = new EG_MessageFX();

		public override void SetTransform(Transform _transform)
		{
			tr = _transform;
			// The effects are looked up once per instance and kept across SetTransform calls until
			// Destroy clears them.
			if (weaponEffects == null) {
                weaponEffects = tr.GetComponents<WeaponVisualEffect>();
            }
		}

        public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
		{
			if(IsAlive == false) {
				IdWhoShoot = entityID;
				wasDestroyed = false;
                ammoData.Init(bulletdefinition.Atlas,bulletdefinition.Physical,bulletdefinition.Modifier,bulletdefinition.Id, bulletdefinition.Speed,bulletdefinition.Damage,
				              bulletdefinition.Lifetime, bulletdefinition.RadiusCollision, bulletdefinition.ImpactForce, bulletdefinition.EffectSpeed, bulletdefinition.DirectionEffectSpeed,
				              bulletdefinition.Gravity, bulletdefinition.Thickness, bulletdefinition.TypeBullet, bulletdefinition.LayerMaskValue);
				
				IsAlive = true;
				Position = positionToShoot;
				Direction = directionShoot;	
				
				oldPosition = Position;
				
				if(tr != null) {
					tr.position = Position;
					tr.rotation = Quaternion.LookRotation(directionShoot);
				}

				//area of damage callback
				explosiveCallback.IdEntityWhoShoot = IdWhoShoot;
				explosiveCallback.BulletId = this.Id;
				explosiveCallback.Damage = ammoData.Damage;
				explosiveCallback.Group = group;
				explosiveCallback.ImpactForce = ammoData.ImpactForce;
				explosiveCallback.Radius = ammoData.RadiusCollision;
				explosiveCallback.LayerMaskValue = ammoData.LayerMaskValue;

                // Zero arc and gravity arguments are passed, so the missile follows Direction at
                // Speed without the lob used by the Rigidbody shells.
                ammoMovement.Init (Position, ammoData.Speed, Direction, 0f, 0f, 0f, 0f, ammoData.TypeBullet);

                if(weaponEffects != null) {
                    for(int i = 0;i < weaponEffects.Length;i++) {
                        // Calling Disable and then Enable restarts effects that are still running
                        // from an earlier shot.
                        weaponEffects[i].DisableEffect();
                        weaponEffects[i].EnableEffect();
                    }
				}

				return true;
			}
			return false;
		}

		public override void Update()
		{
			Movement();
		}
		
		/// <summary>
		/// Unlike Destroy, this keeps tr, the hit callback and the cached effects, so the same
		/// instance can be shot again.
		/// </summary>
		public override void AmmoDead()
		{
			ammoData.ResetDamage();
			
			Position = outsidePos;
			oldPosition = outsidePos;

			IdWhoShoot = 0;
			wasDestroyed = true;
			
			if(tr != null) {
				tr.position = outsidePos;
				tr.gameObject.SetActive(false);
			}

            if(weaponEffects != null) {
                for(int i = 0;i < weaponEffects.Length;i++) {
                    weaponEffects[i].DisableEffect();
                }
			}

			// IsAlive is cleared last, after the instance has been moved and its effects stopped.
			IsAlive = false;
		}

		public override void Destroy() {
            ammoData.ResetDamage();

            OnBulletHitCallback = null;
			Position = outsidePos;
			oldPosition = outsidePos;

			IsAlive = false;
			wasDestroyed = true;
			IdWhoShoot = 0;
			
			if(tr != null) {
				tr.position = outsidePos;
				tr.gameObject.SetActive(false);
				tr = null;
			}
            weaponEffects = null;
            base.Destroy();
		}
		
		private void Movement()
		{
			if(IsAlive == false) {
				return;
			}

            ammoData.ChangeLifeTime(-Time.deltaTime);
			// The missile's position comes straight from ammoMovement, with no Rigidbody involved.
			Position = ammoMovement.Movement(out rotation);

			tr.position = Position;

			// This is the displacement since the last frame. Example: old (0,0,0) and new (0,0,2)
			// give a sweep along +z of length 2 and width Thickness.
			calculatedDirection = Position - oldPosition;
			// A zero displacement is skipped because normalizing it would give no usable
			// direction.
			if(calculatedDirection.magnitude > 0) {
				totalHits = Physics.SphereCastNonAlloc(oldPosition, ammoData.Thickness, calculatedDirection.normalized, hits, calculatedDirection.magnitude, ammoData.LayerMaskValue);
				if(totalHits > 0) {
					// If the sweep hit something but the area query finds nothing, the missile
					// keeps flying.
					if(CheckExplosionCollision()) {
						ExplosionEffect();
						AmmoDead();
						return;
					}
				}
			}
			// oldPosition moves forward only on frames without a detonation, so the next sweep
			// starts where this one ended.
			oldPosition = Position;

			if(ammoData.Lifetime <= 0 && wasDestroyed == false) {
				ExplodeOnLifetime();
			}
		}

        private bool CheckExplosionCollision() 
        {
        	// The query is centred on the new Position, not on the sweep's hit point.
        	totalCollidersFound = Physics.OverlapSphereNonAlloc(Position, ammoData.RadiusCollision, colliders, ammoData.LayerMaskValue);
        	if(totalCollidersFound > 0) {
        		if(OnBulletHitCallback != null) {
        			explosiveCallback.Hits = colliders;
        			explosiveCallback.TotalColliders = totalCollidersFound;
        			explosiveCallback.Position = Position;
        			OnBulletHitCallback(explosiveCallback);
        		}
                return true;
        	}
            return false;
        }

        private void ExplodeOnLifetime()
		{
			// The result is ignored, so a lifetime detonation always plays the effect and dies,
			// even with no colliders in range.
			CheckExplosionCollision();
			ExplosionEffect();
			AmmoDead();
		}

		private void ExplosionEffect()
		{
			// When tr is null, the message keeps its previous data and is still posted.
			if(tr != null) {
				explosionMessage.SetData((int)GameEnums.MessageTypes.ExplosionNotGrounded, tr.position, tr, 0);
			}
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, explosionMessage);
		}
    }
}
