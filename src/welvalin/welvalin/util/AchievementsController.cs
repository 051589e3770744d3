/*
 * Turns achievement-unlock messages into unlocks over a list parsed from a JSON text asset, and
 * passes each unlock on to a PlatformIndependentAchievements backend, which Init always creates as
 * a NoAchievements. Call order matters. Init creates the backend and parses the data. InitSystem
 * hands the parsed list to the backend, which marks it online. Only then does InitListeners
 * subscribe, because it returns early while the backend reports offline. Each message enqueues the
 * matching entry, and UnlockInternal works through the queue one entry at a time under
 * achievementInProgress. Every path ends in OnAchievementFinishedCheckQueue, either directly or
 * after an EG_Core timer; it clears the flag, runs the unlock-all check and pulls the next entry.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.util
{
    [Serializable]
	public class AchievementsController
	{
        [SerializeField]
        private TextAsset achievementsFile = null;
        [SerializeField]
        private float timeToWaitBetweenAchievements = 1.3f;

        private PlatformIndependentAchievements platformIndependentAchievements = null;
        private AchievementsGame achievements = null;
        /// <summary>
        /// Entries waiting to be processed. 5 is only the starting capacity, and the queue grows as
        /// needed.
        /// </summary>
        private Queue<AchievementData> achievementsInQueue = new Queue<AchievementData>(5);

        /// <summary>
        /// Id of the latest StartTimerId timer. Each new timer overwrites it, and Destroy and Reset
        /// stop the timer held here.
        /// </summary>
        private uint timerUntilAchievementCompletionId = 0;
        /// <summary>
        /// True from the moment an entry is dequeued until OnAchievementFinishedCheckQueue runs, so
        /// messages that arrive in between only queue up.
        /// </summary>
        private bool achievementInProgress = false;
        /// <summary>
        /// Write index into the PlayerIdWhoInvoked ring of whichever entry is being checked. It is
        /// shared by all entries rather than kept per entry.
        /// </summary>
        private uint _counterPlayer = 0;
        /// <summary>
        /// Count of unlocked entries, recomputed from zero on each
        /// OnInternalCheckCompleteAllAchievements call.
        /// </summary>
        private int numTimesCalled = 0;

        public AchievementsGame GetAchievements
        {
            get { return this.achievements; }
        }

        private void ParseData()
        {
            try
            {
                // If the asset is missing or the JSON is malformed, the exception is logged and
                // achievements keeps its previous value, which is null on a first parse.
                this.achievements = JsonUtility.FromJson<AchievementsGame>(achievementsFile.text);
            }
            catch(Exception e)
            {
                Debug.LogError("error parsing achievements data json " + e.Message);
            }
        }

        public void Init()
        {
            this.platformIndependentAchievements = new NoAchievements();
            ParseData();
        }

        /// <summary>
        /// Requires Init first, because the backend is used without a null check. For
        /// NoAchievements this call also clears the offline flag that InitListeners tests.
        /// </summary>
        public void InitSystem(int userid, string uid)
        {
            this.platformIndependentAchievements.Init(this.achievements, userid, uid);
            this.timerUntilAchievementCompletionId = 0;
        }

        /// <summary>
        /// Also requires Init first. The callback is forwarded to the backend, and NoAchievements
        /// invokes it at once with true.
        /// </summary>
        public void Sync(Action<bool> onSynced)
        {
            this.platformIndependentAchievements.Sync(onSynced);
            this.timerUntilAchievementCompletionId = 0;
        }

        public void SetUserData(int userId, string uId, Action<bool> onSynced)
        {
            if(this.platformIndependentAchievements == null)
            {
                return;
            }

            this.platformIndependentAchievements.SetUserData(userId, uId, onSynced);
        }

        /// <summary>
        /// The timer is stopped only when EG_Core can be obtained. EG_Singleton returns null once
        /// the application is quitting, so teardown does not create a new core.
        /// </summary>
        public void Destroy()
        {
            if(EG_Singleton<EG_Core>.GetInstance() != null)
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerUntilAchievementCompletionId);

            RemoveListeners();

            if (this.platformIndependentAchievements != null)
            {
                this.platformIndependentAchievements.Destroy();
            }
        }

        /// <summary>
        /// Clears progress in the backend's list, which for NoAchievements is the same
        /// AchievementsGame object parsed here. It also stops the pending timer, but leaves queued
        /// entries in place.
        /// </summary>
        public void Reset()
        {
            if(this.platformIndependentAchievements != null)
            {
                this.platformIndependentAchievements.Reset();
            }

            this.achievementInProgress = false;
            RemoveListeners();
            if (EG_Singleton<EG_Core>.GetInstance() != null)
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerUntilAchievementCompletionId);
        } 

        /// <summary>
        /// Resets the counters and then subscribes. It returns before subscribing when there is no
        /// backend or the backend reports offline; the base default is offline until the backend's
        /// Init has run.
        /// </summary>
        public void InitListeners()
        {
            if(this.platformIndependentAchievements == null)
            {
                return;
            }

            if(this.platformIndependentAchievements.GetIsOffline)
            {
                return;
            }

            this.numTimesCalled = 0;
            this._counterPlayer = 0;
            EG_MessagesController<EG_MessageAchievementUnlocked>.AddObserver((int)GameEnums.MessageTypes.AchievementUnlock, new Action<EG_MessageAchievementUnlocked>(this.OnAchievementCompletedMessage));
        }

        public void RemoveListeners()
        {
            // A fresh delegate over the same method and target compares equal, so this removes the
            // observer added in InitListeners. The removal runs even when the backend is null or
            // offline.
            EG_MessagesController<EG_MessageAchievementUnlocked>.RemoveObserver((int)GameEnums.MessageTypes.AchievementUnlock, new Action<EG_MessageAchievementUnlocked>(this.OnAchievementCompletedMessage));

            if (this.platformIndependentAchievements == null)
            {
                return;
            }

            if (this.platformIndependentAchievements.GetIsOffline)
            {
                return;
            }

            this.numTimesCalled = 0;
            this._counterPlayer = 0;
        }
        
        /// <summary>
        /// Finds the first entry whose InternalId matches and queues it only if ExtraData also
        /// matches. UnlockInternal runs either way, so anything already queued gets drained. When
        /// no entry matches, nothing happens.
        /// </summary>
        private void OnAchievementCompletedMessage(EG_MessageAchievementUnlocked message)
        {
            AchievementData data = null;
            for(int i=0; i<this.achievements.Data.Count; i++)
            {
                data = this.achievements.Data[i];
                if(data.InternalId.Equals(message.InternalId))
                {
                    if(data.ExtraData.Equals(message.ExtraData))
                    {
                        if(message.UseTimer)
                        {
                            // A message can switch an entry to the timed path. The flag is not
                            // cleared here, so later messages for the same entry also take that
                            // path.
                            data.UseTimer = true;
                        }
                        this.achievementsInQueue.Enqueue(data);
                    }

                    UnlockInternal();
                    break;
                }
            }
        }

        /// <summary>
        /// Only one entry is processed at a time. The flag set here is cleared again only in
        /// OnAchievementFinishedCheckQueue.
        /// </summary>
        private void UnlockInternal()
        {
            if(this.achievementInProgress)
            {
                return;
            }

            if(this.achievementsInQueue.Count <= 0)
            {
                return;
            }

            AchievementData data = achievementsInQueue.Dequeue();
            this.achievementInProgress = true;
            if (data.UseTimer)
            {
                // Timed entries are always checked with player id 0.
                CheckUnlockWithTimer(data, 0);
            }
            else
            {
                CheckToUnlock(data);
            }
        }

        private void OnAchievementFinishedCheckQueue()
        {
            this.achievementInProgress = false;
            // Compares this id against each InternalId to find the entry whose unlock depends on
            // how many other entries are unlocked.
            this.OnInternalCheckCompleteAllAchievements("GetAllAchievements");
            UnlockInternal();
        }

        /// <summary>
        /// Adds one call per processed entry and unlocks the entry once NumTimesCalled reaches
        /// Objective. Example: with Objective 3, the first two messages go to
        /// OnAchievementIncrementalUnlocked and finish at once, and the third unlocks the entry. An
        /// unlock waits timeToWaitBetweenAchievements before finishing, which spaces out
        /// consecutive unlocks.
        /// </summary>
        private void CheckToUnlock(AchievementData data)
        {
            if (data.Unlocked)
            {
                OnAchievementFinishedCheckQueue();
                return;
            }

            data.NumTimesCalled++;
            if (data.NumTimesCalled >= data.Objective)
            {
                data.Unlocked = true;
                this.achievements.DataIsEmpty = false;
                this.platformIndependentAchievements.OnAchievementUnlocked(data);
                // The controller is passed as the timer context and cast back inside the callback,
                // which then finishes the entry.
                this.timerUntilAchievementCompletionId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.timeToWaitBetweenAchievements, true, this, delegate (EG_Timer cacheAction)
                {
                    AchievementsController control = cacheAction.Context as AchievementsController;
                    control.OnAchievementFinishedCheckQueue();
                });
                return;
            }

            this.platformIndependentAchievements.OnAchievementIncrementalUnlocked(data);
            OnAchievementFinishedCheckQueue();
        }

        /// <summary>
        /// Records the caller in the ring buffer, counts the call and arms a 0.1 second check.
        /// timerWasSetInternal stops a second timer from being armed for an entry that already has
        /// one pending. achievementInProgress stays set until that check finishes.
        /// </summary>
        private void CheckUnlockWithTimer(AchievementData data, uint playerId)
        {
            if(data.Unlocked)
            {
                OnAchievementFinishedCheckQueue();
                return;
            }

            data.PlayerIdWhoInvoked[this._counterPlayer] = playerId;

            data.NumTimesCalled++;
            // Wraps the index. With a 10-slot array it runs from 0 to 9, and at 9 the test 9 >= 9
            // sends it back to 0.
            this._counterPlayer = this._counterPlayer >= (data.PlayerIdWhoInvoked.Length-1) ? 0 : ++this._counterPlayer;

            if (!data.timerWasSetInternal)
            {
                data.timerWasSetInternal = true;
                EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, delegate (EG_Timer cacheAction)
                {
                    AchievementsController control = cacheAction.Context as AchievementsController;
                    control.OnTimerEndedCallback(data, playerId);
                });
            }
        }

        /// <summary>
        /// Unlocks only when both the call count and the number of ring slots that hold this player
        /// id reach Objective; counterMax can range from 0 to the array length. Example: with
        /// Objective 2, NumTimesCalled 2 and at least two slots equal to playerid, the entry
        /// unlocks and NumTimesCalled is clamped to 2. Otherwise the count, the ring index and the
        /// timer flag are all reset.
        /// </summary>
        private void OnTimerEndedCallback(AchievementData data, uint playerid)
        {
            int counterMax = 0;
            for (int i = 0; i < data.PlayerIdWhoInvoked.Length; i++)
            {
                if (data.PlayerIdWhoInvoked[i] == playerid)
                {
                    counterMax++;
                }
            }

            if (data.NumTimesCalled >= data.Objective && counterMax >= data.Objective)
            {
                data.NumTimesCalled = data.Objective;
                data.Unlocked = true;
                this.achievements.DataIsEmpty = false;
                data.timerWasSetInternal = false;
                this.platformIndependentAchievements.OnAchievementUnlocked(data);
                this.timerUntilAchievementCompletionId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.timeToWaitBetweenAchievements, true, this, delegate (EG_Timer cacheAction)
                {
                    AchievementsController control = cacheAction.Context as AchievementsController;
                    control.OnAchievementFinishedCheckQueue();
                });
                return;
            }

            data.timerWasSetInternal = false;
            data.NumTimesCalled = 0;
            this._counterPlayer = 0;

            OnAchievementFinishedCheckQueue();
        }

        /// <summary>
        /// Counts unlocked entries in list order up to the entry whose InternalId equals id. If
        /// that entry is still locked, it unlocks only when the count so far is at least its
        /// Objective. Example: with Objective 4, four unlocked entries ahead of it unlock it, while
        /// with three it returns unchanged. When the target is locked, entries after it are not
        /// counted.
        /// </summary>
        private void OnInternalCheckCompleteAllAchievements(string id)
        {
            this.numTimesCalled = 0;
            AchievementData data = null;
            for(int i=0; i<this.achievements.Data.Count; i++)
            {
                data = this.achievements.Data[i];
                if(data.Unlocked)
                {
                    this.numTimesCalled++;
                }

                if(data.InternalId.Equals(id))
                {
                    if(!data.Unlocked)
                    {
                        if(this.numTimesCalled < data.Objective)
                        {
                            return;
                        }

                        // Counts the newly unlocked target as well.
                        this.numTimesCalled++;
                        data.Unlocked = true;
                        this.achievements.DataIsEmpty = false;
                        this.platformIndependentAchievements.OnAchievementUnlocked(data);
                        this.timerUntilAchievementCompletionId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.timeToWaitBetweenAchievements, true, this, delegate (EG_Timer cacheAction)
                        {
                            AchievementsController control = cacheAction.Context as AchievementsController;
                            control.OnAchievementFinishedCheckQueue();
                        });

                        break;
                    }
                }
            }
        }
    }
}
