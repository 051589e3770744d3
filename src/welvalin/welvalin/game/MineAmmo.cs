/*
 * Launches a mine whose Rigidbody follows ammoMovement's velocity each frame. The mine arms on an
 * EG_Core timer and then checks for nearby colliders. Shoot loads ammoData, sets up the movement
 * curve and fills the reused AreaOfDamage callback, then schedules CheckCollision after 2.3 s.
 * CheckCollision reschedules itself every 0.1 s until something enters a 0.7 sphere. It then
 * reports every collider within RadiusCollision and calls AmmoDead. When Lifetime, counted down in
 * Movement, reaches zero, BulletTimeoutExplosion runs instead. AmmoDead and Destroy both stop the
 * pending timer and move the object to outsidePos.
 */
namespace welvalin.welvalin.game 
{
	using UnityEngine;
	using global::welvalin.welvalin.data;
    using global::welvalin.welvalin.util;
	using global::welvalin.welvalin.core;

	[System.Serializable]
	public class MineAmmo : BaseAmmo
	{
		private Transform tr;
		private Rigidbody rb;
		private int totalCollidersFound;
		/// <summary>
		/// Holds the id of the latest scheduled CheckCollision timer. Each reschedule overwrites
		/// it, so stopping it cancels only the most recent pending check.
		/// </summary>
		private uint timerActivationId;

		private Vector3 outsidePos = new Vector3( -40000,-40000,-30000);

		/// <summary>
		/// Shared buffer for OverlapSphereNonAlloc, holding at most 30 results. The same array is
		/// handed to the callback as Hits, and only its first TotalColliders entries belong to the
		/// current query.
		/// </summary>
		private Collider[] colliders = new Collider[30];
		private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
		private EG_MessageFX explosionMessage = new EG_MessageFX();

		public override void SetTransform(Transform _transform)
		{
			tr = _transform;
			// Movement and CheckCollision read rb without a null check, so the transform must
			// carry a Rigidbody before the mine is shot.
			rb = tr.GetComponent<Rigidbody>();
		}
			
		public override void Destroy() {
			explosionMessage = null;
			// Stopping the timer first keeps a pending CheckCollision from running on a mine that
			// has already been torn down. It is skipped when no EG_Core instance exists.
			if(EG_Singleton<EG_Core>.GetInstance() != null) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerActivationId);
			}

