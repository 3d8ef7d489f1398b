/*
 * Applies one keyed card effect to a battler or its opponent, then hands control back through a
 * delayed callback. A caller sets key, value and the other public fields, links Parent, and calls
 * RunEffect with the acting battler. RunEffect switches on key, reads and changes state on the
 * user, its Opponent and shared singletons, and adds damage totals to Parent. It always finishes
 * by scheduling the OnEnd callback, with a short pause that is dropped when pop effects are
 * skipped, when nothing happened, or when the battle controller is not waiting on effects.
 * CheckStatementAction is separate: it remembers which statement keys this effect has already
 * handled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One effect belonging to a BattleAction, chosen by its key string and carried out by RunEffect
/// against the acting battler.
/// </summary>
public class
BattleActionEffect
{
    /// <summary>
    /// These strings are matched against key in RunEffect. An "-ed" form swaps who is affected
    /// compared with its base form: NDamage hits the opponent but NDamaged hits the user, and Heal
    /// heals the user but Healed heals the opponent. A key with no case in the switch changes
    /// nothing and still schedules OnEnd after the default wait.
    /// </summary>
    public const string ACTION_NAME_NDAMAGE = "NDamage";
    public const string ACTION_NAME_FDAMAGE = "FDamage";
    public const string ACTION_NAME_HEAL = "Heal";
    public const string ACTION_NAME_GUARD = "Guard";
    public const string ACTION_NAME_SHIELD = "Shield";
    public const string ACTION_NAME_SHIELDED = "Shielded";
    public const string ACTION_NAME_DRAWCARD = "DrawCard";
    public const string ACTION_NAME_GAINAILMENT = "GainAilment";
    public const string ACTION_NAME_ADDAILMENT = "AddAilment";
    public const string ACTION_NAME_CONVERT = "Convert";
    public const string ACTION_NAME_DISCARDALL = "DiscardAll";
    public const string ACTION_NAME_TRASHALL = "TrashAll";
    public const string ACTION_NAME_CURESTATE = "CureState";
    public const string ACTION_NAME_CURESTATEALL = "CureStateAll";
    public const string ACTION_NAME_DISPELL = "Dispell";
    public const string ACTION_NAME_DISPELLALL = "DispellAll";
    public const string ACTION_NAME_REFRESH = "Refresh";
    public const string ACTION_NAME_OPPOREFRESH = "OppoRefresh";
    public const string ACTION_NAME_HEALPP = "HealPP";
    public const string ACTION_NAME_SHUFFLE = "Shuffle";
    public const string ACTION_NAME_OPPOTRASH = "OppoTrash";
    public const string ACTION_NAME_FALLING = "Falling";
    public const string ACTION_NAME_REDUCEPP = "ReducePP";
    public const string ACTION_NAME_NDAMAGED = "NDamaged";
    public const string ACTION_NAME_FDAMAGED = "FDamaged";
    public const string ACTION_NAME_DIRECT_DEATH = "DirectDeath";
    public const string ACTION_NAME_REDUCEDPP = "ReducedPP";
    public const string ACTION_NAME_HEALED = "Healed";
    public const string ACTION_NAME_RANKER = "Ranker";
    public const string ACTION_NAME_SET_HP = "SetHP";
    public const string ACTION_NAME_GAIN_CURSE = "GainCurse";
    public const string ACTION_NAME_TRANSFER = "Transfer";
    public const string ACTION_NAME_NDMGDECK = "NDmgDeck";
    public const string ACTION_NAME_SELFDMG = "SelfDmg";
    public const string ACTION_NAME_FDMGDECK = "FDmgDeck";
    public const string ACTION_NAME_SHIELDDECK = "ShieldDeck";
    public const string ACTION_NAME_HEALDECK = "HealDeck";
    public const string ACTION_NAME_RETURNPILE = "ReturnPile";
    public const string ACTION_NAME_OPPOHEAL = "OppoHeal";
    public const string ACTION_NAME_GUARDDECK = "GuardDeck";

    /// <summary>
    /// Damage totals are added here, so it must be set before RunEffect runs any damage or
    /// negative-heal case. DamageCount and DamageSum track hits on the opponent, while DamagedCount
    /// and DamagedSum track hits taken by the user.
    /// </summary>
    public BattleAction Parent;
    public string
        key;
    public string
        ailment;
    /// <summary>
    /// Read only by HealPP, where the value "turn" switches off the Bewitching inversion and passes
    /// false to HealedPP.
    /// </summary>
    public string
        target;
    /// <summary>
    /// The effect's amount. GainCurse and ReturnPile cast it to int. AddAilment can overwrite it in
    /// place.
    /// </summary>
    public double
        value;
    public double
        turn;
    /// <summary>
    /// Set from the OnEnd argument on every run. The delayed call at the end uses the argument
    /// directly.
    /// </summary>
    private UnityEngine.Events.UnityAction
        OnEndAct;
    private static Dictionary<string, int>
        qd;

    /// <summary>
    /// Statement keys this instance has already handled. Only CheckStatementAction adds to it, and
    /// nothing here clears it.
    /// </summary>
    public List<string>
        FinishedStatement = new List<string>();

    public BattleActionEffect ()
    {
    }

    /// <summary>
    /// Runs the effect for user and always schedules OnEnd exactly once, even for an unknown key.
    /// The caller should wait for OnEnd before starting the next effect.
    /// </summary>
    public void
    RunEffect (BattlerData user, UnityEngine.Events.UnityAction OnEnd)
    {
        OnEndAct = OnEnd;
        // Default pause before OnEnd. Most cases set it to zero when SkipPopEffect is on, or when
        // the target cannot be attacked so there is nothing to show.
        float waitTime = 0.3f;
        // Replaced by the computed damage or heal in the cases that read it.
        double amount = 0.3f;
        switch (key) {
        case ACTION_NAME_NDAMAGE:
            // The attack cases go through only if the side taking the effect can be attacked.
            // Otherwise nothing changes and the wait is dropped.
            if (user.Opponent.CanAttacked ()) {
                amount = user.GetNDamage (value);
                Parent.DamageCount++;
                // The false flag marks normal damage; FDamage passes true. The amount DealtDamage
                // returns, not the requested amount, is added to DamageSum.
                Parent.DamageSum += user.Opponent.DealtDamage (amount, false);
                // The attacker's After hook runs before the defender's. Both receive this effect
                // so they can read key and value.
                user.AfterNDamage (this);
                user.Opponent.AfterNDamaged (this);
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
         break;
        case ACTION_NAME_FDAMAGE:
            if (user.Opponent.CanAttacked ()) {
                amount = user.GetFDamage (value);
                Parent.DamageCount++;
                Parent.DamageSum += user.Opponent.DealtDamage (amount, true);
                user.AfterFDamage (this);
                user.Opponent.AfterFDamaged (this);
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        // Mirror of NDamage: the opponent's damage formula is applied to the user, and the result
        // counts toward DamagedCount and DamagedSum.
        case ACTION_NAME_NDAMAGED:
            if (user.CanAttacked ()) {
                amount = user.Opponent.GetNDamage (value);
                Parent.DamagedCount++;
                Parent.DamagedSum += user.DealtDamage (amount, false);
                user.Opponent.AfterNDamage (this);
                user.AfterNDamaged (this);
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_FDAMAGED:
            if (user.CanAttacked ()) {
                amount = user.Opponent.GetFDamage (value);
                Parent.DamagedCount++;
                Parent.DamagedSum += user.DealtDamage (amount, true);
                user.Opponent.AfterFDamage (this);
                user.AfterFDamaged (this);
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_DIRECT_DEATH:
            // Sets HP straight to zero, bypassing DealtDamage, so no damage is added to Parent's
            // totals. The "Deathcurse" statement name is logged and shown in red.
            if (user.CanAttacked ()) {
                StatementMaster s = StatementMaster.GetByKey ("Deathcurse");
                user.AddLog (string.Format ("<color=#F00>{0}</color>", s.DispName));
                user.ThisEffectTarget.DoText (string.Format ("<color=#F00>{0}</color>", s.DispName));
                user.HP = 0;
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_HEAL:
            if (user.CanAttacked ()) {
                amount = user.GetHeal (value);
                // A negative heal counts as force damage. For example, if GetHeal returns -5,
                // DealtDamage(5, true) runs, and the result is added to DamagedCount and
                // DamagedSum with the FDamage hooks instead of the heal hooks.
                if (amount >= 0) {
                    user.HealedHP (amount);
                    user.AfterHealed (this);
                } else {
                    Parent.DamagedCount++;
                    Parent.DamagedSum += user.DealtDamage (-amount, true);
                    user.Opponent.AfterFDamage (this);
                    user.AfterFDamaged (this);
                }
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_SET_HP:
            // Writes HP directly, with no CanAttacked check, no hooks and no pause.
            user.HP = value;
            waitTime = 0f;
            break;
        case ACTION_NAME_HEALED:
            // Heals the opponent. A negative result becomes force damage on the opponent and is
            // added to DamageCount and DamageSum.
            if (user.Opponent.CanAttacked ()) {
                amount = user.Opponent.GetHeal (value);
                if (amount >= 0) {
                    user.Opponent.HealedHP (amount);
                    user.Opponent.AfterHealed (this);
                } else {
                    Parent.DamageCount++;
                    Parent.DamageSum += user.Opponent.DealtDamage (-amount, true);
                    user.AfterFDamage (this);
                    user.Opponent.AfterFDamaged (this);
                }
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_HEALPP:
            if (user.CanAttacked ()) {
                // Bewitching turns a PP heal into a PP loss of the same value, unless target is
                // "turn".
                if (target != "turn" && user.AilmentList.Is ("Bewitching")) {
                    user.ReducePP (value, true);
                    user.AfterReducedPP (this);
                } else {
                    user.HealedPP (value, target != "turn");
                    user.AfterPPHealed (this);
                }
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_REDUCEPP:
            if (user.CanAttacked ()) {
                // The opponent's Bewitching turns this PP loss into a PP gain for the opponent.
                if (user.Opponent.AilmentList.Is ("Bewitching")) {
                    user.Opponent.HealedPP (value, true);
                    user.Opponent.AfterPPHealed (this);
                } else {
                    user.Opponent.ReducePP (value, true);
                    user.Opponent.AfterReducedPP (this);
                }
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_REDUCEDPP:
            if (user.CanAttacked ()) {
                // Same inversion as ReducePP, but applied to the user's own PP and the user's own
                // Bewitching.
                if (user.AilmentList.Is ("Bewitching")) {
                    user.HealedPP (value, true);
                    user.AfterPPHealed (this);
                } else {
                    user.ReducePP (value, true);
                    user.AfterReducedPP (this);
                }
                if (UserData.Instance.BasicData.SkipPopEffect) {
                    waitTime = 0f;
                }
            } else {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_GAIN_CURSE:
            // value is cast to int as the number of random curse cards sent to the discard pile.
            // The card counters are then refreshed.
            user.CardList.AddRandomCurseToDiscard ((int)value);
            user.ThisParamCon.SetCardCounts (user);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_GUARD:
            // Guard and Shield both add this effect as an ailment on the user. They differ only in
            // the After hook called.
            user.AddNewAilment (this);
            user.AfterGuard (this);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_SHIELD:
            user.AddNewAilment (this);
            user.AfterShield (this);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_SHIELDED:
            user.Opponent.AddNewAilment (this);
            user.Opponent.AfterShield (this);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_DRAWCARD:
            // The draw happens only if the user can be attacked. The pause is always zero whether
            // or not it did.
            if (user.CanAttacked ()) {
                user.DoDrawCardEffect (this);
                user.AfterDrawCard (this);
            }
            waitTime = 0f;
            break;
        case ACTION_NAME_GAINAILMENT:
            user.AddNewAilment (this);
            user.AfterAilment (this);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_ADDAILMENT:
            // Chivalry lowers value by the user's Chivalry count before the ailment reaches the
            // opponent. For example, value 3 with a count of 2 leaves 1, and the ailment is
            // applied. The reduced number is written back into value, so running this effect again
            // starts from 1.
            if (user.AilmentList.Is ("Chivalry")) {
                value = NumberHelper.Range (0, value - user.AilmentList.Has ("Chivalry"), int.MaxValue);
            }
            // Zero or less means nothing is applied, but the pop-effect wait still follows the
            // usual rule.
            if (value > 0) {
                user.Opponent.AddNewAilment (this);
                user.Opponent.AfterAilment (this);
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_CONVERT:
        // No state changes here; only the timing rule runs.
        case ACTION_NAME_TRANSFER:
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_DISCARDALL:
            // A user with Sticking keeps its cards. Otherwise every card is discarded, the discard
            // is logged, the counters are refreshed, and the tutorial with arguments 11, 9 is
            // opened.
            if (!user.AilmentList.Is ("Sticking")) {
                user.DiscardAll ();
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_DISCARD_ALL"));
                user.ThisParamCon.SetCardCounts (user);
                UserData.Instance.OpenTutorial (11, 9);
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_TRASHALL:
            // Plating blocks TrashAll in the same way Sticking blocks DiscardAll.
            if (!user.AilmentList.Is ("Plating")) {
                user.TrashAll ();
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_TRASH_ALL"));
                UserData.Instance.OpenTutorial (11, 9);
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_CURESTATE:
            // Removes one bad state from the user. The ailment display is then refreshed so it
            // matches the list.
            if (user.CanAttacked ()) {
                user.RemoveOneBadState ();
                user.ThisParamCon.SetAilmentList (user);
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_CURE"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_CURESTATEALL:
            if (user.CanAttacked ()) {
                user.ClearBadState ();
                user.ThisParamCon.SetAilmentList (user);
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_CUREALL"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_DISPELL:
            // Removes one good state from the opponent and logs it on the opponent's log.
            if (user.Opponent.CanAttacked ()) {
                user.Opponent.RemoveOneGoodState ();
                user.Opponent.ThisParamCon.SetAilmentList (user.Opponent);
                user.Opponent.AddLog (LangManager.GetString ("TEXT_CARDTEXT_DISPELL"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_DISPELLALL:
            if (user.Opponent.CanAttacked ()) {
                user.Opponent.ClearGoodState ();
                user.Opponent.ThisParamCon.SetAilmentList (user.Opponent);
                user.Opponent.AddLog (LangManager.GetString ("TEXT_CARDTEXT_DISPELLALL"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_REFRESH:
            // ClearTotalState is used here, not the bad-only or good-only clear.
            if (user.CanAttacked ()) {
                user.ClearTotalState ();
                user.ThisParamCon.SetAilmentList (user);
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_REFRESH"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_OPPOREFRESH:
            // Clears the opponent's states, but the message goes on the user's log.
            if (user.Opponent.CanAttacked ()) {
                user.Opponent.ClearTotalState ();
                user.Opponent.ThisParamCon.SetAilmentList (user.Opponent);
                user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_OPPOREFRESH"));
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_SHUFFLE:
            // Adds to a battle-wide shuffle counter held on BattleController before shuffling the
            // user's cards.
            BattleController.Instance.BasicData.TotalShuffled++;
            user.CardList.ShuffleTotal ();
            user.AddLog (LangManager.GetString ("TEXT_CARDTEXT_SHUFFLE"));
            user.ThisParamCon.SetCardCounts (user);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_RETURNPILE:
            // value is cast to int as the card count, and the uncast value is formatted into the
            // log text.
            user.CardList.ReturnCards ((int)value);
            user.AddLog (string.Format (LangManager.GetString ("TEXT_CARDTEXT_RETURNPILE"), value.ToString ()));
            user.ThisParamCon.SetCardCounts (user);
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_OPPOTRASH:
            // The opponent-side TrashAll, blocked by the opponent's Plating.
            if (!user.Opponent.AilmentList.Is ("Plating")) {
                user.Opponent.TrashAll ();
                user.Opponent.AddLog (LangManager.GetString ("TEXT_CARDTEXT_TRASH_ALL"));
                UserData.Instance.OpenTutorial (11, 9);
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        case ACTION_NAME_FALLING:
            // The opponent-side DiscardAll, blocked by the opponent's Sticking.
            if (!user.Opponent.AilmentList.Is ("Sticking")) {
                user.Opponent.DiscardAll ();
                user.Opponent.AddLog (LangManager.GetString ("TEXT_CARDTEXT_DISCARD_ALL"));
                user.Opponent.ThisParamCon.SetCardCounts (user.Opponent);
                UserData.Instance.OpenTutorial (11, 9);
            }
            if (UserData.Instance.BasicData.SkipPopEffect) {
                waitTime = 0f;
            }
            break;
        }
        // If the controller is not waiting on effects, the pause is dropped for every key,
        // whatever the case chose.
        if (!BattleController.WaitingForEffect) {
            waitTime = 0f;
        }
        // OnEnd is always handed to AsyncManager, even with a zero wait, so it may not run before
        // RunEffect returns.
        AsyncManager.AddDelayedAction (waitTime, OnEnd);
    }

    /// <summary>
    /// Returns true only the first time a given statement key is checked on this instance and
    /// records it. Later calls with the same key return false. The parameter hides the key field.
    /// </summary>
    public bool
    CheckStatementAction (string key)
    {
        if (!FinishedStatement.Contains (key)) {
            FinishedStatement.Add (key);
            return true;
        }
        return false;
    }
}
