/*
 * Models one combatant in a card battle: HP and PP held in a BattlerStoredData, cards in a
 * BattlerCardList, statuses in a BattlerAilmentList, and a reference to the opposing battler.
 * InitCommon resets the stored data, InitForPlayer or InitForEnemy then builds the deck and
 * passives, and InitForDungeon followed by SetDungeonState adds the current dungeon's modifiers.
 * GetNDamage and GetFDamage turn a raw amount into the amount to deal, using the ailments on both
 * sides. DealtDamage, ReduceHP, HealedHP, HealedPP and ReducePP change the stored values, log the
 * change and play feedback. The After* hooks react to finished effects by appending new
 * BattleActionEffect entries to the parent action's ActEffects, and much of the class reads and
 * writes the BattleController.Instance and UserData.Instance singletons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Opponent, CardList, AilmentList, ThisEffectTarget and ThisParamCon are public fields that this
/// class never assigns; only BasicData is replaced, and only by InitCommon.
/// </summary>
public class BattlerData : MonoBehaviour
{
	/// <summary>
	/// Base hand size before HandMax applies Seal.
	/// </summary>
	public const int POSS_HAND_MAX = 5;
	/// <summary>
	/// Upper limit of PP restored per turn by GetTurnHealPP.
	/// </summary>
	public const int TURN_HEALED_PP = 10;

	/// <summary>
	/// The other battler. The damage formulas read its ailments, and several hooks compare
	/// effect.Parent.ActUser against it, so it must be set before any of them run.
	/// </summary>
	public BattlerData Opponent;
	public BattlerStoredData BasicData;
	public BattlerCardList CardList;
	public BattlerAilmentList AilmentList;
	public BattleEffectTarget ThisEffectTarget;
	public BattleParamController ThisParamCon;

	/// <summary>
	/// Looked up by BasicData.EnemyID on every access, so it only means something after
	/// InitForEnemy has stored an ID; DispName relies on it for enemies.
	/// </summary>
	public EnemyMaster ThisEnemy { get { return EnemyMaster.GetByID(BasicData.EnemyID); } }
	public bool IsEnemy;
	public bool IsElite { get { return BasicData.IsElite; } }
	/// <summary>
	/// Set from difficulty in InitForEnemy. It scales enemy passives, dungeon passives aimed at the
	/// enemy, and ailment values in AddNewAilment.
	/// </summary>
	public double DamageRate { get { return BasicData.DamageRate; } set { BasicData.DamageRate = value; } }

	public double HP {
		get { return BasicData.HP; }
		set { BasicData.HP = value; }
	}
	public double PP {
		get { return BasicData.PP; }
		set { BasicData.PP = value; }
	}
	/// <summary>
	/// Stored maximum plus the Giant amount minus the Pygmy amount, floored at 1; for example 20 +
	/// 3 − 25 gives 1.
	/// </summary>
	public double MaxHP {
		get {
            var maxHP = BasicData.MaxHP + AilmentList.Has("Giant") - AilmentList.Has("Pygmy");
            if(maxHP < 1)
            {
                maxHP = 1;
            }
			return maxHP;
		}
	}
	/// <summary>
	/// Same pattern with Robust and Despair, but floored at 0, so a battler can be left with no PP
	/// capacity at all.
	/// </summary>
	public double MaxPP {
		get {
            var maxPP = BasicData.MaxPP + AilmentList.Has("Robust") - AilmentList.Has("Despair");
            if(maxPP < 0)
            {
                maxPP = 0;
            }
			return maxPP;
		}
	}
	public bool IsDeath { get { return HP <= 0; } }
	/// <summary>
	/// Each Seal point removes one slot from POSS_HAND_MAX, floored at 0: Seal 2 gives 3, Seal 7
	/// gives 0.
	/// </summary>
	public int HandMax {
		get {
            int handMax = POSS_HAND_MAX;
            if(AilmentList.Is("Seal"))
            {
                handMax -= (int)AilmentList.Has("Seal");
            }
            if(handMax < 0)
            {
                handMax = 0;
            }
            return handMax;
		}
	}

	void Update ()
	{
	}

	/// <summary>
	/// Enemies take the name from their master row; the player gets the localized
	/// WORD_BATTLER_PLAYER string.
	/// </summary>
	public string DispName {
		get {
			return IsEnemy ? ThisEnemy.DispName : LangManager.GetString ("WORD_BATTLER_PLAYER");
		}
	}


	/// <summary>
	/// Order matters here: InitCommon first replaces BasicData, then the deck is built and
	/// shuffled, and only then are dungeon passives added.
	/// </summary>
	public void InitForPlayer ()
    {
        InitCommon();
        // Rogue dungeons build the deck with InitForPlayerMastery. Otherwise InitForPlayer
        // receives true for its second argument unless the dungeon sets NoAwaken.
        if(!BattleController.Instance.ThisDungeon.Rogue)
        {
            CardList.InitForPlayer(this, !BattleController.Instance.ThisDungeon.NoAwaken);
        }
        else
        {
            CardList.InitForPlayerMastery(this);
        }
        CardList.ShufflePiles();
        InitForDungeon();

    }
    /// <summary>
    /// Scales the master's HP and damage by difficulty, applies elite multipliers, loads the
    /// master's passives, builds the enemy deck and then adds dungeon modifiers. When EliteFlg is
    /// true, dungeon must be non-null because its EasyOnly is read. Example: master HP 20 at
    /// difficulty 4 gives 20 × 1.75 = 35. As a non-easy elite that becomes 35 × 2.25 = 78.75,
    /// rounded to 79, with a DamageRate of 1.1 × 1.25 = 1.375.
    /// </summary>
    public void InitForEnemy(int difficulty, EnemyMaster master, bool EliteFlg = false, DungeonMaster dungeon = null)
	{
        InitCommon();
		BasicData.EnemyID = master.ID;
		// MaxHP and HP start equal, rounded with Mathf.Round after scaling.
		BasicData.MaxHP = BasicData.HP = Mathf.Round((float)(master.HP * HPRateByDiff (difficulty)));
		DamageRate = DmgRateByDiff (difficulty);
		if(EliteFlg)
		{
			// Easy-only dungeons use milder elite multipliers for both HP and damage.
			float eliteRate = dungeon.EasyOnly ? 1.75f : 2.25f;
			float eliteDmgRate = dungeon.EasyOnly ? 1.1f : 1.25f;
			BasicData.MaxHP = BasicData.HP = Mathf.Round((float)(BasicData.HP * eliteRate));
			DamageRate *= eliteDmgRate;
		}
        // Both lists are emptied first, so only the master's passives are present before the loop
        // adds them.
        AilmentList.Passives.Clear();
        AilmentList.TempAilments.Clear();
        if(ThisEnemy.PassiveList().Count > 0)
        {
            foreach(var row in ThisEnemy.PassiveList())
            {
                // Parsing with the invariant culture makes a decimal point read the same on every
                // system locale.
                double val = double.Parse(row["value"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                var stm = Masters.GetOneByCond<StatementMaster>(sm => sm.KeyString == row["type"].ToString());
                // Only statements flagged HasValue and RateRelateValue scale with DamageRate; for
                // example, value 10 at rate 1.375 gives 13.75, rounded to 14. stm is dereferenced,
                // so every passive type must exist in StatementMaster.
                if(DamageRate != 0 && stm.HasValue && stm.RateRelateValue)
                {
                    val = Mathf.Round((float)(val * DamageRate));
                }
                AilmentList.AddPassive(new BattlerAilmentData
                                       {
                    Key = row["type"].ToString(),
                    Value = val,
                });
            }
        }
        // The deck is built after the passives are loaded, and AilmentList.ClearAllState follows.
        // Both happen before IsElite is recorded and dungeon modifiers are added.
        this.CardList.InitForEnemy(master, difficulty, EliteFlg);
        this.AilmentList.ClearAllState();


        BasicData.IsElite = EliteFlg;


        InitForDungeon();
	}

    /// <summary>
    /// Adds a fixed passive for each dungeon flag that is set. The flags are checked independently,
    /// so several can stack. Lucky and Indark go only to the player; the rest go to whichever
    /// battler this is.
    /// </summary>
    public void InitForDungeon()
    {
        if (BattleController.Instance.ThisDungeon.Frozen)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Freeze",
                Value = 3,
            });
        }
        if (!IsEnemy)
        {
            if (BattleController.Instance.ThisDungeon.FullLucky)
            {
                AilmentList.AddPassive(new BattlerAilmentData
                {
                    Key = "Lucky",
                    Value = 8,
                });
            }
        }
        if (BattleController.Instance.ThisDungeon.Burning)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Burned",
                Value = 3,
            });
        }
        if (BattleController.Instance.ThisDungeon.Recovery)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Recovery",
                Value = 15,
            });
        }
        if (BattleController.Instance.ThisDungeon.AtWar)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Chasing",
                Value = 3,
            });
        }
        if (BattleController.Instance.ThisDungeon.Poison)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Poison",
                Value = 3,
            });
        }
        if (BattleController.Instance.ThisDungeon.Immune)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Immune",
                Value = 1,
            });
        }

        if (!IsEnemy)
        {
            if (BattleController.Instance.ThisDungeon.InDark)
            {
                AilmentList.AddPassive(new BattlerAilmentData
                {
                    Key = "Indark",
                    Value = 1,
                });
            }
        }

        if (BattleController.Instance.ThisDungeon.Frenzy)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Frenzy",
                Value = 1,
            });
        }

        if (BattleController.Instance.ThisDungeon.FullBlind)
        {
            AilmentList.AddPassive(new BattlerAilmentData
            {
                Key = "Blind",
                Value = 8,
            });
        }
        // Runs last, so state-driven passives and temporary ailments are added on top of the
        // flag-based ones.
        SetDungeonState();
    }


    /// <summary>
    /// Reads each EffectList row by position: type, target, ailment key, integer value, and for
    /// "ailment" rows a fifth field with a turn count. "self" rows apply only to the player and
    /// "oppo" rows only to the enemy. Types other than "passive" and "ailment" are ignored.
    /// </summary>
    void SetDungeonState()
    {
        // Without a dungeon state there are no extra effects.
        if (BattleController.Instance.ThisDungeonState == null) return;
        foreach (var row in BattleController.Instance.ThisDungeonState.EffectList)
        {
            var type = row.First();
            var target = row.Skip(1).First();
            var ailment = row.Skip(2).First();
            var valueStr = row.Skip(3).First();

            // int.Parse throws on text that is not a whole number, so values in EffectList must be
            // integers.
            var value = int.Parse(valueStr);

            switch (type)
            {
                case "passive":
                    // Passives aimed at the opponent scale by DamageRate when the statement is
                    // rate-related, with NumberHelper.Range given 0 as its lower bound. For
                    // example, value 3 at rate 1.4 becomes 4.2, rounded to 4.
                    if (target == "oppo" && DamageRate != 0)
                    {
                        var stm = Masters.GetOneByCond<StatementMaster>(r => r.KeyString == ailment);
                        if (stm.RateRelateValue && stm.HasValue)
                        {
                            value = NumberHelper.Range(0, Mathf.RoundToInt(value * (float)DamageRate), int.MaxValue);
                        }
                    }
                    // This method runs on both battlers, and this side test keeps each row from
                    // being added to both of them.
                    if ((target == "self" && !IsEnemy)
                        || (target == "oppo" && IsEnemy))
                    {
                        AilmentList.AddPassive(new BattlerAilmentData
                        {
                            Key = ailment,
                            Value = value,
                        });
                    }
                    break;
                case "ailment":
                    // The turn field is read before the side test, so every "ailment" row needs a
                    // fifth field even when it does not apply to this battler; otherwise First
                    // throws.
                    var turnStr = row.Skip(4).First();
                    if ((target == "self" && !IsEnemy)
                        || (target == "oppo" && IsEnemy))
                    {
                        AilmentList.AddTemp(new BattlerAilmentData
                        {
                            Key = ailment,
                            Value = value,
                            Turn = int.Parse(turnStr),
                        });
                    }
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Replaces BasicData with a new object at 20 HP and 20 PP, discarding earlier values including
    /// EnemyID, IsElite and DamageRate, so it must run before those are set.
    /// </summary>
    public void InitCommon()
    {
        BasicData = new BattlerStoredData
        {
            HP = 20,
            MaxHP = 20,
            PP = 20,
            MaxPP = 20,
        };

    }

    /// <summary>
    /// Rises 0.25 per level, and above difficulty 4 adds 0.1 × (diff − 4)^1.5. Difficulty 0 gives
    /// 0.75, 4 gives 1.75, 5 gives 2.1, and 8 gives 2.75 + 0.8 = 3.55; the float literals add
    /// slight single-precision error.
    /// </summary>
    double HPRateByDiff(int diff)
	{
        double rate = 0.75f + diff * 0.25f;
		if (diff > 4) {
			rate += 0.1f * Mathf.Pow(diff - 4, 1.5f);
		}
		return rate;
	}
    /// <summary>
    /// Same shape with smaller steps: difficulty 0 gives 0.7, 4 gives 1.1, 5 gives 1.25, and 8
    /// gives 1.5 + 0.4 = 1.9.
    /// </summary>
    double DmgRateByDiff(int diff)
	{
        double rate = 0.7f + diff * 0.1f;
		if (diff > 4) {
			rate += 0.05f * Mathf.Pow(diff - 4, 1.5f);
		}
		return rate;
	}

	public bool CanAttacked()
	{
		return !IsDeath;
	}

	/// <summary>
	/// True while any of these four ailments is active; AfterPlayOneCard spends one point of each
	/// per card played.
	/// </summary>
	public bool CantAffectUsingCard()
	{
        return AilmentList.Is ("Voidhand")
			|| AilmentList.Is ("Exchange")
				|| AilmentList.Is ("Reduction")
				    || AilmentList.Is ("Return");
	}

    /// <summary>
    /// Computes the normal damage this battler deals to Opponent. Flat bonuses come first (own
    /// Enpower, the opponent's Burned and Vulner), then own Freeze and Weaken, Blind, guard,
    /// doubling, the Ironbody cap, Oblivion, Blink and Awakening. Example: base 5 with Enpower 2,
    /// opponent Vulner 1 and own Weaken 1 gives 7; opponent Guard 3 leaves 4; own Frenzy makes 8;
    /// opponent Ironbody 6 caps it at 6. The call is not free of side effects, because a Blink hit
    /// spends a point.
    /// </summary>
    public double GetNDamage(double value)
	{
        if (AilmentList.Is("Enpower"))
        {
            value += AilmentList.Has("Enpower");
        }
        if (Opponent.AilmentList.Is("Burned"))
        {
            value += Opponent.AilmentList.Has("Burned");
        }

        if (Opponent.AilmentList.Is("Vulner"))
		{
			value += Opponent.AilmentList.Has("Vulner");
		}
		
		if(AilmentList.Is("Freeze"))
		{
			value -= AilmentList.Has("Freeze");
		}
        if (AilmentList.Is("Weaken"))
        {
            value -= AilmentList.Has("Weaken");
        }

        // Blind cancels hits whose value so far is at or below the Blind amount; Blind 3 stops a 3
        // but lets a 4 through whole.
        if (AilmentList.Is("Blind")
            && value <= AilmentList.Has("Blind"))
		{
            value = 0;
		}

		// Normal damage counts guard by default. Attacker Penetrate or defender Breakarmor turns
		// guard off, and Breakarmor also disables Ironbody and Blink below.
		bool countGuard = true;
		bool Breaked = false;
        var guardValue = Opponent.AilmentList.Has("Guard");
        if (AilmentList.Is("Penetrate"))
        {
            countGuard = false;
        }

        if (Opponent.AilmentList.Is("Breakarmor"))
        {
            Breaked = true;
            countGuard = false;
        }

		// With guard applied, the player's hits stay at 1 or more while enemy hits can drop to 0;
		// a 4 against Guard 6 gives 1 from the player and 0 from an enemy.
		if(guardValue > 0 && countGuard)
		{
            value = NumberHelper.Range(IsEnemy ? 0 : 1, value - guardValue, double.MaxValue);
		}

        // Catches negatives left by Freeze and Weaken when guard was skipped.
        if (value < 0)
        {
            value = 0;
        }

        // The three doublings stack, so SPECIAL_DOUBLE plus Frenzy on both sides multiplies by 8.
        if(AilmentList.Is(AilmentMaster.SPECIAL_DOUBLE))
        {
            value *= 2;
        }

        if(AilmentList.Is("Frenzy"))
        {
            value *= 2;
        }

        if(Opponent.AilmentList.Is("Frenzy"))
        {
            value *= 2;
        }

        // Aiming only applies when LastTurn reports 1 for it. It multiplies by 2 raised to the
        // Aiming amount, so Aiming 2 gives ×4.
        if(AilmentList.Is("Aiming") && AilmentList.LastTurn("Aiming") == 1)
        {
            value *= Mathf.Pow(2, (float)AilmentList.Has("Aiming"));
        }


        // Ironbody caps a hit at its amount rather than subtracting from it.
        if (Opponent.AilmentList.Is("Ironbody") && value > Opponent.AilmentList.Has("Ironbody") && !Breaked)
        {
            value = Opponent.AilmentList.Has("Ironbody");
        }

        // Oblivion on either battler zeroes the damage after every modifier above.
        if(AilmentList.Is("Oblivion") || Opponent.AilmentList.Is("Oblivion"))
        {
            value = 0;
        }


		// Blink voids one positive hit and spends one point, refreshing the opponent's ailment
		// display unless AutoEffectSkip is on. A zero hit leaves Blink untouched.
		if (value > 0 && Opponent.AilmentList.Is ("Blink") && !Breaked) {
			value = 0;
			Opponent.AilmentList.ReduceTempValue ("Blink", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				Opponent.ThisParamCon.SetAilmentList (Opponent);
			}
		}

        // Awakening voids hits at or below its amount and is checked last.
        if (Opponent.AilmentList.Is("Awakening")
            && value <= Opponent.AilmentList.Has("Awakening"))
        {
            value = 0;
        }

		return value;
	}
	
    /// <summary>
    /// Fixed-damage counterpart of GetNDamage. Own Concentration and the opponent's Shocked add to
    /// it, guard counts only when the opponent has Safeguard, Barrier takes Blink's place, and
    /// there are no Blind, Freeze or Weaken steps. Example: base 4 with Concentration 2 against
    /// Safeguard and Guard 3 gives 3.
    /// </summary>
    public double GetFDamage(double value)
	{
        if(AilmentList.Is("Concentration"))
        {
            value += AilmentList.Has("Concentration");
        }

        if(Opponent.AilmentList.Is("Shocked"))
        {
            value += Opponent.AilmentList.Has("Shocked");
        }

		bool countGuard = false;
		bool Breaked = false;
        var guardValue = Opponent.AilmentList.Has("Guard");
        if (Opponent.AilmentList.Is("Safeguard"))
        {
            countGuard = true;
        }
        if(AilmentList.Is("Penetrate"))
        {
            countGuard = false;
        }

		if(Opponent.AilmentList.Is("Breakarmor"))
		{
			countGuard = false;
			Breaked = true;
		}
		// Same floors as normal damage: 1 for the player, 0 for an enemy.
		if(guardValue > 0 && countGuard)
		{
            value = NumberHelper.Range(IsEnemy ? 0 : 1, value - guardValue, double.MaxValue);
		}
        if (AilmentList.Is(AilmentMaster.SPECIAL_DOUBLE))
        {
            value *= 2;
        }

        if (AilmentList.Is("Frenzy"))
        {
            value *= 2;
        }

        if (Opponent.AilmentList.Is("Frenzy"))
        {
            value *= 2;
        }

        if (AilmentList.Is("Aiming") && AilmentList.LastTurn("Aiming") == 1)
        {
            value *= Mathf.Pow(2, (float)AilmentList.Has("Aiming"));
        }
        if (Opponent.AilmentList.Is("Ironbody") && value > Opponent.AilmentList.Has("Ironbody") && !Breaked)
        {
            value = Opponent.AilmentList.Has("Ironbody");
        }

        if (AilmentList.Is("Oblivion") || Opponent.AilmentList.Is("Oblivion"))
        {
            value = 0;
        }

        // Barrier spends one point for each positive hit it voids, as Blink does for normal
        // damage.
        if (value > 0 && Opponent.AilmentList.Is ("Barrier") && !Breaked) {
			value = 0;
			Opponent.AilmentList.ReduceTempValue ("Barrier", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				Opponent.ThisParamCon.SetAilmentList (Opponent);
			}
		}
        if (Opponent.AilmentList.Is("Awakening")
            && value <= Opponent.AilmentList.Has("Awakening"))
        {
            value = 0;
        }
        return value;
	}
    /// <summary>
    /// Bleed subtracts its amount from heals, so a heal of 5 under Bleed 2 becomes 3.
    /// </summary>
    public double GetHeal(double value)
	{
        if(AilmentList.Is("Bleed"))
        {
            value -= AilmentList.Has("Bleed");
        }

        return value;
	}

    /// <summary>
    /// Restores up to TURN_HEALED_PP but never past MaxPP; with MaxPP 20 and PP 15 it returns 5.
    /// </summary>
    public double GetTurnHealPP()
    {
        return NumberHelper.Range(0, TURN_HEALED_PP, MaxPP - PP);
    }

    /// <summary>
    /// Each listed ailment that is active and passes effect.CheckStatementAction queues a follow-up
    /// on effect.Parent.ActEffects, copying FinishedStatement and Parent. Several can fire from one
    /// call, in the order written.
    /// </summary>
    public void AfterNDamage(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Spellblade")
            && AilmentList.Is("Spellblade"))
        {
            string ail = "Burned";
            // Unity's integer Random.Range excludes the upper bound, so this yields 0 to 6. Case 0
            // falls through and keeps Burned, which gives each of the seven ailments an equal
            // chance.
            switch (Random.Range(0, 7))
            {
                case 1:
                    ail = "Freeze";
                    break;
                case 2:
                    ail = "Shocked";
                    break;
                case 3:
                    ail = "Poison";
                    break;
                case 4:
                    ail = "Blind";
                    break;
                case 5:
                    ail = "Vulner";
                    break;
                case 6:
                    ail = "Weaken";
                    break;
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "AddAilment",
                ailment = ail,
                value = AilmentList.Has("Spellblade"),
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Venom")
            && AilmentList.Is("Venom"))
        {
            var key = "AddAilment";
            // The key depends on whether Opponent is the acting user; Charging below uses the
            // opposite mapping.
            if (effect.Parent.ActUser == Opponent)
            {
                key = "GainAilment";
            }

            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                ailment = "Poison",
                value = AilmentList.Has("Venom"),
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        // Artofwar and Drainlife restore PP and HP by their own amounts.
        if (effect.CheckStatementAction("Artofwar")
            && AilmentList.Is("Artofwar"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "HealPP",
                value = AilmentList.Has("Artofwar"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Drainlife")
            && AilmentList.Is("Drainlife"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "Heal",
                value = AilmentList.Has("Drainlife"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        // Charging queues Enpower for 1 turn: GainAilment by default, AddAilment when Opponent
        // acted.
        if (effect.CheckStatementAction("Charging")
            && AilmentList.Is("Charging"))
        {
            var key = "GainAilment";
            if (effect.Parent.ActUser == Opponent)
            {
                key = "AddAilment";
            }

            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                ailment = "Enpower",
                value = AilmentList.Has("Charging"),
                turn = 1,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        // Karma echoes the full effect.value as FDamaged rather than using the Karma amount.
        if (effect.CheckStatementAction("Karma")
            && AilmentList.Is("Karma"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "FDamaged",
                value = effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Reckless")
            && AilmentList.Is("Reckless"))
        {
            // NDamaged when this battler is the actor, NDamage otherwise.
            var key = (effect.Parent.ActUser == this) ? "NDamaged" : "NDamage";
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                value = AilmentList.Has("Reckless"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

    }

    /// <summary>
    /// Queues follow-ups in the same way as AfterNDamage. Destruction, Rupture and Melt fire only
    /// once IsDeath holds, and the method ends by refreshing the point display unless SkipPopEffect
    /// is set.
    /// </summary>
    public void AfterNDamaged(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Destruction")
            && AilmentList.Is("Destruction")
            && IsDeath)
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "NDamaged",
                value = AilmentList.Has("Destruction"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Rupture")
            && AilmentList.Is("Rupture")
            && IsDeath)
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "NDamaged",
                value = AilmentList.Has("Rupture"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Melt")
            && AilmentList.Is("Melt")
            && IsDeath)
        {
            // OppoTrash when the actor is an enemy, TrashAll otherwise.
            var key = effect.Parent.ActUser.IsEnemy ? "OppoTrash" : "TrashAll";
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
            };
            effect.Parent.ActEffects.Add(ef);
		}
        // Corruption fires without the death check and queues ReducedPP of its amount.
        if (effect.CheckStatementAction("Corruption")
            && AilmentList.Is("Corruption")
		    )
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "ReducedPP",
                value = AilmentList.Has("Corruption")
            };
            effect.Parent.ActEffects.Add(ef);
        }
        // Reflect, Counter and Retribution choose the Damage or Damaged key by whether this
        // battler is the acting user.
        if (effect.CheckStatementAction("Reflect")
            && AilmentList.Is("Reflect"))
        {
            string eff = "FDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "FDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Reflect"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Counter")
            && AilmentList.Is("Counter"))
        {
            string eff = "NDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "NDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Counter"),
            };
            effect.Parent.ActEffects.Add(ef);
        }



        // Retribution needs the incoming effect.value to reach its amount, then returns that whole
        // value: Retribution 5 against a hit of 7 sends back 7, and a hit of 4 sends nothing.
        if (effect.CheckStatementAction("Retribution")
            && effect.value >= AilmentList.Has("Retribution")
            && AilmentList.Is("Retribution"))
        {
            string eff = "NDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "NDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        // Freeze on this battler queues FDamage equal to its amount.
        if (effect.CheckStatementAction("Freeze")
            && AilmentList.Is("Freeze"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "FDamage",
                value = AilmentList.Has("Freeze"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Fortitude")
            && AilmentList.Is("Fortitude"))
        {
            string eff = "Healed";
            if (effect.Parent.ActUser == this)
            {
                eff = "Heal";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Fortitude"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        // Fracture and Laceration each queue a 5-turn ailment, Vulner or Bleed, at their own
        // amounts.
        if (effect.CheckStatementAction("Fracture")
            && AilmentList.Is("Fracture"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "AddAilment",
                value = AilmentList.Has("Fracture"),
                ailment = "Vulner",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Laceration")
            && AilmentList.Is("Laceration"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "AddAilment",
                value = AilmentList.Has("Laceration"),
                ailment = "Bleed",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        // Voidfoot for 5 turns, via GainAilment when this battler acted and AddAilment otherwise.
        if (effect.CheckStatementAction("SelfControl")
            && AilmentList.Is("SelfControl"))
        {
            var key = (effect.Parent.ActUser == this) ? "GainAilment" : "AddAilment"; 
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                value = AilmentList.Has("SelfControl"),
                ailment = "Voidfoot",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        // Refreshes the display once, after all follow-ups are queued.
        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }
    }

    /// <summary>
    /// Handles Rupture and Melt, which require IsDeath as in AfterNDamaged, plus Karma and Reckless
    /// as in AfterNDamage.
    /// </summary>
    public void AfterFDamage(BattleActionEffect effect)
    {

        if (effect.CheckStatementAction("Rupture")
            && AilmentList.Is("Rupture")
            && IsDeath)
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "NDamaged",
                value = AilmentList.Has("Rupture"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Melt")
            && AilmentList.Is("Melt")
            && IsDeath)
        {
            var key = "TrashAll";
            if (effect.Parent.ActUser.IsEnemy)
            {
                key = "OppoTrash";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Karma")
            && AilmentList.Is("Karma"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "FDamaged",
                value = effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Reckless")
            && AilmentList.Is("Reckless"))
        {
            var key = (effect.Parent.ActUser == this) ? "NDamaged" : "NDamage";
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                value = AilmentList.Has("Reckless"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

    }

    /// <summary>
    /// Fixed-damage counterpart of AfterNDamaged. Reflect and Retribution use FDamage keys and
    /// Mirror is added. Destruction, Rupture, Melt, Corruption, Counter, Fracture and Laceration
    /// are absent, and Blight queues Weaken instead.
    /// </summary>
    public void AfterFDamaged(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Reflect")
            && AilmentList.Is("Reflect"))
        {
            string eff = "FDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "FDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Reflect"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Retribution")
            && effect.value >= AilmentList.Has("Retribution")
            && AilmentList.Is("Retribution"))
        {
            string eff = "FDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "FDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }


        if (effect.CheckStatementAction("Mirror")
            && AilmentList.Is("Mirror"))
        {
            string eff = "FDamaged";
            Debug.Log("effect.Parent.ActUser " + effect.Parent.ActUser);
            if (effect.Parent.ActUser == this)
            {
                eff = "FDamage";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Mirror"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Freeze")
            && AilmentList.Is("Freeze"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "FDamage",
                value = AilmentList.Has("Freeze"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("Fortitude")
            && AilmentList.Is("Fortitude"))
        {
            string eff = "Healed";
            if (effect.Parent.ActUser == this)
            {
                eff = "Heal";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Fortitude"),
            };
            effect.Parent.ActEffects.Add(ef);
        }

        if (effect.CheckStatementAction("Blight")
            && AilmentList.Is("Blight"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "AddAilment",
                value = AilmentList.Has("Blight"),
                ailment = "Weaken",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (effect.CheckStatementAction("SelfControl")
            && AilmentList.Is("SelfControl"))
        {
            var key = (effect.Parent.ActUser == this) ? "GainAilment" : "AddAilment";
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = key,
                value = AilmentList.Has("SelfControl"),
                ailment = "Voidfoot",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }
    }

    /// <summary>
    /// Holyattack multiplies its amount by the healed value, so Holyattack 2 on a heal of 5 queues
    /// 10. The key is FDamage when this battler acted and FDamaged otherwise.
    /// </summary>
    public void AfterHealed(BattleActionEffect effect)
    {

        if (effect.CheckStatementAction("Holyattack")
            && AilmentList.Is("Holyattack"))
        {
            var eff = "FDamage";
            Debug.Log(effect);
            Debug.Log(effect.Parent);
            Debug.Log(effect.Parent.ActUser);
            if (effect.Parent.ActUser != this)
            {
                eff = "FDamaged";
            }
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Holyattack") * effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        // Bloodedge grants 1 turn of Enpower at its amount for each heal.
        if (effect.CheckStatementAction("Bloodedge")
            && AilmentList.Is("Bloodedge"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "GainAilment",
                ailment = "Enpower",
                value = AilmentList.Has("Bloodedge"),
                turn = 1,
            };
            effect.Parent.ActEffects.Add(ef);
        }
        // Enlightenment spends one point per heal to queue one card draw; this effect does not
        // copy FinishedStatement.
        if (effect.CheckStatementAction("Enlightenment")
            && AilmentList.Is("Enlightenment"))
        {
            AilmentList.ReduceTempValue("Enlightenment", 1);
            var ef = new BattleActionEffect
            {
                Parent = effect.Parent,
                key = "DrawCard",
                value = 1,
            };
            effect.Parent.ActEffects.Add(ef);
        }
    }

    public void AfterPPHealed(BattleActionEffect effect)
    {
    }

    /// <summary>
    /// Chakra scales with the PP lost, so Chakra 1 with 3 PP lost queues a heal of 3.
    /// </summary>
    public void AfterReducedPP(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Chakra")
            && AilmentList.Is("Chakra"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "Heal",
                value = AilmentList.Has("Chakra") * effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }
    }


    /// <summary>
    /// Shieldattack turns the guard gained into normal damage of its amount times effect.value.
    /// </summary>
    public void AfterGuard(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Shieldattack")
            && AilmentList.Is("Shieldattack"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "NDamage",
                value = AilmentList.Has("Shieldattack") * effect.value,
            };
            effect.Parent.ActEffects.Add(ef);
        }
    }

    public void AfterShield(BattleActionEffect effect)
    {
    }
    /// <summary>
    /// Adds the final draw count to BattleController's DrawableNext instead of drawing here. Dull
    /// and Slow leave effects whose target is "turn" alone.
    /// </summary>
    public void DoDrawCardEffect(BattleActionEffect effect)
    {
        double value = effect.value;
        if (AilmentList.Is("Dull") && effect.target != "turn")
        {
            value = 0;
        }
        // Slow absorbs up to the draw count and spends exactly what it absorbed. Drawing 3 under
        // Slow 2 leaves 1 draw and Slow loses 2; under Slow 5 all 3 are absorbed and Slow loses 3.
        // After Dull the count is 0, so Slow spends nothing.
        if (AilmentList.Is("Slow") && effect.target != "turn")
        {
            var reduce = NumberHelper.Range(0, (int)AilmentList.Has("Slow"), (int)value);
            value -= reduce;
            AilmentList.ReduceTempValue("Slow", reduce);
        }

        // The count is truncated to int before it is added.
        BattleController.Instance.BasicData.DrawableNext += (int)value;

    }
    /// <summary>
    /// Spine queues FDamaged of its amount for each draw.
    /// </summary>
    public void AfterDrawCard(BattleActionEffect effect)
    {
        if (effect.CheckStatementAction("Spine")
            && AilmentList.Is("Spine"))
        {
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = "FDamaged",
                value = AilmentList.Has("Spine"),
            };
            effect.Parent.ActEffects.Add(ef);
        }
    }

	/// <summary>
	/// Runs for every ailment applied, and the Assasin check comes first whichever ailment arrived.
	/// </summary>
	public void AfterAilment(BattleActionEffect effect)
	{
        string eff = string.Empty;
        // At 10 or more, Assasin sets HP straight to 0, bypassing DealtDamage's shield, totals and
        // damage animations, and the statement name is shown and logged in red.
        if(AilmentList.Has("Assasin") >= 10)
        {
            HP = 0;
            if (!UserData.Instance.BasicData.SkipPopEffect)
            {
                ThisParamCon.SetPointsJustNow(this);
            }
            var asasin = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == "Assasin");
            ThisEffectTarget.DoText(string.Format("<color=#F00>{0}</color>", asasin.DispName));
            AddLog(string.Format("<color=#F00>{0}</color>", asasin.DispName));
        }


        // Built only to read the incoming ailment's master for the Pharmacy bad-status check.
        var ailData = BattlerAilmentData.NewInstance(effect.ailment, effect.turn, effect.value);
        if (effect.CheckStatementAction("Pharmacy")
            && AilmentList.Is("Pharmacy")
            && ailData.ThisMaster().BadStatus)
        {
            // Pharmacy turns a bad status into 5 turns of Shield at its amount times effect.value.
            // The key is Shield when this battler acted, Shielded otherwise.
            eff = (effect.Parent.ActUser == this) ? "Shield" : "Shielded";
            var ef = new BattleActionEffect
            {
                FinishedStatement = effect.FinishedStatement,
                Parent = effect.Parent,
                key = eff,
                value = AilmentList.Has("Pharmacy") * effect.value,
                ailment = "Shield",
                turn = 5,
            };
            effect.Parent.ActEffects.Add(ef);
        }


	}
	
    /// <summary>
    /// Per-card hooks: some ailments queue effects on the action, and the counter-style ailments
    /// lose one point for each card played.
    /// </summary>
    public void AfterPlayOneCard(BattleAction action)
	{
        // Chakra returns HP in proportion to the card's real PP cost for the user, unless
        // Riskblood is active; Chakra 2 on a 3-PP card heals 6.
        if (AilmentList.Is("Chakra")
            && !AilmentList.Is("Riskblood")
            )
        {
            var effect = new BattleActionEffect
            {
                Parent = action,
                key = "Heal",
                value = AilmentList.Has("Chakra") * action.UsingCard.RealPPCost(action.ActUser),
            };
            action.ActEffects.Add(effect);
        }

        if (AilmentList.Is("Sanctuary"))
        {
            var effect = new BattleActionEffect
            {
                Parent = action,
                key = "Heal",
                value = AilmentList.Has("Sanctuary"),
            };
            action.ActEffects.Add(effect);
        }

        if (AilmentList.Is("Inspire"))
        {
            var effect = new BattleActionEffect
            {
                Parent = action,
                key = "HealPP",
                value = AilmentList.Has("Inspire"),
            };
            action.ActEffects.Add(effect);
        }
        
		// The opponent's Miasma and Thorn punish each card this battler plays.
		if(Opponent.AilmentList.Is("Miasma"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "FDamaged",
				value = Opponent.AilmentList.Has("Miasma"),
			};
			action.ActEffects.Add(effect);
		}

		if(Opponent.AilmentList.Is("Thorn"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "NDamaged",
				value = Opponent.AilmentList.Has("Thorn"),
			};
			action.ActEffects.Add(effect);
		}

		if(AilmentList.Is("Bloodshed"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "FDamaged",
				value = AilmentList.Has("Bloodshed"),
			};
			action.ActEffects.Add(effect);
		}

		if(AilmentList.Is("Spellattack"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "FDamage",
				value = AilmentList.Has("Spellattack"),
			};
			action.ActEffects.Add(effect);
		}

		// Defense grants 1 turn of Guard at its amount for every card played.
		if(AilmentList.Is("Defense"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "Guard",
				value = AilmentList.Has("Defense"),
				ailment = "Guard",
				turn = 1,
			};
			action.ActEffects.Add(effect);
		}

		// Exhaust costs PP of its amount for every card played.
		if(AilmentList.Is("Exhaust"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "ReducedPP",
				value = AilmentList.Has("Exhaust"),
			};
			action.ActEffects.Add(effect);
		}

		if(AilmentList.Is("Swordplay"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "GainAilment",
				ailment = "Chasing",
				value = AilmentList.Has("Swordplay"),
				turn = 1,
			};
			action.ActEffects.Add(effect);
		}

		// Sprint draws one card per play while it lasts, spending a point each time.
		if(AilmentList.Is("Sprint"))
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "DrawCard",
				value = 1,
			};
			action.ActEffects.Add(effect);
            AilmentList.ReduceTempValue("Sprint", 1);
            if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}

		// Loaded must exceed the master PP cost strictly, so Loaded 3 draws on a 2-cost card but
		// not on a 3-cost one. Cards without a master are skipped.
		if(action.UsingCard.ThisMaster() != null && AilmentList.Is("Loaded") && AilmentList.Has("Loaded") > action.UsingCard.ThisMaster().PPCost)
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "DrawCard",
				value = 1,
			};
			action.ActEffects.Add(effect);
		}



		// These are the counters that CantAffectUsingCard tests, plus Voidfoot. Each played card
		// spends one point, and the ailment display refreshes unless AutoEffectSkip is on.
		if(AilmentList.Is ("Exchange")) {
			AilmentList.ReduceTempValue ("Exchange", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}
        if(AilmentList.Is ("Reduction")) {
			AilmentList.ReduceTempValue ("Reduction", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}
		if(AilmentList.Is ("Voidhand")) {
			AilmentList.ReduceTempValue ("Voidhand", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}
		if(AilmentList.Is ("Return")) {
			AilmentList.ReduceTempValue ("Return", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}
		if(AilmentList.Is("Voidfoot")){
			AilmentList.ReduceTempValue ("Voidfoot", 1);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList (this);
			}
		}
        if (action.UsingCard.ThisMaster() != null)
        {
            Debug.LogWarning(action.UsingCard.ThisMaster().DispName);
            Debug.LogWarning(action.UsingCard.ThisMaster().BadCard);
        }
        // Curseback only reacts to cards whose master marks them BadCard.
        if (AilmentList.Is("Curseback")
            && action.UsingCard.ThisMaster() != null
            && action.UsingCard.ThisMaster().BadCard)
		{
			var effect = new BattleActionEffect
			{
				Parent = action,
				key = "FDamage",
				value = AilmentList.Has("Curseback"),
			};
			action.ActEffects.Add(effect);
		}


	}


    /// <summary>
    /// Applies damage to this battler after Shield, updates battle totals and quest progress, logs
    /// the old and new HP and plays feedback. It returns the amount that reached HP, and IsFixed
    /// only chooses the animation.
    /// </summary>
    public double DealtDamage(double value, bool IsFixed = false)
	{
        Debug.Log(name + "Damaged! " + value);
		string eff = "<color=#F99>HP -" + value + "</color>(" + HP;

		var dealt = value;
        // Shield is ignored if the attacker has Penetrate or this battler has Breakarmor.
        bool countShield = AilmentList.Is("Shield");
        if (Opponent.AilmentList.Is("Penetrate"))
		{
            countShield = false;
		}
        if (AilmentList.Is("Breakarmor"))
        {
            countShield = false;
        }

        // Shield absorbs up to the damage and loses what it absorbed. A 7 against Shield 4 spends
        // 4 and deals 3; a 3 against Shield 5 spends 3 and deals 0.
        if (countShield)
        {
			double reduce = value;
            if (AilmentList.Has("Shield") < value)
			{
                reduce = AilmentList.Has("Shield");
            }
            AilmentList.ReduceTempValue("Shield", reduce);
			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList(this);
			}
			dealt -= reduce;
		}
        // Damage to the enemy feeds TotalDamage and damage to the player feeds TotalDealtDamage,
        // both counting the amount left after Shield.
        if (IsEnemy)
        {
            BattleController.Instance.BasicData.TotalDamage += dealt;
        }
        else
        {
            BattleController.Instance.BasicData.TotalDealtDamage += dealt;
        }

        // NumberHelper.Range with 0 and MaxHP as bounds keeps HP in that range.
        BasicData.HP = NumberHelper.Range(0, HP - dealt, MaxHP);
		eff = eff + "->" + HP + ")";
		AddLog(eff);

		// ダメージギルドクエ
		if(IsEnemy)
		{
            // DamageThisTurn keeps a running total, and the quest check receives that total as
            // text whenever it is positive.
            BattleController.Instance.DamageThisTurn += dealt;
			if(BattleController.Instance.DamageThisTurn > 0)
			{
				UserData.Instance.CheckQuestStates("Damage", BattleController.Instance.DamageThisTurn.ToString());
			}
		}
        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }

        // The popup shows the amount before Shield, not dealt.
        ThisEffectTarget.DoText(string.Format("<color=#F00>HP -{0}</color>", value));
		if(IsEnemy)
		{
			EnemyFigurePanel.Instance.ShakeForDamage();
		}

		// Animation order: fully absorbed by Shield first, then zero or negative input, then fixed
		// damage, then normal damage.
		if(dealt <= 0 && value > dealt){
			ThisEffectTarget.DoShield();
		}
		else if(value <= 0)
		{
			ThisEffectTarget.DoGuard();
		}
		else if(IsFixed)
		{
			ThisEffectTarget.DoFixDamage();
		}
		else
		{
			ThisEffectTarget.DoDamage();
		}


        return dealt;

	}

	/// <summary>
	/// Lowers HP with no Shield step and no DamageThisTurn update, and always plays the
	/// fixed-damage animation; the totals still count the full value.
	/// </summary>
	public void ReduceHP(double value)
	{
        Debug.Log(name + "Damaged! " + value);
		string eff = "<color=#F99>HP -" + value + "</color>(" + HP;


		if(IsEnemy)
        {
            BattleController.Instance.BasicData.TotalDamage += value;
        }
        else
        {
            BattleController.Instance.BasicData.TotalDealtDamage += value;
        }

        BasicData.HP = NumberHelper.Range(0, HP - value, MaxHP);
		eff = eff + "->" + HP + ")";
		AddLog(eff);

        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }

        ThisEffectTarget.DoText(string.Format("<color=#F00>HP -{0}</color>", value));
        if(IsEnemy)
		{
			EnemyFigurePanel.Instance.ShakeForDamage();
		}
		ThisEffectTarget.DoFixDamage();


	}

	/// <summary>
	/// Bloodcurse turns the heal into fixed damage of the same amount through DealtDamage, so
	/// Shield can absorb it and heal totals are not touched.
	/// </summary>
	public void HealedHP(double value)
	{
		if(AilmentList.Is("Bloodcurse"))
		{
			DealtDamage(value, true);
			return;
		}

		// TotalHeal records the requested amount even when MaxHP caps the actual gain.
		if(!IsEnemy)
		{
			BattleController.Instance.BasicData.TotalHeal += value;
		}
		string eff = "<color=#0F0>HP +" + value + "</color>(" + HP;

		BasicData.HP = NumberHelper.Range(0, HP + value, MaxHP);
		eff = eff + "->" + HP + ")";
		AddLog(eff);

        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }

        ThisEffectTarget.DoText(string.Format("<color=#0F0>HP +{0}</color>", value));
		ThisEffectTarget.DoHeal();

	}


	/// <summary>
	/// Raises PP with 0 and MaxPP as bounds. The popup appears only when popup is true, and
	/// TotalHealPP records the requested amount for the player.
	/// </summary>
	public void HealedPP(double value, bool popup = false)
	{
		if(!IsEnemy)
		{
			BattleController.Instance.BasicData.TotalHealPP += value;
		}
		string eff = "<color=#FF0>PP +" + value + "</color>(" + PP;

		BasicData.PP = NumberHelper.Range(0, PP + value, MaxPP);
		eff = eff + "->" + PP + ")";
		AddLog(eff);

        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }
        if (popup)
		{
            ThisEffectTarget.DoText(string.Format("<color=#FB0>PP +{0}</color>", value));
			ThisEffectTarget.DoGood();
		}

	}

	/// <summary>
	/// Mirror of HealedPP; TotalUsedPP records the requested amount even when PP reaches 0 first.
	/// </summary>
	public void ReducePP(double value, bool popup = false)
	{
		if(!IsEnemy)
		{
			BattleController.Instance.BasicData.TotalUsedPP += value;
		}
		string eff = "<color=#FF0>PP -" + value + "</color>(" + PP;

		BasicData.PP = NumberHelper.Range(0, PP - value, MaxPP);
		eff = eff + "->" + PP + ")";
		AddLog(eff);

        if (!UserData.Instance.BasicData.SkipPopEffect)
        {
            ThisParamCon.SetPointsJustNow(this);
        }

		if(popup)
		{
            ThisEffectTarget.DoText(string.Format("<color=#B0B>PP -{0}</color>", value));
            ThisEffectTarget.DoBad();
		}

	}


	/// <summary>
	/// Adjusts an incoming ailment, blocks it with Immune or Resist if it is a bad status, and
	/// otherwise adds it as temporary and reports it. effect.value and effect.turn are overwritten
	/// with the adjusted figures, so later readers of the effect see them.
	/// </summary>
	public void AddNewAilment(BattleActionEffect effect)
	{
       	BattlerAilmentData ail = BattlerAilmentData.NewInstance(effect.ailment, effect.turn, effect.value);
        Debug.Log("AddNewAilment()1 value = " + effect.value);
        // When an enemy is the actor, rate-related values are scaled by this battler's DamageRate;
        // Poison 3 at rate 1.375 gives 4.125, rounded to 4.
        if (effect.Parent.ActUser.IsEnemy
            && ail.ThisMaster().HasValue
            && ail.ThisMaster().RateRelateValue)
        {
            effect.value = ail.Value = Mathf.Round((float)(effect.value * DamageRate));
        }
        // Defenseless and Unshielded shave Guard and Shield gains, not below 0; Guard 5 under
        // Defenseless 2 becomes 3.
        if(AilmentList.Is("Defenseless")
            && effect.ailment == "Guard")
        {
            effect.value = ail.Value = NumberHelper.Range(0, effect.value - AilmentList.Has("Defenseless"), int.MaxValue);
        }

        if (AilmentList.Is("Unshielded")
            && effect.ailment == "Shield")
        {
            effect.value = ail.Value = NumberHelper.Range(0, effect.value - AilmentList.Has("Unshielded"), int.MaxValue);
        }
        Debug.Log("AddNewAilment()2 value = " + effect.value);

        

        // Breakarmor on this battler disables both Immune and Resist.
        var hasBreakarmor = false;
		if(AilmentList.Is("Breakarmor"))
		{
            hasBreakarmor = true;
		}

        // Immune blocks bad statuses without spending anything. Resist is checked only without
        // Immune, blocks one status and loses a point. Popup text appears only while
        // BattleController.WaitingForEffect is set.
        if (AilmentList.Is("Immune") && ail.ThisMaster().BadStatus && !hasBreakarmor)
		{
			ThisEffectTarget.DoShield();
            AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_RESIST"), ail.ThisMaster().DispName));
			if(BattleController.WaitingForEffect){
				ThisEffectTarget.DoText(LangManager.GetString("TEXT_BATTLE_POP_RESIST"));
			}
		}
		else if(AilmentList.Is("Resist") && ail.ThisMaster().BadStatus && !hasBreakarmor)
		{
			AilmentList.ReduceTempValue ("Resist", 1);
			ThisEffectTarget.DoShield();
            AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_RESIST"), ail.ThisMaster().DispName));
			if(BattleController.WaitingForEffect){
				ThisEffectTarget.DoText(LangManager.GetString("TEXT_BATTLE_POP_RESIST"));
			}

			if(!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList(this);
			}
		}
		else
		{
			// The Guard and Shield totals are keyed on effect.key, not on the ailment name.
			if(!IsEnemy)
			{
				if(effect.key == "Guard")
				{
					BattleController.Instance.BasicData.TotalGuard += effect.value;
				}
				if(effect.key == "Shield")
				{
					BattleController.Instance.BasicData.TotalShield += effect.value;
				}
			}


			// Isolation forces every ailment that gets through to last 2 turns.
			if(AilmentList.Is("Isolation"))
			{
				effect.turn = ail.Turn = 2;
			}
			AilmentList.AddTemp(ail);
            string eff = string.Format(LangManager.GetString("TEXT_BATTLELOG_STATEMENT"), effect.value.ToString(), ail.ThisMaster().DispName, effect.turn.ToString());
            Debug.Log("AddNewAilment()3 value = " + effect.value);

            AddLog(eff);

            Debug.Log("AddNewAilment()4 value = " + effect.value);

            // Popup colour is red for bad and cyan for good, overridden by blue for Guard and
            // yellow for Shield.
            var pcolor = (ail.ThisMaster().BadStatus)  ? "F00" : "0FF";
			if(ail.ThisMaster().KeyString == "Guard")
			{
				pcolor = "33F";
			}
			else if(ail.ThisMaster().KeyString == "Shield")
			{
				pcolor = "FF0";
			}
			if (!UserData.Instance.BasicData.AutoEffectSkip)
			{
				ThisParamCon.SetAilmentList(this);
			}

			if(BattleController.WaitingForEffect){
				ThisEffectTarget.DoText(string.Format("<color=#{2}>+{1}{0}</color>", ail.ThisMaster().DispName, effect.value.ToString(), pcolor));
			}
            Debug.Log("AddNewAilment()5 value = " + effect.value);

        }

		// This animation also plays when Immune or Resist blocked the ailment, after their shield
		// effect.
		if(effect.ailment == "Guard")
        {
            ThisEffectTarget.DoGuard();
        }
        else if(effect.ailment == "Shield")
        {
            ThisEffectTarget.DoShield();
        }        
		else if(ail.ThisMaster().BadStatus)
        {
            ThisEffectTarget.DoBad();
        }
        else if(!ail.ThisMaster().BadStatus)
        {
            ThisEffectTarget.DoGood();
        }

	}

    /// <summary>
    /// Logs and plays the good animation however many statuses were cleared.
    /// </summary>
    public void ClearBadState()
    {
        AilmentList.ClearBadState();
        AddLog(LangManager.GetString("TEXT_BATTLELOG_CUREALL"));
        ThisEffectTarget.DoGood();

    }
    /// <summary>
    /// The log and popup appear only if something was removed, but the good animation plays either
    /// way.
    /// </summary>
    public void RemoveOneBadState()
    {
        var removed = AilmentList.RemoveOneBadState();
        if(!object.ReferenceEquals(removed, null))
        {
            AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_CURE"), removed.ThisMaster().DispName));
			if(BattleController.WaitingForEffect){
				ThisEffectTarget.DoText(string.Format("<color=#0F0>-{0}</color>", removed.ThisMaster().DispName));
			}
			
        }
		ThisEffectTarget.DoGood();
    }

    /// <summary>
    /// Dispelling follows the same pattern as the two curing methods above, with the bad animation.
    /// </summary>
    public void ClearGoodState()
    {
        AilmentList.ClearGoodState();
        AddLog(LangManager.GetString("TEXT_BATTLELOG_DISPELLALL"));
        ThisEffectTarget.DoBad();

    }
    public void RemoveOneGoodState()
    {
        var removed = AilmentList.RemoveOneGoodState();
        if (!object.ReferenceEquals(removed, null))
        {
            AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_DISPELL"), removed.ThisMaster().DispName));
			if(BattleController.WaitingForEffect){
				ThisEffectTarget.DoText(string.Format("<color=#F00>-{0}</color>", removed.ThisMaster().DispName));
			}
        }
		ThisEffectTarget.DoBad();
    }

    /// <summary>
    /// Clears only the temporary ailments and then has the list recompute; Passives are not touched
    /// here.
    /// </summary>
    public void ClearTotalState()
    {
        AilmentList.TempAilments.Clear();
        AilmentList.ResetCalcedList();
        AddLog(LangManager.GetString("TEXT_BATTLELOG_REFRESH"));
        ThisEffectTarget.DoGood();

    }

    /// <summary>
    /// For the player, BattleController also resets the next action after the hand is discarded;
    /// TrashAll below does the same.
    /// </summary>
    public void DiscardAll()
    {
        ThisEffectTarget.DoText(string.Format("<color=#{1}>{0}</color>", LangManager.GetString("WORD_DISCARD"), "999"));

        CardList.DiscardAll();
        if(!IsEnemy)
        {
            BattleController.Instance.ResetNextAction();
        }
    }

    public void TrashAll()
    {
        ThisEffectTarget.DoText(string.Format("<color=#{1}>{0}</color>", LangManager.GetString("WORD_TRASH"), "F00"));
		CardList.TrashAll();
        if (!IsEnemy)
        {
            BattleController.Instance.ResetNextAction();
        }
    }

    /// <summary>
    /// Passes a step of 1 to CardList.PastTurn, or 2 when the opponent has Vigilance and this
    /// battler has Clever.
    /// </summary>
    public void PastTurnForEnemyAct()
    {
		var reduce = 1;
		if( Opponent.AilmentList.Is("Vigilance") && AilmentList.Is("Clever"))
		{
			reduce = 2;
		}

        CardList.PastTurn(reduce);
    }

    /// <summary>
    /// Zeroing the first hand card's TurnCount lets it pass the EnableEnemyActionCards filter; an
    /// empty hand is left alone.
    /// </summary>
    public void PastTurnForAssalt()
    {
        var topCard = CardList.HandCards.FirstOrDefault();
        if (topCard != null)
        {
            topCard.TurnCount = 0;
        }
    }

    /// <summary>
    /// Cards whose countdown has reached 0 or below.
    /// </summary>
    public List<StoredCardData> EnableEnemyActionCards()
    {
        return CardList.HandCards.Where(c => c.TurnCount <= 0).ToList();
    }

    public void PastTurnForStatement()
    {
        AilmentList.PastTurn(1);
    }

    public void AddLog(string body)
    {
        BattleController.Instance.AddLog(this, body);
    }

    /// <summary>
    /// Lists each hand card's TurnCount, red at 1 or less, and puts a red Caution banner first when
    /// IsActCaution holds.
    /// </summary>
    public string EnemyActionTurnList()
    {
        List<string> turnStrs = new List<string>();
        bool flg = false;
        foreach(var card in CardList.HandCards)
        {
            turnStrs.Add(string.Format("<color={1}>{0}</color>", card.TurnCount, card.TurnCount <= 1 ? "#F00" : "#FFF"));
        }

        flg = IsActCaution();

        var msg = string.Format(LangManager.GetString("TEXT_BATTLE_ACT_LAST"), string.Join(",", turnStrs.ToArray()));
        if (flg)
        {
            msg = "<color=#F00><size=24>Caution!</size></color>\n" + msg;
        }
        return msg;
    }

    /// <summary>
    /// Caution holds when a card due within one turn has a DefaultCount of 3 or more, or when two
    /// or more cards are due. For example, TurnCounts 1, 4 and 0 with DefaultCount 2 each give
    /// caution because two cards are due.
    /// </summary>
    public bool IsActCaution()
    {
        int defCount = 0;
        foreach (var card in CardList.HandCards)
        {
            if (card.TurnCount <= 1 && card.DefaultCount >= 3)
            {
                return true;
            }
            if (card.TurnCount <= 1)
            {
                defCount++;
            }
        }
        if (defCount >= 2)
        {
            return true;
        }
        return false;
    }
}
