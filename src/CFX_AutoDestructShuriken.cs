/*
 * Destroys its GameObject once the particle system and its children are no longer alive, checking
 * every half second.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = System.Random;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			if (!GetComponent<ParticleSystem>().IsAlive(true))
				break;
		}
        
		Destroy(gameObject);
	}
}
