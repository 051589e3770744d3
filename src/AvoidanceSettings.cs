/*
 * Holds five avoidance values that can be tuned in the Inspector and exposes each through a
 * read-only property and a matching setter, so every script that reads or writes this component
 * sees the same values.
 */
using UnityEngine;

public class AvoidanceSettings : MonoBehaviour {
	[SerializeField] private float avoidanceDistance = 3f;
	[SerializeField] private float avoidanceAngle = 90f;
	[SerializeField] private float avoidaceStrength = 4f;
	[SerializeField] private float avoidancePower = 0.1f;
	[SerializeField] private float avoidancePersistance = 1f;

	public float GetAvoidanceDistance => avoidanceDistance;
	public float GetAvoidanceAngle => avoidanceAngle;
	public float GetAvoidaceStrength => avoidaceStrength;
	public float GetAvoidancePower => avoidancePower;
	public float GetAvoidancePersistance => avoidancePersistance;

	/// <summary>
	/// Each setter stores its value without checks, so zero or negative values reach whatever reads
	/// them.
	/// </summary>
	public void SetAvoidanceDistance(float value) {
		avoidanceDistance = value;
	}
	public void SetAvoidanceAngle(float value) {
		avoidanceAngle = value;
	}
	public void SetAvoidanceStrength(float value) {
		avoidaceStrength = value;
	}
	public void SetAvoidancePower(float value) {
		avoidancePower = value;
	}
	public void SetAvoidancePersistance(float value) {
		avoidancePersistance = value;
	}

}
