/*
 * Sets the sprite of this object's UI Image, or failing that its SpriteRenderer, to pcSprite when
 * usePcSprites is on and JSManager reports no joystick in use, and to xboxSprite otherwise. The
 * check runs once in Awake and again every frame in Update, so the icon follows switches between
 * keyboard and joystick while the game runs.
 */
using ValriRix;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleButtonImageSwapper : MonoBehaviour
{
    [SerializeField] private Sprite xboxSprite;
    [SerializeField] private Sprite switchSprite;
    [SerializeField] private Sprite ps4Sprite;
    [SerializeField] private Sprite ps4AsiaSprite;
    [SerializeField] private Sprite pcSprite;
    [SerializeField] bool usePcSprites;

    void Awake()
    {
        SwapButtonImage();
    }

    void Update()
    {
        SwapButtonImage();
    }

    Image image;
    SpriteRenderer spriteRenderer;
    [SerializeField] private bool ignoreAsia;

    bool joystick;

    /// <summary>
    /// The Image takes priority when both components are present; when neither is present, nothing
    /// changes.
    /// </summary>
    void SwapButtonImage()
    {
        if (GetComponent<Image>() != null)
        {
            image = GetComponent<Image>();
            if (usePcSprites && !JSManager.Instance.GetUsingJoystick())
            {
                image.sprite = pcSprite;
            }
            else
            {
                image.sprite = xboxSprite;
            }
        }
        else if(GetComponent<SpriteRenderer>() != null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (usePcSprites && !JSManager.Instance.GetUsingJoystick())
            {
                spriteRenderer.sprite = pcSprite;
            }
            else
            {
                spriteRenderer.sprite = xboxSprite;
            }
        }
    }
}
