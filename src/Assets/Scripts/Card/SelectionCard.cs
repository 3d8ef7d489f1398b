/*
 * Shows one card tile in a grid row, with its artwork, cost, rarity and text or a reward amount,
 * and turns touches into actions chosen by CARD_TYPE. SetData or ResetData stores the card and its
 * type, reward and value in fields, then calls SetVisualData; that method draws the card, clears
 * IsBlank and sets the enabled, protected, new and sold marks, while SetBlank undoes this.
 * OnSelect handles a first touch or hover by opening the description panel with extra lines that
 * depend on the type. OnDecide handles a second touch: it toggles selling, plays or queues a
 * battle card, edits a deck, sells a reward, or buys a card after a confirm dialog. Selectable,
 * IsBlank and ThisCard, together with the card's own Sold and Protected flags, are the state these
 * methods share; iTween calls ScaleX and the Alpha and Move methods by name, so their names must
 * stay as they are.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 状態は以下

// カード所持状態（ポゼカード、デッキカード、拠点保有）
// カードを購入する前の状態（報酬ドラフト、売ったカードをカードショップで再購入）
// ポートレートや属性表示用（カード情報を渡しているだけ）
// バトル画面用のカード（バトル中で捨てられたカードは消える）　デッキはポゼのデータが使われる

// プールから選ぶ（拠点のカード生成とか） Reset(新しくInstantiateする)

// カードのデータを表示するスクリプト

public class SelectionCard : GridRowBase
{

    /// <summary>
    /// rt is the transform whose local scale the opening, closing and fading animations change; the
    /// header only groups these scene references in the Inspector.
    /// </summary>
    [HeaderAttribute("Target")]
    public RectTransform rt;
    /// <summary>
    /// RTFilled is the area that MoveFilledY slides upward during FadingOutCardScale.
    /// </summary>
    public RectTransform RTFilled;
    public RectTransform RTCharacter;

    /// <summary>
    /// SelectedFrame may be left unassigned; SetSelectedFrame checks for that before using it.
    /// </summary>
    public GameObject SelectedFrame;
    /// <summary>
    /// Disabler is shown while the card is not selectable, so greyed-out tiles are drawn by
    /// SetEnable(false).
    /// </summary>
    public GameObject Disabler;
    public RawImage CardFrame;
    public RawImage RIBackground;
    public RawImage RICharacter;
    public Text LblCardText;  // カードの効果を表示するテキスト
    public Text LblRarity;
    public Text LblCost;
    public GameObject IconProtected;
    public GameObject IconNew;

    /// <summary>
    /// CardsParent is the list that holds this tile; it unselects the other cards and supplies the
    /// mass-sell and protect modes. OnSelect and the sell/protect block check it for null, but the
    /// POSS_CARD, REWARD and DICT cases in OnDecide call it directly, so those types need it set.
    /// </summary>
    public CardList CardsParent;

    /// <summary>
    /// AwakenIcon is shown only for awakened cards and is keyed by the card's awaken skill.
    /// </summary>
    public AilmentIcon AwakenIcon;

    /// <summary>
    /// CardCover and CoverCardBase hide the face of a blank tile; SetBlank turns them on and
    /// SetVisualData turns them off.
    /// </summary>
    public GameObject CardCover;
    public GameObject CoverCardBase;
    public GameObject FilledArea;

    /// <summary>
    /// ThisType picks the branch taken in OnSelect, OnDecide and SetVisualData.
    /// </summary>
    [HeaderAttribute("Data")]
    public CARD_TYPE ThisType;  // このスクリプトの処理を決定する型

    /// <summary>
    /// ThisReward defaults to CARD, the first member, so tiles that are not rewards show the card's
    /// own text in SetVisualData.
    /// </summary>
    public REWARD_TYPE ThisReward; // 型REWARDのときの中身

    /// <summary>
    /// RewardValue is printed before the currency word for rewards that are not cards; for example
    /// 500 with GOLD shows "500 Gold".
    /// </summary>
    public double RewardValue;

    /// <summary>
    /// ThisCard is null on blank tiles; SetBlank clears it.
    /// </summary>
    public StoredCardData ThisCard;  // 状況。バトル用であれば両者単独のBattleCardを持つ。　拠点の場合はUserDataのPossCard参照
    /// <summary>
    /// For POSS_CARD in mass-sell mode, Selectable also works as the sale mark: a marked card has
    /// Selectable false and Sold true.
    /// </summary>
    public bool Selectable = true;
    /// <summary>
    /// IsBlank starts true and is cleared only when SetVisualData finds a card with a master; while
    /// it is true, OnSelect shows nothing and OnDecide stops before its switch.
    /// </summary>
    public bool IsBlank = true;

    // -------------------------------------------------------------------------------------------------------------------------

    public enum CARD_TYPE
    {
        POSS_CARD,
        DECK_CARD,
        /// <summary>
        /// A DECK_POOL tile is greyed out once the deck being built already holds a card with the
        /// same OpenKey.
        /// </summary>
        DECK_POOL,
        REWARD,
        /// <summary>
        /// A BATTLE_HAND tile starts at zero width when it is drawn.
        /// </summary>
        BATTLE_HAND,
        PICK_CARD,
        REWARD_BLANK,
        PORTRAIT,
        DICT,
        VIEW,
        CRAFT,
        RANKING_RESTRICT,
        FAME_CRAFT,
        /// <summary>
        /// On a DRAFT tile, a tap toggles Sold even while the tile is greyed out.
        /// </summary>
        DRAFT,
    }

    public enum REWARD_TYPE
    {
        /// <summary>
        /// CARD shows the card's text; the other members show RewardValue followed by a currency
        /// word.
        /// </summary>
        CARD,
        GOLD,
        GEM,
        FAME,
        SOUL,
    }

    // -------------------------------------------------------------------------------------------------------------------------

    public override void SetData(RowDataBase Row)
    {

        // Rows that are not ListCardData leave the fields as they are but still redraw the tile.
        ListCardData SCardRow = Row as ListCardData;
        if (SCardRow != null)
        {
            ThisType = SCardRow.ThisType;
            ThisCard = SCardRow.ThisCard;
            ThisReward = SCardRow.ThisReward;
            RewardValue = SCardRow.RewardValue;
        }

        // SetVisualData reads every field set above, so it must run after them.
        SetVisualData();
    }

    // マスタの情報を変えずにカードの種類だけ変えたいとき(A,Bカードやミュラー快楽のように引数で強化するカードがあり種類が複数ある時)
    public void ResetData(StoredCardData scd)
    {
        // The type and reward fields are kept; only the card is swapped before the redraw.
        ThisCard = scd;
        SetVisualData();
    }

    // 空っぽであることを示す。タッチ用ガードで使う
    public void SetBlank()
    {

        // These covers and the cleared labels leave the tile looking empty, and IsBlank makes it
        // ignore touches.
        IsBlank = true;
        CoverCardBase.SetActive(true);
        CardCover.SetActive(true);
        ThisCard = null;

        LblCardText.text = string.Empty;
        LblCost.text = string.Empty;
        LblRarity.text = string.Empty;
        AwakenIcon.gameObject.SetActive(false);
        RICharacter.texture = null;
        // A fully transparent colour hides the character image without destroying it.
        RICharacter.color = new Color(0, 0, 0, 0);

        // //Scale Effect目的でBG背景を設置
        RIBackground.color = Color.black;
        // This load runs on this object, so Unity stops it if the tile is deactivated first;
        // SetVisualData instead starts its loads on GameData.Instance.
        StartCoroutine(TextureManager.SetImage(RIBackground, "background_29", Color.white));

    }

    // [Immediate]　ホバーするだけでカード詳細表示
    public void OnSelect()
    {

        // 押したカード以外解除
        if (Selectable)
        {
            if (CardsParent != null)
            {
                // Only the other cards in the same list are unselected; this one stays selected.
                CardsParent.UnselectCards(this);
            }
        }

        // カード詳細表示
        if (ThisCard != null && !IsBlank && ThisCard.ThisMaster() != null)
        {
            // FullText starts as the card's own text and gets extra lines below, depending on the
            // type.
            string FullText = ThisCard.FullText();


            // カードの所持状況を表示
            if (ThisType == CARD_TYPE.POSS_CARD || ThisType == CARD_TYPE.DICT)
            {
                // The viewer is optional; if no instance exists, the ownership display is skipped.
                if (PossCardViewer.Instance != null)
                {
                    PossCardViewer.Instance.SetCard(this);
                }
            }


            // 購入価格
            if (ThisType == CARD_TYPE.CRAFT)
            {
                // The craft price is filled into a localized template and added on a new line.
                FullText += "\n" + string.Format(LangManager.GetString("WORD_CRAFT_PRICE"), ThisCard.CraftPrice());
            }
            if (ThisType == CARD_TYPE.FAME_CRAFT)
            {
                FullText += "\n" + string.Format(LangManager.GetString("WORD_FAME_CRAFT_PRICE"), ThisCard.ThisMaster().FameCost);
            }

            // デッキ内の場合
            if (ThisType == CARD_TYPE.POSS_CARD && UserData.Instance.HasCardInDecks(ThisCard.OpenKey))
            {
                // This note is added on the same line after a space, and only for owned cards
                // whose OpenKey is in any deck.
                FullText += " " + LangManager.GetString("TEXT_IN_DECK");
            }

            // 制限カードである場合
            if (ThisType == CARD_TYPE.DECK_POOL || ThisType == CARD_TYPE.DECK_CARD)
            {
                // The two restriction lists are checked separately, so a card that is in both gets
                // both lines.
                if (UserData.Instance.BasicData.RankingRestrictCards != null && UserData.Instance.BasicData.RankingRestrictCards.Contains(ThisCard.CardID))
                {
                    FullText += "\n" + LangManager.GetString("WORD_CARDS_RESTRICTED");
                }
                if (UserData.Instance.BasicData.NewRankingRestrictCards != null && UserData.Instance.BasicData.NewRankingRestrictCards.Contains(ThisCard.CardID))
                {
                    FullText += "\n" + LangManager.GetString("WORD_CARDS_RESTRICTED_NEWRANK");
                }
            }

            DescPanel.OpenDesc(FullText);
        }
    }


    // -------------------------------------------------------------------------------------------------------------------------

    // [2nd Operation]　決定動作
    public void OnDecide()
    {

        // 売却
        if (ThisType == CARD_TYPE.DRAFT)
        {
            // DRAFT is handled before the Selectable and IsBlank checks: Sold flips, Selectable
            // becomes its opposite, and the count label is refreshed.
            AudioManager.PlaySE("card");
            ThisCard.Sold = !ThisCard.Sold;
            SetEnable(!ThisCard.Sold);
            BattlePickDeckManager.Instance.SetLblNum();
            return;
        }


        // バトル中であれば
        if (ThisType == CARD_TYPE.BATTLE_HAND && ThisCard != null && BattleController.Instance.Interactive == false && UserData.Instance.BasicData.BattlePreplay)
        {
            // With preplay on and the battle not interactive, a tap queues the card as the next
            // action instead of playing it; a card no longer in hand is ignored.
            if (!BattleController.Instance.PlayerBattler.CardList.HandCards.Contains(ThisCard))
            {
                return;
            }

            NextActionLabelManager.OpenLabel("Next Use: " + ThisCard.ThisMaster().DispName);
            // BattleController keeps this tile as the queued card.
            BattleController.Instance.PreparedCardTarget = this;
            return;
        }


        // Otherwise a hand card is played at once, before the Selectable and IsBlank checks.
        if (ThisType == CARD_TYPE.BATTLE_HAND && ThisCard != null)
        {
            AudioManager.PlaySE("card");
            BattleController.Instance.PlayCard(this);
            DescPanel.CloseDesc();
            return;
        }



        // 所持カードから選択しているカードを売る
        if (CardsParent != null)
        {
            // In mass-sell mode, tapping a card already marked (Selectable false) unmarks it; for
            // example, Sold true gives SetEnable(true) and then Sold becomes false.
            if (CardsParent.IsMassSellMode && !Selectable && ThisType == CARD_TYPE.POSS_CARD)
            {
                SetEnable(ThisCard.Sold);
                ThisCard.Sold = !ThisCard.Sold;
                AudioManager.PlaySE("card");
                return;
            }

            // Protect mode toggles protection through UserData, then rebuilds the text and the
            // icon; the icon must be assigned for this branch to run.
            if (CardsParent.IsProtectMode && IconProtected != null && ThisType == CARD_TYPE.POSS_CARD)
            {

                UserData.Instance.ProtectCard(ThisCard, !ThisCard.Protected);
                ThisCard.ResetFullText();
                IconProtected.SetActive(ThisCard.Protected);
                AudioManager.PlaySE("turnend");
                return;
            }
        }

        // 以下、カードが置いてある場合

        if (!Selectable)
        {
            // The actions below need a selectable tile that is not blank.
            return;
        }


        if (IsBlank)
        {
            return;
        }

        switch (ThisType)
        {

            case CARD_TYPE.BATTLE_HAND:

                AudioManager.PlaySE("card");
                BattleController.Instance.PlayCard(this);
                DescPanel.CloseDesc();
                break;

            case CARD_TYPE.DECK_CARD:

                AudioManager.PlaySE("card");
                DeckBuildManager.Instance.RemoveCardFromDeck(this);
                break;

            case CARD_TYPE.DECK_POOL:

                AudioManager.PlaySE("card");
                DeckBuildManager.Instance.AddCardToDeck(this);
                break;

            case CARD_TYPE.PICK_CARD:

                AudioManager.PlaySE("card");
                BattleController.Instance.SelectPickCard(this);
                break;


            case CARD_TYPE.POSS_CARD:

                if (ThisCard == null)
                {
                    return;
                }

                // Marking for sale is refused with a toast for a card in any deck, unless it is
                // already sold, and is silently skipped for protected cards. Marking sets
                // Selectable false and Sold true, so the next tap goes to the unmarking branch
                // above.
                if (CardsParent.IsMassSellMode)
                {
                    if (UserData.Instance.IsIncludedInAnyDeck(ThisCard) && !ThisCard.Sold)
                    {
                        DialogPanel.OpenToast(LangManager.GetString("TEXT_ERROR_IN_DECK"));
                        break;
                    }
                    if (ThisCard.Protected)
                    {
                        return;
                    }
                    SetEnable(ThisCard.Sold);
                    ThisCard.Sold = !ThisCard.Sold;

                }
                else
                {
                    AudioManager.PlaySE("card");
                    // Outside mass-sell mode, the tap hands the card to the list's
                    // OpenClosingCard.
                    CardsParent.OpenClosingCard(this);
                }

                break;


            case CARD_TYPE.REWARD:

                if (ThisCard == null)
                {
                    return;
                }

                // 直接売却を選んでいた場合
                if (RewardListManager.Instance != null && RewardListManager.Instance.DirectSellMode)
                {
                    if (ThisCard.Protected)
                    {
                        return;
                    }
                    UserData.Instance.GainGold(ThisCard.SellPrice());
                    // アロ石をもらう
                    if (ThisCard.Awaken)
                    {
                        UserData.Instance.GainArousalStone(ThisCard.ThisMaster().Rarity);
                    }

                    UserData.Instance.DeleteCard(ThisCard);
                    MainHeaderManager.ReloadData();
                    AudioManager.PlaySE("gold");
                    // Disabling the tile makes later taps stop at the Selectable check, so the
                    // deleted card cannot be sold twice.
                    SetEnable(false);

                }
                // カードを破棄かどうか選択する
                else
                {
                    AudioManager.PlaySE("card");
                    CardsParent.OpenClosingCard(this);
                }

                break;

            case CARD_TYPE.DICT:

                if (ThisCard == null)
                {
                    return;
                }

                AudioManager.PlaySE("card");
                CardsParent.OpenClosingCard(this);
                break;


            // クラフトしますか？出す
            case CARD_TYPE.CRAFT:

                AudioManager.PlaySE("card");
                double Price = ThisCard.CraftPrice();

                // The star check comes before the gold check, so when both fail only the star
                // toast is shown.
                if (UserData.Instance.EnoughCraftStar(ThisCard.ThisMaster().Rarity) == false)
                {
                    DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_CRAFT_STAR"));
                    break;
                }

                if (UserData.Instance.EnoughGold(Price) == false)
                {
                    DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_GOLD"));
                    break;
                }

                // The counts of owned plain and awakened copies of this card are put into the
                // confirm text.
                int CraftOwned = UserData.Instance.CardData.PossCards.Where(c => c.CardID == ThisCard.CardID && c.Awaken == false).Count();
                int CraftAwakened = UserData.Instance.CardData.PossCards.Where(c => c.CardID == ThisCard.CardID && c.Awaken == true).Count();

                // The craft price is set as a pending deduction; ApplyTempCurrency commits it only
                // on OK, and ResetTempCurrency clears it after either answer.
                UserData.Instance.SetTempCurrency(-ThisCard.CraftPrice());


                // The template gets the price with thousands separators, the owned count, the
                // awakened count and the rarity.
                DialogPanel.OpenConfirm(string.Format(LangManager.GetString("TEXT_CARDS_CRAFT_CONFIRM"), ThisCard.CraftPrice().ToString("N0")
                , CraftOwned.ToString(), CraftAwakened.ToString(), ThisCard.ThisMaster().Rarity.ToString()), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"),
                t =>
                {
                    if (t)
                    {
                        AudioManager.PlaySE("gold");

                        UserData.Instance.UseCraftStar(ThisCard.ThisMaster().Rarity);
                        // The star and the gold are spent before the new card is made.
                        UserData.Instance.ApplyTempCurrency();

                        MainHeaderManager.ReloadData();
                        TownCraftManager.Instance.SetLabelStars();

                        // A new card is made and marked new according to AddNewCard; its ID leaves
                        // CraftList, so the next Init does not list it again.
                        StoredCardData SCD = UserData.Instance.PublishGainedCard(ThisCard.CardID, false);
                        SCD.ThisIsNew = UserData.Instance.AddNewCard(SCD, true);
                        UserData.Instance.BasicData.CraftList.Remove(SCD.CardID);

                        ListCardData LCD = new ListCardData()
                        {
                            ThisCard = SCD,
                            ThisType = SelectionCard.CARD_TYPE.REWARD,
                        };

                        UserData.Instance.CheckQuestStates("Craft", "1");
                        // The data is saved right away, so the spend and the new card are stored
                        // together.
                        UserData.Instance.SaveTotalImmediately(); // すぐに保存

                        // The reward list shows the gained card; its closing callback does
                        // nothing.
                        RewardListManager.Instance.OpenRewards(new List<ListCardData>() { LCD }, b => { }); //カードもらうように演出

                        // ThisCard is still read here, before the tile destroys its own object.
                        ParseUserManager.SendAnalytics(UserData.ANALYTICS_CRAFT, new Dictionary<string, string> { { "CardID", ThisCard.CardID } });

                        // カードを消滅させる
                        Destroy(gameObject);
                    }
                    // Runs after both OK and cancel, so the pending deduction never stays behind.
                    UserData.Instance.ResetTempCurrency();
                }
                );
                break;

            // 名声デックを出す
            case CARD_TYPE.FAME_CRAFT:

                AudioManager.PlaySE("card");
                // The fame cost comes straight from the card's master.
                double Cost = ThisCard.ThisMaster().FameCost;

                if (UserData.Instance.EnoughFame(Cost) == false)
                {
                    DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_FAME"));
                    break;
                }

                int FameOwned = UserData.Instance.CardData.PossCards.Where(c => c.CardID == ThisCard.CardID && c.Awaken == false).Count();
                int FameAwakened = UserData.Instance.CardData.PossCards.Where(c => c.CardID == ThisCard.CardID && c.Awaken == true).Count();

                // The cost goes into the third pending-currency slot and uses the same
                // apply-or-reset flow as crafting.
                UserData.Instance.SetTempCurrency(0, 0, -Cost);


                DialogPanel.OpenConfirm(string.Format(LangManager.GetString("TEXT_CARDS_FAME_CRAFT_CONFIRM"), Cost.ToString("N0")
                , FameOwned.ToString(), FameAwakened.ToString()), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"),
                t =>
                {
                    if (t)
                    {
                        AudioManager.PlaySE("gold");

                        UserData.Instance.ApplyTempCurrency();

                        MainHeaderManager.ReloadData();

                        StoredCardData SCD = UserData.Instance.PublishGainedCard(ThisCard.CardID, false);
                        SCD.ThisIsNew = UserData.Instance.AddNewCard(SCD, true);
                        // Unlike CRAFT, this tile is not destroyed, and Init builds the fame list
                        // from masters, so the same card can be exchanged again.
                        UserData.Instance.BasicData.CraftList.Remove(SCD.CardID);

                        ListCardData LCD = new ListCardData()
                        {
                            ThisCard = SCD,
                            ThisType = SelectionCard.CARD_TYPE.REWARD,
                        };

                        UserData.Instance.SaveTotalImmediately(); // すぐに保存

                        RewardListManager.Instance.OpenRewards(new List<ListCardData>() { LCD }, b => { }); //カードもらうように演出

                        ParseUserManager.SendAnalytics(UserData.ANALYTICS_FAME_EXC, new Dictionary<string, string> { { "CardID", ThisCard.CardID } });
                    }
                    // Clears the pending fame after either answer.
                    UserData.Instance.ResetTempCurrency();
                }
                );
                break;


        }
    }

    public void OnMouseUp()
    {

    }

    public void OnLongClick()
    {

        // Only deck cards react to a long press, calling ReplaceCardInDeck with -1.
        if (ThisType == CARD_TYPE.DECK_CARD)
        {
            DeckBuildManager.Instance.ReplaceCardInDeck(this, -1);
        }
    }

    public void OnMouseOut()
    {
        // Leaving the card hides its frame and closes the description panel.
        SetSelectedFrame(false);
        DescPanel.CloseDesc();
    }

    public void SetSelectedFrame(bool val)
    {
        if (SelectedFrame != null)
        {
            SelectedFrame.SetActive(val);
        }
        // This needs a SelectionCardOperater on the same object and sets its IsClickedOnce flag to
        // match the frame.
        GetComponent<SelectionCardOperater>().IsClickedOnce = val;
    }

    public void SetEnable(bool val)
    {
        Selectable = val;
        // ReferenceEquals tests only for an unassigned C# reference and skips Unity's
        // destroyed-object check.
        if (!ReferenceEquals(Disabler, null))
        {
            Disabler.SetActive(!val);
        }
    }

    public bool CanUse(BattlerData user)
    {
        // This passes straight to the stored card, so ThisCard must be set.
        return ThisCard.Usable(user);
    }

    private void SetVisualData()
    {
        // With no card or no master, all card visuals are skipped and only the text switch below
        // runs.
        if (ThisCard != null && ThisCard.ThisMaster() != null)
        {
            IsBlank = false;

            if (CoverCardBase != null)
            {
                CoverCardBase.SetActive(false);
            }
            if (CardCover != null)
            {
                CardCover.SetActive(false);
            }

            // Tiles that are not portraits load their images with "s" added to the name; for
            // example, a BGImage named bg1 loads bg1s.
            string IconPath = ThisType == CARD_TYPE.PORTRAIT ? string.Empty : "s";

            // 属性によってBG色を変える
            if (!ReferenceEquals(RIBackground, null))
            {
                // These loads run on GameData.Instance, so they go on even if this tile is
                // inactive.
                GameData.Instance.StartCoroutine(TextureManager.SetImage(RIBackground, ThisCard.ThisMaster().BGImage + IconPath, Color.white));
            }
            if (!ReferenceEquals(RICharacter, null))
            {
                GameData.Instance.StartCoroutine(TextureManager.SetImage(RICharacter, ThisCard.ThisMaster().DispImage + IconPath, Color.white));
            }

            if ((!ReferenceEquals(LblRarity, null)))
            {
                LblRarity.text = ThisCard.ThisMaster().CardRarity;
            }
            if ((!ReferenceEquals(LblCost, null)))
            {
                // The cost of a OnceOnly card is drawn in red.
                LblCost.text = ThisCard.ThisMaster().OnceOnly ? ("<color=#F00>" + ThisCard.ThisMaster().PPCost.ToString() + "</color>") : ThisCard.ThisMaster().PPCost.ToString();
            }

            // IsBlank was just set false, so only the first branch can run here; hand cards start
            // at zero width and OpeningCard can tween them to 1.
            if (IsBlank == false && ThisType == CARD_TYPE.BATTLE_HAND)
            {
                ScaleX(0);
            }
            else if (IsBlank == true && ThisType == CARD_TYPE.BATTLE_HAND)
            {
                ScaleX(1);
            }

            // 覚醒スキルの情報を載せる
            if (!ReferenceEquals(AwakenIcon, null) && IsBlank == false && ThisCard.Awaken == true)
            {
                // The icon is given the awaken skill's key so it shows that skill.
                AwakenIcon.gameObject.SetActive(true);
                AwakenIcon.SetData(new AilmentRowData() { Ailment = new BattlerAilmentData() { Key = ThisCard.ThisAwaken().KeyString } });
            }
            else if (!ReferenceEquals(AwakenIcon, null) && ThisCard.Awaken == false)
            {
                AwakenIcon.gameObject.SetActive(false);
            }

            // デッキに対する、作りかかっているデッキ表なのでカードをSetEnableでグレーアウトさせる処理
            if (ThisType == CARD_TYPE.DECK_POOL)
            {
                // The tile is enabled first and then greyed out if the deck being built already
                // holds a card with this OpenKey, so a pool card cannot be added twice.
                SetEnable(true);
                foreach (StoredCardData SCD in DeckBuildManager.Instance.ThisDeck.Cards)
                {
                    if (SCD.OpenKey == ThisCard.OpenKey)
                    {
                        SetEnable(false);
                        break;
                    }
                }
            }


            // 拘束アイコンの表示、非表示
            ThisCard.ResetFullText();
            // The protect icon is hidden first and shown again only for DECK_POOL, POSS_CARD and
            // REWARD cards that are protected, so a reused tile does not keep an old icon.
            if (IconProtected != null)
            {
                IconProtected.SetActive(false);
            }
            // NEWアイコンの表示、非表示
            if (IconNew != null)
            {
                IconNew.SetActive(ThisCard.ThisIsNew);
            }

            if (ThisType == CARD_TYPE.DECK_POOL || ThisType == CARD_TYPE.POSS_CARD || ThisType == CARD_TYPE.REWARD)
            {
                if (ThisCard != null && ThisCard.Protected)
                {
                    if (IconProtected != null)
                    {
                        IconProtected.SetActive(true);
                    }
                }
            }

            // 売却予定かどうか。売却表示
            if (ThisType == CARD_TYPE.POSS_CARD || ThisType == CARD_TYPE.DRAFT)
            {
                // For POSS_CARD and DRAFT, Sold sets the enabled state, so a card marked for sale
                // is drawn greyed out.
                if (ThisCard.Sold)
                {
                    SetEnable(false);
                }
                else
                {
                    SetEnable(true);
                }
            }
        }


        // 報酬の場合は割とこきたないが報酬の内容に合わせたラベルに張り替える処理。(ここで新たにラベルが必要になるかも)

        if (!ReferenceEquals(LblCardText, null))
        {
            // This also runs for blank tiles; a CARD reward with no card clears the text.
            switch (ThisReward)
            {
                case REWARD_TYPE.CARD:
                    LblCardText.text = (ThisCard != null && ThisCard.ThisMaster() != null) ? ThisCard.ThisMaster().CardText : string.Empty;
                    break;
                case REWARD_TYPE.GOLD:
                    // The double uses its default formatting; for example, 1500 shows "1500 Gold".
                    LblCardText.text = RewardValue + " Gold";
                    break;
                case REWARD_TYPE.GEM:
                    LblCardText.text = RewardValue + " Gem";
                    break;
                case REWARD_TYPE.FAME:
                    LblCardText.text = RewardValue + " Fame";
                    break;
                case REWARD_TYPE.SOUL:
                    LblCardText.text = RewardValue + " Soul";
                    break;
            }
        }
    }

    public void ClosingCard(float time = 0)
    {
        // Low quality uses linear easing; the x scale goes from its current value to 0, with
        // ScaleX called on each update.
        iTween.EaseType ET = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeInQuart;
        iTween.ValueTo(gameObject, iTween.Hash("from", rt.localScale.x, "to", 0, "time", time, "easetype", ET, "onupdate", "ScaleX"));
    }

    public void OpeningCard(float time = 0)
    {
        iTween.EaseType ET = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
        // This mirrors ClosingCard, tweening the x scale back to 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", rt.localScale.x, "to", 1, "time", time, "easetype", ET, "onupdate", "ScaleX"));
    }

    public void ScaleX(float x)
    {
        // Only x changes; y and z are kept.
        rt.localScale = new Vector3(x, rt.localScale.y, rt.localScale.z);
    }

    // Blankにしてエフェクトさせる
    // 外す
    public void FadingOutCardScale()
    {
        // Tweens already running on this object are stopped so they don't fight the fade.
        iTween.Stop(gameObject);

        if (LblCardText != null)
        {
            LblCardText.text = string.Empty;
        }

        if (LblCost != null)
        {
            LblCost.text = string.Empty;
        }

        if (LblRarity != null)
        {
            LblRarity.text = string.Empty;
        }

        // This clears the selected frame and closes the description panel.
        OnMouseOut();
        // The frame and background fade over 0.15 s, the filled area rises to y 60 over 0.3 s, and
        // the character fades from 0.1 s to 0.3 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.15f, "delay", 0, "easetype", iTween.EaseType.linear, "onupdate", "AlphaFrame"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.15f, "delay", 0, "easetype", iTween.EaseType.linear, "onupdate", "AlphaBGImage"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 60, "time", 0.3f, "delay", 0, "easetype", iTween.EaseType.easeOutQuart, "onupdate", "MoveFilledY"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.2f, "delay", 0.1f, "easetype", iTween.EaseType.linear, "onupdate", "AlphaBGChara"));

        // At 0.31 s, just after the longest tween, the object is hidden and its scale reset to x
        // 0, y 1; the alphas are not restored here.
        AsyncManager.AddDelayedAction(0.31f, () =>
        {
            gameObject.SetActive(false);
            ScaleX(0);
            ScaleY(1);
        });
    }

    public void ScaleY(float y)
    {
        if (rt != null)
        {
            rt.localScale = new Vector3(rt.localScale.x, y, rt.localScale.z);
        }
    }

    private void AlphaFrame(float a)
    {
        if (CardFrame != null)
        {
            // Each alpha callback sets the colour to white with the tweened alpha.
            CardFrame.color = new Color(1, 1, 1, a);
        }
    }

    private void AlphaBGImage(float a)
    {
        if (RIBackground != null)
        {
            RIBackground.color = new Color(1, 1, 1, a);
        }
    }

    private void AlphaBGChara(float a)
    {
        if (RICharacter != null)
        {
            RICharacter.color = new Color(1, 1, 1, a);
        }
    }

    private void MoveFilledY(float y)
    {

        if (RTFilled != null)
        {
            // Only y moves; the anchored x stays the same.
            RTFilled.anchoredPosition = new Vector2(RTFilled.anchoredPosition.x, y);
        }
    }
}
