/*
 * Loads localized strings from an encrypted text asset in a downloaded bundle and serves them by
 * key in Japanese or English.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LangManager : Singleton<LangManager> {

	public static string ASSET_NAME = "lang";
	public static string KEY_JP = "lang";
	public bool FinishLoad = false;
	AssetBundle ab = null;
	public Dictionary<string, Dictionary<string, string>> StoredData = null;

	public static LangManager Instance{
		set{ mInstance = value; }
		get{ return mInstance; }
	}

	public IEnumerator LoadData(UnityEngine.Events.UnityAction<bool> OnEnd){
		// A fresh empty table is set before downloading, so GetString returns empty strings during
		// loading and after a failed load.
		this.StoredData = new Dictionary<string, Dictionary<string, string>>();
		var url = GameData.MasterDataPath (ASSET_NAME);
		bool result = false;
		var w = WWW.LoadFromCacheOrDownload (url, 10304);
		yield return w;
		if (string.IsNullOrEmpty(w.error)) {
			this.ab = w.assetBundle;
			result = true;
			AssetBundleRequest req = ab.LoadAssetAsync<TextAsset> ("lang");
			yield return req;
			TextAsset ta = req.asset as TextAsset;
			if(!ReferenceEquals(ta, null)){
				// The decrypted text is a JSON list of rows, and each row is stored under its key
				// field; a repeated key keeps the later row.
				List<Dictionary<string, string>> storage = LitJson.JsonMapper.ToObject<List<Dictionary<string, string>>> (AvoEx.AesEncryptor.DecryptString(ta.text));
				foreach(Dictionary<string, string> row in storage){
					string key = row["key"];
					this.StoredData[key] = row;
				}
			}else{
				Debug.LogError("LangMager LoadData()");
				Debug.LogError("TextAsset Load Error");
				result = false;
			}
		}else{
			Debug.LogError("LangManager WWW Error()");
			Debug.LogError(w.error);
			Debug.LogError(w.url);
		}
		w.Dispose();
		// FinishLoad is set whether or not loading succeeded; the outcome goes to OnEnd.
		this.FinishLoad = true;
		AsyncManager.RunBoolReturn(OnEnd, result);
	}

	public static string GetString(string key){
		if(LangManager.Instance.StoredData == null){ return string.Empty; }
		if(LangManager.Instance.StoredData.ContainsKey(key)){
			try{
				// The column is picked by GameData.IsJp, and each double underscore becomes a line
				// break, so A__B returns two lines.
				return GameData.IsJp ? LangManager.Instance.StoredData[key]["jp"].Replace("__", "\n") : LangManager.Instance.StoredData[key]["en"].Replace("__", "\n");
			}catch(System.Exception ex){
				Debug.LogWarning("Lang.GetString:" + key + " " + ex.ToString());
			}
		}
		// A missing key, or a row without the chosen column, ends here with a warning and an empty
		// string.
		Debug.LogWarning ("LangMaster cant find key. : " + key);
		return string.Empty;
	}


}
