/*
 * Says whether a target gets disabled once a tween ends; -1 and 1 match Direction's Reverse and
 * Forward.
 */
namespace AnimationOrTween
{
	[DoNotObfuscateNGUI]
	public enum DisableCondition : int
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
