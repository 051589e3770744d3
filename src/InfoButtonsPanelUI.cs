/*
 * Shows a table of info buttons and rebuilds its layout. Refresh shows every object in
 * objectsToHide and RefreshAndHide hides them; both then make the table lay itself out again and
 * refit the optional envelope around it. Hide turns off only the table.
 */
using UnityEngine;
using welvalin.welvalin.util;

public class InfoButtonsPanelUI : MonoBehaviour
{
    [SerializeField] UITable layoutTable = null;
    [SerializeField] EnvelopContent contentScaler = null;

    [SerializeField] GameObject[] objectsToHide = null;
    
    public void Refresh()
    {
        layoutTable.gameObject.SetActive(true);

        for (int i = 0; i < objectsToHide.Length; i++)
        {
            objectsToHide[i].SetActive(true);
        }

        // Showing or hiding children changes the layout, so the table is asked to reposition
        // before the envelope is fitted to it.
        layoutTable.repositionNow = true;
        ScaleContent();
    }

    public void RefreshAndHide()
    {
        layoutTable.gameObject.SetActive(true);

        for (int i = 0; i < objectsToHide.Length; i++)
        {
            objectsToHide[i].SetActive(false);
        }

        layoutTable.repositionNow = true;
        ScaleContent();
    }

    public void Hide()
    {
        layoutTable.gameObject.SetActive(false);
    }

    void ScaleContent()
    {
        // The envelope scaler is optional; without one the table is only repositioned.
        if (contentScaler == null) return;
        contentScaler.gameObject.SetActive(true);
        contentScaler.Execute();
    }
}
