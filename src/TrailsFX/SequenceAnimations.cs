/*
 * Declares the option sets for trail effects, which are a visual style, a colour sequencing mode
 * and the frame of reference for position changes. It also declares an interface for effects that
 * get untyped arguments through SetData and run through DoEffect.
 */
using System;
using UnityEngine;


namespace  TrailsFX
{
    public enum TrailStyle
    {
        Color,
        TextureStamp,
        Clone,
        Outline,
        SpaceDistortion,
        Dash
    }
    public enum ColorSequence
    {
        Fixed,
        Cycle,
        PingPong,
        Random,
        FixedRandom
    }

    public enum PositionChangeRelative
    {
        World,
        OtherGameObject
    }
}
public interface ISequenceAnimations
{
    /// <summary>
    /// The arguments are plain objects, so each implementer decides how many it expects and of what
    /// types.
    /// </summary>
    void SetData(params object[] args);

    /// <summary>
    /// The callback defaults to null, so callers can start an effect without asking to hear when it
    /// finishes.
    /// </summary>
    void DoEffect(Action onEffectFinished = null);
}
