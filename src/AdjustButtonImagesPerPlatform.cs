/*
 * Sets this object's UISprite to the controller sprite for the button chosen in the inspector.
 * OnEnable finds and caches the sprite once, then calls Set, which copies the matching
 * Constants.ControllerImages name into spriteName. Because this runs on every enable, re-enabling
 * the object re-reads whichever ControllerImages value is current at that moment. The script needs
 * a UISprite on the same GameObject.
 */
using UnityEngine;
using welvalin.welvalin.data;

public class AdjustButtonImagesPerPlatform : MonoBehaviour
{
    //---------------------------------------------------    
    // Inspector Variables
    //---------------------------------------------------    
    [SerializeField]
    ButtonNames buttonName;
    /// <summary>
    /// Cached on the first OnEnable and reused after that; Set writes to it without a null check.
    /// </summary>
    private UISprite buttonImg;

    /// <summary>
    /// Unity stores the chosen member by its integer value, so inserting or reordering members
    /// shifts the buttons already picked in existing scenes and prefabs.
    /// </summary>
    [System.Serializable]
    enum ButtonNames
    { 
        Button_A,
        Button_B,
        Button_X,
        Button_Y,
        Button_STICK_LEFT,
        Button_STICK_RIGHT,
        Button_LEFT,
        Button_RIGHT,
        Button_UP,
        Button_DOWN,
        Button_RT,
        Button_LT,
        Button_RB,
        Button_LB,
        Button_START,
        Button_SELECT,
        Button_DPAD,
        Button_L3,
        Button_R3
    }

    
    //---------------------------------------------------    
    // LifeCycle Methods
    //---------------------------------------------------    
    void OnEnable()
    {
        // GetComponent is only called once, on the first enable; later enables reuse the cached
        // sprite.
        if (buttonImg == null) buttonImg = GetComponent<UISprite>();
        Set();
    }

    //---------------------------------------------------    
    // Private Methods
    //---------------------------------------------------    

    private void Set()
    {
        // Each enum member maps to the ControllerImages constant of the same name. A member with
        // no case would leave the sprite name unchanged. Case order does not matter, which is why
        // R3 can come before L3.
        switch (buttonName)
        {
            case ButtonNames.Button_A:
                buttonImg.spriteName = Constants.ControllerImages.Button_A;
                break;
            case ButtonNames.Button_B:
                buttonImg.spriteName = Constants.ControllerImages.Button_B;
                break;
            case ButtonNames.Button_X:
                buttonImg.spriteName = Constants.ControllerImages.Button_X;
                break;
            case ButtonNames.Button_Y:
                buttonImg.spriteName = Constants.ControllerImages.Button_Y;
                break;
            case ButtonNames.Button_STICK_LEFT:
                buttonImg.spriteName = Constants.ControllerImages.Button_STICK_LEFT;
                break;
            case ButtonNames.Button_STICK_RIGHT:
                buttonImg.spriteName = Constants.ControllerImages.Button_STICK_RIGHT;
                break;
            case ButtonNames.Button_LEFT:
                buttonImg.spriteName = Constants.ControllerImages.Button_LEFT;
                break;
            case ButtonNames.Button_RIGHT:
                buttonImg.spriteName = Constants.ControllerImages.Button_RIGHT;
                break;
            case ButtonNames.Button_UP:
                buttonImg.spriteName = Constants.ControllerImages.Button_UP;
                break;
            case ButtonNames.Button_DOWN:
                buttonImg.spriteName = Constants.ControllerImages.Button_DOWN;
                break;
            case ButtonNames.Button_RT:
                buttonImg.spriteName = Constants.ControllerImages.Button_RT;
                break;
            case ButtonNames.Button_LT:
                buttonImg.spriteName = Constants.ControllerImages.Button_LT;
                break;
            case ButtonNames.Button_RB:
                buttonImg.spriteName = Constants.ControllerImages.Button_RB;
                break;
            case ButtonNames.Button_LB:
                buttonImg.spriteName = Constants.ControllerImages.Button_LB;
                break;
            case ButtonNames.Button_START:
                buttonImg.spriteName = Constants.ControllerImages.Button_START;
                break;
            case ButtonNames.Button_SELECT:
                buttonImg.spriteName = Constants.ControllerImages.Button_SELECT;
                break;
            case ButtonNames.Button_DPAD:
                buttonImg.spriteName = Constants.ControllerImages.Button_DPAD;
                break;
            case ButtonNames.Button_R3:
                buttonImg.spriteName = Constants.ControllerImages.Button_R3;
                break;
            case ButtonNames.Button_L3:
                buttonImg.spriteName = Constants.ControllerImages.Button_L3;
                break;
        }
    }
}
