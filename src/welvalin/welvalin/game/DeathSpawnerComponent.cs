using UnityEngine;

namespace welvalin.welvalin.game
{
	/// <summary>
	/// Death component for enemies allocated in the level.
	/// </summary>
	[System.Serializable]
	public class DeathSpawnerComponent : DeathComponent
	{
		private Transform tr;
		private data.EG_MessageFX messageDeathFX = new data.EG_MessageFX();
		private int deathEffectId;

		// Data to send to manager
		private uint id;
		private uint score;
		private data.EG_MessageRemoveEnemy messageRemoveEnemy = new data.EG_MessageRemoveEnemy();
		private data.EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new data.EG_MessageRemoveEnemyFromScene();
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DeathSpawnerComponent()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data"></param>
		public DeathSpawnerComponent(DeathSpawnerComponent data) : base(data)
		{
			this.tr = data.tr;
			this.messageDeathFX = data.messageDeathFX;
			this.deathEffectId = data.deathEffectId;
			this.id = data.id;
			this.score = data.score;
			this.messageRemoveEnemy = data.messageRemoveEnemy;
			this.messageRemoveEnemyFromScene = data.messageRemoveEnemyFromScene;
		}
		
		/// <summary>
		/// Constructor. Mainly used when creating components without key.
		/// </summary>
		/// <param name="value"></param>
		public DeathSpawnerComponent(int value)
		{
		}

		/// <summary>
		/// Clones the object. Need to implement in child classes.
		/// </summary>
		/// <returns></returns>
		public override DeathComponent Clone()
		{
			return new DeathSpawnerComponent(this);
		}

		/// <summary>
		/// Component reset.
		/// </summary>
		public override void IReset()
		{
			base.IReset();
		
			// The local position goes back to zero because MoveOutsideScreen moved the object
			// away.
			this.tr.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Executes component.
		/// </summary>
		public override void IExecute()
		{
			base.IExecute();
		
			canExecuteComponent = true;
			Death();
		}

		/// <summary>
		/// Sets data for component.
		/// </summary>
		/// <param name="args"></param>
		public override void ISetData(params object[] args)
		{
			Transform theTransform = null;
			bool scoreRead = false;

			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] is Transform)
				{
					theTransform = args[i] as Transform;
					this.tr = theTransform;
				}
				else if (args[i] is int)
				{
					// Any int argument is taken as the death effect id, and a later int replaces
					// an earlier one.
					this.deathEffectId = (int) args[i];
				}
				else if (args[i] is uint)
				{
					// Uint arguments are told apart by order only: the first one in this call
					// becomes the score, the next ones become the id.
					if (!scoreRead)
					{
						this.score = (uint) args[i];
						scoreRead = true;
					}
					else
					{
						this.id = (uint) args[i];
					}
				}
			}
		}

		/// <summary>
		/// Kills the enemy.
		/// </summary>
		private void Death()
		{
			// The effect message is posted on the channel given by the effect id itself, not on a
			// fixed message id.
			this.messageDeathFX.SetData(this.deathEffectId, this.tr.position, this.tr, 0);
			EG_MessagesController<data.EG_MessageFX>.Post(this.deathEffectId, this.messageDeathFX);

			// The object stays in place for 0.15 seconds so the effect can start at its position,
			// then it is moved away instead of being hidden.
			EG_Core.GetInstance().StartTimer(0.15f, this, (cacheAction) =>
			{
				DeathSpawnerComponent component = cacheAction.Context as DeathSpawnerComponent;
				component.MoveOutsideScreen();
			});
			
			
			// The id is passed twice, and the killer id comes from the base class. Both messages
			// go out at once, before the 0.15 second move runs.
			this.messageRemoveEnemy.SetData(this.id, this.id, this.killerId, this.score, false);
			EG_MessagesController<data.EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, this.messageRemoveEnemy);

			this.messageRemoveEnemyFromScene.SetData(this.id, this.id);
			EG_MessagesController<data.EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, this.messageRemoveEnemyFromScene);
		}

		
		// We move the object to the sky so the player can't see it
		
		private void MoveOutsideScreen()
		{
			this.tr.position = Constants.Static_OutsideScreenPos;
		}
		
	}
}
