/*
 * Shows a read-only credits panel that closes on B. Init fills the label, binds only B and refits
 * the panel. OnOpening plays the open sound and OnOpenFinished turns input on. After B closes the
 * screen, OnCloseFinished runs the stored callback once.
 */
using System;

public class AboutGameScreen : welvalin.welvalin.ui.EG_ScreenGamepad
{
	[UnityEngine.SerializeField]
	private UILabel descriptionLabel;
	[UnityEngine.SerializeField]
	private InfoButtonsPanelUI infoPanelUI;
	[UnityEngine.SerializeField]
	private EnvelopContent resizePanel;
	
	[UnityEngine.Header("Audio")]
	[UnityEngine.SerializeField]
	private welvalin.welvalin.audio.AudioFile onScreenOpenSound;
	
	public override void InitDefault()
	{
		base.InitDefault();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(onScreenOpenSound);
	}

	public void Init(string text, Action onclosedoneAction)
	{
		text = "Game created by Example Studio ©2020\n\nProgramming: Person One\nUI: Person Two\nMusic: Person Three\nStory: Person Four\nBasque translation: Translator Team A\nBrazilian Portuguese translation: Translator Team B \n Turkish translation: Person Five\n \n Porting and Publishing by Example Publisher \n Console Porting: Person Six";

		onScreenCloseDoneCustomAction = onclosedoneAction;

		if (!descriptionLabel.text.Equals(text))
		{
			descriptionLabel.text = text;
		}

		navigationGamepad.SetButtonCallbacks(Button_B);
		// Refits the panel around the label's current content, so it has to run after the text is
		// assigned.
		resizePanel.Execute();
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(onScreenOpenSound,
			onScreenOpenSound.GetVolume());
	}
	
	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();

		infoPanelUI.Refresh();
		// Input stays off until the open transition ends, because Init never enables it.
		EnableControls();
	}

	protected override void OnCloseFinished()
	{
		base.OnCloseFinished();

		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction();
			// The callback is cleared after it runs, so a later close fires nothing unless Init
			// stores a new one.
			onScreenCloseDoneCustomAction = null;
		}
	}

	protected override void Button_B(bool ispressed, int controllerId)
	{
		if (!ispressed) return;

		// Input is turned off first so repeated B presses cannot call CloseScreen again while the
		// screen closes.
		DisableControls();

		CloseScreen();
	}
}
