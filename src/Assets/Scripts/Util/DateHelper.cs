using System;

/// <summary>
/// Date helpers.
/// </summary>
public class DateHelper {

	// e.g. "03/14 18:30"
	public static string GetTimeShortString(DateTime time) {
		return time.ToString("MM/dd HH:mm");
	}
}
