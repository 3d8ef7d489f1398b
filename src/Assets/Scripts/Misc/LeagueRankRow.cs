using UnityEngine;

/// <summary>
/// A rank row of the master league board (DungeonPrepareManager.RankRows); nothing fills it yet.
/// </summary>
public class LeagueRankRow : MonoBehaviour {
}
