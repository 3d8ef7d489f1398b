/*
 * Sets a chat list's header to the localized chat word and title, clears its rows and opens a
 * loading panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatList : GridPanelBase
{
	public const int CHAT_RECORD_LIMIT = 20;

	public Text LblHeader;

	public string CurrentKey;

	public void Init(string key, string title)
	{
		LblHeader.text = LangManager.GetString("WORD_CHAT") + "\n- " + title + " -";

		GOHelper.RemoveAllChildren(GridList);
		LoadingPanel.Open("Loading Talk Data...");
	}
}

public class ChatRow : GridRowBase
{
	public class ChatRowData : RowDataBase
	{
	}
}
