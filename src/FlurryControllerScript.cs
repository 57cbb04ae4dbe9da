/*
 * Forwards analytics events to Flurry.LogEvent through one shared instance. Each event goes with
 * an empty parameter dictionary or one holding a single key and value, and a second copy destroys
 * its own object in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using FlurryAnalytics;

/// <summary>
/// Sends the game's analytics events.
/// </summary>
public class FlurryControllerScript : MonoBehaviour {

	public static FlurryControllerScript instance { get; private set; }

	private void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	public void LogEvent(string eventName) {
		Flurry.LogEvent(eventName, new Dictionary<string, string>());
	}

	public void LogEventWithParameters(string eventName, string key, string value) {
		Flurry.LogEvent(eventName, new Dictionary<string, string> { { key, value } });
	}
}
