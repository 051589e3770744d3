/*
 * An abstract contract for the achievement backends the controller calls. isOffline starts true,
 * and while it stays true the controller neither subscribes to unlock messages nor resets its
 * counters. A subclass's Init is where that flag can be cleared, as NoAchievements does.
 */
using System;

namespace welvalin.welvalin.util
{
    [Serializable]
    public abstract class PlatformIndependentAchievements
    {
        /// <summary>
        /// NoAchievements replaces this with the list passed to Init.
        /// </summary>
        protected AchievementsGame achievements = new AchievementsGame();
        protected Action<bool> onAchievementsSynced = null;

        protected bool isOffline = true;
        protected int id = -1;
        protected string uid = "Empty";

        public bool GetIsOffline
        {
            get { return this.isOffline; }
        }

        public abstract void Init(AchievementsGame achievementsList, int userId = 0, string uId = "");
        public abstract void Sync(Action<bool> onSynced);
        public abstract void SetUserData(int userid, string uid, Action<bool> onSynced);
        public abstract void Destroy();
        public abstract void Reset();

        public abstract void OnAchievementUnlocked(AchievementData data);
        public abstract void OnAchievementIncrementalUnlocked(AchievementData data);
    }
}
