using UnityEngine;

public static class MathfExt {

	///Element by element lerp of two arrays of the same length
	public static float[] ArrayLerp(int[] from, int[] to, float t) {
		float[] result = new float[from.Length];
		for (int i = 0; i < result.Length; i++) {
			result[i] = Mathf.Lerp(from[i], to[i], t);
		}
		return result;
	}

	public static float[] ArrayLerp(float[] from, float[] to, float t) {
		float[] result = new float[from.Length];
		for (int i = 0; i < result.Length; i++) {
			result[i] = Mathf.Lerp(from[i], to[i], t);
		}
		return result;
	}
}
