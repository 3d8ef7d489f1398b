/*
 * Sets up the title screen on enable: version, beta and debug labels, ads except on first launch,
 * a transfer button shown by a server flag, and the login ID. Each button starts loading a scene
 * additively and then destroys the title object.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TitleController : MonoBehaviour {

    public Text LblVersion;
    public Text LblBeta;
    public Text LblDebug;
    public GameObject GOAds;
    public Button BtnTransfer;
    public InputField IPFUserID;

    void OnEnable()
    {
        LblVersion.text = "v" + GameData.Instance.BinaryVersion;
        LblBeta.gameObject.SetActive(GameData.Instance.BetaVersion);
        LblDebug.gameObject.SetActive(GameData.IsDebugMode);

        // 初回起動時は広告は出さない
        if (!GameData.Instance.ThisIsFirstLaunch)
        {
            GOAds.SetActive(true);
        }

        Debug.Log(ServerStateManager.GetBool("Transfer"));
        BtnTransfer.gameObject.SetActive(ServerStateManager.GetBool("Transfer"));

        IPFUserID.text = UserData.Instance.BasicData.LoginID;
    }

    public void ClickStartGame()
    {
        // A FirstBattle flag of zero or less sends the player straight into battle with the first
        // deck's cards; otherwise the menu loads.
        if (UserData.Instance.GetFreeFlg("FirstBattle") <= 0)
        {
            UserData.Instance.BasicData.CurrentDeckCards = UserData.Instance.DeckData.Decks.FirstOrDefault().Cards;

            Application.LoadLevelAdditiveAsync("battle");
        }
        else
        {
            Application.LoadLevelAdditiveAsync("menu-init");
        }
        // The title is destroyed right after the load starts, so it does not stay on screen over
        // the new scene.
        Destroy(gameObject);
    }

    public void ClickTransferDevice()
    {
        Application.LoadLevelAdditiveAsync("transport");
        Destroy(gameObject);
    }

    public void ClickSupport()
    {
        WebHelper.OpenURL("http://support.example/contact");
    }
}
