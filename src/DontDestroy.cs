/*
 * Keeps this GameObject alive through scene loads from its Awake onward.
 */
using UnityEngine;


public class DontDestroy : MonoBehaviour
{
   void Awake() 
   {
       DontDestroyOnLoad(gameObject);
   }
}
