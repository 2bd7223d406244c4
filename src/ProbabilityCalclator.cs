/*
 * Random helpers: a percent-chance test that keeps the percent's decimal places, and weighted
 * picks from a dictionary of key weights.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ProbabilityCalclator {

	public static bool DetectFromPercent(int percent){
		return DetectFromPercent ((float)percent);
	}

	public static bool DetectFromPercent(float percent){
		// keta is the count of decimals in the invariant-culture string. For 12.5 it is 1, so max
		// is 1000 and detectable is 125, which gives a 125 in 1000 chance.
		int keta = 0;
		if (percent.ToString (System.Globalization.CultureInfo.InvariantCulture).IndexOf (".") > 0) {
			keta = percent.ToString(System.Globalization.CultureInfo.InvariantCulture).Split ('.')[1].Length;
		}
		int fractionalDigitsNum = (int)Mathf.Pow (10, keta);
		int max = 100 * fractionalDigitsNum;

		int detectable = (int)(fractionalDigitsNum * percent);
		if (Random.Range (0, max) < detectable) {
			return true;
		} else {
			return false;
		}
	}

	public static T DetermineFromDict <T>(Dictionary<T, int> targetDict){
		Dictionary<T, float> ddict = new Dictionary<T, float> ();
		foreach (KeyValuePair<T, int> pair in targetDict) {
			ddict.Add (pair.Key, pair.Value);
		}
		return DetermineFromDict<T> (ddict);
	}

	public static T DetermineFromDict <T>(Dictionary<T, float> targetDict){
		float totalPer = 0;
		foreach (float per in targetDict.Values) {
			totalPer += per;
		}
		// Walks the keys in dictionary order, subtracting each weight. With weights A 1 and B 3
		// and a point of 2.5, A leaves 1.5 and B takes it to -1.5, so B is picked.
		float targetPoint = Random.Range (0, totalPer);

		foreach (KeyValuePair<T, float> pair in targetDict) {
			targetPoint -= pair.Value;
			if (targetPoint <= 0) {
				return pair.Key;
			}
		}
		return new List<T> (targetDict.Keys) [0];
	}

	public static T DetermineFromDictIncludeMissing <T>(Dictionary<T, float> targetDict, float totalPer){

		// additionalPer is the weight not covered by the dictionary, and a random amount up to
		// half of it is subtracted from the point. With totalPer 100 and weights summing to 60, 0
		// to 20 is taken off, and a point at or below zero returns default(T).
		float additionalPer = totalPer;
		foreach (float per in targetDict.Values) {
			additionalPer -= per;
		}
		float targetPoint = Random.Range (0, totalPer);
		float substractPoint = Random.Range (0, additionalPer / 2);
		targetPoint -= substractPoint;

		if (targetPoint <= 0) {
			return default(T);
		}

		foreach (KeyValuePair<T, float> pair in targetDict) {
			targetPoint -= pair.Value;
			if (targetPoint <= 0) {
				return pair.Key;
			}
		}
		return default(T);
	}
}
