/*
 * Plays music and sound effects from an audio asset bundle loaded by LoadData. Each music track
 * gets its own looping AudioSource on the manager's object. Starting a track fades out the looping
 * sources and fades the new one in over one real-time second, and a faded source is removed.
 * Update also fades out older looping sources, so overlapping tracks do not keep playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AudioManager : Singleton<AudioManager> {

	public AssetBundle ab = null;
	float Check = 0f;

	public static AudioManager Instance{
		set{ mInstance = value; }
		get{ return mInstance; }
	}

	void Update(){
		this.Check -= Time.deltaTime;
		// Check is reset to zero each time, so this runs every frame.
		if(this.Check <= 0){
			this.Check = 0f;
			int src = AudioManager.Instance.GetComponents<AudioSource>().Length;
			if(src > 1){
				// All sources but the last one returned are checked, and the looping ones among
				// them are faded out.
				foreach(AudioSource row in AudioManager.Instance.GetComponents<AudioSource>().Take (src - 1)){
					if(row.loop){
						AudioManager.Instance.StartCoroutine(FadeOutBGM(row));
					}
				}
			}
		}
	}

	public IEnumerator LoadData(UnityEngine.Events.UnityAction<bool> OnEnd){
		var url = GameData.MasterDataPath ("audio");
		bool result = false;
		// Loads the bundle from the cache, downloading it when no copy with this version number is
		// cached.
		var w = WWW.LoadFromCacheOrDownload (url, 10303);
		yield return w;
		if (string.IsNullOrEmpty(w.error)) {
			ab = w.assetBundle;
			result = true;
		}else{
			Debug.LogError ("TextureManager LoadData()");
			Debug.LogError(w.error);
			Debug.LogError(w.url);
		}
		w.Dispose();
		// On failure OnEnd gets false and ab stays null, which makes the play coroutines do
		// nothing.
		AsyncManager.RunBoolReturn (OnEnd, result);
	}


	public static void PlayBGM(string key){
		// Matches by clip name on any source, so a track still fading out also counts as playing.
		if(AudioManager.Instance.IsPlayingBGM(key)){
			return;
		}
		AudioManager.Instance.StartCoroutine(AudioManager._PlayBGM(key));
	}

	public static IEnumerator _PlayBGM(string key){
		if (AudioManager.Instance.ab != null) {
			AssetBundleRequest req = AudioManager.Instance.ab.LoadAssetAsync<AudioClip> (key);
			yield return req;
			try {
				AudioClip clip = req.asset as AudioClip;
				// Old tracks are faded out before the new source is added, so StopBGM does not
				// catch the new one.
				AudioManager.StopBGM();
				AudioSource source = AudioManager.Instance.gameObject.AddComponent<AudioSource> ();
				source.clip = clip;
				source.volume = 0f;
				source.loop = true;
				source.Play ();
				AudioManager.Instance.StartCoroutine(FadeInBGM(source));
			}catch(System.Exception ex){
				Debug.LogWarning(ex.ToString());
			}
		}
	}

	public bool IsPlayingBGM(string key){
		foreach(AudioSource row in AudioManager.Instance.GetComponents<AudioSource>()){
			if(row.clip == null){ continue; }
			if(row.clip.name == key){
				return true;
			}
		}
		return false;
	}

	public static void StopBGM(){
		foreach(AudioSource row in AudioManager.Instance.GetComponents<AudioSource>()){
			if(row.loop){
				AudioManager.Instance.StartCoroutine(FadeOutBGM(row));
			}
		}
	}

	public static void SetBGMVolume(float value){
		foreach(AudioSource row in AudioManager.Instance.GetComponents<AudioSource>()){
			row.volume = value;
		}
	}

	public static void PlaySE(string key){
		AudioManager.Instance.StartCoroutine(AudioManager._PlaySE(key));
	}

	public static IEnumerator _PlaySE(string key){
		if (AudioManager.Instance.ab != null) {
			AssetBundleRequest req = AudioManager.Instance.ab.LoadAssetAsync<AudioClip> (key);
			yield return req;
			try {
				AudioClip clip = req.asset as AudioClip;
				AudioSource.PlayClipAtPoint(clip, Vector3.zero, UserData.Instance.SEVolume);
			}catch(System.Exception ex){
				Debug.LogWarning(ex.ToString());
			}
		}
	}


	public static IEnumerator FadeOutBGM(AudioSource source){
		// Clearing loop first keeps Update and StopBGM from starting a second fade on this source.
		source.loop = false;
		float StartTime = Time.realtimeSinceStartup;
		float DefaultVolume = source.volume;
		while(Time.realtimeSinceStartup < StartTime + 1){
			float PassTime = Time.realtimeSinceStartup - StartTime;
			// Volume falls linearly over one real-time second: starting at 0.8, it is 0.4 after
			// half a second.
			source.volume = DefaultVolume * (1f - PassTime);
			yield return null;
		}
		Destroy(source);
	}

	public static IEnumerator FadeInBGM(AudioSource source){
		float StartTime = Time.realtimeSinceStartup;
		float TargetVolume = UserData.Instance.BGMVolume;
		while(Time.realtimeSinceStartup < StartTime + 1){
			float PassTime = Time.realtimeSinceStartup - StartTime;
			source.volume = TargetVolume * PassTime;
			yield return null;
		}
		// The loop exits just before a full second has passed, so the exact target is set at the
		// end.
		source.volume = TargetVolume;
	}

}
