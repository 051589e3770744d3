/*
 * Holds the inspector-set title, message labels and root object for one numbered tutorial panel.
 */
using UnityEngine;

public class TutorialItemsUI : MonoBehaviour
{
    public int panelNumber = 0;
    public UILabel titleLbl = null;
    public UILabel[] messagesLbl = null;
    public GameObject panelGO = null;
}
