using UnityEngine;
using System.IO;

/// <summary>
/// Local storage: the text of each key in a file under Application.persistentDataPath.
/// </summary>
public class SaveHelper {

	static string PathOf(string key) {
		return Path.Combine(Application.persistentDataPath, key);
	}

	public static void SaveData(string key, string text) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(PathOf(key), text);
	}

	// null when nothing is kept under key
	public static string LoadData(string key) {
		return File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null;
	}

	public static void Delete(string key) {
		File.Delete(PathOf(key));
	}
}
