/*
 * Loads the scene named on JSManager in the background and holds back its activation. Activation
 * waits until loading reaches 0.9, then for a five-second minimum if the current scene's name
 * contains "save", and then for an optional fade to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JSLoadingScreenController : MonoBehaviour
{
    AsyncOperation level;
    private float timer;

    // Use this for initialization
    void Start()
    {	
        level = SceneManager.LoadSceneAsync(ValriRix.Singleton<ValriRix.JSManager>.Instance.sceneToLoad);
        // With activation off, Unity stops progress at 0.9, which is why the loop waits for that
        // value rather than for 1.
        level.allowSceneActivation = false;
        StartCoroutine(LoadNextScene());
    }

    private void Update()
    {
        timer += Time.deltaTime;
    }

    IEnumerator LoadNextScene()
    {
        while (level.progress < 0.9f)
        {
            yield return null;
        }

        if(SceneManager.GetActiveScene().name.ToLower().Contains("save"))
        {
            Debug.Log("Muestro pantalla de guardado");
            while (timer < 5.0f)
            {
                yield return null;
            }
        }

        if (GameObject.Find("FadeManager") != null)
        {
            float fadeTime = GameObject.Find("FadeManager").GetComponent<ValriRix.Intro.Fading>().BeginFade(1);
            yield return new WaitForSeconds(fadeTime);

        }
        level.allowSceneActivation = true;
    }
}
