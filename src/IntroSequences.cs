/*
 * Plays a scripted intro read from a JSON text asset. The asset holds dialogs, each made of
 * sequences that put a pooled texture on a UI image slot, show localized text, run effects and
 * play sounds. PlayIntro resets state and fades in, and the first draw happens after that fade.
 * After the configured initial time, a chain of engine timers steps through sequences and dialogs,
 * and IntroBlockRecursiveLogic decides on each tick whether to draw, switch dialog or finish.
 * Skipping, StopIntro and natural completion all end in FinishIntro, which calls onIntroEnded once
 * after a short delay and fade; HideIntro aborts without calling it.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.parsedata;
using welvalin.FX;
using System;
using welvalin.welvalin.ui;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using welvalin.welvalin.core;

public class IntroSequences : MonoBehaviour
{
	[SerializeField] private TextAsset introDataAsset;
	[SerializeField] private Texture2D[] poolImages;
	/// <summary>
	/// Slots are indexed by a sequence's position within its dialog, so there must be at least as
	/// many slots as the longest dialog has sequences.
	/// </summary>
	[SerializeField] private UITexture[] images;
	[SerializeField] private SkipIntroUI skipIntroUI;
	[SerializeField] private UILabel text;
	[SerializeField] private UISprite[] blackborders;
	[SerializeField] private FadeItemUI fadeItemUI;
	[SerializeField] private FadeItemUI fadeItemsSequenceUI;
	[Header("Music")]
	[SerializeField] private AudioFile music;
	
	private EG_NavigationGamepad navigationGamepad;
	
	private PopupScreen popupScreenControllers;
	
	private float[] sizesPivots;
	private int[] absolutePivots;
	
	private UIRect.AnchorPoint[] blackBorderRects;
	private BlackBarAnchors[] blackBarAnchors;
	
	private Action onIntroEnded;
	/// <summary>
	/// Each id keeps only the most recently started timer of its kind, so the stop calls can cancel
	/// only those.
	/// </summary>
	private uint timerFirstTimeEnableIntroId;
	private uint timerSequenceTextId;
	private uint timerClearTextId;
	private uint timerChangeBlockId;
	private uint timerSkipId;
	
	private ParseIntroData allData;

	/// <summary>
	/// totalIntroSequence counts dialogs, introCounter indexes the dialog, currentSequenceBlock
	/// indexes the sequence within it, and totalSequencesInBlock is that dialog's sequence count.
	/// </summary>
	private int totalIntroSequence;
	private int introCounter;
	private int totalSequencesInBlock;
	private int currentSequenceBlock;
	private bool skipIntro;
	private bool canGameIntent;

	/// <summary>
	/// If the JSON fails to parse, allData stays null and totalIntroSequence stays 0. The anchor
	/// snapshot taken here is what PlayIntro restores.
	/// </summary>
	private void Start ()
	{
		navigationGamepad = new EG_NavigationGamepad ();
		ParseIntroData ();
		HideSkipIntro ();
		SetAnchors ();
		if (allData != null) {
			totalIntroSequence = allData.Intro.Dialogs.Count;
		}
	}

	private void OnDestroy ()
	{
		popupScreenControllers = null;
		if (navigationGamepad != null) {
			if (navigationGamepad.GamepadControl != null) {
				navigationGamepad.GamepadControl.onJoystickConnected -= OnJoystickConnected;
				navigationGamepad.GamepadControl.onJoystickDisconnected -= OnJoystickDisconnected;
			}
			navigationGamepad.Destroy ();
		}
		if (EG_Singleton<EG_Core>.GetInstance () != null) {
			EG_Singleton<EG_Core>.GetInstance ().DestroyMusic (music.GetId ());
			EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerSkipId);
			EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerSequenceTextId);
			EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerClearTextId);
			EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerChangeBlockId);
			EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerFirstTimeEnableIntroId);
		}
		onIntroEnded = null;
	}
		
	public void LoadIntroMusic ()
	{
		EG_Singleton<EG_Core>.GetInstance ().LoadMusic (music.Name, false);
	}

	public void DestroyIntroMusic ()
	{
		EG_Singleton<EG_Core>.GetInstance ().DestroyMusic (music.Name);
	}

	/// <summary>
	/// Reads dialog 0 without a check, so this assumes allData parsed and holds at least one
	/// dialog.
	/// </summary>
	public void PlayIntro (Action onIntroEnded, bool _canGameIntent = false)
	{
		if (popupScreenControllers == null) {
			popupScreenControllers = EG_Core.GetInstance ().GetScreen<PopupScreen> ("PopupScreenControllersDisconnected");
		}
		EG_Core.GetInstance ().SetId (music);
		introCounter = 0;
		currentSequenceBlock = 0;
		skipIntro = false;
		text.text = "";
		for (int i = 0; i < images.Length; i++) {
			images [i].mainTexture = null;
		}
		totalSequencesInBlock = allData.Intro.Dialogs [introCounter].Sequences.Count;
		RestoreBlackBarsAnchors ();
		navigationGamepad.Init (EG_Core.GetInstance ().GetGamepad(), false);
		navigationGamepad.SetContinuousInput (false);
		navigationGamepad.GamepadControl.onJoystickConnected += OnJoystickConnected;
		navigationGamepad.GamepadControl.onJoystickDisconnected += OnJoystickDisconnected;
		navigationGamepad.SetButtonCallbacks (Button_A);
		this.onIntroEnded = onIntroEnded;
		fadeItemUI.Show (ShowIntroAfterFade);
	}

	public void StopIntro ()
	{
		FinishIntro();
	}

	/// <summary>
	/// Clears onIntroEnded before starting the fade, so CallbackEndIntro finds it null and the
	/// caller is never notified.
	/// </summary>
	public void HideIntro ()
	{
		skipIntro = true;
		EG_Singleton<EG_Core>.GetInstance ().StopMusic (music, 0.6f);
		text.text = "";
		if(navigationGamepad != null){
			navigationGamepad.DisableControls();
			navigationGamepad.Destroy();
		}
		onIntroEnded = null;
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSkipId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSequenceTextId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerClearTextId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerChangeBlockId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFirstTimeEnableIntroId);
		fadeItemUI.Hide (CallbackEndIntro);
		fadeItemsSequenceUI.Hide();
	}

	private void ShowIntroAfterFade ()
	{
		RemoveBlackBarsAnchors ();
		EnableIntro ();
	}

	/// <summary>
	/// Draws the first sequence of dialog 0 immediately. The music timer at InitialTime + 0.3 keeps
	/// no id, so no stop call can cancel it; the sequence chain and the skip prompt both start at
	/// InitialTime.
	/// </summary>
	private void EnableIntro ()
	{

		for (int i = 0; i < images.Length; i++) {
			images [i].mainTexture = null;
			images [i].cachedGameObject.SetActive (true);
			images [i].transform.localScale = Vector3.one;
			images [i].depth = 1;
		}
		DrawImagesBlock ();
		fadeItemsSequenceUI.Show ();


		EG_Singleton<EG_Core>.GetInstance ().StartTimer (allData.Intro.InitialTime+0.3f, true, this, (cacheAction) => {
			(cacheAction.Context as IntroSequences).EnableIntroMusic ();
		});

		timerFirstTimeEnableIntroId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(allData.Intro.InitialTime, true, this, (cacheAction)=>{
			(cacheAction.Context as IntroSequences).IntroBlockRecursiveLogic();
		});
		timerSkipId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(allData.Intro.InitialTime, true, this, (cacheAction)=>{
			(cacheAction.Context as IntroSequences).EnableSkip();
		});
	}

	private void EnableIntroMusic ()
	{
		EG_Singleton<EG_Core>.GetInstance ().PlayMusic (music, 1f, 0.3f);
	}

	/// <summary>
	/// Example: one dialog with WaitTimes 2 and 3. Sequence 0 is drawn, and 2 seconds later the
	/// index moves to 1; sequence 1 is drawn, and 3 seconds later the index is 2, which is not
	/// below 2. The else branch then waits the last WaitTime, 3 again, before ResetSequenceBlock.
	/// introCounter advances now, before that timer fires, so ResetSequenceBlock already sees the
	/// next dialog.
	/// </summary>
	private void IntroBlockRecursiveLogic ()
	{
		if(skipIntro){
			return;
		}
		if (introCounter < totalIntroSequence) {
			if (currentSequenceBlock < totalSequencesInBlock) {
				SequenceBlock ();
			} else {
				timerChangeBlockId = EG_Singleton<EG_Core>.GetInstance ().StartTimerId (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock-1].WaitTime, true, this, (cacheAction) => {
					(cacheAction.Context as IntroSequences).ResetSequenceBlock ();
				});

				introCounter++;
			}
		} else {
			// Reached once ResetSequenceBlock has set the count to 0 after the last dialog and the
			// chain calls in again.
			EG_Singleton<EG_Core>.GetInstance ().StartTimer (0.1f, true, this, (cacheAction) => {
				(cacheAction.Context as IntroSequences).FinishIntro ();
			});
		}
	}

	/// <summary>
	/// Draws the current sequence, then waits its WaitTime before NextSequenceBlock advances. The
	/// recursion therefore runs through timer callbacks, not the call stack.
	/// </summary>
	private void SequenceBlock ()
	{
		if(skipIntro){
			return;
		}
		DrawImagesBlock ();

		timerSequenceTextId = EG_Singleton<EG_Core>.GetInstance ().StartTimerId (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].WaitTime, true, this, (cacheAction) => {
			(cacheAction.Context as IntroSequences).NextSequenceBlock ();
		});

	}

	private void NextSequenceBlock ()
	{
		if(skipIntro){
			return;
		}
		currentSequenceBlock++;
		IntroBlockRecursiveLogic ();
	}

	/// <summary>
	/// Loads the next dialog's sequence count, or 0 past the last dialog so the next check ends the
	/// intro. It then fades the sequence layer out and continues in HideImagesToChangeSequence.
	/// </summary>
	private void ResetSequenceBlock ()
	{
		if(skipIntro){
			return;
		}
		if (introCounter < totalIntroSequence) {
			totalSequencesInBlock = allData.Intro.Dialogs [introCounter].Sequences.Count;
		} else {
			totalSequencesInBlock = 0;
		}
		currentSequenceBlock = 0;
		fadeItemsSequenceUI.Hide (HideImagesToChangeSequence);
	}

	/// <summary>
	/// Deactivates and resets every slot so nothing from the previous dialog remains. The new
	/// dialog's first draw, or the finish timer, is scheduled before the layer fades back in.
	/// </summary>
	private void HideImagesToChangeSequence ()
	{
		for (int i = 0; i < images.Length; i++) {
			images [i].mainTexture = null;
			images [i].cachedGameObject.SetActive (false);
			images [i].transform.localScale = Vector3.one;
			images[i].alpha = 1;
		}
		IntroBlockRecursiveLogic ();
		FadeInNextBlock ();
	}

	private void FadeInNextBlock ()
	{
		fadeItemsSequenceUI.Show ();
	}

	/// <summary>
	/// Textures are matched by asset name against the sequence's Image, and an empty Image leaves
	/// the slots alone. If no pool texture matches, the slot is still scaled, sized and positioned
	/// but gets no texture, depth or activation here.
	/// </summary>
	private void DrawImagesBlock ()
	{
		if (!string.IsNullOrEmpty (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Image)) {
			for (int i = 0; i < poolImages.Length; i++) {
				if (poolImages [i].name.Equals (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Image)) {
					images [currentSequenceBlock].cachedGameObject.SetActive (true);
					images [currentSequenceBlock].mainTexture = poolImages [i];
					images [currentSequenceBlock].depth = allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Depth;
					break;
				}
			}

			images [currentSequenceBlock].cachedTransform.localScale = Vector3.one;
			images [currentSequenceBlock].SetDimensions (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].SizeX, allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].SizeY);

			images [currentSequenceBlock].cachedTransform.localPosition = allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Position;

			// Each listed effect gets its own SequenceAnimations on the slot's transform, with
			// ClearTextOn and Position passed as extra arguments.
			if (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Effect.Count > 0) {
				for (int i = 0; i < allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Effect.Count; i++) {
					SequenceAnimations animation = new SequenceAnimations ();
					animation.Init (images [currentSequenceBlock].cachedTransform,
                        allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Effect [i],
                        new object[] {
							allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].ClearTextOn,
							allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Position
						});
					animation.DoEffect ();
				}
			}
		}
		// Text is a key looked up through GetString, and a positive ClearTextOn schedules
		// ClearText after that delay.
		if (string.IsNullOrEmpty (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Text)) {
			text.text = "";
		} else {
			text.text = EG_Singleton<EG_Core>.GetInstance ().GetString (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Text);

			if (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].ClearTextOn > 0) {
				timerClearTextId = EG_Singleton<EG_Core>.GetInstance ().StartTimerId (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].ClearTextOn, true, this, (cacheAction) => {
					(cacheAction.Context as IntroSequences).ClearText ();
				});
			}
		}
		if (!string.IsNullOrEmpty (allData.Intro.Dialogs [introCounter].Sequences [currentSequenceBlock].Sound)) {
            EG_Singleton<EG_Core>.GetInstance().PlaySound(allData.Intro.Dialogs[introCounter].Sequences[currentSequenceBlock].Sound);
        }
    }

    private void ClearText ()
	{
		text.text = "";
	}

	/// <summary>
	/// JsonUtility throws on malformed JSON, and the catch leaves allData as it was.
	/// </summary>
	private void ParseIntroData ()
	{
		try {
			allData = JsonUtility.FromJson<ParseIntroData> (introDataAsset.text);
		} catch (Exception) {
			Debug.LogError ("error parsing intro data json");
		}
	}
		
	#region button logic	
	private void EnableSkip ()
	{
		ShowSkipIntro ();
		navigationGamepad.EnableControls ();
	}

	/// <summary>
	/// Setting skipIntro first makes any pending sequence, block or reset callback return without
	/// drawing.
	/// </summary>
	private void SkipIntro (string activityID = "")
	{
		skipIntro = true;
		FinishIntro ();
	}

	/// <summary>
	/// The final hide is deferred 0.1 seconds through a timer with no id. The stop calls after it
	/// cancel only the tracked timers, so that deferred call still runs.
	/// </summary>
	private void FinishIntro ()
	{
		navigationGamepad.DisableControls ();
        EG_Singleton<EG_Core>.GetInstance().StopMusic(music, 0.7f);

		EG_Singleton<EG_Core>.GetInstance ().StartTimer (0.1f, true, this, (cacheAction) => {
			(cacheAction.Context as IntroSequences).DelayedFinishIntro ();
		});
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSkipId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSequenceTextId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerClearTextId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerChangeBlockId);
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFirstTimeEnableIntroId);

		navigationGamepad.GamepadControl.onJoystickConnected -= OnJoystickConnected;
		navigationGamepad.GamepadControl.onJoystickDisconnected -= OnJoystickDisconnected;
	}

	private void DelayedFinishIntro ()
	{
		HideSkipIntro ();
		navigationGamepad.GamepadControl.onJoystickConnected -= OnJoystickConnected;
		navigationGamepad.GamepadControl.onJoystickDisconnected -= OnJoystickDisconnected;
		navigationGamepad.DisableControls ();
		navigationGamepad.Destroy ();
		fadeItemUI.Hide (CallbackEndIntro);
	}

	/// <summary>
	/// Nulls the callback after calling it, so a later fade completion cannot invoke it a second
	/// time.
	/// </summary>
	private void CallbackEndIntro ()
	{
		if (onIntroEnded != null) {
			onIntroEnded ();
			onIntroEnded = null;
		}
	}

	/// <summary>
	/// Holds one border's targets, relative and absolute offsets, one slot per side, so
	/// RestoreBlackBarsAnchors can reapply them after RemoveBlackBarsAnchors.
	/// </summary>
	private class BlackBarAnchors
	{
		public Transform[] target;
		public float[] relative;
		public int[] absolute;
	}

	private void SetAnchors ()
	{

		blackBarAnchors = new BlackBarAnchors[blackborders.Length];
		for (int i = 0; i < blackBarAnchors.Length; i++) {
			blackBarAnchors [i] = new BlackBarAnchors () {
				target = new Transform[4],
				relative = new float[4],
				absolute = new int[4]
			};
		}

		for (int i = 0; i < blackborders.Length; i++) {
			//Left anchor
			blackBarAnchors [i].target [0] = blackborders [i].leftAnchor.target;
			//Bottom anchor
			blackBarAnchors [i].target [1] = blackborders [i].bottomAnchor.target;
			//Right anchor
			blackBarAnchors [i].target [2] = blackborders [i].rightAnchor.target;
			//Top anchor
			blackBarAnchors [i].target [3] = blackborders [i].topAnchor.target;

			//relatives
			blackBarAnchors [i].relative [0] = blackborders [i].leftAnchor.relative;
			blackBarAnchors [i].relative [1] = blackborders [i].bottomAnchor.relative;
			blackBarAnchors [i].relative [2] = blackborders [i].rightAnchor.relative;
			blackBarAnchors [i].relative [3] = blackborders [i].topAnchor.relative;

			//absolutes
			blackBarAnchors [i].absolute [0] = blackborders [i].leftAnchor.absolute;
			blackBarAnchors [i].absolute [1] = blackborders [i].bottomAnchor.absolute;
			blackBarAnchors [i].absolute [2] = blackborders [i].rightAnchor.absolute;
			blackBarAnchors [i].absolute [3] = blackborders [i].topAnchor.absolute;
		}
	}

	/// <summary>
	/// Nulls only the targets; the relative and absolute values stay in the snapshot.
	/// </summary>
	private void RemoveBlackBarsAnchors ()
	{
		for (int i = 0; i < blackborders.Length; i++) {
				blackborders [i].bottomAnchor.target = null;
				blackborders [i].topAnchor.target = null;
				blackborders [i].leftAnchor.target = null;
				blackborders [i].rightAnchor.target = null;
		}
	}

	/// <summary>
	/// SetAnchor takes the left, bottom, right and top targets, then relative/absolute pairs in
	/// that same order, matching the snapshot indices.
	/// </summary>
	private void RestoreBlackBarsAnchors ()
	{
		for (int i = 0; i < blackborders.Length; i++) {
				blackborders [i].SetAnchor (blackBarAnchors [i].target [0], blackBarAnchors [i].target [1], blackBarAnchors [i].target [2], blackBarAnchors [i].target [3],
					blackBarAnchors [i].relative [0], blackBarAnchors [i].absolute [0],
					blackBarAnchors [i].relative [1], blackBarAnchors [i].absolute [1],
					blackBarAnchors [i].relative [2], blackBarAnchors [i].absolute [2],
					blackBarAnchors [i].relative [3], blackBarAnchors [i].absolute [3]);
		}
	}
	#endregion

	private void ShowSkipIntro (Action onclosecallback = null)
	{
		skipIntroUI.Show (onclosecallback);
	}

	private void HideSkipIntro ()
	{
		skipIntroUI.Hide ();
	}

	/// <summary>
	/// Only presses trigger a skip; releases are ignored.
	/// </summary>
	private void Button_A (bool ispressed, int controllerId)
	{
		if(ispressed){
			SkipIntro();
		}
	}
	
	private void OnJoystickConnected (int id)
	{
	}
	
	private void OnJoystickDisconnected (int id)
	{
	}
}
