/*
 * Shows a description label with an optional character sprite, whose horizontal flip can be set.
 */
using welvalin.welvalin.audio;
using UnityEngine;

public class ProfileSlotUI : MonoBehaviour
{
    [SerializeField] UILabel descriptionLbl;
    [SerializeField] UISprite characterImg;
    [SerializeField] int id;

    public int GetId { get { return id; } }

    /// <summary>
    /// Hides the character sprite and shows only the text.
    /// </summary>
    public void SetDescription (string description)
    {
        characterImg.enabled = false;
        descriptionLbl.text = description;
    }

    public void Set(string description, bool showCharacter, bool characterFlipped)
    {
        characterImg.enabled = showCharacter;
        // The flip is set in both branches, so a flip from an earlier call never carries over.
        if (characterFlipped)
        {
            characterImg.flip = UIBasicSprite.Flip.Horizontally;
        } else
        {
            characterImg.flip = UIBasicSprite.Flip.Nothing;
        }
        descriptionLbl.text = description;
    }
}
