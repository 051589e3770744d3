/// <summary>
/// Shows a static controls panel that answers only to B. Init stores the close callback and binds
/// B. Input comes on after the open transition, B disables it and closes the screen, and
/// OnCloseFinished runs the callback once.
/// </summary>
public class ControlsScreen : welvalin.welvalin.ui.EG_ScreenGamepad
{
	[UnityEngine.SerializeField]
	private InfoButtonsPanelUI infoPanelUI;
	
	[UnityEngine.Header("Audio")]
	[UnityEngine.SerializeField]
	private welvalin.welvalin.audio.AudioFile onScreenOpenSound;
	
	public override void InitDefault()
	{
		base.InitDefault();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(onScreenOpenSound);
	}

	public void Init(System.Action onclosecallback)
	{
		onScreenCloseDoneCustomAction = onclosecallback;
		
		navigationGamepad.SetButtonCallbacks(Button_B);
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

		EnableControls();
	}

	protected override void OnCloseFinished()
	{
		// The stored callback runs and is cleared before the base close logic, the reverse of the
		// order in AboutGameScreen.
		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction();
			onScreenCloseDoneCustomAction = null;
		}
		
		base.OnCloseFinished();
	}
	
	protected override void Button_B(bool ispressed, int controllerId)
	{
		if (!ispressed) return;
		
		DisableControls();
		
		CloseScreen();
	}
}
