/*
 * Exposes only an unsigned id for a character that can be hit.
 */
using UnityEngine;

namespace  welvalin.welvalin.game
{
    public interface IHitableCharacter
    {
        uint IGetId { get; }
    }
}
