/*
 * Describes one status or passive row. The constants name KeyString values, the properties read
 * the row's flags and rank, and GetByKey finds a row by its key.
 */
using UnityEngine;

public class StatementMaster : MasterBase {
	
	/// <summary>
	/// Comparisons against KeyString use ==, which is ordinal and case-sensitive, so each constant
	/// must match the data exactly, including mixed-case ones such as SelfControl. Being const,
	/// each value is baked into every use at compile time.
	/// </summary>
	public const string KEY_REPEAT = "Repeat";
	public const string KEY_IMMUNE = "Immune";
	public const string KEY_CORRUPTION = "Corruption";
	public const string KEY_MIASMA = "Miasma";
	public const string KEY_SPRINT = "Sprint";
	public const string KEY_VOIDFOOT = "Voidfoot";
	public const string KEY_CURSEBACK = "Curseback";
	public const string KEY_RISKBLOOD = "Riskblood";
	public const string KEY_ROBUST = "Robust";
	public const string KEY_CHAKRA = "Chakra";
	public const string KEY_HOLYATTACK = "Holyattack";
	public const string KEY_IRONBODY = "Ironbody";
	public const string KEY_CHASING = "Chasing";
	public const string KEY_REVIVAL = "Revival";
	public const string KEY_OBLIVION = "Oblivion";
	public const string KEY_SPELLBLADE = "Spellblade";
	public const string KEY_ASSAULT = "Assault";
	public const string KEY_DESTRUCTION = "Destruction";
	public const string KEY_SANCTUARY = "Sanctuary";
	public const string KEY_PLATING = "Plating";
	public const string KEY_STICKING = "Sticking";
	public const string KEY_LUCKY = "Lucky";
	public const string KEY_CHARGING = "Charging";
	public const string KEY_REST = "Rest";
	public const string KEY_ARTOFWAR = "Artofwar";
	public const string KEY_SHIELDATTACK = "Shieldattack";
	public const string KEY_PENETRATE = "Penetrate";
	public const string KEY_DRAINLIFE = "Drainlife";
	public const string KEY_SAFEGUARD = "Safeguard";
	public const string KEY_VENOM = "Venom";
	public const string KEY_REFLECT = "Reflect";
	public const string KEY_RECOVERY = "Recovery";
	public const string KEY_FORTITUDE = "Fortitude";
	public const string KEY_BLINK = "Blink";
	public const string KEY_GIANT = "Giant";
	public const string KEY_FULLTHROTTLE = "Fullthrottle";
	public const string KEY_DEFENSE = "Defense";
	public const string KEY_SPELLATTACK = "Spellattack";
	public const string KEY_INSPIRE = "Inspire";
	public const string KEY_VIGILANCE = "Vigilance";
	public const string KEY_RESIST = "Resist";
	public const string KEY_ENPOWER = "Enpower";
	public const string KEY_GUARD = "Guard";
	public const string KEY_SHIELD = "Shield";
	public const string KEY_EXHAUST = "Exhaust";
	public const string KEY_BLOODSHED = "Bloodshed";
	public const string KEY_DESPAIR = "Despair";
	public const string KEY_BLIGHT = "Blight";
	public const string KEY_BLOODCURSE = "Bloodcurse";
	public const string KEY_KARMA = "Karma";
	public const string KEY_DEATHCURSE = "Deathcurse";
	public const string KEY_PYGMY = "Pygmy";
	public const string KEY_FRACTURE = "Fracture";
	public const string KEY_ASSASIN = "Assasin";
	public const string KEY_UNLUCKY = "Unlucky";
	public const string KEY_TRASHING = "Trashing";
	public const string KEY_CAPTURE = "Capture";
	public const string KEY_DULL = "Dull";
	public const string KEY_SEAL = "Seal";
	public const string KEY_SICK = "Sick";
	public const string KEY_INDARK = "Indark";
	public const string KEY_WEAKEN = "Weaken";
	public const string KEY_BREAKARMOR = "Breakarmor";
	public const string KEY_LACERATION = "Laceration";
	public const string KEY_FRENZY = "Frenzy";
	public const string KEY_BURNED = "Burned";
	public const string KEY_FREEZE = "Freeze";
	public const string KEY_SHOCKED = "Shocked";
	public const string KEY_BLIND = "Blind";
	public const string KEY_STUN = "Stun";
	public const string KEY_VOIDHAND = "Voidhand";
	public const string KEY_POISON = "Poison";
	public const string KEY_BLEED = "Bleed";
	public const string KEY_VULNER = "Vulner";
	public const string KEY_ENDURANCE = "Endurance";
	public const string KEY_DEVOTION = "Devotion";
	public const string KEY_PHARMACY = "Pharmacy";
	public const string KEY_SELFCONTROL = "SelfControl";
	public const string KEY_SWORDPLAY = "Swordplay";
	public const string KEY_CONCENTRATION = "Concentration";
	public const string KEY_ENLIGHTENMENT = "Enlightenment";
	public const string KEY_AWAKENING = "Awakening";
	public const string KEY_BLOODEDGE = "Bloodedge";
	public const string KEY_BULLET = "Bullet";
	public const string KEY_BARRIER = "Barrier";
	public const string KEY_MELT = "Melt";
	public const string KEY_RUPTURE = "Rupture";
	public const string KEY_THORN = "Thorn";
	public const string KEY_EXCHANGE = "Exchange";
	public const string KEY_REDUCTION = "Reduction";
	public const string KEY_BEWITCHING = "Bewitching";
	public const string KEY_DEFENSELESS = "Defenseless";
	public const string KEY_UNSHIELDED = "Unshielded";
	public const string KEY_RECKLESS = "Reckless";
	public const string KEY_CHIVALRY = "Chivalry";
	public const string KEY_ISOLATION = "Isolation";
	public const string KEY_RETRIBUTION = "Retribution";
	public const string KEY_CLEVER = "Clever";
	public const string KEY_MIRROR = "Mirror";
	public const string KEY_SPINE = "Spine";
	public const string KEY_SLOW = "Slow";
	public const string KEY_INDOLENCE = "Indolence";
	public const string KEY_ACTIVITY = "Activity";
	public const string KEY_VAGRANCY = "Vagrancy";
	public const string KEY_GRUDGE = "Grudge";
	public const string KEY_CONTRITION = "Contrition";
	public const string KEY_CURSE = "Curse";
	public const string KEY_GUNFIRE = "Gunfire";
	public const string KEY_EMERGENCY = "Emergency";
	public const string KEY_SUPPLY = "Supply";
	public const string KEY_AIMING = "Aiming";
	public const string KEY_LOADED = "Loaded";
	public const string KEY_REQUISITION = "Requisition";
	public const string KEY_INVASION = "Invasion";
	public const string KEY_DUGOUT = "Dugout";
	public const string KEY_COUNTER = "Counter";
	public const string KEY_RETURN = "Return";
	public const string KEY_DECKLIMIT = "Decklimit";

	/// <summary>
	/// Each getter reads its field from the row on every access; nothing is cached in this class.
	/// </summary>
	public bool BadStatus { get { return GetBool("BadStatus");}}
	public string KeyString { get{ return GetString("KeyString");}}

	/// <summary>
	/// The stored number is cast to int, which truncates toward zero, so 2.9 gives 2.
	/// </summary>
	public int Rank{ get{return (int)GetNumber("Rank");}}
	public bool ForEnemy{ get{return GetBool("ForEnemy");}}
	public bool ForPlayer{ get{return GetBool("ForPlayer");}}
	public bool RateRelateValue{ get{return GetBool("RateRelateValue");}}
	public bool HasValue{ get{return GetBool("HasValue");}}

	/// <summary>
	/// Scans every StatementMaster row through GetOneByCond on each call, in Order. With duplicate
	/// keys the lowest Order wins, and because OrderBy is stable, equal Order keeps load order. An
	/// unknown key gives null. DungeonStateMaster's text builders match on KeyString the same way,
	/// so every key named in an effect string must resolve here.
	/// </summary>
	public static StatementMaster GetByKey(string key) {
		return Masters.GetOneByCond<StatementMaster>(m => m.KeyString == key);
	}
}
