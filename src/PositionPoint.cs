/*
 * Path position marker; Awake parses Id from the GameObject name, which must be an integer.
 */
using UnityEngine;

public class PositionPoint : MonoBehaviour
{
	public GameEnums.PathPositionsType PathPositionType;
	public bool IsUsed = false;
	public int Id
	{
		get;
		private set;
	}
	
	public Transform Transform;

	void Awake ()
	{
		Id = int.Parse(gameObject.name);
	}
}
