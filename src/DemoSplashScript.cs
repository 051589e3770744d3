/*
 * Clears the stored user data JSON, loads saved preferences and then runs a splash sequence. The
 * image fades in, a thanks popup is shown and awaited until closed, the image fades out, a store
 * page opens and the menu scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriRix;
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

public class DemoSplashScript : MonoBehaviour
{
	void Start()
	{
		ValriRix.Singleton<ValriRix.DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson = "";
		// StartFade is passed as the completion callback, so the fade begins only after the
		// preferences finish loading.
		EG_Singleton<DataDDBB>.GetInstance().LoadSavedPreferences(0, StartFade);
	}
	
	void Update()
	{
		
	}

	void StartFade()
	{
		StartCoroutine(FadeImageAndOpenPopup());
	}
	
	[SerializeField]
	private Image splashImage;

	[SerializeField]
	private ThanksForPlayingScript thanksScript;
	
	IEnumerator FadeImageAndOpenPopup()
	{
		
		yield return new WaitForSeconds(1);
		
		// Alpha rises by 2 per second, so going from 0 to 1 takes about half a second after the
		// one-second pause.
		while(splashImage.color.a < 1.0f)
		{
			splashImage.color = new Color(1, 1, 1, splashImage.color.a + (2.0f * Time.deltaTime));
			yield return null;
		}
		
		yield return new WaitForSeconds(1);
		
		thanksScript.OpenPopup();
		
		while (thanksScript.PopupActive)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(1);
		
		while(splashImage.color.a > 0.0f)
		{
			splashImage.color = new Color(1, 1, 1, splashImage.color.a - (2.0f * Time.deltaTime));
			yield return null;
		}

		if (!ValriRix.Singleton<ValriRix.JSManager>.Instance.emailSubmitted)
		{
			ValriRix.Singleton<ValriRix.JSManager>.Instance.newsletterPopupShowed = false;
		}
		
		Application.OpenURL("https://store.steampowered.com/app/1446880/Space_Revenge/");
		LoadScene();
	}

	void LoadScene()
	{
		
		// Timers and screens are cleared and the pause is lifted before the menu scene loads, so
		// no old state carries into it.
		EG_Singleton<EG_Core>.GetInstance().StopAllTimers();
		EG_Singleton<EG_Core>.GetInstance().PopAllScreens(null);
		EG_Singleton<EG_Core>.GetInstance().GamePaused = false;

		welvalin.welvalin.core.MenuScene scene = new welvalin.welvalin.core.MenuScene ();

		EG_Singleton<EG_Core>.GetInstance().LoadNewScene(scene, false);
	}
}
