/*
 * A backend that keeps progress only in the shared AchievementsGame and reports each full unlock
 * to TrophyManager by the entry's Id. Init marks it online, so the controller's InitListeners will
 * subscribe. Sync reports success immediately, while incremental progress and user data are
 * ignored.
 */
using System;

namespace welvalin.welvalin.util
{
	public class NoAchievements : PlatformIndependentAchievements
	{
        public override void Init(AchievementsGame achievements, int userId = 0, string uId = "")
        {
            this.isOffline = false;
            this.achievements = achievements;
        }

        public override void Destroy()
        {
            this.achievements = null;
        }

        /// <summary>
        /// Needs Init to have run and Destroy not to have run, because Destroy nulls the list that
        /// this resets.
        /// </summary>
        public override void Reset()
        {
            this.achievements.Reset();
        }

        public override void SetUserData(int userId, string uId, Action<bool> onSynced) { }

        public override void Sync(Action<bool> onSynced)
        {
            if (onSynced != null)
            {
                onSynced(true);
            }
        }

        public override void OnAchievementUnlocked(AchievementData data)
        {
            ValriRix.Singleton<TrophyManager>.Instance.AddAchievement(data.Id);
        }

        public override void OnAchievementIncrementalUnlocked(AchievementData data)
        {
        }
    }
}
