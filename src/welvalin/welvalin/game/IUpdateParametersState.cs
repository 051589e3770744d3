/*
 * Single method pushing untyped parameters into an implementing state.
 */
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.game
{
    public interface IUpdateParametersState
    {
        void IUpdateParameters(params object[] args);
    }
}
