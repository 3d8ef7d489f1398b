/*
 * Holds one master record as a string dictionary on a GameObject and reads typed values from it.
 * SetData fills the record, picks the Japanese or English name and description by GameData.IsJp,
 * and renames the object for inspection. Every getter returns empty, 0 or DateTime.MinValue while
 * no record is set or the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// エディタ上でマスタ管理するクラス
/// </summary>
public class MasterData : MonoBehaviour {
	public Dictionary<string, string> Data;
	public string ID;
	public string DispName;
	public string DispDesc;
	public bool CheckData;

	/// <summary>
	/// Parsed numbers are cached per key. SetData does not clear this cache.
	/// </summary>
	Dictionary<string, double> CachedNumbers = new Dictionary<string, double>();

	public void SetData(Dictionary<string, string> Loaded) {
		Data = Loaded;
		ID = GetString ("ID");

		DispName = GetString (GameData.IsJp ? "Name" : "NameEn");
		DispDesc = GetString (GameData.IsJp ? "Desc" : "DescEn");

		// Let's set name for debug
		name = string.Format("{0} {1} - {2}", name.Replace("(Clone)", string.Empty), ID, DispName);
	}

	public string DispImage {
		get {
			return GetString("Image");
		}
	}

	/// <summary>
	/// Gets the data of a Text Format.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="key">Key.</param>
	public string GetString(string key) {
		if (ReferenceEquals (Data, null)) {
			return string.Empty;
		}

		if (Data.ContainsKey (key)) {
			return Data[key];
		}

		return string.Empty;
	}

	/// <summary>
	/// Gets the data of a Number Format.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="key">Key.</param>
	public double GetNumber(string key) {
		if (ReferenceEquals (Data, null)) {
			return 0;
		}

		if (CachedNumbers.ContainsKey (key)) {
			return CachedNumbers [key];
		}

		if (Data.ContainsKey (key)) {
			// The invariant culture makes "1.5" parse as 1.5 on any device locale. Text that is
			// not a number throws, and nothing is cached for it.
			CachedNumbers[key] = double.Parse (Data [key], CultureInfo.InvariantCulture);
			return CachedNumbers [key];
		}

		return 0;
	}

	public DateTime GetDate(string key) {
		if (ReferenceEquals (Data, null)) {
			return DateTime.MinValue;
		}

		if (Data.ContainsKey (key)) {
			// Dates are likewise parsed with the invariant culture. Unlike numbers, they are not
			// cached.
			return DateTime.Parse(Data [key], CultureInfo.InvariantCulture);
		}

		return DateTime.MinValue;
	}

	public bool GetBool(string key) {
		// A missing key or "0" gives false; any other number, such as "2", gives true.
		return GetNumber (key) != 0;
	}

	private void Update () {
	}
}
