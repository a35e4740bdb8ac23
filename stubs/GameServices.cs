// Stand-in for the Google Play game services plug-in: sign-in, leaderboards, achievements and saved
// games, kept in memory. Only the members that the game calls.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> where T : new()
	{
		private static T _instance;
		public static T Instance { get { return _instance ??= new T(); } }
	}
}

namespace SA.Common.Models
{
	public class Result
	{
		public bool IsSucceeded;
	}
}

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected = () => { };
	public static event Action OnPlayerDisconnected = () => { };

	public bool IsConnected;

	private Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();
	private List<string> _achievements = new List<string>();

	public void Connect()
	{
		IsConnected = true;
		Debug.Log("game services: signed in");
		OnPlayerConnected();
	}

	public void Disconnect()
	{
		IsConnected = false;
		Debug.Log("game services: signed out");
		OnPlayerDisconnected();
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		if(!_scores.ContainsKey(leaderboardId))
		{
			_scores[leaderboardId] = new List<long>();
		}
		_scores[leaderboardId].Add(score);
	}

	public void ShowLeaderBoardsUI()
	{
		foreach(string id in _scores.Keys)
		{
			ShowLeaderBoardUI(id);
		}
	}

	public void ShowLeaderBoardUI(string id)
	{
		Debug.Log("leaderboard " + id + ": " + string.Join(", ", _scores.GetValueOrDefault(id, new List<long>())));
	}

	// Each unlock the service receives is kept, so a repeated one shows.
	public void UnlockAchievement(string id)
	{
		_achievements.Add(id);
		Debug.Log("achievement unlocked: " + id);
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("achievements: " + string.Join(", ", _achievements));
	}

	public void ResetAchievements()
	{
		_achievements.Clear();
	}
}

public class GP_SnapshotMeta
{
	public long TotalPlayedTime;
}

public class GP_Snapshot
{
	public byte[] bytes;
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}

public class GP_SpanshotLoadResult : Result
{
	public GP_Snapshot Snapshot;
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;
	internal GooglePlaySavedGamesManager Client;
	internal string Name;

	public void Resolve(GP_Snapshot snapshot)
	{
		Client.Store(Name, snapshot);
	}
}

// Each instance is a device; the snapshots they share stand for the server.
public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = r => { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = r => { };
	public static event Action<GP_SnapshotConflict> ActionConflict = c => { };

	private static Dictionary<string, GP_Snapshot> _server = new Dictionary<string, GP_Snapshot>();
	private Dictionary<string, GP_Snapshot> _known = new Dictionary<string, GP_Snapshot>();

	public void LoadSpanshotByName(string name)
	{
		GP_Snapshot snapshot = _server.GetValueOrDefault(name);
		_known[name] = snapshot;
		ActionGameSaveLoaded(new GP_SpanshotLoadResult { IsSucceeded = snapshot != null, Snapshot = snapshot });
	}

	public void CreateNewSnapshot(string name, string description, Texture2D image, byte[] data, long playedTime)
	{
		GP_Snapshot snapshot = new GP_Snapshot { bytes = data };
		snapshot.meta.TotalPlayedTime = playedTime;
		GP_Snapshot stored = _server.GetValueOrDefault(name);
		if(stored != null && stored != _known.GetValueOrDefault(name))
		{
			ActionConflict(new GP_SnapshotConflict { Snapshot = snapshot, ConflictingSnapshot = stored, Client = this, Name = name });
		}
		else
		{
			Store(name, snapshot);
		}
	}

	internal void Store(string name, GP_Snapshot snapshot)
	{
		_server[name] = _known[name] = snapshot;
		Debug.Log("saved game " + name + " stored, played time " + snapshot.meta.TotalPlayedTime);
		ActionGameSaveResult(new GP_SpanshotLoadResult { IsSucceeded = true, Snapshot = snapshot });
	}

	public void DeleteSpanshotByName(string name)
	{
		_server.Remove(name);
	}
}
