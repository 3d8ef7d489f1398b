/*
 * Turns one card record into values and display text. Typed properties read named columns through
 * the MasterBase getters. ActionList splits the DataJson column into per-action field lists. The
 * text builders walk those lists to produce Unity rich text: a compact stat line, rarity stars, a
 * full localized description, a tag-free one-line effect summary and a short keyword summary for
 * enemy actions. Localized strings come from LangManager, and status names and descriptions come
 * from StatementMaster records found through Masters.GetOneByCond. Two per-instance string caches
 * and one static lookup cache by card ID avoid rebuilding the same results.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class CardMaster : MasterBase
{
  /// <summary>
  /// Holds the result of CardFullText after its first build. It starts null, so the first read
  /// builds the text.
  /// </summary>
  private string _CardFullText;
  /// <summary>
  /// Holds the result of TextForEnemyAction. It starts empty, and that method treats an empty value
  /// as not yet built.
  /// </summary>
  private string _TextForEnemyAction = string.Empty;

  public CardMaster() { }

  /// <summary>
  /// Sets how many star slots CardRarity draws. Stars at or above Rarity up to this count are drawn
  /// dark.
  /// </summary>
  public static int CARD_RARITY_MAX = 4;

  /// <summary>
  /// Caches lookups for GetByID, keyed by card ID. Being static, it is shared by every CardMaster
  /// and survives for the whole program run.
  /// </summary>
  public static Dictionary<string, CardMaster> _IDStock = new Dictionary<string, CardMaster>();

  #region Property
  /// <summary>
  /// Each property below reads its own column by name through the MasterBase getters. Numeric
  /// columns come back as double, and the int properties truncate them with a cast.
  /// </summary>
  public string BGImage
  {
    get { return GetString("BGImage"); }
  }

  /// <summary>
  /// CardPackMaster and EarnWay read the sign of this value. Below zero selects a localized
  /// earn-way text, zero means no source, and above zero names a card pack series.
  /// </summary>
  public int SeriesNo
  {
    get { return (int)GetNumber("SeriesNo"); }
  }

  public int Rarity
  {
    get { return (int)GetNumber("Rarity"); }
  }
  public bool DropByRandom
  {
    get { return GetBool("DropByRandom"); }
  }
  public bool OnDict
  {
    get { return GetBool("OnDict"); }
  }
  public bool ForTreasure
  {
    get { return GetBool("ForTreasure"); }
  }
  public bool BadCard
  {
    get { return GetBool("BadCard"); }
  }
  public bool OnceOnly
  {
    get { return GetBool("OnceOnly"); }
  }
  public bool AutoPlay
  {
    get { return GetBool("AutoPlay"); }
  }
  public bool StoryAvailable
  {
    get { return GetBool("StoryAvailable"); }
  }
  public double FirstCard
  {
    get { return GetNumber("FirstCard"); }
  }
  public double PPCost
  {
    get { return GetNumber("PPCost"); }
  }
  public double NDamage
  {
    get { return GetNumber("NDamage"); }
  }
  public double FDamage
  {
    get { return GetNumber("FDamage"); }
  }
  public double Heal
  {
    get { return GetNumber("Heal"); }
  }
  public double Guard
  {
    get { return GetNumber("Guard"); }
  }
  public double Shield
  {
    get { return GetNumber("Shield"); }
  }
  public double DrawCard
  {
    get { return GetNumber("DrawCard"); }
  }
  public double BasicRepeat
  {
    get { return GetNumber("BasicRepeat"); }
  }
  public double BasicTurn
  {
    get { return GetNumber("BasicTurn"); }
  }
  public double FameCost
  {
    get { return GetNumber("FameCost"); }
  }
  public string DataJson
  {
    get { return GetString("DataJson"); }
  }
  /// <summary>
  /// Parses DataJson as a JSON array of strings and splits each string on commas. The first element
  /// of each list is the action key, and the rest are its arguments. For example,
  /// ["NDmgDeck,3,2","Refresh"] gives [["NDmgDeck","3","2"],["Refresh"]]. Each read parses DataJson
  /// again and returns a new list. Commas inside an argument cannot be escaped.
  /// </summary>
  public List<List<string>> ActionList
  {
    get
    {
      var ret = new List<List<string>>();

      var jsonObj = LitJson.JsonMapper.ToObject<string[]>(DataJson);
      foreach (var oneJsonObj in jsonObj)
      {
        ret.Add(oneJsonObj.Split(',').ToList());
      }

      return ret;
    }
  }

  /// <summary>
  /// Builds the compact stat line, with one coloured number per positive stat in a fixed order. A
  /// "+" in the same colour follows when a matching deck-based action key appears in ActionList.
  /// Example: NDamage 5, BasicRepeat 2 and one action give "5" in the damage colour, then "x2",
  /// then " *". The trailing star only shows that the card has extra actions.
  /// </summary>
  public string CardText
  {
    get
    {
      var ret = string.Empty;

      // Only the action keys matter here, so just the first field of each action is collected.
      var keyList = new List<string>();
      foreach (var oneAction in ActionList)
      {
        keyList.Add(oneAction.First());
      }

      if (this.NDamage > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.NDamage, "B00");
      }
      if (keyList.Contains("NDmgDeck"))
      {
        ret += string.Format("<color=#{1}>{0}</color>", "+", "B00");
      }
      if (this.FDamage > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.FDamage, "B0B");
      }
      if (keyList.Contains("FDmgDeck"))
      {
        ret += string.Format("<color=#{1}>{0}</color>", "+", "B0B");
      }
      if (this.Heal > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.Heal, "0F0");
      }
      if (keyList.Contains("HealDeck"))
      {
        ret += string.Format("<color=#{1}>{0}</color>", "+", "0F0");
      }
      if (this.Guard > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.Guard, "0FF");
      }
      if (keyList.Contains("GuardDeck"))
      {
        ret += string.Format("<color=#{1}>{0}</color>", "+", "0FF");
      }
      if (this.Shield > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.Shield, "FF0");
      }
      if (keyList.Contains("ShieldDeck"))
      {
        ret += string.Format("<color=#{1}>{0}</color>", "+", "FF0");
      }
      if (this.DrawCard > 0)
      {
        ret += string.Format("<color=#{1}>{0}</color>", this.DrawCard, "66F");
      }
      // The repeat marker appears only when BasicRepeat is above 1, so a single use shows nothing.
      if (this.BasicRepeat > 1)
      {
        ret += string.Format("<color=#{1}>x{0}</color>", this.BasicRepeat, "DDD");
      }
      if(ActionList.Count > 0)
      {
        ret += string.Format("<color=#{1}> {0}</color>", "*", "FFF");
      }

      return ret;
    }
  }

  /// <summary>
  /// Draws CARD_RARITY_MAX stars, with the unearned ones first in dark grey and the earned ones
  /// after them in RarityColor. Example: Rarity 2 gives "★★" dark, then "★★" in colour 0FF. With
  /// Rarity 0 all four stars are dark. If Rarity is above the maximum, the second loop never runs
  /// and every star is bright.
  /// </summary>
  public string CardRarity
  {
    get
    {
      var darkCol = string.Empty;
      var brightCol = string.Empty;

      for (int i = 0; i < Rarity; i++)
      {
        brightCol += "★";
      }
      for (int i = Rarity; i < CARD_RARITY_MAX; i++)
      {
        darkCol += "★";
      }

      return "<color=#333>" + darkCol + "</color>" + "<color=#" + this.RarityColor + ">" + brightCol + "</color>";
    }
  }

  /// <summary>
  /// Rarity 1, and any value outside 2 to 4 (including 0 and negatives), falls to the default
  /// colour.
  /// </summary>
  public string RarityColor
  {
    get
    {
      switch (this.Rarity)
      {
      case 4:
        return "F0F";
      case 3:
        return "FF0";
      case 2:
        return "0FF";
      case 1:
      default:
        return "FFF";
      }
    }
  }

  /// <summary>
  /// A negative SeriesNo picks a localized key from its absolute value, so -3 reads
  /// "WORD_CARD_EARN_WAY_3". Zero gives an empty string. A positive value shows the pack series
  /// name in that series' colour, or an empty string when GetSeries returns null.
  /// </summary>
  public string EarnWay
  {
    get
    {
      if (this.SeriesNo < 0)
      {
        return LangManager.GetString("WORD_CARD_EARN_WAY_" + (-this.SeriesNo));
      }
      switch (this.SeriesNo)
      {
      case 0:
        return string.Empty;
      }
      var cardSeries = CardPackMaster.GetSeries(this.SeriesNo);
      if (cardSeries == null)
      {
        return string.Empty;
      }
      return string.Format("<color=#{1}>{0}</color>", cardSeries.DispName, cardSeries.PackColor);
    }
  }

  /// <summary>
  /// Builds the full card description in three parts. The first is a header line with name, cost,
  /// stars, rarity number, source and bad-card note. The second is a line of basic effects. The
  /// third holds deck-based and special actions in ActionList order, followed by the collected
  /// extra text. The result is cached in _CardFullText, so later changes to the record or the
  /// language are not reflected.
  /// </summary>
  public string CardFullText
  {
    get
    {
      if (!string.IsNullOrEmpty(_CardFullText))
      {
        return _CardFullText;
      }

      //名前とかコストとか配置効果
      var text = "<size=20><color=#FB0>" + DispName + "</color></size> <color=#0FF>Cost: " + this.PPCost.ToString() + "</color> " + this.CardRarity + "(★" + this.Rarity + ") " + this.EarnWay + (this.BadCard ? LangManager.GetString("TEXT_CARD_IS_BAD_CARD") : string.Empty) + "\n";
      // Each basic effect is added only when its value is positive, and each is followed by a
      // space. Guard and Shield also pass BasicTurn as the second format argument.
      if (NDamage > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_N_DAMAGE"), this.NDamage) + " ";
      }
      if (FDamage > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_F_DAMAGE"), this.FDamage) + " ";
      }
      if (Heal > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_HEAL"), this.Heal) + " ";
      }
      if (Guard > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_GUARD"), this.Guard, this.BasicTurn) + " ";
      }
      if (Shield > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_SHIELD"), this.Shield, this.BasicTurn) + " ";
      }
      if (this.OnceOnly)
      {
        text += LangManager.GetString("TEXT_CARDTEXT_ONCEONLY") + " ";
      }
      // This first pass over the actions picks out only the discard and trash keys, so they sit on
      // the basic-effect line before the draw count.
      foreach (var oneAction in this.ActionList)
      {
        switch (oneAction.First())
        {
        case "DiscardAll":
          text += LangManager.GetString("TEXT_CARDTEXT_DISCARD_ALL") + " ";
          break;
        case "TrashAll":
          text += LangManager.GetString("TEXT_CARDTEXT_TRASH_ALL") + " ";
          break;
        }
      }
      if (DrawCard > 0)
      {
        text += string.Format(LangManager.GetString("TEXT_CARDTEXT_DRAWCARD"), this.DrawCard) + " ";
      }
      // The repeat marker is added only when BasicRepeat is above 1, matching CardText.
      if (BasicRepeat > 1)
      {
        text += "x" + this.BasicRepeat + " ";
      }

      text += "\n";

      // Collects text that goes after the deck-effect text: status descriptions and multi-line
      // special effects. It is appended as a whole once every action has been read.
      var extraEffectText = string.Empty;
      //特別な効果
      var ailmentName = string.Empty;
      var from = string.Empty;
      var to = string.Empty;
      // These variables are shared by all the switch cases below. Each case sets them before use,
      // so a value from an earlier action never leaks into a later one.
      var n = 0d;
      var count = 0d;
      var guardNum = 0d;
      StatementMaster ailmentState = null;
      foreach (var oneAction in this.ActionList)
      {
        switch (oneAction.First())
        {
        case "NDmgDeck":
          // Fields 1 and 2 are the amount and the repeat count. int.Parse throws on a non-integer,
          // and Skip(n).First() throws if the action has too few fields. Only a count above 1 adds
          // a marker, so count 3 gives "x3" and count 1 gives an empty string.
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_NDMGDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "FDmgDeck":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_FDMGDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "HealDeck":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_HEALDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "ShieldDeck":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          // Shield and Guard deck actions take a third numeric field. It is passed as the second
          // format argument, and the repeat marker becomes the third.
          guardNum = int.Parse(oneAction.Skip(3).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_SHIELDDECK"), n.ToString(), guardNum.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "GuardDeck":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          guardNum = int.Parse(oneAction.Skip(3).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_GUARDDECK"), n.ToString(), guardNum.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "SelfDmg":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_SELFDMG"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "OppoHeal":
          n = int.Parse(oneAction.Skip(1).First());
          count = int.Parse(oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_OPPOHEAL"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
          break;
        case "ailment":
          // Ailment fields are: [1] target, where "self" picks WORD_SELF and any other value picks
          // WORD_OPPO; [2] the status key; [3] an amount shown only when the status HasValue; [4]
          // passed as the fourth format argument. The status name and description are also queued
          // as a coloured line in the extra text.
          ailmentState = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == oneAction.Skip(2).First());
          text += string.Format(LangManager.GetString("TEXT_CARDTEXT_AILMENT"), (oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO")), ailmentState.HasValue ? oneAction.Skip(3).First() : string.Empty, ailmentState.DispName, oneAction.Skip(4).First()) + " ";
          extraEffectText += "\n<color=#F0F>" + ailmentState.DispName + ":</color>" + ailmentState.DispDesc;
          break;
        case "Convert":
          from = oneAction.Skip(2).First();
          to = oneAction.Skip(3).First();
          // Convert fields are: [1] target, [2] source status key, [3] result status key, and [4]
          // and [5] numbers. The numbers are parsed with InvariantCulture, so "1.5" reads the same
          // under any system locale. Both status keys must match a StatementMaster record, because
          // DispName is read from each.
          count = double.Parse(oneAction.Skip(4).First(), CultureInfo.InvariantCulture);
          guardNum = double.Parse(oneAction.Skip(5).First(), CultureInfo.InvariantCulture);
          StatementMaster fromState = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == from);
          StatementMaster toState = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == to);
          extraEffectText += "\n" + string.Format(LangManager.GetString("TEXT_CARDTEXT_CONVERT"), oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"), fromState.DispName, count, toState.DispName, guardNum);
          break;
        case "Transfer":
          from = oneAction.Skip(2).First();
          to = oneAction.Skip(3).First();
          count = double.Parse(oneAction.Skip(4).First(), CultureInfo.InvariantCulture);
          guardNum = double.Parse(oneAction.Skip(5).First(), CultureInfo.InvariantCulture);
          StatementMaster fromMaster = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == from);
          StatementMaster toMaster = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == to);
          // Transfer passes the same arguments as Convert plus a sixth, the opposite side of field
          // [1]. For example, "self" sends WORD_SELF as the first argument and WORD_OPPO as the
          // last.
          extraEffectText += "\n" + string.Format(LangManager.GetString("TEXT_CARDTEXT_TRANSFER"), oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"), fromMaster.DispName, count, toMaster.DispName, guardNum, oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_OPPO") : LangManager.GetString("WORD_SELF"));
          break;
        case "CureState":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_CURE");
          break;
        case "CureStateAll":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_CUREALL");
          break;
        case "ReturnPile":
          n = int.Parse(oneAction.Skip(1).First());
          // ReturnPile text is followed by a space instead of starting with a newline, so it
          // continues the current line of the extra text.
          extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_RETURNPILE"), n.ToString()) + " ";
          break;
        case "Dispell":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_DISPELL");
          break;
        case "DispellAll":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_DISPELLALL");
          break;
        case "Refresh":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_REFRESH");
          break;
        case "OppoRefresh":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_OPPOREFRESH");
          break;
        case "Falling":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_FALLING");
          break;
        case "OppoTrash":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_OPPOTRASH");
          break;
        case "Shuffle":
          extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_SHUFFLE");
          break;
        case "ReducedPP":
          n = double.Parse(oneAction.Skip(1).First(), CultureInfo.InvariantCulture);
          extraEffectText += "\n" + string.Format(LangManager.GetString("TEXT_CARDTEXT_REDUCE_PP"), n.ToString());
          break;
        }
      }

      // Guard and Shield status descriptions are added only for cards with no actions at all. Any
      // action, even one unrelated to guarding, leaves these descriptions out.
      if (this.ActionList.Count == 0)
      {
        if (this.Guard > 0)
        {
          StatementMaster m = Masters.GetOneByCond<StatementMaster>(m2 => m2.KeyString == "Guard");
          extraEffectText += "\n<color=#F0F>" + m.DispName + ":</color>" + m.DispDesc;
        }
        if (this.Shield > 0)
        {
          StatementMaster m = Masters.GetOneByCond<StatementMaster>(m2 => m2.KeyString == "Shield");
          extraEffectText += "\n<color=#F0F>" + m.DispName + ":</color>" + m.DispDesc;
        }
      }
      if (!string.IsNullOrEmpty(extraEffectText))
      {
        text += (extraEffectText);
      }
      _CardFullText = text;
      return text;
    }
  }
  #endregion
  /// <summary>
  /// Builds the deck-based and special effect text again without caching and without the status
  /// description lines. It then strips rich-text tags and turns newlines into tabs so the result
  /// fits on one line. The action keys it handles are the ones listed in its switch. Keys not
  /// listed there, such as Transfer, ReturnPile and ReducedPP, add nothing here.
  /// </summary>
  public string ExtraEffectText()
  {
    var extraEffectText = string.Empty;
    foreach (var oneAction in this.ActionList)
    {
      switch (oneAction.First())
      {
      case "NDmgDeck":
        // n, count and guardNum are declared in the first cases that use them and share the
        // switch's scope. Later cases only assign them.
        int n = int.Parse(oneAction.Skip(1).First());
        int count = int.Parse(oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_NDMGDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "FDmgDeck":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_FDMGDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "HealDeck":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_HEALDECK"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "ShieldDeck":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        int guardNum = int.Parse(oneAction.Skip(3).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_SHIELDDECK"), n.ToString(), guardNum.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "GuardDeck":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        guardNum = int.Parse(oneAction.Skip(3).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_GUARDDECK"), n.ToString(), guardNum.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "SelfDmg":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_SELFDMG"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "OppoHeal":
        n = int.Parse(oneAction.Skip(1).First());
        count = int.Parse(oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_OPPOHEAL"), n.ToString(), count > 1 ? "x" + count.ToString() : string.Empty) + " ";
        break;
      case "ailment":
        StatementMaster ailmentState = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == oneAction.Skip(2).First());
        extraEffectText += string.Format(LangManager.GetString("TEXT_CARDTEXT_AILMENT"), (oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO")), ailmentState.HasValue ? oneAction.Skip(3).First() : string.Empty, ailmentState.DispName, oneAction.Skip(4).First()) + " ";
        break;
      case "Convert":
        string from = oneAction.Skip(2).First();
        string to = oneAction.Skip(3).First();
        double origin = double.Parse(oneAction.Skip(4).First(), CultureInfo.InvariantCulture);
        double toNum = double.Parse(oneAction.Skip(5).First(), CultureInfo.InvariantCulture);
        StatementMaster fromMaster = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == from);
        StatementMaster toMaster = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == to);
        extraEffectText += "\n" + string.Format(LangManager.GetString("TEXT_CARDTEXT_CONVERT"), oneAction.Skip(1).First() == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"), fromMaster.DispName, origin, toMaster.DispName, toNum);
        break;
      case "CureState":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_CURE");
        break;
      case "CureStateAll":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_CUREALL");
        break;
      case "Dispell":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_DISPELL");
        break;
      case "DispellAll":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_DISPELLALL");
        break;
      case "Refresh":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_REFRESH");
        break;
      case "OppoRefresh":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_OPPOREFRESH");
        break;
      case "Falling":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_FALLING");
        break;
      case "OppoTrash":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_OPPOTRASH");
        break;
      case "Shuffle":
        extraEffectText += "\n" + LangManager.GetString("TEXT_CARDTEXT_SHUFFLE");
        break;
      }
    }

    // The lazy pattern removes each tag on its own. "<color=#F0F>A</color>B" becomes "AB" instead
    // of matching from the first "<" to the last ">".
    var regexp = "<.*?>";
    extraEffectText = System.Text.RegularExpressions.Regex.Replace(extraEffectText, regexp, string.Empty);
    // Example: "\nCure\nShuffle" turns into "\tCure\tShuffle".
    extraEffectText = extraEffectText.Replace("\n", "\t");

    return extraEffectText;
  }

  /// <summary>
  /// Builds a short summary of keywords with a leading space before each one. A high-power tag and
  /// basic guard, shield and heal tags come first, then keywords for each action in ActionList
  /// order, and finally the status names from ailment, Convert and Transfer actions. The result is
  /// cached in _TextForEnemyAction. A card that produces no keywords leaves the cache empty, so it
  /// is rebuilt on every call.
  /// </summary>
  public string TextForEnemyAction()
  {
    var totalAilmentLi = new List<string>();
    if (string.IsNullOrEmpty(_TextForEnemyAction))
    {
      _TextForEnemyAction = string.Empty;
      // Counts total output over all repeats. NDamage 4 with BasicRepeat 3 gives 12, which passes.
      // 3 with 3 gives 9, which does not. A BasicRepeat of 0 makes every product here zero, so
      // none of these four tags appear.
      if (NDamage * BasicRepeat >= 10 || FDamage * BasicRepeat >= 10)
      {
        _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_HIGH_POWER");
      }
      if (Guard * BasicRepeat > 0)
      {
        _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_GUARD_SIMPLE");
      }
      if (Shield * BasicRepeat > 0)
      {
        _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_SHIELD_SIMPLE");
      }
      if (Heal * BasicRepeat > 0)
      {
        _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_HEAL_SIMPLE");
      }
      // GuardDeck, ShieldDeck and HealDeck can repeat a tag already added above, so the same word
      // may appear twice.
      foreach (var oneAction in this.ActionList)
      {
        switch (oneAction.First())
        {
        case "GuardDeck":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_GUARD_SIMPLE");
          break;
        case "ShieldDeck":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_SHIELD_SIMPLE");
          break;
        case "HealDeck":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_HEAL_SIMPLE");
          break;
        case "ailment":
          // Status names are collected without repeats and added after every other keyword, in the
          // order they were first found.
          StatementMaster ailmentState = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == oneAction.Skip(2).First());
          if (!totalAilmentLi.Contains(ailmentState.DispName))
          {
            totalAilmentLi.Add(ailmentState.DispName);
          }
          break;
        case "Convert":
        case "Transfer":
          // Convert and Transfer list only their result status from field [3], not the source
          // status.
          string to = oneAction.Skip(3).First();
          StatementMaster toMaster = Masters.GetOneByCond<StatementMaster>(m => m.KeyString == to);
          if (!totalAilmentLi.Contains(toMaster.DispName))
          {
            totalAilmentLi.Add(toMaster.DispName);
          }
          break;
        case "CureState":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_CURE");
          break;
        case "CureStateAll":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_CUREALL");
          break;
        case "Dispell":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_DISPELL");
          break;
        case "DispellAll":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_DISPELLALL");
          break;
        case "Refresh":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_REFRESH");
          break;
        case "OppoRefresh":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_OPPOREFRESH");
          break;
        case "Falling":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_FALLING");
          break;
        case "OppoTrash":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_OPPOTRASH");
          break;
        case "Shuffle":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_SHUFFLE");
          break;
        case "ReturnPile":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_SHUFFLE");
          break;
        case "ReducedPP":
          _TextForEnemyAction += " " + LangManager.GetString("TEXT_CARDTEXT_REDUCED_PP");
          break;
        }
      }

      if (totalAilmentLi.Count > 0)
      {
        foreach (var s in totalAilmentLi)
        {
          _TextForEnemyAction += " " + s;
        }
      }

      totalAilmentLi.Clear();
      totalAilmentLi = null;
    }

    return _TextForEnemyAction;
  }

  /// <summary>
  /// Returns the cached CardMaster for an ID, asking Masters the first time. When the stored entry
  /// is null, the lookup runs again. A missing ID is therefore re-queried on every call instead of
  /// being treated as known to be absent, and the null result is still returned.
  /// </summary>
  public static CardMaster GetByID(string CardID)
  {
    if (!_IDStock.ContainsKey(CardID))
    {
      _IDStock[CardID] = Masters.GetByID<CardMaster>(CardID);
    }
    if (object.ReferenceEquals(_IDStock[CardID], null))
    {
      _IDStock[CardID] = Masters.GetByID<CardMaster>(CardID);
    }
    return _IDStock[CardID];
  }
}
