/*
 * Fades a set of cover planes for one room to transparent when an open-door message names that
 * room, and restores them on restart. All planes share one color value, read from the first plane
 * at Start and written to every renderer on each fade frame.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System.Collections;
using UnityEngine;

public class HideRooms : MonoBehaviour, welvalin.IRestart
{
    // Materials.
    [SerializeField]
    private float timer = 0.3f;
    [SerializeField]
    private uint roomId;
    [SerializeField]
    private GameObject[] planeGO;

    // Renderings.
    private Renderer[] planeRenderer;

    // Colors.
    private Color planeColor = Color.white;
    private Color transparentColor = Color.white;
    private Color initialColor = Color.white;

    public void SetRoomId(uint id) { roomId = id; }

    // Use this for initialization
    void Start()
    {
        transparentColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        planeRenderer = new Renderer[planeGO.Length];
        for (int i = 0; i < planeGO.Length; i++)
        {
            planeRenderer[i] = planeGO[i].GetComponent<Renderer>();
        }

        // All planes are taken to start with this first plane's color; an empty planeGO array
        // makes this index throw at Start.
        planeColor = planeRenderer[0].material.color;
        initialColor = planeColor;

        EG_MessagesController<EG_MessageDoorContent>.AddObserver((int)GameEnums.MessageTypes.OpenDoorContents,
            OnDoorMessage);
    }

    private void OnDestroy()
    {
        EG_MessagesController<EG_MessageDoorContent>.RemoveObserver((int)GameEnums.MessageTypes.OpenDoorContents,
            OnDoorMessage);
    }

    // On restart.
    public void IOnRestart()
    {
        // Colors.
        planeColor = initialColor;
        for (int i = 0; i < planeRenderer.Length; i++)
        {
            planeRenderer[i].material.color = planeColor;
        }
    }

    public void IDestroy()
    {
        OnDestroy();
    }

    private void OnDoorMessage(EG_MessageDoorContent message)
    {
        if (roomId == message.RoomNumber)
        {
            StartCoroutine(ChangeColor());
        }
    }

    IEnumerator ChangeColor()
    {
        float i = 0.0f;
        // step is 1/timer, so i reaches 1 after about timer seconds; with 0.3 at 60 fps that is
        // about 18 frames.
        float step = (1.0f / timer);

        while (i < 1.0f)
        {
            i += step * Time.deltaTime;

            // Materials.
            planeColor = Color.Lerp(planeColor, transparentColor, i);
            // The shared color is written to every renderer, so planes stay in step even if they
            // began with different colors.
            for (int j = 0; j < planeRenderer.Length; j++)
            {
                planeRenderer[j].material.color = planeColor;
            }

            yield return null;
        }

        yield return null;
    }
}
