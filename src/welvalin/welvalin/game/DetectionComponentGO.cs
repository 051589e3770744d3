using UnityEngine;
using System;
using Rewired;

namespace welvalin.welvalin.game 
{
	///	<summary>
	///		Detects collisions. 
	/// </summary>
	public class DetectionComponentGO : MonoBehaviour
	{
		///	<summary>
		///		Layer to check.
		///	</summary>
		[Tooltip("Most of the time the layer is Player, but maybe you want to detect items or something else.")]
		[SerializeField] private LayerMask collisionLayer1;
		[SerializeField] private LayerMask collisionLayer2;
		
		///	<summary>
		///		Radious.
		///	</summary>
		public float GetRadius { get { return this.sphereCollider != null ? this.sphereCollider.radius : 0; } }
		
		///	<summary>
		///		The new LayerMask names... only work with 2 layers.
		///	</summary>
		public LayerMask GetCollisionLayer1 { get { return this.collisionLayer1;} }
		public LayerMask GetCollisionLayer2 { get { return this.collisionLayer2;} }

		//	The layers to check
		private int layerToCheck =  -1;
		private int secondaryLayerToCheck =  -1;

		private SphereCollider sphereCollider;
		private Collider defaultCollider;
		private uint entityId;
		private float nextCheck = 0;
		private float checkTime = 0.2F;

		public Action<Transform> OnEvntTriggerEnter;
		public Action<Transform> OnEvntTriggerStay;
		public Action<Transform> OnEvntTriggerExit;
		private bool eltadexModeTriggered;

		///	<summary>
		/// 	Called when the script is being loaded.
		///	</summary>
		private void Awake()
		{
			// Only one collider is used. A SphereCollider takes priority, and the collider stays
			// off until EnableCollider is called.
			sphereCollider = GetComponent<SphereCollider>();
			if (sphereCollider != null)
				sphereCollider.enabled = false;
			else
			{
				defaultCollider = GetComponent<Collider>();
				// If the object has no collider at all, defaultCollider is null and this line
				// throws.
				defaultCollider.enabled = false;
			}
				
			//
			//	I need to convert the layermask values to valid layers, I think this is the cleanest way to do this
			//
			if (collisionLayer1.value != 0) 
			{
				// A LayerMask is a bit field, so log2 gives the layer index: a value of 256 gives
				// layer 8. This only holds when one bit is set; with more bits, the integer cast
				// keeps only the highest one.
				string name = LayerMask.LayerToName((int)Mathf.Log(collisionLayer1.value, 2));
				layerToCheck = InspectorStorage.GetInstance().GetLayerNumber (name);
			}

			if (collisionLayer2.value != 0)
			{				
				string name = LayerMask.LayerToName (((int)Mathf.Log(collisionLayer2.value, 2)));
				secondaryLayerToCheck = InspectorStorage.GetInstance().GetLayerNumber(name);

			}
		}

		
		private void Update()
		{
			// @eltaDex Mode: jump to next level
			if (ValriRix.Singleton<ValriRix.JSManager>.Instance.eltadexMode && eltadexModeTriggered == false)
			{
				if (this.GetComponent<EndLevelPoint>() != null)
				{
					if (FindObjectOfType<GameplayController>() != null)
					{
						if (ReInput.players.GetPlayer(0).GetButtonDown("JM_Skip"))
						{
							eltadexModeTriggered = true;
							// Pausing and controls are turned off before the flow is set to Finish
							// and processed.
							FindObjectOfType<GameplayController>().SetGameCannotBePaused(true);
							FindObjectOfType<GameplayController>().DisableControls();
							FindObjectOfType<GameplayController>().GetGameplayFlowController.ChangeFlow(GameEnums.GameFlow.Finish);
							FindObjectOfType<GameplayController>().GetGameplayFlowController.ProcessFlow();
						}
					}
				}
			}
		}
		
