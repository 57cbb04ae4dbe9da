using System.Collections.Generic;

/// <summary>
/// Random picks through UnityEngine.Random, so a seeded game repeats.
/// </summary>
public static class RandomExt {

	///Index i with chance weights[i] / sum of weights; a weight of zero is never picked
	public static int WeightedRange(float[] weights) {
		float sum = 0;
		foreach (float weight in weights) {
			sum += weight;
		}
		float pick = UnityEngine.Random.Range(0, sum);
		int last = 0;
		for (int i = 0; i < weights.Length; i++) {
			if (weights[i] <= 0) {
				continue;
			}
			last = i;
			if (pick < weights[i]) {
				return i;
			}
			pick -= weights[i];
		}
		return last;
	}

	///Fair shuffle in place
	public static void Shuffle<T>(this List<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
