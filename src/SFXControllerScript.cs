using UnityEngine;

/// <summary>
/// Plays the game's sound effects through its AudioSource while sound is on.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFXControllerScript : MonoBehaviour {

	public static SFXControllerScript instance { get; private set; }

	public bool soundOn = true;

	private AudioSource audioSource;

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		audioSource = GetComponent<AudioSource>();
	}

	public bool SFXEnabled() {
		return soundOn;
	}

	public void PlaySound(AudioClip clip, float volume) {
		if (SFXEnabled() && clip != null) {
			audioSource.PlayOneShot(clip, volume);
		}
	}

	///One of the clips at random
	public void PlaySound(AudioClip[] clips, float volume) {
		if (clips != null && clips.Length > 0) {
			PlaySound(clips[Random.Range(0, clips.Length)], volume);
		}
	}
}
