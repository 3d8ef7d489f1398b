/*
 * Grid row that shows a rank and a name from ranking row data.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingRow : GridRowBase {

	[Header("Targets")]
	public Text LblRank;
	public Text LblNames;
	public RawImage BGImage;
	public RawImage CHImage;
	public GameObject FrameRequest;

	public RankingRowData ThisData;
	public ROW_TYPE ThisType;

	public enum ROW_TYPE {
		RANKING,
		FRIEND,
		REQUESTING
	}

	public class RankingRowData : RowDataBase {
		public int rank;
	}

	public override void SetData(RowDataBase Row) {
		// The same row object is read as RankingRowData for the rank and as
		// ParseUserManager.RankingData for the name.
		ThisData = Row as RankingRowData;
		LblRank.text = ThisData.rank.ToString();
		LblNames.text = (Row as ParseUserManager.RankingData).name;
	}
	
	private void SetDataFriend() {
	}

	private void SetDataFriendRequesting() {
	}

	public void OnClickRowForFriend() {
	}

	public void SendRequestFriend() {
	}
}
