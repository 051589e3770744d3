/*
 * Fades a room's cover plane to transparent and lights the room when an open-door message names
 * this room. Start caches the plane renderer and its first color, subscribes to the message and
 * switches the lights off; IOnRestart restores that color and switches the lights off again.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System.Collections;
using UnityEngine;

public class HideRoom : MonoBehaviour, welvalin.IRestart
{
    // Materials.
    [SerializeField]
    private float timer = 0.3f;
    /// <summary>
    /// Matched against each door message's RoomNumber; SetRoomId can replace the inspector value.
    /// </summary>
    [SerializeField]
    private uint roomId;
    [SerializeField]
    private GameObject planeGO;
    [SerializeField]
    private Light[] lightsRoom;

    // Renderings.
    private Renderer planeRenderer;

    // Colors.
    private Color planeColor = Color.white;
    private Color transparentColor = Color.white;
    private Color initialColor = Color.white;

    public void SetRoomId(uint id) { roomId = id; }

    // Use this for initialization
    void Start()
    {
        // Alpha 0 white, the end point of the fade.
        transparentColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        planeRenderer = planeGO.GetComponent<Renderer>();

        planeColor = planeRenderer.material.color;
        initialColor = planeColor;

        EG_MessagesController<EG_MessageDoorContent>.AddObserver((int)GameEnums.MessageTypes.OpenDoorContents,
            OnDoorMessage);

        TurnOffLights();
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
        planeRenderer.material.color = planeColor;

        TurnOffLights();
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

            TurnOnLights();
        }
    }

    IEnumerator ChangeColor()
    {
        float i = 0.0f;
        // With timer 0.3, step is about 3.33, so at 60 fps i grows about 0.056 a frame and reaches
        // 1 after about 18 frames.
        float step = (1.0f / timer);

        while (i < 1.0f)
        {
            // Lerp starts from the already faded color each frame, so the fade eases out; once i
            // reaches 1 it yields transparentColor exactly.
            i += step * Time.deltaTime;

            // Materials.
            planeColor = Color.Lerp(planeColor, transparentColor, i);

            planeRenderer.material.color = planeColor;

            yield return null;
        }

        yield return null;
    }

    private void TurnOnLights()
    {
        for (int i = 0; i < lightsRoom.Length; i++)
        {
            lightsRoom[i].enabled = true;
        }
    }

    private void TurnOffLights()
    {
        for (int i = 0; i < lightsRoom.Length; i++)
        {
            lightsRoom[i].enabled = false;
        }
    }
}
