using UnityEngine;

namespace SciFiArsenal{
public class SciFiRotation : MonoBehaviour {

	//assign an axis to a value > 0 to rotate the gameobject. For example, for a laser, put a value of 100 on x-axis, it will rotate 
	//really fast
	[Header("Rotate axises by degrees per second")]
	public Vector3 rotateVector = Vector3.zero;

	/// <summary>
	/// Local rotates about the object's own axes, World about the scene axes.
	/// </summary>
	public enum spaceEnum {Local, World}
	public spaceEnum rotateSpace;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	// Each axis value is degrees per second, scaled by frame time so speed doesn't depend on frame
	// rate.
	if (rotateSpace == spaceEnum.Local)
		transform.Rotate(rotateVector*Time.deltaTime);
		if (rotateSpace == spaceEnum.World)
		transform.Rotate(rotateVector*Time.deltaTime, Space.World);
	}
}
}
