/*
 * Shows a one-button dialogue with a message and a character portrait, then hands control back to
 * the caller through a callback when the player continues. InitDefault puts the panel and alpha
 * effects in their hidden state. Init fills in the text and image and binds A to a single
 * controller. Opening plays a sound, and the finished open slides the panel in. Input stays off
 * until a timer fires; the first accepted A press then runs the continue callback once and closes
 * the screen, which hides the panel again.
 */
using System;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class IntroCharactersScreen : EG_ScreenGamepad
{
	//---------------------------
	// UI References
	//---------------------------
	[SerializeField]
	private UILabel messageLbl;
	
	[SerializeField]
	private InfoButtonsPanelUI infoPanelUI;

	[SerializeField]
	private UITexture characterImg;
	[SerializeField]
	private Texture character1Texture;
	[SerializeField]
	private Texture character2Texture;	
	
	[SerializeField]private MovePositionFX dialogPanelIn;
	[SerializeField]private MovePositionFX dialogPanelOut;

	[SerializeField]private DisableAnchorFX disableAnchorFx;
	[SerializeField] private ChangeAlphaFX changeAlphaFX;
	
	//---------------------------
	// Sounds
	//---------------------------
	[Header("Sound")]
	[SerializeField] private AudioFile buttonActionTrue = null;
	[SerializeField] private AudioFile onScreenOpenSound = null;

	//---------------------------
	// Fields
	//---------------------------
	[SerializeField]
	private float delayToOpenScreen = 0.5f;

	/// <summary>
	/// Seconds between the end of the open animation and EnableInteraction turning controls on;
	/// ButtonContinue drops A presses made before then.
	/// </summary>
	[SerializeField]
	private float timeToEnableInteractions = 0.8f;

	private Action onButtonContinuePressed;
	
	//---------------------------
	// Getters / Setters
	//---------------------------
	public float GetDelayOpenScreen
	{
		get { return delayToOpenScreen; }
	}

	//---------------------------
	// Public functions
	//---------------------------
	public override void InitDefault()
	{
		base.InitDefault();
		EG_Core.GetInstance().SetId(buttonActionTrue);
		EG_Core.GetInstance().SetId(onScreenOpenSound);
		
		// Starts from the hidden layout, with the panel at its out position and the alpha effect
		// disabled, which is the same state OnCloseFinished leaves behind.
		disableAnchorFx.DoItemEffect();
		dialogPanelOut.DoItemEffect();
		changeAlphaFX.Init();
		changeAlphaFX.DoDisableEffect();
	}
	
	public void Init(Action onButtonPressed, EntityController character, string message)
	{
		infoPanelUI.Hide();
		
		onButtonContinuePressed = onButtonPressed;
		
		messageLbl.text = message;
		// Only a class name exactly equal to Character1 gets the first texture; any other class
		// name shows the second.
		characterImg.mainTexture = character.GetData.GetClassName.Equals("Character1") ? character1Texture : character2Texture;
		
		navigationGamepad.SetButtonCallbacks(Button_A);
		
		// Uses the first active controller id, falling back to the default controller id when that
		// call returns -1.
		int usingControllerId = EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId() == -1 ? EG_Core.GetInstance().GetGamepad().GetDefaultControllerId() : EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId();

		navigationGamepad.SetNavigationExclusive(true, usingControllerId);
	}
	
	public override void Destroy()
	{
		onButtonContinuePressed = null;
		
		base.Destroy();
	}
	
	//---------------------------
	// Protected functions
	//---------------------------
	protected override void OnOpening()
	{
		base.OnOpening();
		EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
	}

	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		
		// With the default of 0.8 seconds, controls turn on 0.8 seconds after the open finishes;
		// the callback reaches the screen through the timer's Context.
		EG_Core.GetInstance().StartTimer(timeToEnableInteractions, true, this, cacheAction =>
		{
			(cacheAction.Context as IntroCharactersScreen).EnableInteraction();
		});
		
		dialogPanelIn.DoItemEffect();
		changeAlphaFX.DoItemEffect();
	}
	
	protected override void OnCloseFinished()
	{
		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction.Invoke();
			// Nulled after one call, so a later close repeats it only if it is set again.
			onScreenCloseDoneCustomAction = null;
		}

		dialogPanelOut.DoItemEffect();
		changeAlphaFX.DoDisableEffect();
		
		base.OnCloseFinished();
	}
	
	private void EnableInteraction()
	{
		infoPanelUI.Refresh();
		
		EnableControls();
	}

	protected override void Button_A(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		
		ButtonContinue();
	}
	
	//---------------------------
	// Private functions
	//---------------------------
	private void ButtonContinue()
	{
		// Drops presses until EnableInteraction has run; the DisableControls call below keeps a
		// second press from closing the screen twice.
		if (!controlsEnabled) return;
		
		EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

		if (onButtonContinuePressed != null)
		{
			onButtonContinuePressed.Invoke();
			// Cleared so the continue callback runs at most once per Init.
			onButtonContinuePressed = null;
		}

		DisableControls();
		CloseScreen();
	}
}
