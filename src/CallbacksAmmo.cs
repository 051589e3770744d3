/*
 * Defines the payloads that describe one shot's result: a single raycast hit, or a set of
 * colliders caught inside a radius. Both share a modifier, a bullet name type and a layer mask
 * through a common abstract base.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using static GameEnums;

public class CallbacksAmmo {
	#region CallbacksData

	/// <summary>
	/// Only the two nested subclasses can be created; the base carries the fields they share.
	/// </summary>
	public abstract class AmmoCallback {
		public Modifier Modifier;
		public BulletNameType BulletTypeName = BulletNameType.Atlas;
		/// <summary>
		/// Casting -1 sets every bit of the mask, so by default no layer is excluded.
		/// </summary>
		public LayerMask LayerMaskValue = (LayerMask) (-1);
	}

	/// <summary>
	/// For raycast shoot
	/// </summary>
	public class Bullet : AmmoCallback {
		public RaycastHit Hit;
		public int BulletId;
		public int Damage;
		public uint IdEntityWhoShoot;
		public float ImpactForce = 1f;
		public float Radius;
		public GroupTypes Group;
	}

	/// <summary>
	/// For area o damage shoot
	/// </summary>
	public class AreaOfDamage : AmmoCallback {
		/// <summary>
		/// The collider count is stored apart from the array, so TotalColliders and Hits.Length can
		/// differ.
		/// </summary>
		public Collider[] Hits;
		public int TotalColliders;
		public float Radius;

		/// <summary>
		/// Unlike Bullet, these ids default to -1 and GroupTypes.Max rather than zero values.
		/// </summary>
		public int BulletId = -1;
		public int Damage;
		public uint IdEntityWhoShoot;
		public Vector3 Position = Vector3.zero;
		public float ImpactForce = 1f;
		public GroupTypes Group = GroupTypes.Max;
	}

	#endregion
}
