/*
 * Shows, hides and breaks apart a shield built from groups of GameObjects. partDestroyedId counts
 * the parts broken since the last reset. DestroyPart turns off one destructible group, raises that
 * count, plays the sound and posts an effect at the part's pivot. ShowShield then reactivates only
 * the shield groups from the last index down to that count, so groups with lower indices stay as
 * they were. IOnReset re-enables every destructible group and zeroes the count before showing the
 * shield again.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using welvalin.welvalin.data;
using static GameEnums;
using UnityEngine;

public class ShieldVisualsGameobject : MonoBehaviour {
	[Tooltip("Check id in GameEnums, what specific effect is this, for example explosionGrenadeFX"),
	 SerializeField]
	private MessageTypes effectTypeId = MessageTypes.Empty;

	[Tooltip("Check id in GameEnums, what group belongs this, for example explosionFX"), SerializeField]
	private MessageTypes effectGroupTypeId = MessageTypes.Empty;

	/// <summary>
	/// The wrapper class lets the Inspector serialize an array of GameObject arrays, since Unity
	/// does not serialize nested arrays directly.
	/// </summary>
	[Serializable]
	private class DestructableParts {
		public GameObject[] partsGo;
	}

	[Header("Shield effect")] [SerializeField]
	private DestructableParts[] destructablePartsGO = null;

	[SerializeField] private DestructableParts[] shieldPartsGO = null;
	[SerializeField] private Transform[] pivotsPartDestroyedTR = null;

	[Header("Sound")] [SerializeField] private AudioFile sound = null;

	private Transform tr = null;
	private EG_MessageFX messageDeathFX = new EG_MessageFX();

	/// <summary>
	/// Incremented by DestroyPart and reset to 0 by RestoreParts.
	/// </summary>
	private int partDestroyedId = 0;

	/// <summary>
	/// Out-of-range ids return null instead of throwing.
	/// </summary>
	public Transform GetPivotPartDestroyed(int id) {
		if (id < 0 || id >= pivotsPartDestroyedTR.Length)
			return null;

		return pivotsPartDestroyedTR[id];
	}

	private void Awake() {
		tr = transform;

		EG_Singleton<EG_Core>.GetInstance().SetId(sound);
	}

	private void OnDestroy() {
		destructablePartsGO = null;
		messageDeathFX = null;
	}


	public void IDestroy() {
		OnDestroy();
	}

	public void IOnReset() {
		RestoreParts();
	}

	public void ShowShield() {
		// With four shield groups and one part destroyed, i runs 3, 2, 1; group 0 is not
		// reactivated.
		for (int i = shieldPartsGO.Length - 1; i > partDestroyedId - 1; i--) {
			for (int j = 0; j < shieldPartsGO[i].partsGo.Length; j++)
				shieldPartsGO[i].partsGo[j].SetActive(true);
		}
	}


	public void HideAllShield() {
		for (int i = 0; i < shieldPartsGO.Length; i++) {
			for (int j = 0; j < shieldPartsGO[i].partsGo.Length; j++)
				shieldPartsGO[i].partsGo[j].SetActive(false);
		}
	}


	/// <summary>
	/// Calling this twice with the same partId raises the count twice. pivotsPartDestroyedTR is
	/// indexed by partId with no bounds check, so it must be at least as long as
	/// destructablePartsGO.
	/// </summary>
	public void DestroyPart(int partId) {
		if (partId < 0 || partId >= destructablePartsGO.Length)
			return;

		for (int i = 0; i < destructablePartsGO[partId].partsGo.Length; i++)
			destructablePartsGO[partId].partsGo[i].SetActive(false);

		partDestroyedId += 1;

		PlaySound();
		SetDeathFX(pivotsPartDestroyedTR[partId].transform.position);
	}

	private void RestoreParts() {
		partDestroyedId = 0;

		for (int i = 0; i < destructablePartsGO.Length; i++) {
			for (int j = 0; j < destructablePartsGO[i].partsGo.Length; j++)
				destructablePartsGO[i].partsGo[j].SetActive(true);
		}

		// The count is zeroed first, so this call reactivates every shield group.
		ShowShield();
	}

	private void PlaySound() {
		EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume());
	}

	private void SetDeathFX(Vector3 position) {
		messageDeathFX.SetData((int) effectTypeId, position, tr);
		// The data carries effectTypeId, but the message is posted under effectGroupTypeId.
		EG_MessagesController<EG_MessageFX>.Post((int) effectGroupTypeId, messageDeathFX);
	}
}
