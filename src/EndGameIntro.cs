/*
 * Empty IntroSequences subclass; all of its behaviour is inherited unchanged from the base.
 */
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;

public class EndGameIntro : IntroSequences
{

}
