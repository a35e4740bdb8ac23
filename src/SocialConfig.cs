/*
 * Connects the game-service manager to the game for sign-in, leaderboards and achievements. Init
 * subscribes to the connect and disconnect callbacks, hooks CloudSave.Login onto the status event,
 * and then tries an automatic connect. Each connect or disconnect stores the result in PlayerPrefs
 * and raises the status event. A connect first registers the configured achievements. Most
 * leaderboard and UI calls check the connection first, but ShowLeaderboardByName and
 * ResetAchievements call the manager directly.
 */
using System;

using UnityEngine;
using SA.Common.Pattern;
using SA.Common.Models;

public class SocialConfig : ScriptableObject
{
	public static event Action OnConnectionStatusEvent;
	public Achievement[] Achievements = new Achievement[0];

	/// <summary>
	/// Holds 1 after a connect and 0 after a disconnect. A missing key reads as 1, so the first
	/// launch connects automatically.
	/// </summary>
	const string KEY_PREF_CONNECTION = "connectionPref";

	public void Init()
	{
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;

		// Hooked before Connect so that a connection made during this call already reaches
		// CloudSave.
		OnConnectionStatusEvent += CloudSave.Login;

		Connect(true);
	}

	private void OnPlayerConnected()
	{
		Debug.Log("player is now connected");		
		ProcessAuthentication(true);
		PlayerPrefs.SetInt(KEY_PREF_CONNECTION, 1);
		// The same event fires on connect and on disconnect, so listeners have to check
		// IsConnected themselves.
		if(OnConnectionStatusEvent != null)
		{
			OnConnectionStatusEvent();
		}
	}

	private void OnPlayerDisconnected()
	{
		PlayerPrefs.SetInt(KEY_PREF_CONNECTION, 0);
		if(OnConnectionStatusEvent != null)
		{
			OnConnectionStatusEvent();
		}
	}
	
	private void ProcessAuthentication(bool success)
	{
		Debug.Log("authenticated = " + success);
		if(success)
		{
			for(int i = 0; i < Achievements.Length; i ++)
			{
				Achievements[i].Register();
			}
		}
	}

	private void OnAcheivementsLoaded(Result result)
	{
		Debug.Log("achievements loaded = " + result.IsSucceeded);
		if(result.IsSucceeded)
		{

		}
	}

	public static bool IsConnected()
	{
		return UM_GameServiceManager.Instance.IsConnected;
	}

	public static void ReportScore(CourseData course, int score)
	{
		if(course != null && !string.IsNullOrEmpty(course.ScoresLeaderboardID) && UM_GameServiceManager.Instance.IsConnected)
		{
			UM_GameServiceManager.Instance.SubmitScore(course.ScoresLeaderboardID, score);
		}
	}

	public static void ReportTime(CourseData course, int time)
	{
		if(course != null && !string.IsNullOrEmpty(course.TimesLeaderboardID) && UM_GameServiceManager.Instance.IsConnected)
		{
			// The time is multiplied by 1000 before it is submitted, so 42 goes out as 42000.
			UM_GameServiceManager.Instance.SubmitScore(course.TimesLeaderboardID, time * 1000);
		}
	}

	public static void ShowLeaderboards()
	{
		if(UM_GameServiceManager.Instance.IsConnected)
		{
			UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
		}
	}

	public static void ShowAchievements()
	{
		if(UM_GameServiceManager.Instance.IsConnected)
		{
			UM_GameServiceManager.Instance.ShowAchievementsUI();
		}
	}

	public static void ShowLeaderboardByName(string name)
	{
		UM_GameServiceManager.Instance.ShowLeaderBoardUI(name);
	}

	public static void ResetAchievements()
	{
		Debug.Log("Attempt to reset Achievements");
		UM_GameServiceManager.Instance.ResetAchievements();
	}

	public static void Connect(bool automatic)
	{
		bool connected = PlayerPrefs.GetInt(KEY_PREF_CONNECTION, 1) == 1;
		// A manual call (automatic false) always connects. An automatic call connects only when
		// the stored preference is 1 or missing, so a player who disconnected stays signed out on
		// later launches.
		if(!automatic || (automatic && connected))
		{
			UM_GameServiceManager.Instance.Connect();
		}
	}

	public static void Disconnect()
	{
		UM_GameServiceManager.Instance.Disconnect();
	}
}
