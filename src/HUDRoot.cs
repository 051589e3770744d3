/*
 * Exposes the GameObject of the most recently awakened instance through a static field.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	static public GameObject go;
    
    private void Awake()
    {
        go = gameObject;
    }
}
