/*
 * Holds every master table as a list of components on child objects of this singleton. _LoadMaster
 * downloads the master asset bundle and, for each name in MasterNames, decrypts and parses its
 * JSON rows, instantiates the matching prefab per row and registers it under that name.
 * _ResetMaster clears the ID caches and rebuilds from the kept bundle. The static getters map a
 * master type to its table by removing "Master" from the type name, so loading must finish before
 * any lookup.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using AvoEx;

public class Masters : Singleton <Masters> {
	public string[] MasterNames;
	public bool MasterPrepared;

	/// <summary>
	/// Keyed by master name, for example "DungeonState" for DungeonStateMaster. Each list is in
	/// load order, and the getters sort by Order.
	/// </summary>
	public Dictionary<string, List<MasterBase>> AllMasterList = new Dictionary<string, List<MasterBase>>();

	
	public static Masters Instance{ 
		get { return Singleton<Masters>.mInstance; } 
		set { Singleton<Masters>.mInstance = value; }
	}


	#region Load
	
	/// <summary>
	/// Kept after loading so that _ResetMaster and _LoadPrefab can read from it; both require a
	/// successful LoadMaster first.
	/// </summary>
	AssetBundle ab;

	public void LoadMaster(UnityAction<bool> OnEnd) {
		StartCoroutine(_LoadMaster(OnEnd));
	}

	public static string CRYPT_PASS = "YOUR_CRYPT_PASS";
	
	IEnumerator _LoadMaster(UnityAction<bool> OnEnd) {

		var url = GameData.MasterDataPath("master");

		bool result = false;
		// Cached bundle copies are keyed by the URL and the version number passed here.
		WWW w = WWW.LoadFromCacheOrDownload(url, 10307);
		yield return w;

		if(string.IsNullOrEmpty(w.error)) {
			ab = w.assetBundle;
			result = true;
		
			foreach(var MasterName in MasterNames) {
				AssetBundleRequest req = ab.LoadAssetAsync<TextAsset>(MasterName);
	            yield return req;
	            TextAsset ta = req.asset as TextAsset;
	           
				GameObject MasterPrefab = Resources.Load<GameObject>("Prefabs/Master/" + MasterName + "Master");
				AllMasterList[MasterName] = new List<MasterBase>();
				// A missing asset logs an error, sets result to false and stops the loop; tables
				// loaded before it stay registered.
				if(ta != null) {
					var json = AesEncryptor.DecryptString(ta.text);
					var dataList = JsonMapper.ToObject<List<Dictionary<string, string>>>(json);
					for(var i = 0; i < dataList.Count; i++) {
						var row = dataList[i];
						var go = GOHelper.AddLoadedUI(MasterPrefab, this.transform);
						go.GetComponent<MasterData>().SetData(row);
						AllMasterList[MasterName].Add(go.GetComponent<MasterBase>());
					}
				}
				else {
					Debug.LogError("_LoadMaster()");
					Debug.LogError("Masters Load Error " + MasterName);
					result = false;
					break;
				}
				
				yield return null;
			}
		}
		else {
			Debug.LogError("_LoadMaster()");
			Debug.LogError(w.error);	
			Debug.LogError(w.url);	
		}
		w.Dispose();

		
        // Set even on failure, so callers must check the result passed to OnEnd.
        MasterPrepared = true;

		AsyncManager.RunBoolReturn(OnEnd, result);
	}

	public static void ResetMaster(UnityAction<bool> OnEnd) {
		Instance.MasterPrepared = false;
		GameData.Instance.StartCoroutine(Instance._ResetMaster(OnEnd));
	}

	IEnumerator _ResetMaster(UnityAction<bool> OnEnd) {
		AllMasterList.Clear();
		
		CardMaster._IDStock.Clear();
		CardAwakenMaster._IDStock.Clear();
		EnemyMaster._IDStock.Clear();
		DungeonMaster._IDStock.Clear();
		DungeonStateMaster._IDStock.Clear();
		QuestMaster._IDStock.Clear();
		
		foreach(var md in GetComponentsInChildren<MasterData>()) {
			Destroy(md.gameObject);
		}
		// Destroy takes effect at the end of the frame, so after this wait the old row objects are
		// gone before rebuilding starts.
		yield return new WaitForSeconds(0.5f);
		
		bool result = true;
		foreach(var MasterName in MasterNames) {
			AssetBundleRequest req = ab.LoadAssetAsync<TextAsset>(MasterName);
			yield return req;
			TextAsset ta = req.asset as TextAsset;
	           
			GameObject MasterPrefab = Resources.Load<GameObject>("Prefabs/Master/" + MasterName + "Master");
			AllMasterList[MasterName] = new List<MasterBase>();
			if(ta != null) {
				var json = AesEncryptor.DecryptString(ta.text);
				var dataList = JsonMapper.ToObject<List<Dictionary<string, string>>>(json);

				foreach(var row in dataList){
					var go = GOHelper.AddLoadedUI(MasterPrefab, this.transform);
					go.GetComponent<MasterData>().SetData(row);
					AllMasterList[MasterName].Add(go.GetComponent<MasterBase>());
				}
			}
			else {
				Debug.LogError("_LoadMaster()");
				Debug.LogError("Masters Load Error " + MasterName);
				result = false;
				break;
			}
			yield return null;
		}
		MasterPrepared = true;

		AsyncManager.RunBoolReturn(OnEnd, result);
	}

	#endregion
	
	#region GetValue
	
	public static T GetByID<T> (string id) where T : MasterBase {
		// Every "Master" is removed from the type name to form the key. A type with no table makes
		// the dictionary indexer throw, and an unknown ID gives null.
		var name = typeof(T).ToString().Replace("Master", string.Empty);
		return Instance.AllMasterList[name].Where(m => m.ID == id).FirstOrDefault() as T;
	}

	public static T GetFirst<T> (bool shuffle = false) where T : MasterBase {
		var name = typeof(T).ToString().Replace("Master", string.Empty);
		// With shuffle, OrderBy computes one random key from 0 to 99 per row, so ties happen and
		// those rows keep load order.
		return Instance.AllMasterList[name].OrderBy(m => shuffle ? UnityEngine.Random.Range(0, 100) : m.Order).FirstOrDefault() as T;
	}
	
	public static List<T> GetAll<T> () where T : MasterBase {
		var name = typeof(T).ToString().Replace("Master", string.Empty);

		var sorted = Instance.AllMasterList[name].OrderBy(m => m.Order).ToArray();
		var list = new List<T>();

		foreach(var value in sorted) {
			list.Add(value as T);	
		}
		sorted = null;
		return list;
	}
	
	public static List<T> GetByCond<T> (Func<T, bool> Condition, bool shuffle = false, bool UseOrder = false, Func<MasterBase, int> OrderFunc = null) where T : MasterBase {
		var name = typeof(T).ToString().Replace("Master", string.Empty);
		// Rows are filtered by Condition, then sorted by a random key if shuffle is set, else by
		// OrderFunc when UseOrder is set (OrderFunc must then be non-null), else by Order.
		var sorted = Instance.AllMasterList[name].Where(m => Condition(m as T)).OrderBy(m => shuffle ? UnityEngine.Random.Range(0, 100) : UseOrder ? OrderFunc(m) : m.Order).ToArray();
		var list = new List<T>();
		foreach(var value in sorted) {
			list.Add(value as T);	
		}
		sorted = null;
		return list;
	}
	
	public static T GetOneByCond<T> (Func<T, bool> Condition, bool shuffle = false) where T : MasterBase {
		var name = typeof(T).ToString().Replace("Master", string.Empty);
		return Instance.AllMasterList[name].Where(m => Condition(m as T)).OrderBy(m => shuffle ? UnityEngine.Random.Range(0, 100) : m.Order).FirstOrDefault() as T;
	}
	
	#endregion
	
	public static void LoadPrefab(string PrefabName, UnityAction<bool, GameObject> OnEnd) {
		Instance.StartCoroutine(Instance._LoadPrefab(PrefabName, OnEnd));
	}
	
	/// <summary>
	/// Loads a prefab from the kept bundle and passes true with it, or false and null when the
	/// asset is absent or not a GameObject.
	/// </summary>
	public IEnumerator _LoadPrefab(string PrefabName, UnityAction<bool, GameObject> OnEnd) {
        AssetBundleRequest req = ab.LoadAssetAsync<GameObject>(PrefabName);
        yield return req;
        GameObject prefab = req.asset as GameObject;
		if(prefab != null) {
			OnEnd(true, prefab);
		}
		else {
			OnEnd(false, null);
		}
	}
}
