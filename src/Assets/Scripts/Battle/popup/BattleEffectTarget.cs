/*
 * Plays battle pop-up effects on one target. Prepare instantiates each effect prefab once under
 * this transform as a hidden template named after the effect. Each Do method finds its template by
 * name, clones it and activates the clone, so Prepare must run first. The visual effects fall back
 * to a sound alone when the battle is not waiting for effects or the player quality setting is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleEffectTarget : MonoBehaviour {
	public GameObject EffectText;
	public GameObject EffectSerif;
	public GameObject EffectDmg;
	public GameObject EffectFDmg;
	public GameObject EffectHeal;
	public GameObject EffectGuard;
	public GameObject EffectShield;
	public GameObject EffectBad;
	public GameObject EffectGood;

	/// <summary>
	/// Holds the hidden templates, one per effect name; the names are the lookup keys.
	/// </summary>
	public List<GameObject> Prepared = new List<GameObject> ();

	public void Prepare(){
		PrepareOne (EffectText, "EffectText");
		PrepareOne (EffectSerif, "EffectSerif");
		PrepareOne (EffectDmg, "EffectDmg");
		PrepareOne (EffectFDmg, "EffectFDmg");
		PrepareOne (EffectHeal, "EffectHeal");
		PrepareOne (EffectGuard, "EffectGuard");
		PrepareOne (EffectShield, "EffectShield");
		PrepareOne (EffectBad, "EffectBad");
		PrepareOne (EffectGood, "EffectGood");
	}

	private void PrepareOne(GameObject prefab, string name){
		// A name already prepared is skipped, so calling Prepare again adds no duplicates.
		foreach (GameObject exists in Prepared) {
			if (exists.name == name) {
				return;
			}
		}
		GameObject added = GOHelper.AddLoadedUI (prefab, transform);
		added.name = name;
		// The template stays inactive so it never shows itself; only the clones are activated.
		added.SetActive (false);
		Prepared.Add (added);
	}

	/// <summary>
	/// Searches by name in order and returns null if that effect was never prepared.
	/// </summary>
	private GameObject GetPrefab(string name){
		foreach (GameObject child in Prepared) {
			if (child.name == name) {
				return child;
			}
		}
		return null;
	}

	public void DoText(string body){
		// Text pops follow the user's SkipPopEffect setting; the other effects here do not check
		// it.
		if(UserData.Instance.BasicData.SkipPopEffect){
			return;
		}

		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectText"), transform);
		added.SetActive (true);
		foreach (Text text in  added.GetComponentsInChildren<Text>()) {
			text.text = body;
		}
	}

	public void DoSerif(string body){
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectSerif"), transform);
		added.SetActive (true);
		// Every Text found under each Image in the clone gets the line.
		foreach (Image image in added.GetComponentsInChildren<Image>()) {
			foreach (Text text in image.GetComponentsInChildren<Text>()) {
				text.text = body;
			}
		}
	}

	public void DoDamage(){
		// On the sound-only path, outside an effect wait or at quality 0, only the damage sound
		// plays and no clone is made.
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("damage");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectDmg"), transform);
		added.SetActive (true);
	}

	public void DoFixDamage(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("damage");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectFDmg"), transform);
		added.SetActive (true);
	}

	public void DoHeal(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("heal");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectHeal"), transform);
		added.SetActive (true);
	}

	public void DoGuard(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("guard");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectGuard"), transform);
		added.SetActive (true);
	}

	public void DoShield(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			// DoShield and DoGood share the "buff" sound on the sound-only path.
			AudioManager.PlaySE ("buff");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectShield"), transform);
		added.SetActive (true);
	}

	public void DoBad(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("ail");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectBad"), transform);
		added.SetActive (true);
	}

	public void DoGood(){
		if (!BattleController.WaitingForEffect || UserData.Instance.BasicData.PlayerQuality == 0) {
			AudioManager.PlaySE ("buff");
			return;
		}
		GameObject added = GOHelper.AddLoadedUI (GetPrefab("EffectGood"), transform);
		added.SetActive (true);
	}
}
