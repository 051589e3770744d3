using UnityEngine;

/// <summary>
/// Level map of the pause screen. The player marker is placed on the map from the player's
/// position between the level's map centre and map end points (the end point is one corner), and
/// each objective marker is shown or hidden by its objective id.
/// </summary>
public class Minimap : MonoBehaviour
{
    #region INSPECTOR

    [SerializeField]
    private Transform playerMarker = null;
    [SerializeField]
    private Vector2 mapSize = new Vector2(512.0f, 512.0f);
    [SerializeField]
    private int[] objectiveIds = new int[0];
    [SerializeField]
    private GameObject[] objectiveMarkers = new GameObject[0];

    #endregion

    #region FIELDS

    private Transform playerTr = null;
    private Transform mapCenterTr = null;
    private Transform mapEndTr = null;

    #endregion

    public void Init(Transform player, Transform mapcenter, Transform mapend)
    {
        playerTr = player;
        mapCenterTr = mapcenter;
        mapEndTr = mapend;
        HideAllObjectives();
        UpdateMap();
    }

    public void UpdateMap()
    {
        if (playerMarker == null || playerTr == null || mapCenterTr == null || mapEndTr == null)
        {
            return;
        }
        Vector3 center = mapCenterTr.position;
        Vector3 extents = mapEndTr.position - center;
        Vector3 player = playerTr.position;
        float x = Mathf.Approximately(extents.x, 0.0f) ? 0.0f : Mathf.Clamp((player.x - center.x) / Mathf.Abs(extents.x), -1.0f, 1.0f);
        float y = Mathf.Approximately(extents.z, 0.0f) ? 0.0f : Mathf.Clamp((player.z - center.z) / Mathf.Abs(extents.z), -1.0f, 1.0f);
        playerMarker.localPosition = new Vector3(x * mapSize.x * 0.5f, y * mapSize.y * 0.5f, 0.0f);
        playerMarker.localEulerAngles = new Vector3(0.0f, 0.0f, -playerTr.eulerAngles.y);
    }

    public void ShowObjective(int id)
    {
        SetObjectiveActive(id, true);
    }

    public void HideObjective(int id)
    {
        SetObjectiveActive(id, false);
    }

    public void HideAllObjectives()
    {
        for (int i = 0; i < objectiveMarkers.Length; i++)
        {
            if (objectiveMarkers[i] != null)
            {
                objectiveMarkers[i].SetActive(false);
            }
        }
    }

    private void SetObjectiveActive(int id, bool active)
    {
        for (int i = 0; i < objectiveIds.Length && i < objectiveMarkers.Length; i++)
        {
            if (objectiveIds[i] == id && objectiveMarkers[i] != null)
            {
                objectiveMarkers[i].SetActive(active);
            }
        }
    }
}
