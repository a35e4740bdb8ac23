/*
 * Asset listing the courses with a total of their stars, plus static tutorial and cloud-sync flags
 * stored in PlayerPrefs as 1 or 0.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameData : ScriptableObject
{
	public CourseData[] Courses = new CourseData[0];

	public static bool ShownRiskyTutorial { get { return GetFlag(); } set { SetFlag(value); } }
	public static bool ShownAimTutorial { get { return GetFlag(); } set { SetFlag(value); } }
	public static bool PassedCancelTutorial { get { return GetFlag(); } set { SetFlag(value); } }
	public static bool DismissedCloudSync { get { return GetFlag(); } set { SetFlag(value); } }
	public static bool TetheredToCloud { get { return GetFlag(); } set { SetFlag(value); } }

	/// <summary>
	/// Sums every hole of every course, e.g. holes with 3, 2 and 0 stars give 5; no courses or
	/// holes give 0.
	/// </summary>
	public int GetNumStars()
	{
		int stars = 0;
		foreach(CourseData course in Courses)
		{
			foreach(HoleData hole in course.Holes)
			{
				stars += hole.Stars;
			}
		}
		return stars;
	}

	// Each flag is kept in PlayerPrefs under its property's name.
	private static bool GetFlag([CallerMemberName] string key = null)
	{
		// A flag never set reads as false, since the missing key falls back to 0.
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	private static void SetFlag(bool value, [CallerMemberName] string key = null)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
