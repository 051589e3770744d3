/*
 * Drives an AI entity along a waypoint path while its AI state is active. On entering, it caches
 * the entity's rigidbody movement component, loads the path for the entity's path id once, and
 * starts a WaypointsComponent with it. Each Execute, at most every 0.02 seconds, lets the
 * waypoints component update progress from the current position and steers the movement component
 * toward the current waypoint on the horizontal plane. Reaching a waypoint runs that waypoint's
 * actions on the entity.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	public class AiActionMoveWaypoints : AiBaseAction
	{
		/// <summary>
		/// Minimum seconds between steering updates, set to 0.02 by the parameter constructor.
		/// </summary>
		private readonly float frequencyUpdate;
		private Vector3 movementVector = Vector3.zero;
		private MovementRigidbodyToDirectionComponent move;
		float offsetDistance;
		WaypointsComponent waypointsComponent;
		Action<List<IEntityActions>, uint> OnWaypointReached;
		GameEnums.WaypointsPathType pathType;
		PathWaypoints path;
		private float lastCheckTime;
		private GameplayController gameplayController;

		public AiActionMoveWaypoints()
		{
		}

		public AiActionMoveWaypoints(List<string> parameters)
			: base(parameters)
		{
			waypointsComponent = new WaypointsComponent();
			frequencyUpdate = 0.02f;
		}

		public override void Execute()
		{
			if (isPaused)
			{
				return;
			}
			Move();
		}

		public override void OnEnterState()
		{
			base.OnEnterState();

			// The lookup runs once, and the first MovementRigidbodyToDirectionComponent in the
			// entity's list is kept.
			if (move == null)
			{
				// The controller comes from the current GameplayScene if there is one, otherwise
				// from a scene search.
				var gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;
				if (gameplayScene != null)
				{
					gameplayController = gameplayScene.GameplayController;
				}
				else
				{
					gameplayController = GameObject.FindObjectOfType<GameplayController>();
				}
				
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementRigidbodyToDirectionComponent)
					{
						move = (MovementRigidbodyToDirectionComponent)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
						break;
					}
				}
			}

			// The path loads on first entry only, so re-entering keeps waypoint progress. If no
			// path exists for the id, the method returns here and skips the boost and movement
			// start below.
			if (path == null)
			{
				path = gameplayController.GetPathWaypoints(aiState.EntityBehaviour.GetPathId);
				if (path == null)
				{
					return;
				}
				pathType = path.PathType;
				offsetDistance = path.OffsetDistance;
				OnWaypointReached = OnPathWaypointReached;
				waypointsComponent.ISetData(path.WaypointsPath, offsetDistance, pathType, OnWaypointReached);
				waypointsComponent.IStart();
				aiState.EntityBehaviour.SetInitialPosition(waypointsComponent.GetFirstPoint());
			}

			// Zero lets the first Execute after entering update at once instead of waiting out the
			// interval.
			lastCheckTime = 0;
            aiState.EntityBehaviour.GetEntity.SetBoostMovement(0.5f);
			move.IStart();
		}

		public override void OnExitState()
		{
			move.IStop();
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			if (waypointsComponent != null)
			{
				waypointsComponent.IDestroy();
			}
			if (move != null)
			{
				move.IStop();
			}
			OnWaypointReached = null;
			path = null;
			base.OnDestroy();
		}

		public override void OnPause(bool ispaused)
		{
			base.OnPause(ispaused);

			if (isPaused)
			{
				movementVector = Vector3.zero;
				move.Pause();
			}
			else
			{
				move.Resume();
			}
		}

		private void Move()
		{
			// control spam
			if ((Time.time - lastCheckTime) < frequencyUpdate)
			{
				return;
			}
			lastCheckTime = Time.time;

			waypointsComponent.CheckCurrentPositionInPath(move.Position);
 			movementVector = (waypointsComponent.GetCurrentPoint() - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
			// y is cleared after normalizing, so a vertical offset shortens the vector: (0.6, 0.8,
			// 0) becomes (0.6, 0, 0).
			movementVector.y = 0;
			move.SetData(movementVector, movementVector);
		}

		/// <summary>
		/// Callback given to the waypoints component; it records the reached point on the entity
		/// behaviour and runs each action with its args and this action as context.
		/// </summary>
		private void OnPathWaypointReached(List<IEntityActions> actions, uint id)
		{
			aiState.EntityBehaviour.SetCurrentWaypointPosition(waypointsComponent.GetCurrentPoint());
			for (int i = 0; i < actions.Count; ++i)
			{
				aiState.EntityBehaviour.GetEntity.ExecuteActions(actions[i], new object[2] { actions[i].Args, this });
			}
		}
	}
}
