/*
 * Builds a queue of BattleActionEffect entries for one battler and plays them back one at a time.
 * The entries come from card data and ailment stacks. There are three entry points: OnAction for a
 * card play, OnTurnEndAct for turn end and OnFinishBattleAct for battle end. Each one stores the
 * completion callback, fills ActEffects, points every queued effect's Parent at this instance,
 * then calls RunActEffect. RunActEffect hands one effect to RunEffect and continues only from that
 * effect's callback, so effects play strictly in queue order. When the queue is empty it shows hit
 * totals, resolves Revival on both sides and reports completion with true through AsyncManager.
 */
using System.Linq;

public class BattleAction {
    
    
    /// <summary>
    /// Card instance being played; null for the turn-end and battle-end uses, which read only
    /// ailments and card lists.
    /// </summary>
    public StoredCardData UsingCard;
    
    /// <summary>
    /// Master data for UsingCard, read by OnAction for every damage, heal, guard and ActionList
    /// value. It stays null when the constructor gets no card.
    /// </summary>
    public CardMaster CardData;
    
    /// <summary>
    /// Pending effects in play order. RunActEffect consumes it from the front, replacing the list
    /// with a shorter copy on each step.
    /// </summary>
    public System.Collections.Generic.List<BattleActionEffect> ActEffects;
    
    /// <summary>
    /// Compared against 1 when the queue empties: a "Total" popup on the opponent appears only for
    /// two or more counted hits. This class only zeroes it.
    /// </summary>
    public int DamageCount;
    
    /// <summary>
    /// Same rule as DamageCount, but the total popup is shown on ActUser itself, using DamagedSum.
    /// </summary>
    public int DamagedCount;
    
    public System.Double DamageSum;
    
    public System.Double DamagedSum;
    
    /// <summary>
    /// Set by whichever entry point starts the sequence and invoked once, with true, after the last
    /// queued effect finishes.
    /// </summary>
    private UnityEngine.Events.UnityAction<System.Boolean> OnEndAction;
    
    public BattlerData ActUser;
    
    /// <summary>
    /// Resolves CardData from the card only when one is given, so a card-less instance can still
    /// run the turn-end and battle-end sequences.
    /// </summary>
    public BattleAction(BattlerData user, StoredCardData card)
    {
        this.ActUser = user;
        this.UsingCard = card;
        if ((this.UsingCard != null))
        {
            this.CardData = this.UsingCard.ThisMaster();
        }
        this.ActEffects = new System.Collections.Generic.List<BattleActionEffect>();
        this.DamageCount = 0;
        this.DamagedCount = 0;
    }
    
    /// <summary>
    /// Returns true unconditionally; no card or battler state is checked here.
    /// </summary>
    public System.Boolean CardCanUse()
    {
        return true;
    }
    
