/*
 * Abstract base for effect components. id starts at -1, which is the value every shown CleanStop
 * sets it back to.
 */
using UnityEngine;

[System.Serializable]
public abstract class BaseFX : MonoBehaviour
{
	[SerializeField] protected int id = -1;

	public int GetId { get { return id; } }
	public virtual void Init() { }
	public abstract void PlayEffect(int newId, Transform newTransform);
	public abstract void StopEffect();
	public abstract void CleanStop();
	public abstract void Destroy();
	public abstract bool GetIsActive { get; }
}
