/*
 * Course asset naming its scores and times leaderboards and listing its holes in play order.
 */
using UnityEngine;

public class CourseData : ScriptableObject
{
	public string ScoresLeaderboardID;
	public string TimesLeaderboardID;
	public HoleData[] Holes = new HoleData[0];
}
