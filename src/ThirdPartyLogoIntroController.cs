/*
 * Shows an optional third-party logo video and then moves on to a configured scene. Awake reads
 * the video file name and the target scene from two text assets in Resources; if the scene asset
 * is missing, it falls back to the scene after this one in the build. The logo prefab is
 * instantiated only when the video exists under StreamingAssets. After timeToChangeScene seconds
 * it waits for JSManager and DataManager, fades out and loads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System;
using ValriRix;
using ValriRix.Intro;

public class ThirdPartyLogoIntroController : MonoBehaviour
{
	private string videoFileName = "";
	private string nextScene;
    private GameObject logoPrefab;

	[SerializeField]
	private float timeToChangeScene=5;

    void Awake()
    {
		Debug.Log ("Loading Video from file Resources/ThirdPartyVideo.txt");	
		try
		{
			// A missing asset makes the as-cast null, so .text throws NullReferenceException, and
			// the catch treats that as having no video.
			videoFileName = (Resources.Load("ThirdPartyVideo") as TextAsset).text;
		}
		catch(NullReferenceException e)
		{
            //No se pongo video de logo de tercero por tanto no pasa nada
            Debug.LogError("COULDN'T FIND ThirdPartyVideo.txt FILE IN RESOURCES. : " + e);
			videoFileName = "";
		}

		Debug.Log ("Loading Scene from file Resources/ThirdPartyScene.txt");
		try
		{
			nextScene = (Resources.Load("ThirdPartyScene") as TextAsset).text;
            Debug.LogError("Scene to load = " + nextScene);
		}
		catch(NullReferenceException e)
		{
			Debug.LogError ("COULDN'T FIND ThirdPartyScene.txt FILE IN RESOURCES. LOADING NEXT SCENE. Exception: " + e);
			// Example: from build index 0, this takes the path of the scene at index 1 and strips
			// the folder and extension to get a scene name.
			nextScene = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(SceneManager.GetActiveScene().buildIndex + 1));
		}

        if (File.Exists(Application.streamingAssetsPath + "/" + videoFileName))
        {
            //Solo cargo el prefab si existe el fichero
            logoPrefab = Resources.Load("Logos/LogoPC") as GameObject;
            if (logoPrefab == null)
            {
                Debug.Log("No JUCL/Logos/LogoPC Custom Found");
            }
            else
            {
                // The name is written onto the loaded prefab asset before instantiation, so the
                // new copy carries the same value.
                logoPrefab.transform.GetComponentInChildren<PlayVideo>().videoName = videoFileName;

                Debug.LogError("ERROR!! VERIFICA QUE FUNCIONA by NORVEL");

                Instantiate(logoPrefab);
            }
        }
        else
        {
            Debug.LogError("Move the third party logo video to the Straming Assets folder.");
        }
	}

    // Use this for initialization
	void Start ()
    {
        Invoke("Next", timeToChangeScene);
    }

    void Next()
    {
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn()
    {
        // Polls once per frame until both the bundle and the data are ready, so the actual delay
        // can exceed timeToChangeScene.
        while (!ValriRix.Singleton<ValriRix.JSManager>.Instance.finishedLoadingBundle ||
                !ValriRix.Singleton<ValriRix.DataManager>.Instance.IsInitialized())
        {
            yield return new WaitForEndOfFrame();
        }

        float fadeTime = GameObject.Find("FadeManager").GetComponent<Fading>().BeginFade(1);
        yield return new WaitForSeconds(fadeTime);
        Debug.LogError("LOADING: " + nextScene);
        SceneManager.LoadScene(nextScene);
    }
}