    /// <summary>
    /// Expands the card into queued effects, then lets ActUser react through AfterPlayOneCard
    /// before anything runs. The whole card block repeats actTimes times. Inside each pass, the
    /// basic stats repeat BasicRepeat times, while the Chasing/Bullet extras and the ActionList run
    /// once per pass.
    /// </summary>
    public void OnAction(UnityEngine.Events.UnityAction<System.Boolean> OnEnd)
    {
        this.OnEndAction = OnEnd;
        // Scratch values shared by the Convert, Transfer and Deck cases below; each case
        // overwrites what it reads before use.
        System.Double convertedValue = 0;
        System.Double times = 0;
        System.Double turnCount = 0;
        System.String fromAilment = "";
        System.String toAilment = "";
        System.Int32 actTimes = 1;
        // Repeat doubles the whole card, e.g. BasicRepeat 3 gives 2 × 3 = 6 passes over the basic
        // stats.
        if (this.ActUser.AilmentList.Is("Repeat"))
        {
            actTimes = 2;
        }
        // Checked after Repeat so it wins: the card body is skipped entirely even under Repeat,
        // though Exchange and Reduction below still apply.
        if (this.ActUser.CantAffectUsingCard())
        {
            actTimes = 0;
        }
        System.Double effectValue = 0;
        if ((actTimes > 0))
        {
            for (System.Int32 i = 0
            ; (i < actTimes); 
            i = (i + 1))
            {
                for (System.Int32 j = 0
                ; (j < this.CardData.BasicRepeat); 
                j = (j + 1))
                {
                    // Scaling applies only to enemies whose DamageRate differs from 1, rounded
                    // with Mathf.Round, e.g. NDamage 7 at rate 1.2 gives 8.4, queued as 8.
                    effectValue = this.CardData.NDamage;
                    if ((this.ActUser.IsEnemy && (this.ActUser.DamageRate != 1)))
                    {
                        effectValue = UnityEngine.Mathf.Round(((System.Single)effectValue * (System.Single)this.ActUser.DamageRate));
                    }
                    // The test uses the unscaled card value, so a positive base that scales down
                    // to 0 is still queued.
                    if ((this.CardData.NDamage > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "NDamage", value = effectValue});
                    }
                    effectValue = this.CardData.FDamage;
                    if ((this.ActUser.IsEnemy && (this.ActUser.DamageRate != 1)))
                    {
                        effectValue = UnityEngine.Mathf.Round(((System.Single)effectValue * (System.Single)this.ActUser.DamageRate));
                    }
                    if ((this.CardData.FDamage > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = effectValue});
                    }
                    effectValue = this.CardData.Heal;
                    if ((this.ActUser.IsEnemy && (this.ActUser.DamageRate != 1)))
                    {
                        effectValue = UnityEngine.Mathf.Round(((System.Single)effectValue * (System.Single)this.ActUser.DamageRate));
                    }
                    if ((this.CardData.Heal > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "Heal", value = effectValue});
                    }
                    // Guard, Shield and DrawCard take the card values directly, without
                    // DamageRate. Guard and Shield last BasicTurn turns.
                    if ((this.CardData.Guard > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "Guard", ailment = "Guard", value = this.CardData.Guard, turn = this.CardData.BasicTurn});
                    }
                    if ((this.CardData.Shield > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "Shield", ailment = "Shield", value = this.CardData.Shield, turn = this.CardData.BasicTurn});
                    }
                    if ((this.CardData.DrawCard > 0))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "DrawCard", value = this.CardData.DrawCard});
                    }
                }
                // Chasing adds one extra NDamage hit per point of its stack, once per pass rather
                // than once per BasicRepeat. For example, Chasing 2 with BasicRepeat 3 gives 3 + 2
                // = 5 NDamage hits per pass.
                if ((this.ActUser.AilmentList.Is("Chasing") && (this.CardData.NDamage > 0)))
                {
                    effectValue = this.CardData.NDamage;
                    if ((this.ActUser.IsEnemy && (this.ActUser.DamageRate != 1)))
                    {
                        effectValue = UnityEngine.Mathf.Round(((System.Single)effectValue * (System.Single)this.ActUser.DamageRate));
                    }
                    for (System.Int32 m = 0
                    ; (m < this.ActUser.AilmentList.Has("Chasing")); 
                    m = (m + 1))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "NDamage", value = effectValue});
                    }
                }
                // Bullet mirrors Chasing for FDamage: extra hits equal to its stack, only when the
                // card has FDamage.
                if ((this.ActUser.AilmentList.Is("Bullet") && (this.CardData.FDamage > 0)))
                {
                    effectValue = this.CardData.FDamage;
                    if ((this.ActUser.IsEnemy && (this.ActUser.DamageRate != 1)))
                    {
                        effectValue = UnityEngine.Mathf.Round(((System.Single)effectValue * (System.Single)this.ActUser.DamageRate));
                    }
                    for (System.Int32 m = 0
                    ; (m < this.ActUser.AilmentList.Has("Bullet")); 
                    m = (m + 1))
                    {
                        this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = effectValue});
                    }
                }
                // Each ActionList entry is a string list whose first element picks the case.
                // Numeric parameters follow in fixed positions and are parsed with the invariant
                // culture. Names that match no case queue nothing.
                foreach (System.Collections.Generic.List<System.String> item in this.CardData.ActionList)
                {
                    switch (item.First())
                    {
                        // Value per hit is the first parameter times the number of cards in
                        // TotalCards(). The hit count is the second parameter plus the Chasing
                        // stack. Example: "2", "1" with 15 cards and Chasing 1 gives two hits of
                        // 30.
                        case "NDmgDeck":
                            effectValue = (System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture) * this.ActUser.CardList.TotalCards().Count);
                            times = (System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture) + this.ActUser.AilmentList.Has("Chasing"));
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "NDamage", value = effectValue});
                                }
                            }
                            break;
                        // Same as NDmgDeck but for FDamage, with Bullet supplying the extra hits.
                        case "FDmgDeck":
                            effectValue = (System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture) * this.ActUser.CardList.TotalCards().Count);
                            times = (System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture) + this.ActUser.AilmentList.Has("Bullet"));
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = effectValue});
                                }
                            }
                            break;
                        // Deck-scaled heal; no ailment adds hits here.
                        case "HealDeck":
                            effectValue = (System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture) * this.ActUser.CardList.TotalCards().Count);
                            times = System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture);
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "Heal", value = effectValue});
                                }
                            }
                            break;
                        // Deck-scaled Guard with a third parameter giving its duration in turns.
                        // That turn value is also left in turnCount for later cases, which
                        // overwrite it before reading it.
                        case "GuardDeck":
                            effectValue = (System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture) * this.ActUser.CardList.TotalCards().Count);
                            times = System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture);
                            turnCount = System.Double.Parse(item.Skip(3).First(), System.Globalization.CultureInfo.InvariantCulture);
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "Guard", ailment = "Guard", value = effectValue, turn = turnCount});
                                }
                            }
                            break;
                        case "ShieldDeck":
                            effectValue = (System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture) * this.ActUser.CardList.TotalCards().Count);
                            times = System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture);
                            turnCount = System.Double.Parse(item.Skip(3).First(), System.Globalization.CultureInfo.InvariantCulture);
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "Shield", ailment = "Shield", value = effectValue, turn = turnCount});
                                }
                            }
                            break;
                        // Queued under the key FDamaged with a flat value, not deck-scaled,
                        // repeated by the second parameter.
                        case "SelfDmg":
                            effectValue = System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture);
                            times = System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture);
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "FDamaged", value = effectValue});
                                }
                            }
                            break;
                        // Flat value queued under the key Healed, repeated by the second
                        // parameter.
                        case "OppoHeal":
                            effectValue = System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture);
                            times = System.Double.Parse(item.Skip(2).First(), System.Globalization.CultureInfo.InvariantCulture);
                            if ((effectValue > 0))
                            {
                                for (System.Int32 n = 0
                                ; (n < times); 
                                n = (n + 1))
                                {
                                    this.ActEffects.Add(new BattleActionEffect {key = "Healed", value = effectValue});
                                }
                            }
                            break;
                        // The second element chooses the side: "self" queues GainAilment, "oppo"
                        // queues AddAilment, each with name, value and turns from the following
                        // elements. Any other side queues nothing.
                        case "ailment":
                            switch (item.Skip(1).First())
                            {
                                case "self":
                                    this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = item.Skip(2).First(), value = System.Double.Parse(item.Skip(3).First(), System.Globalization.CultureInfo.InvariantCulture), turn = System.Double.Parse(item.Skip(4).First(), System.Globalization.CultureInfo.InvariantCulture)});
                                    break;
                                case "oppo":
                                    this.ActEffects.Add(new BattleActionEffect {key = "AddAilment", ailment = item.Skip(2).First(), value = System.Double.Parse(item.Skip(3).First(), System.Globalization.CultureInfo.InvariantCulture), turn = System.Double.Parse(item.Skip(4).First(), System.Globalization.CultureInfo.InvariantCulture)});
                                    break;
                            }
                            break;
                        // Parameters: side, source ailment, target ailment, multiplier, turns. The
                        // amount is the source stack on the chosen side times the multiplier, e.g.
                        // Poison 3 with multiplier 2 gives 6.
                        case "Convert":
                            convertedValue = 0;
                            fromAilment = item.Skip(2).First();
                            toAilment = item.Skip(3).First();
                            times = System.Double.Parse(item.Skip(4).First(), System.Globalization.CultureInfo.InvariantCulture);
                            turnCount = System.Double.Parse(item.Skip(5).First(), System.Globalization.CultureInfo.InvariantCulture);
                            switch (item.Skip(1).First())
                            {
                                // Reads the user's own stack and grants the result to the user.
                                // Guard and Shield get their dedicated keys; any other ailment
                                // goes through GainAilment.
                                case "self":
                                    convertedValue = (this.ActUser.AilmentList.Has(fromAilment) * times);
                                    if ((convertedValue > 0))
                                    {
                                        switch (toAilment)
                                        {
                                            case "Guard":
                                                this.ActEffects.Add(new BattleActionEffect {key = "Guard", ailment = "Guard", value = convertedValue, turn = turnCount});
                                                break;
                                            case "Shield":
                                                this.ActEffects.Add(new BattleActionEffect {key = "Shield", ailment = "Shield", value = convertedValue, turn = turnCount});
                                                break;
                                            default:
                                                this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = toAilment, value = convertedValue, turn = turnCount});
                                                break;
                                        }
                                    }
                                    break;
                                // Reads the opponent's stack and adds the result back to the
                                // opponent as AddAilment.
                                case "oppo":
                                    convertedValue = (this.ActUser.Opponent.AilmentList.Has(fromAilment) * times);
                                    if ((convertedValue > 0))
                                    {
                                        this.ActEffects.Add(new BattleActionEffect {key = "AddAilment", ailment = toAilment, value = convertedValue, turn = turnCount});
                                    }
                                    break;
                            }
                            break;
                        // Crosses sides, unlike Convert: "oppo" reads the opponent's stack and
                        // grants the result to the user, while "self" reads the user's stack and
                        // applies it through AddAilment.
                        case "Transfer":
                            convertedValue = 0;
                            fromAilment = item.Skip(2).First();
                            toAilment = item.Skip(3).First();
                            times = System.Double.Parse(item.Skip(4).First(), System.Globalization.CultureInfo.InvariantCulture);
                            turnCount = System.Double.Parse(item.Skip(5).First(), System.Globalization.CultureInfo.InvariantCulture);
                            switch (item.Skip(1).First())
                            {
                                case "oppo":
                                    convertedValue = (this.ActUser.Opponent.AilmentList.Has(fromAilment) * times);
                                    if ((convertedValue > 0))
                                    {
                                        switch (toAilment)
                                        {
                                            case "Guard":
                                                this.ActEffects.Add(new BattleActionEffect {key = "Guard", ailment = "Guard", value = convertedValue, turn = turnCount});
                                                break;
                                            case "Shield":
                                                this.ActEffects.Add(new BattleActionEffect {key = "Shield", ailment = "Shield", value = convertedValue, turn = turnCount});
                                                break;
                                            default:
                                                this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = toAilment, value = convertedValue, turn = turnCount});
                                                break;
                                        }
                                    }
                                    break;
                                case "self":
                                    convertedValue = (this.ActUser.AilmentList.Has(fromAilment) * times);
                                    if ((convertedValue > 0))
                                    {
                                        this.ActEffects.Add(new BattleActionEffect {key = "AddAilment", ailment = toAilment, value = convertedValue, turn = turnCount});
                                    }
                                    break;
                            }
                            break;
                        // Only one numeric parameter, queued as the value under the same key.
                        case "ReturnPile":
                            times = System.Double.Parse(item.Skip(1).First(), System.Globalization.CultureInfo.InvariantCulture);
                            this.ActEffects.Add(new BattleActionEffect {key = item.First(), value = times});
                            break;
                        // Both keys carry an integer amount and keep their own name as the effect
                        // key.
                        case "ReducePP":
                        case "ReducedPP":
                            this.ActEffects.Add(new BattleActionEffect {key = item.First(), value = System.Int32.Parse(item.Skip(1).First())});
                            break;
                        // These actions take no parameters; only the key is queued.
                        case "DiscardAll":
                        case "TrashAll":
                        case "CureState":
                        case "CureStateAll":
                        case "Dispell":
                        case "DispellAll":
                        case "Refresh":
                        case "OppoRefresh":
                        case "Shuffle":
                        case "OppoTrash":
                        case "Falling":
                            this.ActEffects.Add(new BattleActionEffect {key = item.First()});
                            break;
                    }
                }
            }
        }
        // Both checks sit outside the actTimes block, so they apply once per play, even when the
        // card body was skipped or doubled.
        if (this.ActUser.AilmentList.Is("Exchange"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "DrawCard", value = 1});
        }
        if (this.ActUser.AilmentList.Is("Reduction"))
        {
            // Reduction queues PP equal to the card's PPCost.
            this.ActEffects.Add(new BattleActionEffect {key = "HealPP", value = this.CardData.PPCost});
        }
        // Called with the queue fully built but nothing run yet, so ActUser sees every pending
        // effect of this play.
        this.ActUser.AfterPlayOneCard(this);
        // Every effect needs Parent set before RunActEffect starts consuming the queue.
        foreach (BattleActionEffect item2 in this.ActEffects)
        {
            item2.Parent = this;
        }
        this.RunActEffect();
    }
    
    /// <summary>
    /// Queues end-of-turn effects in a fixed order: PP regeneration, Deathcurse, self-sustain
    /// ailments, effects from the opponent's Sick, Burned and Poison stacks, pile-scaled ailments,
    /// timed ailment grants, then the hand refill.
    /// </summary>
    public void OnTurnEndAct(UnityEngine.Events.UnityAction<System.Boolean> OnEnd)
    {
        UnityEngine.Debug.Log("OnTurnEndAct()");
        this.OnEndAction = OnEnd;
        // Only non-enemy battlers below MaxPP regenerate. The amount comes from GetTurnHealPP,
        // tagged with target "turn".
        if ((!this.ActUser.IsEnemy && (this.ActUser.PP < this.ActUser.MaxPP)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "HealPP", value = this.ActUser.GetTurnHealPP(), target = "turn", turn = 1});
        }
        // DirectDeath is queued only when LastTurn reports 1 for Deathcurse.
        if ((this.ActUser.AilmentList.Is("Deathcurse") && (this.ActUser.AilmentList.LastTurn("Deathcurse") == 1)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "DirectDeath"});
        }
        if (this.ActUser.AilmentList.Is("Rest"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "HealPP", value = this.ActUser.AilmentList.Has("Rest")});
        }
        if (this.ActUser.AilmentList.Is("Recovery"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "Heal", value = this.ActUser.AilmentList.Has("Recovery")});
        }
        // Sick, Burned and Poison are read from the opponent's list, but the resulting effects go
        // into this battler's queue, valued by the opponent's stack.
        if (this.ActUser.Opponent.AilmentList.Is("Sick"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "ReducePP", value = this.ActUser.Opponent.AilmentList.Has("Sick")});
        }
        if (this.ActUser.Opponent.AilmentList.Is("Burned"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = this.ActUser.Opponent.AilmentList.Has("Burned")});
        }
        if (this.ActUser.Opponent.AilmentList.Is("Poison"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = this.ActUser.Opponent.AilmentList.Has("Poison")});
        }
        // Gunfire, Emergency and Supply each scale with the draw pile, e.g. Gunfire 2 with 5 pile
        // cards gives FDamage 10. An empty pile skips them.
        if ((this.ActUser.AilmentList.Is("Gunfire") && (this.ActUser.CardList.PileCards.Count > 0)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "FDamage", value = (this.ActUser.AilmentList.Has("Gunfire") * this.ActUser.CardList.PileCards.Count)});
        }
        if ((this.ActUser.AilmentList.Is("Emergency") && (this.ActUser.CardList.PileCards.Count > 0)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "Heal", value = (this.ActUser.AilmentList.Has("Emergency") * this.ActUser.CardList.PileCards.Count)});
        }
        if ((this.ActUser.AilmentList.Is("Supply") && (this.ActUser.CardList.PileCards.Count > 0)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "HealPP", value = (this.ActUser.AilmentList.Has("Supply") * this.ActUser.CardList.PileCards.Count)});
        }
        if (this.ActUser.AilmentList.Is("Curse"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainCurse", value = this.ActUser.AilmentList.Has("Curse")});
        }
        // Indolence, Activity and Vagrancy each grant another ailment for 2 turns, valued at the
        // source stack.
        if (this.ActUser.AilmentList.Is("Indolence"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = "Slow", turn = 2, value = this.ActUser.AilmentList.Has("Indolence")});
        }
        if (this.ActUser.AilmentList.Is("Activity"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = "Sprint", turn = 2, value = this.ActUser.AilmentList.Has("Activity")});
        }
        if (this.ActUser.AilmentList.Is("Vagrancy"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", ailment = "Exchange", turn = 2, value = this.ActUser.AilmentList.Has("Vagrancy")});
        }
        // Queued after the pile-scaled effects and before the draw, so for non-enemies the refill
        // happens ahead of drawing.
        if ((!this.ActUser.IsEnemy && (this.ActUser.CardList.PileCards.Count <= 0)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "Shuffle"});
        }
        // Draws up to HandMax. A hand exactly at HandMax still queues DrawCard with value 0.
        if ((!this.ActUser.IsEnemy && (this.ActUser.CardList.HandCards.Count <= this.ActUser.HandMax)))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "DrawCard", value = (this.ActUser.HandMax - this.ActUser.CardList.HandCards.Count), target = "turn"});
        }
        foreach (BattleActionEffect item in this.ActEffects)
        {
            item.Parent = this;
        }
        this.RunActEffect();
    }
    
    /// <summary>
    /// Queues end-of-battle effects from ailments, and rolls for a treasure drop. The drop is
    /// recorded immediately rather than through the queue.
    /// </summary>
    public void OnFinishBattleAct(UnityEngine.Events.UnityAction<System.Boolean> OnEnd)
    {
        UnityEngine.Debug.Log("OnFinishBattleAct()");
        this.OnEndAction = OnEnd;
        if (this.ActUser.AilmentList.Is("Endurance"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "Heal", value = this.ActUser.AilmentList.Has("Endurance")});
        }
        if (this.ActUser.AilmentList.Is("Devotion"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "HealPP", value = this.ActUser.AilmentList.Has("Devotion")});
        }
        if (this.ActUser.AilmentList.Is("Invasion"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "DrawCard", value = this.ActUser.AilmentList.Has("Invasion")});
        }
        if (this.ActUser.AilmentList.Is("Dugout"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "Shield", value = this.ActUser.AilmentList.Has("Dugout"), turn = 5, ailment = "Shield"});
        }
        UnityEngine.Debug.Log(("怨恨　" + this.ActUser.Opponent.AilmentList.Is("Grudge") + " " + this.ActUser.Opponent.AilmentList.Has("Grudge")));
        // Grudge on the opponent grants Contrition to this battler for 5 turns. The Contrition
        // check below reads the list before that effect runs, so a newly granted Contrition does
        // not add GainCurse in this same call.
        if (this.ActUser.Opponent.AilmentList.Is("Grudge"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainAilment", value = this.ActUser.Opponent.AilmentList.Has("Grudge"), turn = 5, ailment = "Contrition"});
        }
        if (this.ActUser.AilmentList.Is("Contrition"))
        {
            this.ActEffects.Add(new BattleActionEffect {key = "GainCurse", value = this.ActUser.AilmentList.Has("Contrition")});
        }
        // Random.Range(0, 100) returns an integer from 0 to 99, so a rate of 30 gives a 30%
        // chance. Without Capture the roll is skipped and dropTreasure starts false.
        System.Boolean dropTreasure = (this.ActUser.Opponent.AilmentList.Is("Capture") && (UnityEngine.Random.Range(0, 100) < BattleController.CAPTURE_TREASURE_RATE));
        if (!dropTreasure)
        {
            // Elite or boss opponents get a second roll against NO_CAPTURE_TREASURE_RATE whenever
            // the first roll did not drop.
            if ((this.ActUser.Opponent.IsElite || this.ActUser.Opponent.ThisEnemy.IsBoss))
            {
                if ((UnityEngine.Random.Range(0, 100) < BattleController.NO_CAPTURE_TREASURE_RATE))
                {
                    dropTreasure = true;
                }
            }
        }
        if (dropTreasure)
        {
            // The drop list is created here on first use; each successful roll then appends the
            // opponent's DropCard.
            if ((BattleController.Instance.BasicData.UniqueDropCards == null))
            {
                BattleController.Instance.BasicData.UniqueDropCards = new System.Collections.Generic.List<System.String>();
            }
            BattleController.Instance.BasicData.UniqueDropCards.Add(this.ActUser.Opponent.ThisEnemy.DropCard);
        }
        foreach (BattleActionEffect item in this.ActEffects)
        {
            item.Parent = this;
        }
        this.RunActEffect();
    }
    
    /// <summary>
    /// Takes the head effect, stores the rest as a new list, and runs the head effect. The next
    /// step starts only from that effect's completion callback, so each effect finishes before the
    /// next begins. The else branch runs once the queue is empty, including when it was empty from
    /// the start.
    /// </summary>
    private void RunActEffect()
    {
        if ((this.ActEffects.Count > 0))
        {
            BattleActionEffect effect = this.ActEffects.FirstOrDefault();
            this.ActEffects = this.ActEffects.Skip(1).ToList();
            effect.RunEffect(this.ActUser, () => {
                effect = null;
                this.RunActEffect();
            });
        }
        else
        {
            // Totals appear only for two or more counted hits; a single hit shows no summary.
            if ((this.DamageCount > 1))
            {
                this.ActUser.Opponent.ThisEffectTarget.DoText(("<color=#F00>Total -" + this.DamageSum) + "</color>");
            }
            if ((this.DamagedCount > 1))
            {
                this.ActUser.ThisEffectTarget.DoText(("<color=#F00>Total -" + this.DamagedSum) + "</color>");
            }
            // Revival on a battler at or below 0 HP restores full HP, consumes one Revival and
            // clears bad states. It is checked for the user first, then the opponent, and only
            // after every effect has run.
            if ((this.ActUser.AilmentList.Is("Revival") && (this.ActUser.HP <= 0)))
            {
                StatementMaster master = StatementMaster.GetByKey("Revival");
                this.ActUser.AddLog(("<color=#0F0>" + master.DispName) + "</color>");
                this.ActUser.ThisEffectTarget.DoText(("<color=#0F0>" + master.DispName) + "</color>");
                this.ActUser.HP = this.ActUser.MaxHP;
                this.ActUser.AilmentList.ReduceTempValue("Revival", 1);
                this.ActUser.AilmentList.ClearBadState();
            }
            if ((this.ActUser.Opponent.AilmentList.Is("Revival") && (this.ActUser.Opponent.HP <= 0)))
            {
                StatementMaster master = StatementMaster.GetByKey("Revival");
                this.ActUser.Opponent.AddLog(("<color=#0F0>" + master.DispName) + "</color>");
                this.ActUser.Opponent.ThisEffectTarget.DoText(("<color=#0F0>" + master.DispName) + "</color>");
                this.ActUser.Opponent.HP = this.ActUser.Opponent.MaxHP;
                this.ActUser.Opponent.AilmentList.ReduceTempValue("Revival", 1);
                this.ActUser.Opponent.AilmentList.ClearBadState();
            }
            // Completion is reported with true on every path that reaches the end of the queue.
            AsyncManager.RunBoolReturn(this.OnEndAction, true);
        }
    }
}
