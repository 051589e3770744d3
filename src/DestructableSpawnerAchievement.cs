/*
 * Destructible spawner that marks itself destroyed on death and posts the spawner achievement
 * unlock message once every active spawner of this type in the scene is destroyed.
 */
using welvalin;
using welvalin.welvalin.data;

public class DestructableSpawnerAchievement : DestructableSpawner
{
    public bool destroyed;

    EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

    protected override void OnDestroy()
    {
        messageAchievementUnlocked = null;
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();
        messageAchievementUnlocked.SetData(0u, Constants.NakedStrings.DestroySpawnersAchievement, Constants.NakedStrings.None, false);
    }

    protected override void OnSpawnerDestroyed()
    {
        base.OnSpawnerDestroyed();

        destroyed = true;

        // FindObjectsOfType returns only active objects, so inactive spawners do not hold back the
        // unlock; any live one returns early.
        DestructableSpawnerAchievement[] spawnersdest = FindObjectsOfType<DestructableSpawnerAchievement>();

        foreach(DestructableSpawnerAchievement x in spawnersdest)
        {
            if (!x.destroyed)
                return;
        }

        EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
    }
}
