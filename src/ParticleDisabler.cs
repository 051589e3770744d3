using UnityEngine;

public class ParticleDisabler : MonoBehaviour
{
    [SerializeField]
    bool disableForSwitch;
    [SerializeField]
    bool disableForPS4;
    [SerializeField]
    bool disableForXbox;

    [SerializeField]
    private ParticleSystem[] particles;

	// Use this for initialization
	void Start ()
    {
        bool disable = false;
#if UNITY_SWITCH
        disable = disableForSwitch;
#elif UNITY_PS4
        disable = disableForPS4;
#elif UNITY_XBOXONE
        disable = disableForXbox;
#endif
        if (disable)
        {
            foreach (var p in particles)
            {
                p.gameObject.SetActive(false);
            }
        }
    }
}
