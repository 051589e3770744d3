/*
 * Follows the same Rigidbody lifecycle as the mortar, but detonates on elapsed time instead of
 * height. Shoot records Time.time, and Movement detonates once Lifetime seconds have passed.
 * Detonation reports colliders within RadiusCollision, posts a ground FX and a forced camera
 * shake, and triggers a blur when InspectorStorage has a post-processing effect. AmmoDead then
 * stops movement and sets a 0.1 s timer that deactivates the object and clears IsAlive.
 */
namespace welvalin.welvalin.game 
{
	using UnityEngine;
	using global::welvalin.welvalin.data;
    using global::welvalin.welvalin.util;
	using global::welvalin.welvalin.core;

	[System.Serializable]
	public class SmashGroundAmmo : BaseAmmo
	{
		private Transform tr;
		private Rigidbody rb;
		private int totalCollidersFound;
		/// <summary>
		/// This is the Time.time recorded at Shoot and is compared against Lifetime each frame.
		/// </summary>
		private double timer;
		private uint timerAmmoDeadId;

		private bool isEnabled;

		private Vector3 outsidePos = new Vector3( -40000,-40000,-30000);

		private Collider[] colliders = new Collider[20];
		private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
		private EG_MessageFX explosionMessage = new EG_MessageFX();
        private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

		public override void SetTransform(Transform _transform)
		{
			tr = _transform;
			rb = tr.GetComponent<Rigidbody>();
		}

		public override void Destroy() {
            ammoData.ResetDamage();
			Position = outsidePos;
			IsAlive = false;
			isEnabled = false;
			IdWhoShoot = 0;
			OnBulletHitCallback = null;
			// Unlike the delayed disable path, this clears both references here, so Shoot's
			// transform setup is skipped until SetTransform runs again.
			if(rb != null) {
				rb.MovePosition(outsidePos);
				if(tr != null) {
					tr.gameObject.SetActive(false);
				}
				tr = null;
				rb = null;
			}
			// Stopping the timer keeps DisableObjectAfterTime from running on a destroyed
			// instance.
			if(EG_Singleton<EG_Core>.GetInstance() != null) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAmmoDeadId);
			}
			base.Destroy();
		}

		public override bool Shoot(AmmoData bulletdefinition, Camera camera, uint entityID, Transform aTargetToAvoid, Vector3 positionToShoot, Vector3 directionShoot, GameEnums.GroupTypes group)
		{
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
				// For example, with gravity 9.81 and Speed 20: angle ≈ 19.8, flightDuration ≈
				// 4.08, and distance ≈ 4.9, which is gravity/2 again.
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
			
			// Lifetime is measured from this timestamp, not counted down in ammoData.
			timer = Time.time;
			totalCollidersFound = 0;
			isEnabled = true;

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
			if(tr != null) {
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				tr.position = outsidePos;
			}

			timerAmmoDeadId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, 
			                                                       true, 
			                                                       this, 
			                                                       (cacheAction) => {
				(cacheAction.Context as SmashGroundAmmo).DisableObjectAfterTime();
			});
		}

		private void Movement()
		{
			if(isEnabled == false) {
				return;
			}
			
			// Example: shot at Time.time 10.0 with Lifetime 1.5, so the first frame at 11.5 or
			// later detonates. The check comes before movement, so no velocity is set on that
			// frame. A Lifetime of 0 detonates on the first Update.
			if(Time.time - timer >= ammoData.Lifetime) {
				BulletTimeoutExplosion();
				return;
			}
			rb.velocity = ammoMovement.Movement(out rotation); 
	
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
			
			// The effect is placed at the shell's x and z with a fixed height of 0.02, whatever
			// the shell's actual height.
			explosionMessage.SetData((int)GameEnums.MessageTypes.SmashGroundFX, new Vector3(tr.position.x , 0.02f, tr.position.z), tr, 0);
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, explosionMessage);

			messageCameraShakeForcedEffect.SetData(0.4f, 0.45f, 0.7f);
			EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffectForced, messageCameraShakeForcedEffect);

			// The blur runs only when InspectorStorage exposes a post-processing effect.
			if(EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect != null) {
				EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect.DoBlurEffect(0.6f, 0.3f, 2);
			}

			// AmmoDead comes last, because the FX and callback above still read tr.position.
			AmmoDead();
		}

		/// <summary>
		/// Runs from the 0.1 s timer set in AmmoDead. It clears IsAlive so Shoot accepts the
		/// instance again.
		/// </summary>
		private void DisableObjectAfterTime() 
		{
			if(tr != null) {
				tr.gameObject.SetActive(false);
				tr = null;
				rb = null;
			}
			timerAmmoDeadId = 0;
			IsAlive = false;
		}
	}
}
