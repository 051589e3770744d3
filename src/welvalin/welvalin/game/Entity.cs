/*
 * Declares the contracts for game entities: lifecycle and state queries, named actions carrying
 * untyped arguments, death callbacks, and targets that expose a transform, an id, alive state and
 * a group type. Several lifecycle and action methods take params object[] arguments. Their meaning
 * therefore rests with each implementer, because the interfaces give the arguments no types.
 */
using UnityEngine;

namespace welvalin.welvalin.game
{
    public interface IEntity
    {
        int IGetGamepadId { get; }
        uint IGetId { get; }
        string IGetType { get; }
        bool IGetIsDisabled { get; }
        bool IGetIsDead { get; }
        /// <summary>
        /// Separate from IGetIsDead, so an entity can be dead yet still have lives left.
        /// </summary>
        bool IGetIsDeadNoMoreLives { get; }
        void ISetIsDisabled(bool newState);
        void IDestroy();
        void IStart(params object[] args);
        void IOnStop();
        void IOnRemoveFromScene();
        void IUpdateData(params object[] args);
        /// <summary>
        /// Takes both a position and a direction, so an entity's start sets where it is and which
        /// way it faces.
        /// </summary>
        void ISetStartingPoint(Vector3 position, Vector3 direction);
    }

    public interface IEntityActions
    {
        object[] Args { get; }
        string IGetActionName { get;}
        void IExecute( params object[] args);
    }

    public interface IDead
    {
        void IOnDead();
        /// <summary>
        /// Separate from IOnDead, so death handling can happen in two stages, with the second when
        /// the death animation ends.
        /// </summary>
        void IOnDeadAnimationEnded();
    }

    public interface ITarget
    {
        Transform IGetTransform { get; }
        Vector3 IGetCenterTransformPosition { get; }
        bool IsAlive { get; }
        uint IGetId { get; }
        GameEnums.GroupTypes IGetGroupType { get; }
    }

}
