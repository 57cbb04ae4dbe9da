using UnityEngine;

/// <summary>
/// A short pulse of scale on a hit.
/// </summary>
public class ScaleAnimatorScript : MonoBehaviour {

	public float peakScale = 1.2f;								//Multiplier at the start of the pulse
	public float duration = 0.2f;

	private Vector3 startScale;
	private float timer = 0;

	private void Awake() {
		startScale = transform.localScale;
	}

	private void Update() {
		if (timer > 0) {
			timer = Mathf.Max(timer - Time.deltaTime, 0);
			// Timer over duration runs from 1 to 0, so the scale falls linearly from peak to
			// start. With 0.1 s of 0.2 left, the scale is 1.1 times.
			transform.localScale = startScale * Mathf.Lerp(1, peakScale, timer / duration);
		}
	}

	public void Play() {
		timer = duration;
		transform.localScale = startScale * peakScale;
	}

	public void Stop() {
		timer = 0;
		transform.localScale = startScale;
	}
}