            ammoData.ResetDamage();
            Position = outsidePos;
			IsAlive = false;
			IdWhoShoot = 0;
			OnBulletHitCallback = null;
			// tr is only cleared when a Rigidbody was found, because both references come from the
			// same SetTransform call.
			if(rb != null) {
				rb.MovePosition(outsidePos);
				tr.gameObject.SetActive(false);
				tr = null;
			}
			base.Destroy();
		}

		public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
		{
			// A live mine rejects the shot and returns false, leaving its current flight and timer
			// untouched.
			if(!IsAlive)	{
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
				
					// Worked example with gravity 9.81 and Speed 10: angle = sqrt(196.2) ≈ 14.0,
					// flightDuration = 20 / 9.81 ≈ 2.04, and distance ≈ 4.9. Distance works out to
					// gravity / 2 for any non-zero Speed.
					float gravity = Physics.gravity.magnitude;
					float angle = Mathf.Sqrt (2 * gravity * bulletdefinition.Speed);
					float flightDuration = 2 * bulletdefinition.Speed / gravity;
					float distance = bulletdefinition.Speed / flightDuration;
				
					ammoMovement.Init(Position, ammoData.Speed, Direction, angle, distance, 0.1f, ammoData.Gravity, ammoData.TypeBullet);
				}

				//area of damage callback
				explosiveCallback.IdEntityWhoShoot = IdWhoShoot;
				explosiveCallback.BulletId = this.Id;
				explosiveCallback.Damage = ammoData.Damage;
				explosiveCallback.Group = group;
				explosiveCallback.ImpactForce = ammoData.ImpactForce;
				explosiveCallback.Radius = ammoData.RadiusCollision;
				explosiveCallback.LayerMaskValue = ammoData.LayerMaskValue;
				
				// Passing this as the context and casting it back lets the lambda reach the mine
				// without capturing it; the first check waits 2.3 s.
				timerActivationId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(2.3f, this, (cacheAction) =>
				                                                 {
					(cacheAction.Context as MineAmmo).CheckCollision();
				                                                 });
				
				totalCollidersFound = 0;
				return true;
			}
			return false;
		}

		public override void Update()
		{
			Movement();
		}
		
		public override void AmmoDead()
		{
			if(EG_Singleton<EG_Core>.GetInstance() != null) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerActivationId);
			}

            ammoData.ResetDamage();
			// Explosion must run while tr is still set, because it reads tr.position and it
			// returns early when tr is null.
			Explosion();
			Position = outsidePos;
			IsAlive = false;
			IdWhoShoot = 0;

			// Only tr is tested, but rb is dereferenced too, so both are expected to be set
			// together.
			if(tr != null) {
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				
				tr.position = outsidePos;
				tr.gameObject.SetActive(false);
				tr = null;
			}
		}

		private void Movement()
		{
			if(IsAlive == false) {
				return;
			}
			
            // Lifetime drops by the frame time, so it counts seconds of flight.
            ammoData.ChangeLifeTime(-Time.deltaTime);
			// The movement result is applied as velocity and the physics engine moves the body.
			// The rotation output goes to the inherited field and is not applied here.
			rb.velocity = ammoMovement.Movement(out rotation);
			if(ammoData.Lifetime <= 0) {
				BulletTimeoutExplosion();
			}
		}

		private void CheckCollision()
		{
			// The small 0.7 sphere acts as the trigger, and only a hit there leads to the
			// full-radius query. The second call overwrites both the buffer and the count.
			totalCollidersFound = Physics.OverlapSphereNonAlloc(rb.position, 0.7f, colliders, ammoData.LayerMaskValue);
			if(totalCollidersFound > 0) {
				totalCollidersFound = Physics.OverlapSphereNonAlloc(rb.position, ammoData.RadiusCollision, colliders, ammoData.LayerMaskValue);
				if(OnBulletHitCallback != null) {
					explosiveCallback.Hits = colliders;
					explosiveCallback.TotalColliders = totalCollidersFound;
					// tr.position is read here, so the mine still needs its transform when the
					// check fires.
					explosiveCallback.Position = tr.position;
					OnBulletHitCallback(explosiveCallback);
				}
				AmmoDead();
			} else {
				// If nothing is close, the check reschedules itself in 0.1 s, replacing
				// timerActivationId.
				timerActivationId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this, (cacheAction) =>
				                                                 {
					(cacheAction.Context as MineAmmo).CheckCollision();
				                                                 });
			}
		}

		private void BulletTimeoutExplosion()
		{
			Explosion();
			// The area query and callback run only when at least one collider lies within
			// RadiusCollision. AmmoDead follows in every case.
			totalCollidersFound = Physics.OverlapSphereNonAlloc(rb.position, ammoData.RadiusCollision, colliders, ammoData.LayerMaskValue);
			if(totalCollidersFound > 0) {
				if(OnBulletHitCallback != null) {
					explosiveCallback.Hits = colliders;
					explosiveCallback.TotalColliders = totalCollidersFound;
					explosiveCallback.Position = tr.position;
					OnBulletHitCallback(explosiveCallback);
				}
			}
			AmmoDead();
		}

		private void Explosion()
		{
			if(tr != null) {
				// explosionMessage is one reused instance that is filled and posted each time.
				// Nothing is posted once tr has been cleared.
				explosionMessage.SetData((int)GameEnums.MessageTypes.ExplosionBigFX, tr.position, tr, 0);
				EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, explosionMessage);
			}
		}
	}
}
