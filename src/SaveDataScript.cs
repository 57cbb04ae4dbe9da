using UnityEngine;

/// <summary>
/// The player's saved data. Nothing here buys anything: an item counts as bought only when the
/// saved data says so.
/// </summary>
public class SaveDataScript : MonoBehaviour {

	public static SaveDataScript instance { get; private set; }

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	///Whether the item was bought
	public bool GetIAPPurchaseItem(EIAPProducts item) {
		return PlayerPrefs.GetInt("IAP" + item, 0) == 1;
	}
}
