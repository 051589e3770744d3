/*
 * Adds no members to IntroSequences; every behaviour comes from the base class.
 */
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;

public class BossIntroGame : IntroSequences
{
}
