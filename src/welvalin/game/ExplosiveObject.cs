/*
 * Runs a one-off area-damage check for an explosive: Init stores the source transform, owner id,
 * radius, damage and layer mask, and each Execute call samples colliders in a sphere and, if any
 * are found, posts an ExplosiveModifier message carrying them. Init must run before Execute,
 * because the sphere centre is read from the stored transform.
 */
using UnityEngine;
using welvalin.welvalin.data;

namespace welvalin.game {

	[System.Serializable]
	public class ExplosiveObject
	{
		Transform tr;
		float radiusExplosion = 1f;
		int damageExplosion;
		uint id;
		CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
		EG_MessageExplosiveModifier messageExplosive = new EG_MessageExplosiveModifier();
		/// <summary>
		/// Reused buffer for the overlap query; at most 30 colliders are reported per check, and
		/// any beyond that are not returned.
		/// </summary>
		Collider[] tmpColliders = new Collider[30];
		LayerMask layerMaskValue;

		public void Init(Transform tr, uint id, float radius, int damage, LayerMask layer)
		{
			this.tr = tr;
			this.id = id;
			this.radiusExplosion = radius;
			this.damageExplosion = damage;
			this.layerMaskValue = layer;
		}

		public void Execute()
		{
			CheckExplosion();
		}

		void CheckExplosion()
		{
			// The sphere is centred 0.6 units above the transform's position; the same offset is
			// used for the reported Position below.
			int totalColliders = Physics.OverlapSphereNonAlloc(new Vector3(this.tr.position.x, this.tr.position.y + 0.6f, this.tr.position.z), this.radiusExplosion, tmpColliders, layerMaskValue);
			if (totalColliders <= 0)
				return;
			
			// The callback and message objects are reused on every call, and Hits points at the
			// shared buffer, so a receiver sees its contents overwritten by the next Execute.
			explosiveCallback.IdEntityWhoShoot = id;
			explosiveCallback.BulletId = 0;
			explosiveCallback.BulletTypeName = GameEnums.BulletNameType.Atlas;
			explosiveCallback.Damage = damageExplosion;
			explosiveCallback.Group = GameEnums.GroupTypes.MixedPlEne;
			explosiveCallback.Radius = radiusExplosion;
			explosiveCallback.LayerMaskValue = layerMaskValue;
			explosiveCallback.Hits = tmpColliders;
			explosiveCallback.TotalColliders = totalColliders;
			explosiveCallback.Position = new Vector3(this.tr.position.x, this.tr.position.y + 0.6f, this.tr.position.z);

			messageExplosive.SetData(0, explosiveCallback);
			EG_MessagesController<EG_MessageExplosiveModifier>.Post((int)GameEnums.MessageTypes.ExplosiveModifier, messageExplosive);
		}
	}
}
