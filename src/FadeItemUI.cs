/*
 * Forwards show and hide requests, with optional completion callbacks, to an IOpenCloseEffects
 * component on the same GameObject, cached once in Awake.
 */
using UnityEngine;
using welvalin.welvalin.ui;

public class FadeItemUI : MonoBehaviour {

    private IOpenCloseEffects openCloseEffect;

    private void Awake()
    {
        this.openCloseEffect = GetComponent<IOpenCloseEffects>();
    }

    private void OnDestroy()
    {
        openCloseEffect = null;
    }

    /// <summary>
    /// Show and Hide dereference the field this clears, so neither may be called afterwards.
    /// </summary>
    public void Destroy()
    {
        openCloseEffect = null;
    }

    public void Show(System.Action onopenFinished = null)
    {
        this.openCloseEffect.DoOpenEffect(onopenFinished);
    }

    public void Hide(System.Action onCloseFinished=null)
    {
        this.openCloseEffect.DoCloseEffect(onCloseFinished);
    }
}
