// Stand-in for NGUI's UISprite: an atlas sprite known by its name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] private string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}
