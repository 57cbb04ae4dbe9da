using UnityEngine;

/// <summary>
/// The ad settings, with defaults that turn the ads on.
/// </summary>
public class DramemexConfigControllerScript : MonoBehaviour {

	public static DramemexConfigControllerScript instance { get; private set; }

	public bool bannerAdsEnabled = true;
	public bool interstitialAdsEnabled = true;
	public bool videoAdsEnabled = true;
	public int adInterval = 1;									//Zero turns the full-screen ads off
	public int videoReward = 20;								//Tokens for a watched video

	private void Awake() {
		// A later copy destroys its whole object, so the first one created stays the instance.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	public bool BannerAdsEnabled() {
		return bannerAdsEnabled;
	}

	public bool InterstitialAdsEnabled() {
		return interstitialAdsEnabled;
	}

	public bool VideoAdsEnabled() {
		return videoAdsEnabled;
	}

	public int AdInterval() {
		return adInterval;
	}

	public int VideoReward() {
		return videoReward;
	}
}
