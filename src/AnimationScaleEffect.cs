/*
 * Pulses the object's local scale between animateFrom and animateTo in an endless DOTween yoyo
 * loop. PlayEffect shows the object, snaps it to animateFrom and starts the loop. StopEffect and
 * CleanStop kill the tween and snap back to animateFrom, and CleanStop also resets id to -1.
 * PlayEffect ignores both of its arguments.
 */
using DG.Tweening;
using UnityEngine;

public class AnimationScaleEffect : BaseFX
{
	[SerializeField] private float animationTime = 0.5f;
	[SerializeField] private Vector3 animateFrom = Vector3.zero;
	[SerializeField] private Vector3 animateTo = Vector3.zero;
	[SerializeField] private Ease easeType = Ease.Linear;
	/// <summary>
	/// Holds the scale read in Awake until the first PlayEffect, and animateFrom after that.
	/// </summary>
	private Vector3 previousScale = Vector3.zero;
	private Transform tr;
	private bool isActive;

	public override bool GetIsActive { get { return isActive; } }

	/// <summary>
	/// Kills the pulse, restores the saved scale and leaves the effect stopped.
	/// </summary>
	public void Stop()
	{
		tr.DOKill();
		tr.localScale = previousScale;
		isActive = false;
	}

	private void Awake()
	{
		if (tr == null)
		{
			tr = gameObject.GetComponent<Transform>();
		}
		previousScale = tr.localScale;
	}

	private void Disable()
	{
		isActive = false;
		tr.DOKill();
		tr.localScale = animateFrom;
	}

	private void OnDestroy()
	{
		if (tr)
		{
			tr.DOKill();
		}
	}

	public override void StopEffect()
	{
		Disable();
	}

	public override void Destroy()
	{
		// Only kills tweens on tr; the GameObject itself is not destroyed.
		OnDestroy();
	}

	public override void CleanStop()
	{
		isActive = false;
		id = -1;
		Disable();
	}

	public override void PlayEffect(int newId, Transform newTransform)
	{
		isActive = true;
		gameObject.SetActive(true);
		tr.DOKill();
		tr.localScale = animateFrom;
		previousScale = animateFrom;
		// A loop count of -1 repeats forever, so only DOKill on tr ends the pulse.
		tr.DOScale(animateTo, animationTime).SetEase(easeType).SetLoops(-1, LoopType.Yoyo);
	}
}