		///	<summary>
		///		This function is called when the MonoBehaviour will be destroyed.
		///	</summary>
		private void OnDestroy()
		{		
			IDestroy();
		}

		///	<summary>
		///		Called when colliding.
		/// </summary>
		private void OnTriggerEnter(Collider aCollider)
		{
			if (this.OnEvntTriggerEnter == null)
			{
				return;
			}
			
			if(aCollider.gameObject.layer == layerToCheck || aCollider.gameObject.layer == secondaryLayerToCheck)
				this.OnEvntTriggerEnter(aCollider.transform);
		}
		
		///	<summary>
		///		Called when already colliding.
		/// </summary>
		private void OnTriggerStay(Collider aCollider)
		{
			if (this.OnEvntTriggerStay == null)
			{
				return;
			}
			
			if(aCollider.gameObject.layer == layerToCheck || aCollider.gameObject.layer == secondaryLayerToCheck)
			{
				// Stay events are limited to one every checkTime seconds. The timestamp is shared
				// by all colliders, so one collider's event can hold back another's.
				if(Time.time - this.nextCheck >= checkTime)
				{
					this.nextCheck = Time.time;
					this.OnEvntTriggerStay(aCollider.transform);
				}
			}
		}
		
		///	<summary>
		///		Called when stops colliding.
		/// </summary>
		private void OnTriggerExit(Collider aCollider)
		{
			if (this.OnEvntTriggerExit == null)
			{
				return;
			}

			if(aCollider.gameObject.layer == layerToCheck || aCollider.gameObject.layer == secondaryLayerToCheck)
				this.OnEvntTriggerExit(aCollider.transform);

			// The throttle resets on every exit, even from a collider on a layer that is not
			// checked.
			nextCheck = 0;
		}


		///	<summary>
		///		Initializes main variables for the component.
		///	</summary>
		public void InitComponent(Transform transform, EntityData data)
		{
			this.entityId = data.GetUniqueId;
		}

		///	<summary>
		///		Returns the id of the component.
		///	</summary>
		public int GetId { get { return (int) this.entityId; } }

		///	<summary>
		///		Destroys the component.
		///	</summary>
		public void IDestroy()
		{
			this.OnEvntTriggerEnter = null;
			this.OnEvntTriggerExit = null;
			this.OnEvntTriggerStay = null;
		}

		///	<summary>
		///		Returns true if busy and cannot be treated.
		///	</summary>
		public bool IIsBusy
		{
			get
			{
				return false;
			}
		}
		
		///	<summary>
		///		Called when the component is set as the current one.
		///	</summary>
		public void IReset()
		{
			// Reset drops all listeners, so callers have to subscribe again after it.
			this.OnEvntTriggerEnter = null;
			this.OnEvntTriggerExit = null;
			this.OnEvntTriggerStay = null;
			DisableCollider();
		}

		///	<summary>
		///		Sets data.
		///	</summary>
		public void ISetData(params object[] args)
		{
			// The first argument must be a boxed uint, or the cast throws. A layer of -1 keeps the
			// layer read in Awake.
			this.entityId = (uint) args[0];
			if (args.Length > 1)
			{
				if ((int)args [1] != -1)
						layerToCheck = (int) args [1];
			}
			if (args.Length > 2)
				if((int)args[2] != -1)
					secondaryLayerToCheck = (int)args [2];

			if(args.Length > 3)
			    checkTime = (float)args[3];
		}

		
		///	<summary>
		///		Disable the collider.
		///	</summary>
		public void DisableCollider()
		{
			if (this.sphereCollider != null)
				this.sphereCollider.enabled = false;
			else if (this.defaultCollider != null)
				this.defaultCollider.enabled = false;
			
		}

		///	<summary>
		///		Enable the collider.
		///	</summary>
		public void EnableCollider()
		{
			if (this.sphereCollider != null)
				this.sphereCollider.enabled = true;
			else if (this.defaultCollider != null)
				this.defaultCollider.enabled = true;
			
		}
	}
}
