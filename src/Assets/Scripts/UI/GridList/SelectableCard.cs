/*
 * Card tile that displays a stored card's master data, shows a selection frame, plays a flip-open
 * animation and responds to deck decisions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectableCard:GridRowBase {

	[Header("Target")]
	public GameObject SelectedFrame;
	public RawImage RIBackground;
	public RawImage RICharacter;
	public Text LblCardText;
	public Text LblRarity;
	public Text LblCost;

	[Header("Data")]
	public StoredCardData ThisCard;
    /// <summary>
    /// Cleared while OpenUpCard's animation runs and set back after the same 0.6 seconds.
    /// </summary>
    public bool ActivateEnable = true;

    public CardMaster ThisMaster
    {
        get { return ThisCard.ThisMaster(); }
    }

	public override void SetData(RowDataBase Row) {
		var ThisListCard = Row as ListCardData;

		ThisCard = ThisListCard.ThisCard;

		StartCoroutine(TextureManager.SetImage(RIBackground, ThisCard.ThisMaster().BGImage));
		StartCoroutine(TextureManager.SetImage(RICharacter, ThisCard.ThisMaster().DispImage));
		LblCardText.text = ThisCard.ThisMaster().CardText;
		LblRarity.text = ThisCard.ThisMaster().CardRarity;
		LblCost.text = ThisCard.ThisMaster().PPCost.ToString();
	}

	public void SetSelected(bool IsSelected) {
		SelectedFrame.SetActive(IsSelected);
	}

    public void OpenUpCard()
    {
        ActivateEnable = false;
        // Tweens a value from 0 to 1 linearly over 0.6 s and sends each step to SetScaleX by name,
        // so the card widens from zero width to full width.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .6f, "easetype", iTween.EaseType.linear, "onupdate", "SetScaleX"));
        AsyncManager.AddDelayedAction(.6f, () => ActivateEnable = true);
    }

    private void SetScaleX(float x)
    {
        transform.localScale = new Vector3(x, 1, 1);
    }

    public void SelectCard(CardListManager.LIST_TYPE ActType)
    {
    }

    /// <summary>
    /// In the deck pool the card stays but can't be clicked again, and in the deck card list it is
    /// destroyed. Other list types do nothing.
    /// </summary>
    public void DecideCard(CardListManager.LIST_TYPE ActType)
    {
        switch (ActType)
        {
            case CardListManager.LIST_TYPE.DECK_POOL:
                GetComponent<Button>().interactable = false;
                break;

            case CardListManager.LIST_TYPE.DECK_CARD:
                Destroy(gameObject);
                break;
        }
    }
}
