/*
 * Shows a UILabel and a UISprite as a pair: both start hidden in Awake, Show sets the text and
 * sprite name and reveals both, and Hide conceals them again.
 */
using UnityEngine;

public class HUDTextImage : MonoBehaviour
{
    [SerializeField] private UISprite image;
    [SerializeField] private UILabel text;

    private void Awake()
    {
        text.enabled = false;
        image.enabled = false;
    }

    public void Show(string text, string imageName)
    {
        this.text.text = text;
        image.spriteName = imageName;
        this.text.enabled = true;
        image.enabled = true;
    }

    public void Hide()
    {
        text.enabled = false;
        image.enabled = false;
    }
}
