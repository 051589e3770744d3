/*
 * Gas trap that, when something with an IHitableCharacter enters, posts a hit message for that
 * character with the configured damage at a point 0.6 units above it. On any entry, it disables
 * its collider and starts a 0.1 second timer whose callback runs IOnRestart, so the trap re-arms
 * itself 0.1 seconds after each entry. Activate does nothing.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

public class TriggerGasTrap : BaseTrigger, IInit
{
    [SerializeField] int damage = 10;

    EG_MessageHitCharacters messageHitCharacters = new EG_MessageHitCharacters();
    uint timerId;

    //Methods
    public void Init()
    {
        // Only enables the collider. Setting the id and hooking TriggerEnter happen in
        // BaseTrigger.Init(uint), which this parameterless Init does not call.
        detection.EnableCollider();
    }

    //Abstract methods
    public override void Activate()
    {
    }

    public override void IDestroy()
    {
        messageHitCharacters = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        // Stops a pending re-arm timer before enabling the collider directly.
        EG_Core.GetInstance().StopTimerWithID(timerId);
        detection.EnableCollider();
    }

    protected override void TriggerEnter(Transform transform)
    {
        // Only characters take damage, but other colliders still disable and re-arm the trap
        // below.
        var score = transform.GetComponent<IHitableCharacter>();
        if (score != null)
        {
            // The hit point is the entering transform's position raised 0.6 on y, e.g. (2, 0, 5)
            // gives (2, 0.6, 5), and the direction is zero.
            messageHitCharacters.SetData(
                99999999,
                damage,
                score.IGetId,
                0.1f,
                new Vector3(transform.position.x, transform.position.y + 0.6f, transform.position.z),
                Vector3.zero,
                GameEnums.GroupTypes.MixedPlEne,
                GameEnums.BulletNameType.Atlas);

            EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, messageHitCharacters);
        }

        // The callback calls IOnRestart on this instance, which re-enables the collider.
        timerId = EG_Core.GetInstance().StartTimerId(0.1f, this, (cacheAction) =>
        {
            (cacheAction.Context as TriggerGasTrap).IOnRestart();
        });

        // Runs after the timer starts, so the collider stays off for the 0.1 s until the callback
        // turns it back on.
        Deactivate();
    }
}
