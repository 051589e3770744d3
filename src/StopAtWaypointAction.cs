/*
 * Pauses an AiActionMoveWaypoints for a set time and then resumes it, as an IEntityActions entry.
 * IExecute picks the mover and an optional duration out of its arguments, pauses movement and
 * starts a core timer whose callback calls EndAction to unpause; OnDestroy stops that timer by its
 * ID.
 */
using welvalin;
using welvalin.welvalin.game;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.welvalin.data;

[System.Serializable]
public class StopAtWaypointAction : MonoBehaviour, IEntityActions {
    #region variables
    [SerializeField]
    private float durationTime;

    private AiActionMoveWaypoints moveWaypoints;
    private object[] args;
    private uint timerId;
    #endregion


    #region unity
    void Awake()
    {
        // Boxes durationTime at Awake, so Args keeps that value even after IExecute replaces the
        // duration.
        this.args = new object[1];
        this.args[0] = this.durationTime;
    }

    void OnDestroy()
    {
        // Only stops the timer while the core singleton still exists.
        if(EG_Singleton<EG_Core>.GetInstance() != null)
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }
        #endregion

        #region properties 
        public object[] Args {
        get {
            return this.args;
        }
    }

    public string IGetActionName {
        get {
            return GetType().Name;
        }
    }
    #endregion

    #region methods 
    public void IExecute(params object[] args)
    {
        // Floats are taken only from nested object[] arguments, and top-level floats are ignored;
        // later matches overwrite earlier ones, so the last float and last mover found win.
        for(int i=0; i<args.Length; ++i)
        {
            if(args[i] is object[])
            {
                object[] objects = (object[])args[i];
                for(int j=0; j<objects.Length; ++j)
                {
                    if(objects[j] is float)
                    {
                        this.durationTime = (float)objects[j];
                        continue;
                    }
                    if(objects[j] is AiActionMoveWaypoints)
                    {
                        moveWaypoints = objects[j] as AiActionMoveWaypoints;
                        continue;
                    }
                }
                continue;
            }

            if(args[i] is AiActionMoveWaypoints)
            {
                this.moveWaypoints = args[i] as AiActionMoveWaypoints;
                continue;
            }
        }

        // moveWaypoints persists between calls, so a call that carries no mover still pauses the
        // one from an earlier call.
        if(moveWaypoints != null)
        {
            moveWaypoints.OnPause(true);
            // The callback reaches this component by casting cacheAction.Context, so the context
            // the timer hands back must be this StopAtWaypointAction.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.durationTime, this, (cacheAction) =>
            {
                (cacheAction.Context as StopAtWaypointAction).EndAction();
            });
        }
    }

    private void EndAction()
    {
        if(moveWaypoints != null)
        {
            moveWaypoints.OnPause(false);
        }
    }
    #endregion
}
