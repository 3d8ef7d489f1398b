using System;

/// <summary>
/// Number helpers: clamps and day-seeded random draws.
/// </summary>
public class NumberHelper {

	// value kept within min..max
	public static int Range(int min, int value, int max) {
		return Math.Max(min, Math.Min(value, max));
	}

	public static double Range(double min, double value, double max) {
		return Math.Max(min, Math.Min(value, max));
	}

	public static float Range(float min, float value, float max) {
		return Math.Max(min, Math.Min(value, max));
	}

	// value kept at min or above
	public static int Range(int min, int value) {
		return Math.Max(min, value);
	}

	// The same draws for everyone on the same day, or for the same key (a week's or a battle's start date)
	public static Random GetRandomSeedByUniqueDay(int seed, bool useKey = false, string key = null) {
		if (!useKey) {
			key = GameData.RealTime.ToString("yyyyMMdd");
		}
		foreach (char c in key) {
			seed = seed * 31 + c;
		}
		return new Random(seed);
	}
}
