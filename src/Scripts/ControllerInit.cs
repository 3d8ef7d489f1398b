/*
 * Boot script for the first scene: it schedules game data initialisation two seconds after start,
 * then polls each frame until the data is ready and loads one scene chosen by the execution mode.
 * In the normal mode it opens a server session and picks the transport, battle or opening scene
 * from the stored user state.
 */
using UnityEngine;

public class ControllerInit : MonoBehaviour {

	int TouchCount = 0;
	bool DownEscape = false;
	bool MoveToTitle = false;

	void Awake (){
		QualitySettings.vSyncCount = 0;
	}

	void Start(){
		ES2.Init();
		AsyncManager.AddDelayedAction(2f, GameData.Instance.Init);
	}

	void Update () {
		if(GameData.Prepared && !MoveToTitle){
			// Set before any load starts so the switch runs only once, because Update keeps firing
			// while the level loads.
			MoveToTitle = true;
			switch(GameData.Instance.ThisMode){
			case GameData.EXEC_MODE.RANKING_POSTER:
				Application.LoadLevelAsync ("ranker-cpicture");
				break;
			case GameData.EXEC_MODE.DATATEST:
				Application.LoadLevelAsync ("datatest");
				break;
			case GameData.EXEC_MODE.CAMPAIGN:
				Application.LoadLevelAsync ("campaign");
				break;
			case GameData.EXEC_MODE.SEND_DATA:
				Application.LoadLevelAsync ("send-data");
				break;
			case GameData.EXEC_MODE.UNITTEST:
				break;
			default:
				GameData.RefreshMemory();
				// Touch count and Escape are sampled on this frame and read later by OpenBattle,
				// after the session callback runs.
				this.TouchCount = Input.touchCount;
				this.DownEscape = Input.GetKey(KeyCode.Escape);
				GameServerHelper.SetEndPoint("http://apps.game-server.example/server2/", "YOUR_SERVER_KEY", "ddds-stock");
				GameServerHelper.BeginSession(delegate(bool t) {
					int battleState = UserData.Instance.InBattleState();
					if(UserData.Instance.BasicData.TransferStarted){
						Application.LoadLevelAsync ("transport");
					}else if(battleState == 1){
						this.OpenBattle();
					}else{
						Application.LoadLevelAsync ("opening");
					}
				});

				break;

			}
		}
	}

	private void OpenBattle(){
		// Holding one finger or Escape at startup offers to abandon the stored battle; otherwise
		// the battle resumes directly.
		if(this.TouchCount == 1 || this.DownEscape){
			DialogPanel.OpenConfirm(GameData.IsJp ? "進行中のバトルが存在します。\nバトルを強制終了し、タウンに帰還しますか？(報酬は獲得できません)" : "Are you sure you finish current battle and return to town?\n(* You can't gain rewards if you choose this)", GameData.IsJp ? "終了する" : "OK", GameData.IsJp ? "キャンセル" : "Cancel", delegate (bool t) {
				if(t){
					SaveHelper.Delete(BattleStoredBasic.StoredPlace());
					Application.LoadLevelAsync("opening");
				}else{
					Application.LoadLevelAsync("battle");
				}
			});
		}else{
			Application.LoadLevelAsync("battle");
		}
	}
}
