using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using SA.Common.Pattern;

public static class CloudSave
{
	private const string SAVE_NAME = "lordaBexCloudSave";

	public static event Action OnCloudInit = () => { };
	public static event Action OnCloudFail = () => { };
	public static event Action OnCloudSynced = () => { };

	private static bool _cloudInitialized = false;
	public static bool CloudInitialized { get { return _cloudInitialized; } }

	private static bool SyncedDeviceCloudData = false;
	private static bool SyncedDeviceData = false;

	private static int _cachedStars = 0;
	private static int _cloudStars = 0;

	/// <summary>
	/// Called on both connect and disconnect; the IsConnected check makes a disconnect a no-op.
	/// Handlers are removed before they are added, so repeated logins do not stack them.
	/// </summary>
	public static void Login()
	{
		if(!SocialConfig.IsConnected())
		{
			return;
		}

		GooglePlaySavedGamesManager.ActionGameSaveResult -= GPGameSaveResult;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= GPReceiveSnapshot;
		GooglePlaySavedGamesManager.ActionConflict -= GPConflict;
		GooglePlaySavedGamesManager.ActionGameSaveResult += GPGameSaveResult;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += GPReceiveSnapshot;
		GooglePlaySavedGamesManager.ActionConflict += GPConflict;

		// The local star count is cached before loading, so incoming cloud data is compared
		// against progress on this device.
		_cachedStars = GameScene.Instance.GameData.GetNumStars();
		Init();
	}

	public static void Init()
	{
		RequestCloudData();

	}

	private static Dictionary<string, string> _save = new Dictionary<string, string>();

	public static void RequestCloudData()
	{
		GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(SAVE_NAME);
	}

	public static void DeleteCloudData()
	{
		GooglePlaySavedGamesManager.Instance.DeleteSpanshotByName(SAVE_NAME);
	}

	private static void GPReceiveSnapshot(GP_SpanshotLoadResult result)
	{
		_cloudInitialized = true;
		if(result.IsSucceeded)
		{
			// GPCommit stores the star count as the snapshot's played time.
			_cloudStars = (int)result.Snapshot.meta.TotalPlayedTime;
			byte[] bytes = result.Snapshot.bytes;
			Dictionary<string, string> recoveredData = ByteArrayToDictionnary(bytes);
			if(recoveredData != null)
			{
				foreach(KeyValuePair<string, string> pair in recoveredData)
				{
					ReceiveCloudData(pair.Key, pair.Value);
				}

				// Any readable cloud save marks the tutorials as seen.
				GameData.ShownRiskyTutorial = true;
				GameData.ShownAimTutorial = true;
				GameData.PassedCancelTutorial = true;
			}
			else
			{
				Debug.Log("CloudSave::GPReceiveSnapshot::Error, casting snapshot data to dictionnary");
			}
		}
		else
		{
			// A failed load, e.g. no snapshot yet, ties the device to the cloud unless the player
			// already declined.
			if(!GameData.DismissedCloudSync && !GameData.TetheredToCloud)
			{
				GameData.TetheredToCloud = true;
				SyncedDeviceCloudData = SyncedDeviceData = true;
			}
		}

		OnCloudInit();
	}


	private static void GPConflict(GP_SnapshotConflict conflict)
	{
		GP_Snapshot localSnapshot = conflict.Snapshot;
		GP_Snapshot serverSnapshot = conflict.ConflictingSnapshot;

		GP_Snapshot snapshot = localSnapshot;

		Dictionary<string, string> dataLocal = ByteArrayToDictionnary(localSnapshot.bytes);
		Dictionary<string, string> dataCloud = ByteArrayToDictionnary(serverSnapshot.bytes);
		
		// The server copy wins if it has more play time or more keys; otherwise the local copy is
		// kept.
		if(localSnapshot.meta.TotalPlayedTime < serverSnapshot.meta.TotalPlayedTime ||
			(dataCloud != null && dataLocal != null && dataLocal.Count < dataCloud.Count) )
		{
			snapshot = serverSnapshot;
		}

		conflict.Resolve(snapshot);
	}

	private static void GPGameSaveResult(GP_SpanshotLoadResult result)
	{
	}

	public static void GPCommit()
	{
		if(!SocialConfig.IsConnected())
		{
			return;
		}
		GameData gd = GameScene.Instance.GameData;

		_cachedStars = gd.GetNumStars();

		// The snapshot holds the whole _save dictionary, with the star count as progress value.
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(SAVE_NAME, "CloudSave", new Texture2D(0, 0), DictionnaryToByteArray(_save), gd.GetNumStars());
	}

