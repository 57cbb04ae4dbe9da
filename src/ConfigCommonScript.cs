using UnityEngine;

/// <summary>
/// Settings shared by the game's scenes.
/// </summary>
public class ConfigCommonScript : MonoBehaviour {

	public static ConfigCommonScript instance { get; private set; }

	public int rewardForVideoAd = 20;

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}
}
