using UnityEngine;

namespace SciFiArsenal{
public class SciFiLightFade :	 MonoBehaviour {

//Seconds to dim the light
[Header("Seconds to dim the light")]
public float life = 0.2f;

	public bool killAfterLife = true;

//light found on this object
private Light li;
	
//initial intensity of the light
private float initIntensity;

	// Use this for initialization
	void Start () {	
		// Without a Light the object is left alone and Update does nothing.
		if (this.gameObject.GetComponent<Light>())
		{
			li = this.gameObject.GetComponent<Light>();
			initIntensity = li.intensity;
		}
		else print("No light object found on "+gameObject.name);
	
	}
	
	// Update is called once per frame
	void Update () {
		if (this.gameObject.GetComponent<Light>()){
			// Linear fade: after life seconds the intensity has dropped by initIntensity, reaching
			// zero.
			li.intensity -= initIntensity * (Time.deltaTime/life);
			if (killAfterLife)
				if (li.intensity<=0) Destroy(gameObject);
		}
	}
}
}
