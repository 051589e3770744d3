/*
 * Pulses the object's X and Y scale each frame while keeping Z unchanged; ResetObject returns it
 * to unit scale.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectScaleAnimation : MonoBehaviour
{
    [SerializeField] private float speed = 2;
    [SerializeField] private float maxScaleSize = 3f;

    public void Active()
    {
        gameObject.SetActive(true);
    }
    public void Deactive()
    {
        gameObject.SetActive(false);
    }

    public void ResetObject()
    {
        transform.localScale = Vector3.one;
    }

    void Update()
    {
        // With the defaults, scale moves between 1 and 4. For example, Time.time*speed = 4 gives
        // PingPong(4, 3) = 2, so the scale is 3.
        transform.localScale = new Vector3(Mathf.PingPong(Time.time * speed, maxScaleSize) + 1, Mathf.PingPong(Time.time * speed, maxScaleSize) + 1, transform.localScale.z);
    }
}
