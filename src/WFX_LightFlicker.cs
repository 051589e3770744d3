/*
 * Toggles the attached Light on and off each time `time` seconds of frame time have passed,
 * starting once in Start.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (Light))]
public class WFX_LightFlicker : MonoBehaviour {
	public float time = 0.05f;

	private float timer = 0;

	void Start () {
		timer = time;
		StartCoroutine("Flicker");
	}

	IEnumerator Flicker () {
		while (true) {
			GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
			do {
				timer -= Time.deltaTime;
				yield return null;
			} while (timer > 0);
			timer = time;
		}
	}
}
