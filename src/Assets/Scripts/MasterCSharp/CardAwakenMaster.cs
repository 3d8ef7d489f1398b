/*
 * Represents one card awakening entry read from master data, with per-level values parsed from a
 * comma-separated field and helpers that pick an entry at random or by ID. RandomForRanking
 * returns the same pick for a whole week by seeding from the week start, while RandomForMastery
 * picks anew on each call. GetByID caches its lookups in _IDStock.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CardAwakenMaster : MasterBase
{

	//===================
	public static Dictionary<string, CardAwakenMaster> _IDStock = new Dictionary<string, CardAwakenMaster>();

public string ValueList { get { return GetString( "ValueList"); } }
public bool BadStatus { get { return GetBool( "BadStatus"); } }
    //===================
    public const int AWAKEN_LEVEL_MAX = 3;
    public const int DUNGEON_AWAKEN_LEVEL = 4;

    public const int LEVEL3_RATE = 10;
    public const int LEVEL2_RATE = 30;

    public List<int> _values;
    public List<int> values
    {
        get
        {
            // Parsed once and reused; an empty cached list is rebuilt on the next read. For
            // ValueList "5,10,20" the list is [5, 10, 20].
            if (_values == null || _values.Count <= 0)
            {
                _values = new List<int>();

                string[] list = ValueList.Split(',');
                foreach (string str in list)
                {
                    _values.Add(int.Parse(str));
                }
            }
            return _values;
        }
    }

    public int GetValueByLevel(int level)
    {
        // Levels are 1-based: level 2 returns values[1], which is 10 in the example above; level
        // 0, or a level above the count, is out of range.
        return values[level - 1];
    }

    public string KeyString { get { return GetString("KeyString"); } }
    public StatementMaster ThisStatement()
    {
        return Masters.GetOneByCond<StatementMaster>( m => m.KeyString == KeyString);
    }

    public static CardAwakenMaster RandomForRanking()
    {
        List<CardAwakenMaster> list = Masters.GetAll<CardAwakenMaster>().Select(m => m).ToList();

        System.DateTime st = UserData.GetWeekStartDate( GameData.RealTime );
        // Every date in the same week yields the same seed, so the shuffle and its first entry
        // stay fixed for that week while the master list order is unchanged.
        int seed = st.Year * 365 + st.Month * 31 + st.Day + 999999;
        System.Random rand = new System.Random( seed );
        list = list.OrderBy(m => rand.Next()).ToList();

        // Null when there are no entries.
        CardAwakenMaster ret = list.FirstOrDefault();
        list.Clear();
        list = null;
        return ret;
    }
    public static CardAwakenMaster RandomForMastery()
    {
        List<CardAwakenMaster> list = Masters.GetAll<CardAwakenMaster>().Select(m => m).ToList();

        list = list.OrderBy(m => UnityEngine.Random.Range(0, 100)).ToList();

        CardAwakenMaster ret = list.FirstOrDefault();
        list.Clear();
        list = null;
        return ret;
    }

    public static CardAwakenMaster GetByID(string AwakenID)
    {
        if (!_IDStock.ContainsKey(AwakenID))
            _IDStock[AwakenID] = Masters.GetByID<CardAwakenMaster>(AwakenID);
        // A cached null is looked up again instead of being kept.
        if (_IDStock[AwakenID] == null)
            _IDStock[AwakenID] = Masters.GetByID<CardAwakenMaster>(AwakenID);

        return _IDStock[AwakenID];
    }
}
