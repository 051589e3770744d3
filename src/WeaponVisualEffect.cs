/*
 * Base component that holds a serialized effect duration and an effectEnabled flag, and offers
 * empty virtual Show, Hide, EnableEffect and DisableEffect hooks for subclasses to override.
 */
using UnityEngine;

public class WeaponVisualEffect : MonoBehaviour
{
  [SerializeField]
  public float EffectDuration = 0;

  protected bool effectEnabled = false;

  public virtual void Show()
  {
  }

  public virtual void Hide()
  {
  }

  public virtual void EnableEffect()
  {
  }

  public virtual void DisableEffect()
  {
  }

}
