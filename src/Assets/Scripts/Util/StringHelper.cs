using UnityEngine;

/// <summary>
/// String helpers.
/// </summary>
public class StringHelper {

	const string CHARS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	// length random letters and digits (save keys, deck keys)
	public static string RandomString(int length) {
		char[] s = new char[length];
		for (int i = 0; i < length; i++) {
			s[i] = CHARS[Random.Range(0, CHARS.Length)];
		}
		return new string(s);
	}
}
