using UnityEngine;

/// <summary>
/// The burst of a broken tile: shown on Play, and after its time it goes back to fromPool.
/// </summary>
public class OneShotEffectScript : MonoBehaviour {

	public float duration = 0.5f;
	public ObjectPoolScript fromPool { get; set; }

	private float timer = 0;

	private void Update() {
		timer -= Time.deltaTime;
		if (timer <= 0) {
			fromPool.ReleaseObject(gameObject);
		}
	}

	///The material whose colour the burst takes
	public Material GetControlledMaterial() {
		return GetComponentInChildren<MeshRenderer>().material;
	}

	public void Play() {
		timer = duration;
	}
}
