/*
 * Holds the transforms where primary and secondary weapons and their visuals attach, looked up by
 * slot index. The weapon count comes from the primary pivot array alone.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin;

public class CombatVisualConfigurations : MonoBehaviour {
	[SerializeField]
	private Transform[] weaponPivot = null;

	[SerializeField]
	private Transform[] secondaryWeaponPivot = null;
	
	[SerializeField]
	private Transform[] weaponVisualsPivot = null;

	[SerializeField]
	private Transform[] secondaryWeaponVisualsPivot = null;

	public int GetMaxWeaponsDefined => weaponPivot.Length;
	
	/// <summary>
	/// Neither this lookup nor the secondary one checks bounds, so id must be a valid index into
	/// its array.
	/// </summary>
	public Transform GetWeaponPivotByPosition(int id) {
		return weaponPivot[id];
	}

	public Transform GetSecondaryWeaponPivotByPosition(int id) {
		return secondaryWeaponPivot[id];
	}
	
	/// <summary>
	/// An id at or beyond Length gives null instead of throwing, so the visuals arrays may be
	/// shorter than weaponPivot.
	/// </summary>
	public Transform GetWeaponVisualsPivotByPosition(int id) {
		if (id >= weaponVisualsPivot.Length)
			return null;
		
		return weaponVisualsPivot[id];
	}

	public Transform GetSecondaryWeaponVisualsPivotByPosition(int id) {
		if (id >= secondaryWeaponVisualsPivot.Length)
			return null;
			
		return secondaryWeaponVisualsPivot[id];
	}

}
