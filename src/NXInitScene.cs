/*
 * Loads the scene named ValriRixLogoScene by name as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NXInitScene : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene("ValriRixLogoScene");    
    }
}
