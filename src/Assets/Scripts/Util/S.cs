/// <summary>
/// Short names for the string helpers.
/// </summary>
public class S {

	public static string R(int length) {
		return StringHelper.RandomString(length);
	}

	public static string F(string format, params object[] args) {
		return string.Format(format, args);
	}
}
