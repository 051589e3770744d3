/*
 * Fills one ammo shop entry. Init writes the amount, price and name labels and the icon sprite,
 * then tints the ammo icon by matching the ammo name against five known names, falling back to a
 * near-white tint. The two getters expose the amount and price labels to other code.
 */
using UnityEngine;

public class AmmoItemUI : MonoBehaviour
{
    [ SerializeField ]
    private UILabel amountLbl;
    [ SerializeField ]
    private UILabel priceLbl;
    [ SerializeField ]
    private UILabel nameLbl;
    [ SerializeField ]
    private UISprite icon;
    [ SerializeField ]
    private UISprite ammoIcon;
    public UILabel GetAmmoLabel { get { return amountLbl; } }
    public UILabel GetMoneyLabel { get { return priceLbl; } }
    public void Init( string amount, string price, string name, string iconName, string ammoIconName )
    {
        amountLbl.text = amount;
        priceLbl.text = price;
        nameLbl.text = name;
        icon.spriteName = iconName;

        // The string is used only to choose a colour, never a sprite. The match is exact and
        // case-sensitive, a null name throws here, and any name that matches none of the five gets
        // the near-white tint.
        if ( ammoIconName.Equals( Constants.NakedStrings.Acid ) )
        {
            // Channels are 0–255 values divided by 255, so 204/255 ≈ 0.8. The three-argument Color
            // keeps alpha at 1.
            ammoIcon.color = new Color( 204.0f / 255.0f, 1, 0 );
        }
        else if ( ammoIconName.Equals( Constants.NakedStrings.Explosive ) )
        {
            ammoIcon.color = new Color( 1, 0, 21.0f / 255.0f );
        }
        else if ( ammoIconName.Equals( Constants.NakedStrings.Poison ) )
        {
            ammoIcon.color = new Color( 11.0f / 255.0f, 159.0f / 255.0f, 0 );
        }
        else if ( ammoIconName.Equals( Constants.NakedStrings.Stun ) )
        {
            ammoIcon.color = new Color( 1, 198.0f / 255.0f, 245.0f / 255.0f );
        }
        else if ( ammoIconName.Equals( Constants.NakedStrings.SlowDown ) )
        {
            ammoIcon.color = new Color( 0, 228.0f / 255.0f, 1 );
        }
        else
        {
            ammoIcon.color = new Color( 250.0f / 255.0f, 250.0f / 255.0f, 250.0f / 255.0f );
        }
    }
}
