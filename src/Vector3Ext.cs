using UnityEngine;

public static class Vector3Ext {

	///The turn that rolls a sphere of this radius along this movement on the floor
	public static Quaternion CalculateRotationForSphereFromMovement(Vector3 movement, float radius) {
		movement.y = 0;
		if (movement.magnitude <= 0 || radius <= 0) {
			return Quaternion.identity;
		}
		// Rolling without sliding: the angle in radians is the distance over the radius, about the
		// horizontal axis square to the movement.
		Vector3 axis = Vector3.Cross(Vector3.up, movement);
		return Quaternion.AngleAxis(movement.magnitude / radius * Mathf.Rad2Deg, axis);
	}

	///A unit vector along one of the allowed axes, picked at random, either sign
	public static Vector3 RandomAxisVector(bool x, bool y, bool z) {
		Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
		bool[] allowed = { x, y, z };
		int count = (x ? 1 : 0) + (y ? 1 : 0) + (z ? 1 : 0);
		int pick = Random.Range(0, count);
		for (int i = 0; i < axes.Length; i++) {
			if (allowed[i] && pick-- == 0) {
				return Random.Range(0, 2) == 0 ? axes[i] : -axes[i];
			}
		}
		return Vector3.zero;
	}
}
