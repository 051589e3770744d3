/*
 * Persistent singleton whose one working action hands input back to the menu screen.
 */
using welvalin;
using welvalin.welvalin.util;

public class PortingBridgeController : EG_Singleton<PortingBridgeController>
{
	
	protected override void Initialize (bool dontdestroy = false)
	{
		// Passes true whatever the caller requests.
		base.Initialize (true);
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}

    public void OpenUserLogin()
    {

    }
	/// <summary>
	/// Continue game from Title Screen.
	/// </summary>
	public void ContinueGameFromMenu ()
	{
		EG_Core.GetInstance ().GetScreen<MenuScreen> ().EnableControls();

	}
}
