/*
 * Shows the skip prompt with the A-button sprite through an open/close effect found on the same
 * GameObject in Awake.
 */
using System;
using UnityEngine;
using welvalin.welvalin.ui;

public class SkipIntroUI : MonoBehaviour
{
	[SerializeField] private UISprite buttonImage;
	
	private IOpenCloseEffects openCloseEffect;
	private Action OnCloseFinished;
	
	private void Awake ()
	{
		openCloseEffect = GetComponent<IOpenCloseEffects> ();
	}
	private void OnDestroy ()
	{
		OnCloseFinished = null;
	}
	public void Destroy ()
	{
		OnCloseFinished = null;
	}
	/// <summary>
	/// The callback is stored and later handed to the close effect by Hide; calling Show without
	/// one clears it.
	/// </summary>
	public void Show (Action onCloseFinished = null)
	{
		buttonImage.spriteName = Constants.ControllerImages.Button_A;
		OnCloseFinished = onCloseFinished;
		openCloseEffect.DoOpenEffect ();
	}

	public void Hide ()
	{
		
		openCloseEffect.DoCloseEffect (OnCloseFinished);
	}
}
