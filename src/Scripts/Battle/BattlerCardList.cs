/*
 * Keeps a battler's cards in three lists (draw pile, hand and discard) and moves cards between
 * them during a battle. Player setup builds the pile from the current deck and turns awakened
 * cards into passive ailments; enemy setup fills only the hand, with action cards whose thresholds
 * are lowered by difficulty. The load methods put stored lists in place of the fields, so later
 * moves change those stored lists directly. The shuffle and sort helpers fold the discard back
 * into the pile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class BattlerCardList : MonoBehaviour 
{
	public BattlerData Parent;

	public static int DECK_CARD_LIMIT = 50;
	public List<StoredCardData> PileCards = new List<StoredCardData>();
	public List<StoredCardData> HandCards = new List<StoredCardData>();
	public List<StoredCardData> DisCards  = new List<StoredCardData>();

	/// <summary>
	/// プレイヤーのみ使用。
	/// データからカードリストを作る
	/// 能力解禁していれば追加する
	/// 山札生成もここ。
	/// </summary>
	public void InitForPlayer(BattlerData battler, bool CanUseAwaken = true)
	{
		// Parent comes from the controller, while the passive ailments below go onto the battler
		// argument.
		Parent = BattleController.Instance.PlayerBattler;

		foreach (StoredCardData dat in UserData.Instance.BasicData.CurrentDeckCards)
		{
			// 山札作り
			PileCards.Add(StoredCardData.NewInstance(dat.CardID, false));

			// 覚醒能力が有効ならば追加。
			if (dat.Awaken && CanUseAwaken)
			{
				CardAwakenMaster awk = CardAwakenMaster.GetByID(dat.AwakeID);

				BattlerAilmentData awkBatAi = battler.AilmentList.ExistKeyPassive(awk.KeyString);

				// もしすでに同じ異常をパッシブとして持っていたら、大きいほうを適用
				if(awkBatAi != null)
				{
					// Awakened cards with the same key do not stack: values 3 and 5 leave a
					// passive of 5.
					if(awk.GetValueByLevel(dat.AwakenLevel) > awkBatAi.Value)
						awkBatAi.Value = awk.GetValueByLevel(dat.AwakenLevel);
				}
				// なかったら追加する。
				else
				{
					battler.AilmentList.AddPassive(new BattlerAilmentData(){
						Key = awk.KeyString,
						Value =awk.GetValueByLevel(dat.AwakenLevel)
					});
				}
			}
		}
	}

    /// <summary>
    /// プレイヤーのみ使用。
    /// </summary>
    public void InitForPlayerMastery(BattlerData battler)
    {
        Parent = BattleController.Instance.PlayerBattler;
    }


    /// <summary>
    /// プレイヤーのみ使用 
    /// ロードしてきた内容から復活させる。
    /// </summary>
    public void LoadForPlayer(BattleStoredBasic Basic)
    {
    	Parent = BattleController.Instance.PlayerBattler;

    	// 受け取った内容を接続する
    	LinkBattlerStoredData(Basic.PlayerBattlerData);
    }

	/// <summary>
	/// リンク
	/// </summary>
	public void LinkBattlerStoredData(BattlerStoredData Battler)
	{

    	// The lists are assigned, not copied, so every later move changes the loaded
    	// BattlerStoredData.
    	PileCards = Battler.PileCards;
    	HandCards = Battler.HandCards;
    	DisCards = Battler.DisCards;
	}



    /// <summary>
    /// 敵。一時的なものなので山札は不要。
    /// </summary>
    public void InitForEnemy(EnemyMaster enemy, int Difficulty = 0, bool IsElite = false)
    {
        Parent = BattleController.Instance.EnemyBattler;

        // An enemy's actions live only in the hand; its pile and discard stay unused.
        HandCards.Clear();
        int ActionThreshold = 1;
        foreach (var act in enemy.EnemyActionList(Difficulty, IsElite))
        {
            ActionThreshold = ActCutByDifficulty((int)act["at"],Difficulty);
            HandCards.Add(StoredCardData.NewInstance(act["act"].ToString(), false, ActionThreshold));
        }
    }

	/// <summary>
	/// 敵。カード削減に伴う処置。（3で割る処理を使ってるため、それ以上でできる。
	/// </summary>
	public static int ActCutByDifficulty(int at , int diff) {
		// Trace for at=10, diff=9: minat is 5 and GrowBase is floor(6/3)=2, so 8 is passed between
		// 5 and 10. Any diff below 6 gives GrowBase 0, so the value passed is at itself.
		int minat = Mathf.CeilToInt((float)at / 2f);

		int GrowBase = (diff >= 6 ) ? Mathf.FloorToInt(((float)diff - 3f) / 3f) : 0;

		at = NumberHelper.Range(minat, (at - GrowBase), at);

        return at;
	}

    public void LoadForEnemy(BattleStoredBasic Basic)
    {
        HandCards = Basic.EnemyBattlerData.HandCards;
    }

	// 一括操作系

	public void AddCardToPile(StoredCardData cd)
	{
		PileCards.Add(cd);
	}
	public void AddCardToHand(StoredCardData cd)
	{
		HandCards.Add(cd);
	}
	public void AddCardToDiscard(StoredCardData cd)
	{
		DisCards.Add(cd);
	}

	public void AddRandomCurseToDiscard(int value)
	{
		AudioManager.PlaySE("ail");
		for(int i = 0 ; i < value; i++) {
			// One pick is made per pass, so value passes add value cards to the discard.
			CardMaster CurseCard = Masters.GetOneByCond<CardMaster>(m => m.BadCard,true);
			AddCardToDiscard(StoredCardData.NewInstance(CurseCard.ID));
		}
		// The popup shows the requested count, even when it is zero.
		Parent.ThisEffectTarget.DoText(string.Format(LangManager.GetString("WORD_CURSE"), value.ToString()));
	}

	/// <summary>
	/// カードをデッキに戻す
	/// 能力の解禁を呼び戻す
	/// </summary>
	public void AddCardAsNewPick(StoredCardData cd)
	{
		// デッキに加えるだけ。
		AddCardToDiscard(cd);

		// そのカードに
		if(cd.Awaken) {

			// 覚醒能力を取り出し
			CardAwakenMaster awk = CardAwakenMaster.GetByID(cd.AwakeID);

			// 効果を取得
			double pValue = awk.GetValueByLevel(cd.AwakenLevel);

			//もし、異常を持っていたら、差し引く
			if(Parent.AilmentList.HasPassive(awk.KeyString) > 0)
			{
				// Only the part above the existing passive is restored: an awaken value of 5
				// against a passive of 3 adds 2, and a passive of 5 or more adds nothing.
				pValue -= Parent.AilmentList.HasPassive(awk.KeyString);
			}

			// 効果が残ってるようであれば復元させる。
			if(pValue > 0d)
			{
				// 残り効果
				Parent.AilmentList.AddPassive(BattlerAilmentData.NewInstance(awk.KeyString, 0, pValue));
			}

			// 覚醒能力は消去
			cd.Awaken = false;
			// Clearing the awaken data makes a later call on this card skip the restore block.
			cd.AwakeID = string.Empty;
			cd.AwakenLevel = 0;
		}
	}

	public void RemoveCardFromPile(StoredCardData cd)
	{
		PileCards.Remove(cd);
	}
	public void RemoveCardFromHand(StoredCardData cd)
	{
		HandCards.Remove(cd);
	}
	public void RemoveCardFromDis(StoredCardData cd)
	{
		DisCards.Remove(cd);
	}

	public void MoveFromHandToDiscard(StoredCardData cd)
	{
		RemoveCardFromHand(cd);
		AddCardToDiscard(cd);
	}

	public void MoveFromHandToPileShuffle(StoredCardData cd)
	{
		AudioManager.PlaySE("shuffle");

		RemoveCardFromHand(cd);
		AddCardToPile(cd);
		ShufflePiles();
	}

	public void MoveOneFromDisToPile()
	{
		// At least two discards are needed. The second-to-last card moves, so from [A,B,C] it is B
		// that goes to the pile.
		if (DisCards.Count <= 1) return;

		var targetcd = DisCards.Skip(DisCards.Count -2).First();

		// 山札の追加と、捨て場からの削除
		AddCardToPile(targetcd);
		RemoveCardFromDis(targetcd);

		// シャッフル
		ShufflePiles();
	}

	public void ShufflePiles()
	{
		// Each card gets a random key from 0 to 99. OrderBy is stable, so cards with equal keys
		// keep their order.
		PileCards = PileCards.OrderBy( c => UnityEngine.Random.Range(0, 100) ).ToList();
	}

	public void ShuffleTotal()
	{
		AudioManager.PlaySE("shuffle");
		// The hand is untouched; only the discard is merged into the pile and then emptied.
		PileCards = PileCards.Concat<StoredCardData>(DisCards).OrderBy( c => UnityEngine.Random.Range(0, 100) ).ToList();
		DisCards.Clear();
	}

	public void RemoveAllUnselectedCards()
	{
		AudioManager.PlaySE("shuffle");
		// Cards marked Sold are dropped from both the pile and the discard.
		PileCards = PileCards.Concat<StoredCardData>(DisCards).Where(c => !c.Sold).OrderBy( c => UnityEngine.Random.Range(0, 100) ).ToList();
		DisCards.Clear();
	}

	public void SortByCardOrder()
	{
		// The order is by master Order, not random.
		PileCards = PileCards.Concat<StoredCardData>(DisCards).OrderBy(c => c.ThisMaster().Order).ToList();
		DisCards.Clear();
	}

	public void ReturnCards(int val)
	{
		AudioManager.PlaySE("shuffle");
		// Each pass needs two discards, so passes stop moving cards once one discard is left.
		for(int i = 0; i < val; i ++) {
			MoveOneFromDisToPile();
		}
	}

	public void TrashAll()
	{
		// The hand cards are dropped outright; they do not go to the discard.
		HandCards.Clear();
		AudioManager.PlaySE("tear");

		BattleHandCardManager.Instance.DisableAllHands();
	}

	public void DiscardAll()
	{
		AudioManager.PlaySE("shuffle");
		// Hand cards are added after the existing discards.
		DisCards = DisCards.Concat<StoredCardData>(HandCards).ToList();
		HandCards.Clear();

		BattleHandCardManager.Instance.DisableAllHands();
	}

	public void PastTurn(int t = 1)
	{
		// Each hand card's TurnCount goes down by t, and 0 is passed as the lower argument.
		foreach(StoredCardData scd in HandCards)
			scd.TurnCount = NumberHelper.Range(0, scd.TurnCount - t);
	}

	/// <summary>
	/// カードを山札から引いてくる。
	/// カードが無かったら何もしない
	/// </summary>
	public List<StoredCardData> DrawCards(int val)
	{
		// Cards are taken from the front of the pile. ToList copies them first, so removing from
		// the pile in the loop does not change a sequence that is still being enumerated.
		var cards = PileCards.Take( Mathf.Min(val, PileCards.Count) ).ToList();

		foreach(var cd in cards) {
			AddCardToHand(cd);
			RemoveCardFromPile(cd);
		}

		return cards;
	}


	/// <summary>
	/// デッキにあるカードをすべて返す
	/// </summary>
	public List<StoredCardData> TotalCards()
	{

		List<StoredCardData> tData = PileCards.Concat<StoredCardData>(HandCards).Concat<StoredCardData>(DisCards).ToList();

		// Ascending by master Order; equal Orders may end up in any order, because List.Sort is
		// unstable.
		tData.Sort((a,b)=>{
			int oa = a.ThisMaster().Order;
			int ob = b.ThisMaster().Order;
			return oa - ob;
		});

		return tData;
	}

	public List<string> TotalCardIDs()
	{
		// The IDs follow the sorted order of TotalCards, and duplicates are kept.
		var list = new List<string>();
		foreach(var d in TotalCards())
			list.Add(d.CardID);

		return list;
	}

}
