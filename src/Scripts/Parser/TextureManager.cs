/*
 * Loads the texture asset bundle and hands named textures from it to RawImage components. LoadData
 * keeps the bundle in ab only on success and reports the outcome to its callback. Every SetImage
 * overload reads Instance.ab, so LoadData must have succeeded first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// The images of the "texture" asset bundle.
/// </summary>
public class TextureManager : Singleton<TextureManager> {

	public AssetBundle ab = null;

	public IEnumerator LoadData(UnityAction<bool> OnEnd) {
		var url = GameData.MasterDataPath("texture");
		bool result = false;
		var w = WWW.LoadFromCacheOrDownload(url, 10303);
		yield return w;
		if (string.IsNullOrEmpty(w.error)) {
			ab = w.assetBundle;
			result = true;
		} else {
			Debug.LogError("TextureManager LoadData()");
			Debug.LogError(w.error);
			Debug.LogError(w.url);
		}
		w.Dispose();
		AsyncManager.RunBoolReturn(OnEnd, result);
	}

	public static IEnumerator SetImage(RawImage target, string key) {
		return SetImage(target, key, Color.white, null);
	}

	public static IEnumerator SetImage(RawImage target, string key, Color color) {
		return SetImage(target, key, color, null);
	}

	// Puts the texture named key and the colour on target; OnEnd(whether the texture was found)
	public static IEnumerator SetImage(RawImage target, string key, Color color, UnityAction<bool> OnEnd) {
		AssetBundleRequest req = Instance.ab.LoadAssetAsync<Texture2D>(key);
		yield return req;
		// A missing or non-texture asset gives null here, which clears the previous image, and
		// OnEnd then gets false.
		target.texture = req.asset as Texture2D;
		target.color = color;
		AsyncManager.RunBoolReturn(OnEnd, target.texture != null);
	}
}
