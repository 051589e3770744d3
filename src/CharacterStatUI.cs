/*
 * Tints one sprite with one of three inspector-chosen colours, one method per state; each call
 * overwrites the colour the previous call set.
 */
using welvalin.welvalin.util;
using UnityEngine;

public class CharacterStatUI : MonoBehaviour
{

    [SerializeField] UISprite image;
    [SerializeField] Color colorEnabled = Color.white;
    [SerializeField] Color colorDisabled = Color.white;
    [SerializeField] Color colorIncremental = Color.white;

    public void SetColorDisabled()
    {
        image.color = colorDisabled;
    }

    public void SetColorEnabled()
    {
        image.color = colorEnabled;
    }

    public void SetIncrementalColor()
    {
        image.color = colorIncremental;
    }
}
