/*
 * Loads the scene at the next build index as soon as it starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextScene : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		SceneManager.LoadScene (SceneManager.GetActiveScene().buildIndex + 1);
	}	

}
