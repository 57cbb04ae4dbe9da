/*
 * Pulses one colour property on the object's own material: Awake records the starting colour, Play
 * sets the pulse colour and starts the timer, Update fades back as it runs down, and Stop restores
 * at once.
 */
using UnityEngine;

/// <summary>
/// A short pulse of one colour property on the object's material, on a hit.
/// </summary>
public class ColourAnimatorScript : MonoBehaviour {

	public string colourProperty = "_EmissionColour";
	public Color pulseColour = Color.white;
	public float duration = 0.2f;

	private Material material;
	private Color startColour;
	private float timer = 0;

	private void Awake() {
		material = GetComponent<MeshRenderer>().material;
		startColour = material.GetColor(colourProperty);
	}

	private void Update() {
		if (timer > 0) {
			timer = Mathf.Max(timer - Time.deltaTime, 0);
			// timer / duration falls from 1 to 0, so with duration 0.2 and 0.1 left the colour is
			// halfway back.
			material.SetColor(colourProperty, Color.Lerp(startColour, pulseColour, timer / duration));
		}
	}

	public void Play() {
		timer = duration;
		material.SetColor(colourProperty, pulseColour);
	}

	public void Stop() {
		timer = 0;
		material.SetColor(colourProperty, startColour);
	}
}
