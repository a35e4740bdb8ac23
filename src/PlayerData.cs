/*
 * Converts course progress to and from its text form, keeps a stats string in PlayerPrefs, and
 * saves everything to PlayerPrefs and the cloud.
 */
using UnityEngine;

public static class PlayerData
{
	/// <summary>
	/// One entry a hole, in order, joined by '|': "stars,secretFound", e.g. "3,0|2,1".
	/// </summary>
	public static void ParseCourse(CourseData course, string data)
	{
		string[] holes = data.Split('|');
		// Stops at the shorter of entries and holes: extra entries are ignored, holes without an
		// entry keep their values.
		for(int i = 0; i < holes.Length && i < course.Holes.Length; i ++)
		{
			string[] values = holes[i].Split(',');
			course.Holes[i].Stars = int.Parse(values[0]);
			// Any value other than "1" reads as not found.
			course.Holes[i].SecretFound = values[1] == "1";
		}
	}

	public static void ParseStats(string data)
	{
		PlayerPrefs.SetString("stats", data);
	}

	public static void Save()
	{
		// Needs GameScene.Instance, so it only works after GameScene's Awake.
		GameData gd = GameScene.Instance.GameData;
		for(int i = 0; i < gd.Courses.Length; i ++)
		{
			HoleData[] holeData = gd.Courses[i].Holes;
			string[] holes = new string[holeData.Length];
			for(int h = 0; h < holes.Length; h ++)
			{
				holes[h] = holeData[h].Stars + "," + (holeData[h].SecretFound ? 1 : 0);
			}
			string course = string.Join("|", holes);
			// Keys follow the course index, e.g. holes 3/0 and 2/1 give "course_0" = "3,0|2,1".
			PlayerPrefs.SetString("course_" + i, course);
			CloudSave.SubmitGameDataToCloud("course_" + i, course);
		}

		CloudSave.SubmitGameDataToCloud("misc", "stars:" + gd.GetNumStars());
		if(PlayerPrefs.HasKey("stats"))
		{
			CloudSave.SubmitGameDataToCloud("stats", PlayerPrefs.GetString("stats"));
		}
		// One commit after every entry, so a single save carries them all.
		CloudSave.GPCommit();
	}
}