	public static void ReceiveCloudData(string dataKey, string dataString)
	{
		// Pipes are stored as '@' in the cloud, see SubmitGameDataToCloud; this restores them.
		dataString = dataString.Replace('@', '|');

		// first we process important data - namely, the amount of stars a player has
		int numStars = _cloudStars;
		// Only the "misc" entry carries stars; every other key takes the snapshot's star count.
		if(dataKey == "misc")
		{
			String[] miscData = dataString.Split(';');
			for(int i = 0; i < miscData.Length; i ++)
			{
				string[] values = miscData[i].Split(':');
				string valType = values[0];
				if(valType == "stars")
				{
					numStars = Convert.ToInt32(values[1]);
				}
			}
		}

		if(!GameData.TetheredToCloud)
		{
			if(!GameData.DismissedCloudSync)
			{
				// Cloud data with fewer stars than this device asks the player before overwriting
				// anything.
				if(numStars < _cachedStars)
				{
					// We don't know if we want to override our local data with cloud data (if we're on a new device)
					// So we present the player with the option - we do that by providing a popup UI, but we're not sure if the splash scene is already loaded...
					
					GameData.DismissedCloudSync = true;

					// save data into a buffer in case the player wants to load the cloud data
					_cloudSyncBuffer = new Dictionary<string, string>();
					_cloudSyncBuffer[dataKey] = dataString;

					// The popup is shown now if the splash scene is loaded; otherwise it waits
					// for the splash scene event.
					if(GameUI.Instance.LoadedSplashScene)
					{
						HandleUIReady();
					}
					else
					{
						GameUI.OnSplashSceneLoaded += HandleUIReady;
					}
				}
				else // assume that we already are in sync with the cloud (or we need to be)
				{
					GameData.TetheredToCloud = true;
					ParseCloudData(dataKey, dataString);
				}
			}
			else
			{
				if(_cloudSyncBuffer != null)
				{
					_cloudSyncBuffer[dataKey] = dataString; // we keep updating until we stop getting data from the cloud OR we synced/declined
				}
			}

		}
		else
		{
			// Once tethered, cloud data is applied only when it has at least the local star count.
			if(numStars >= _cachedStars)
			{
				if(numStars > _cachedStars)
				{
					// update cached stuff
					if(_save.ContainsKey(dataKey))
					{
						_save[dataKey] = dataString;
					}
					else
					{
						_save.Add(dataKey, dataString);
					}
				}

				ParseCloudData(dataKey, dataString);
			}
			else
			{
				// if the data contains secrets, resolve the secrets manually
				if(dataKey.StartsWith(SecretObjectController.CLOUD_STR_PREFIX))
				{
					ParseCloudData(dataKey, dataString);
				}
				// else ignore CloudSave data
			}
		}
	}

	private static void HandleUIReady()
	{
		// Unsubscribing first makes the prompt show once even when called from the event.
		GameUI.OnSplashSceneLoaded -= HandleUIReady;

		GameUI.Instance.ShowPopupUI(Localization.Get("LOC_Prompt_CloudSync"), Localization.Get("LOC_ButtonYes"), Localization.Get("LOC_ButtonNo"), HandleCloudSync, OnCloudDismiss);
	}

	private static void HandleCloudSync()
	{
		GameData.DismissedCloudSync = false;
		GameData.TetheredToCloud = true;
		foreach(KeyValuePair<string, string> pair in _cloudSyncBuffer)
		{
			ParseCloudData(pair.Key, pair.Value);
		}
		_cloudSyncBuffer = null;

		OnCloudSynced();
	}

	private static void OnCloudDismiss()
	{
		_cloudSyncBuffer = null;
	}

	private static Dictionary<string, string> _cloudSyncBuffer = null;

	/// <summary>
	/// Has to be called AT LEAST ONCE after the game reads from cloud
	/// </summary>
	private static void ParseCloudData(string dataKey, string dataString)
	{
		if(dataKey == "stats")
		{
			PlayerData.ParseStats(dataString);
		}
		else if(dataKey.StartsWith("course"))
		{
			// E.g. "course_3" gives 3. Non-numeric text throws.
			string stringID = dataKey.Remove(0, "course_".Length);
			int id = Convert.ToInt32(stringID);

			GameData gd = GameScene.Instance.GameData;

			if(id >= 0 && id < gd.Courses.Length)
			{
				PlayerData.ParseCourse(gd.Courses[id], dataString);
				PlayerPrefs.SetString(dataKey, dataString);
			}
		}
		else if(dataKey.StartsWith(SecretObjectController.CLOUD_STR_PREFIX))
		{
			PlayerPrefs.SetString(dataKey, dataString);

			SecretObjectController[] controllers = GameObject.FindObjectsOfType<SecretObjectController>();
			foreach(SecretObjectController controller in controllers)
			{
				controller.ResolveDataFromCloud(dataKey, dataString);
			}
		}
	}

	public static void SubmitGameDataToCloud(string key, string data)
	{
		// After a declined sync, local submissions stop so they cannot overwrite the cloud save.
		if(GameData.DismissedCloudSync) // if the player has no prior rejected the cloud sync, and submit any local data, it will erase his progress..
		{
			return;
		}

		// Pipes are swapped for '@' before storing; ReceiveCloudData reverses this.
		data = data.Replace('|', '@');
		if(_save.ContainsKey(key))
		{
			_save[key] = data;
		}
		else
		{
			_save.Add(key, data);
		}
	}

	private static Dictionary<string, string> ByteArrayToDictionnary(byte[] bytes)
	{
		MemoryStream stream = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		// The binder limits what deserialization may construct to the types listed in IsAllowed.
		bf.Binder = new CloudSaveBinder();
		stream.Write(bytes, 0, bytes.Length);
		stream.Position = 0;
		return bf.Deserialize(stream) as Dictionary<string, string>;
	}

	private static byte[] DictionnaryToByteArray(Dictionary<string, string> dictionnary)
	{
		MemoryStream memorystream = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(memorystream, dictionnary);
		return memorystream.ToArray();
	}

	/// <summary>
	/// Only lets the types of a string dictionary through when reading cloud data.
	/// </summary>
	private sealed class CloudSaveBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if(type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in cloud save: " + typeName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if(type == typeof(Dictionary<string, string>) ||
				type == typeof(KeyValuePair<string, string>) ||
				type == typeof(KeyValuePair<string, string>[]) ||
				type == typeof(string))
			{
				return true;
			}

			// Also admits string comparer types from the core library, which a serialized
			// dictionary may carry.
			return type.Assembly == typeof(string).Assembly && typeof(IEqualityComparer<string>).IsAssignableFrom(type);
		}
	}
}
