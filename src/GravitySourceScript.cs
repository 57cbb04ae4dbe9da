using UnityEngine;

/// <summary>
/// On magnet and fan tiles: pulls (magnet) or pushes (fan) balls within range, in the board's plane.
/// </summary>
public class GravitySourceScript : MonoBehaviour {

	public bool push = false;									//Fan pushes, magnet pulls
	public float range = 2;
	public float strength = 20;									//Acceleration

	///Returns whether the ball was in range and got the force
	public bool ApplyForce(Rigidbody body) {
		Vector3 toSource = transform.position - body.transform.position;
		toSource.y = 0;
		float distance = toSource.magnitude;
		if (distance > range || distance <= 0) {
			return false;
		}
		body.AddForce(toSource.normalized * (push ? -strength : strength), ForceMode.Acceleration);
		return true;
	}
}
