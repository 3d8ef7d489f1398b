using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card close-up: a card of a list, or the reveal of a rare card on the reward screen.
/// </summary>
public class ClosingCard : MonoBehaviour {

	[Header("Targets")]
	public RawImage RICharacter;
	public Text LblCardText;

	public void OpenCard(SelectionCard card, bool possCard) {
		// Runs as a coroutine on GameData, so the load continues even after CloseCard deactivates
		// this object.
		GameData.Instance.StartCoroutine(TextureManager.SetImage(RICharacter, card.ThisCard.ThisMaster().DispImage));
		LblCardText.text = card.ThisCard.FullText();
	}

	// The close button: on the reward screen, the next reveal follows
	public void CloseCard() {
		gameObject.SetActive(false);
		// Only the close-up that RewardListManager holds advances its queue; any other close-up
		// just hides.
		if (RewardListManager.Instance != null && RewardListManager.Instance.Closing == this) {
			RewardListManager.Instance.OnCloseNewWindow();
		}
	}
}
