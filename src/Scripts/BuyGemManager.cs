/*
 * Runs the gem shop screen. OnEnable shows the one-time bargain button only when it is unused and
 * on a touch device, shows the receive button only off touch devices, and fills the user ID field.
 * ReceivePurchasedGem asks for confirmation, requests purchased currency through ParseUserManager,
 * and tells the player whether the purchased gem count changed.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class BuyGemManager : Singleton<BuyGemManager>
{
	public GameObject BtnOnceBargain;
	public GameObject BtnReceivePC;

	public InputField IPFUserID;

	public static string
        RecentPayload = string.Empty;

	public static BuyGemManager Instance {
		get { return mInstance; }
		set { mInstance = value; }
	}

	void OnEnable ()
	{
		BtnOnceBargain.SetActive (!UserData.Instance.BasicData.OnceBargain);
		BtnReceivePC.SetActive (!GameData.TouchDevice);
		if (!GameData.TouchDevice) {
			BtnOnceBargain.SetActive (false);
		}
		SetUserID ();
	}

	public void SetUserID ()
	{
		IPFUserID.text = UserData.Instance.BasicData.LoginID;
	}

	public void ConfirmPurchase (int no)
	{
	}

	private void StartPurchase (int no)
	{
	}

	public static void onUnexpectedStoreError (int errorCode)
	{
		Debug.LogError ("ExampleEventHandler : " + errorCode);
	}

	public void OpenNotice ()
	{
		WebHelper.OpenURL (LangManager.GetString ("URL_PURCHASE_NOTICE"));
	}

	public void ReceivePurchasedGem ()
	{
		// Receiving is offered only off touch devices, matching the receive button's visibility.
		if (GameData.TouchDevice) {
			return;
		}
		DialogPanel.OpenConfirm (LangManager.GetString ("TEXT_TOWN_GEM_RECEIVE_CONFIRM"), LangManager.GetString ("WORD_OK"), LangManager.GetString ("WORD_CANCEL"), t => {
			if (t) {
				LoadingPanel.Open (string.Empty);
				// The count from before the request lets the callback tell a real delivery, where
				// the count changed, from a request that delivered nothing.
				var current = UserData.Instance.BasicData.PurchasedGem;
				ParseUserManager.ReceivePurchasedCurrency (b => {
					LoadingPanel.Close ();
					if (!b) {
						DialogPanel.OpenDialog (ParseUserManager.RecentError);
						return;
					}
                    if(current != UserData.Instance.BasicData.PurchasedGem)
                    {
						DialogPanel.OpenDialog (LangManager.GetString ("TEXT_TOWN_GEM_RECEIVE_FINISH1"));
                    }
					else
                    {
						DialogPanel.OpenDialog (LangManager.GetString ("TEXT_TOWN_GEM_RECEIVE_FINISH0"));                                            
                    }
				});
			}
		});
	}
}
