/*
 * Base for save-data classes that serialize themselves to JSON with LitJson and store it through
 * SaveHelper under a key. LoadData returns null when nothing is stored under the key; otherwise it
 * maps the stored JSON to the requested subclass.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// ユーザのセーブデータ等のローカルデータを扱う管理クラス
/// </summary>
public class StoredData {

	public StoredData() {
	}

	public void UpdateData(){
	}

	public string StoredJson(){
		return LitJson.JsonMapper.ToJson (this);
	}

	public static Type LoadJson<Type>(string json) where Type: StoredData {
		return LitJson.JsonMapper.ToObject<Type> (json);
	}

	public void SaveData(string key) {
		SaveHelper.SaveData (key, StoredJson ());
	}

	public static Type LoadData<Type>(string key) where Type: StoredData {
		string json = SaveHelper.LoadData (key);

		// もし保存データが無ければ
		if (string.IsNullOrEmpty (json)) {
			// 項目が無いので、nullが呼出し元に返る
			return null;
		}

		// 保存データがあるので、それを返す
		return LoadJson<Type> (json);
	}

	public static void DeleteData(string key) {
		SaveHelper.Delete (key);
	}
}
