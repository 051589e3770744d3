/*
 * Keeps the list of active enemy controllers, forwards update, pause, restart and destroy calls to
 * them, and answers lookups by group type. Removing a non-boss enemy takes two stages: Remove
 * resets it and starts a 0.2 second timer that later disables it and takes it out of the list.
 * Bosses are only disabled and stay in the list. InitGame must run before Remove or IDestroy,
 * since it allocates the ring that holds the timer ids.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.core;


namespace welvalin.welvalin.game
{
	[System.Serializable]
	public class EnemiesController : IUpdateTimedSystems, IRestart
	{
		
        private Camera gameCamera;

        private List<EntityController> enemiesCreated = new List<EntityController>(100);
        private List<Transform> allEntitiesNearby = new List<Transform>(30);


        /// <summary>
        /// Ring of 200 timer ids written by Remove. After 200 removals older ids are overwritten,
        /// so IDestroy can only stop the latest 200.
        /// </summary>
        private uint[] timerId;
        private int totalIdsInPool = 200;
        private int currentTimerId = 0;

        public EntityController GetEnemyByType(GameEnums.GroupTypes groupTypes)
        {
            // Scans from the end, so the most recently added match is returned; returns null when
            // none matches.
            for (int i = enemiesCreated.Count - 1; i > -1; i--)
            {
                if (enemiesCreated[i].IGetGroupType == groupTypes)
                {
                    return enemiesCreated[i];
                }
            }
            return null;
        }
        public List<EntityController> GetAllEnemyByType(GameEnums.GroupTypes groupTypes)
        {
            // A new list is built on each call, ordered newest enemy first.
            List<EntityController> l = new List<EntityController>();
            for (int i = enemiesCreated.Count - 1; i > -1; i--)
            {
                if (enemiesCreated[i].IGetGroupType == groupTypes)
                {
                    l.Add( enemiesCreated[i]);
                }
            }
            return l;
        }

        /********
		 *IDestroy 
		 *******/ 
		public void IDestroy()
		{

            //last are destroyed before because them are the last are created
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                // Pending removal timers are stopped first, so CleanEnemyRemoved is not called
                // once the list has been emptied.
                for (int i = 0; i < timerId.Length; i++)
                {
                    EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId[i]);
                    timerId[i] = 0;
                }
            }
            for (int i = enemiesCreated.Count - 1; i > -1; i--)
            {
                enemiesCreated[i].IOnStop();
                enemiesCreated[i].IDestroy();


            }
            enemiesCreated.Clear();
            allEntitiesNearby.Clear();

        }

		/********
		 *InitGame 
		 *******/ 
		public void InitGame(Camera camera)
        {

            gameCamera = camera;
            // Calling InitGame again replaces the ring and forgets any stored timer ids.
            timerId = new uint[totalIdsInPool];

            // Enemies added before InitGame received a null camera from Add, so the camera is
            // passed to them here.
            for (int i = 0; i < enemiesCreated.Count; i++)
            {
                enemiesCreated[i].SetCamera(camera);
            }

            

        }

        /********
		 *IOnRestart 
		 *******/ 
		public void IOnRestart()
        {
            for (int i = 0; i < enemiesCreated.Count; i++)
            {
              
                // Each enemy is restarted and then taken off the scene before the whole list is
                // dropped.
                enemiesCreated[i].IOnRestart();
                enemiesCreated[i].IOnRemoveFromScene();


            }

            enemiesCreated.Clear();

        }

		/********
		 *IOnUpdate
		 *******/
		 public void IOnUpdate( float time = 0 )
		{
			// Iterates backwards, so entries with lower indices are not shifted if an update
			// removes the current enemy.
			for (int i = enemiesCreated.Count-1; i > -1; i--)
			{
				enemiesCreated[i].IOnUpdate(time);
            }

		}

        public void IOnGamePaused(bool isgamepaused)
        {
            for (int i = 0; i < enemiesCreated.Count; i++)
            {
                enemiesCreated[i].IOnGamePaused(isgamepaused);
            }
        }

        /*********
		 *Add enemy to the scene
		 ********/ 
		public void Add(EntityController enemy)
		{
			enemiesCreated.Add(enemy);
            // Uses whatever camera InitGame stored, which is null before InitGame runs.
            enemy.SetCamera(gameCamera);

        }
		
		/*********
		 *Remove enemy
		 ********/ 
		public void Remove(uint id)
		{
			
			for (int i = enemiesCreated.Count-1; i > -1; i--)
			{
				
				if (enemiesCreated[i].IGetId == id)
				{
                        // Only the first matching id is handled, and the method returns right
                        // after it.
                        if (enemiesCreated[i].IGetGroupType != GameEnums.GroupTypes.Boss)
                        {
                            enemiesCreated[i].IOnReset();
                            if (enemiesCreated[i].GetCharacterAnimations != null)
                            {
                                enemiesCreated[i].GetCharacterAnimations.SetTrigger(Constants.NakedStrings.AnimationRestart);
                            }
                            
                            uint idPassed = id;
                            // The lambda reaches the controller through the timer's Context and
                            // captures only the id copy. After 0.2 seconds CleanEnemyRemoved looks
                            // the enemy up again by id, so it does nothing if the enemy has
                            // already left the list.
                            timerId[currentTimerId] = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.2f, this, (EG_Timer cacheAction) =>
                             {
                                 (cacheAction.Context as EnemiesController).CleanEnemyRemoved(idPassed);
                             } );
                            // Wraps at 200, so slot 199 is followed by slot 0.
                            currentTimerId = (currentTimerId+1) % totalIdsInPool;
                        }
                        else
                        {
                            if (enemiesCreated[i].GetCharacterAnimations != null)
                            {
                                enemiesCreated[i].GetCharacterAnimations.EnableAnimation(false);
                            }
                            // Bosses stay in the list and are only marked disabled with their
                            // animation turned off.
                            enemiesCreated[i].ISetIsDisabled(true);
                        }

                        

						return;
				}

			}

		}

        public void RemoveAllEnemies()
        {

            // Walks backwards so that RemoveAt does not shift entries still to be visited; bosses
            // are kept.
            for (int i = enemiesCreated.Count - 1; i > -1; i--)
            {

                if (enemiesCreated[i].IGetGroupType != GameEnums.GroupTypes.Boss)
                {
                    EG_MessageRemoveEnemyFromScene message = new EG_MessageRemoveEnemyFromScene();
                    // The enemy id is passed for both fields of the message.
                    message.SetData(enemiesCreated[i].IGetId, enemiesCreated[i].IGetId);
                    EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, message);

                    enemiesCreated[i].ISetIsDisabled(true);
                    enemiesCreated[i].SetDead();

                    enemiesCreated.RemoveAt(i);

                }


            }
        }

        private void CleanEnemyRemoved(uint enemyId)
        {
            // Removes the first enemy with the id after turning off its animation and marking it
            // disabled.
            for (int i = enemiesCreated.Count - 1; i > -1; i--)
            {
                if (enemiesCreated[i].IGetId == enemyId)
                {
                    if (enemiesCreated[i].GetCharacterAnimations != null)
                    {
                        enemiesCreated[i].GetCharacterAnimations.EnableAnimation(false);
                    }
                    
                    enemiesCreated[i].ISetIsDisabled(true);
                    enemiesCreated.RemoveAt(i);

                    return;
                }
            }

        }
        /// <summary>
        /// Return all enemies position alive
        /// </summary>
        private List<Transform> GetAllAliveEnemiesTr(uint avoidId)
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < enemiesCreated.Count; i++)
            {
                // Skips dead or disabled enemies and the one whose id equals avoidId.
                if (!enemiesCreated[i].IGetIsDead && !enemiesCreated[i].IGetIsDisabled && enemiesCreated[i].IGetId != avoidId)
                {
                    list.Add(enemiesCreated[i].IGetTransform);
                }
            }
            return list;
        }

    }//ec
}
