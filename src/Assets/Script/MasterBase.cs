/*
 * Component front for the MasterData on the same GameObject: it finds that component on first use,
 * caches it, and forwards the ID, display texts, image name and typed key lookups to it.
 */
using UnityEngine;
using System;

/// <summary>
/// エディタ上でマスタ管理するクラス
/// </summary>
public class MasterBase : MonoBehaviour {
	MasterData _Master;

	public MasterData Master {
		get {
			if (ReferenceEquals (_Master, null)) {
				_Master = GetComponent<MasterData>();
			}
			return _Master;
		}
	}

	public string ID {
		get {
			return Master.ID;
		}
	}

	public string DispName {
		get {
			return Master.DispName;
		}
	}

	public string DispDesc {
		get {
			return Master.DispDesc;
		}
	}

	public string DispImage {
		get {
			return Master.DispImage;
		}
	}

	public string GetString(string key) {
		return Master.GetString (key);
	}

	public double GetNumber(string key) {
		return Master.GetNumber (key);
	}

	public int Order {
		get {
			// The numeric "Order" value, truncated toward zero; a missing key gives 0.
			return (int)GetNumber("Order");
		}
	}

	public DateTime GetDate(string key) {
		return Master.GetDate (key);
	}

	public bool GetBool(string key) {
		return Master.GetBool (key);
	}
}
