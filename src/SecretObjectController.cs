using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SecretObjectController : MonoBehaviour
{
	public static SecretObject.EType ActiveSecretHunt = SecretObject.EType.EgyptStatue2018;

	public SecretObject.EType SecretType;
	public string SecretKey = "secrets_Halloween2017";
	public SecretObject Prefab;
	public int Count = 51;
	public int NumNeededToFind = 50;
	public HoleData HoleToUnlock;

	private List<bool> _foundObjects;

	public delegate void OnSecretObjectFoundDelegate(SecretObjectController controller, int newTotal);
	public static OnSecretObjectFoundDelegate OnSecretObjectFound;

	public Sprite InGameIcon;

	public static string CLOUD_STR_PREFIX = "secrets:";

	public bool IsActive { get { return ActiveSecretHunt == SecretType; } }

	// Use this for initialization
	void Awake()
	{
		Init();
	}

	void Init()
	{
		// One flag per collectible Id; Count must cover every spawner Id, since out-of-range Ids
		// are ignored by HasBeenFound and MarkAsFound.
		_foundObjects = new List<bool>(Count);
		for (int i = 0; i < Count; i++)
		{
			_foundObjects.Add(false);
		}

		// load from save
		if(PlayerPrefs.HasKey(SecretKey))
		{
			string str = PlayerPrefs.GetString(SecretKey);
			int numFound = 0;
			// The save is one character per Id, '1' meaning found. Characters past Count are
			// ignored, e.g. from a build with more collectibles.
			for(int i = 0; i < str.Length && i < Count; i ++)
			{
				char c = str[i];
				if(c == '1')
				{
					numFound++;
					_foundObjects[i] = true;
				}
			}

			// submit this data to the cloud if any objects have been found, and the cloud has no data
			if(numFound > 0 && !PlayerPrefs.HasKey(CLOUD_STR_PREFIX + SecretKey))
			{
				PlayerPrefs.SetString(CLOUD_STR_PREFIX + SecretKey, str);
				CloudSave.SubmitGameDataToCloud(CLOUD_STR_PREFIX + SecretKey, str);
			}
		}
	}

	public void ResolveDataFromCloud(string Key, string data)
	{
		// The key arrives with the cloud prefix, e.g. "secrets:secrets_Halloween2017" becomes
		// "secrets_Halloween2017".
		Key = Key.Remove(0, CLOUD_STR_PREFIX.Length);
		if (Key == SecretKey)
		{
			int numFoundInCloud = 0;
			for (int i = 0; i < data.Length; i++)
			{
				char c = data[i];
				if (c == '1')
				{
					numFoundInCloud++;
				}
			}

			// Cloud data is taken only when it holds at least as many found items as local data.
			// Even then, flags are only ever set to true, and the merged flags are saved, so local
			// finds are never cleared.
			if (numFoundInCloud >= GetNumFound())
			{
				for (int i = 0; i < data.Length && i < _foundObjects.Count; i++)
				{
					char c = data[i];
					if (c == '1')
					{
						_foundObjects[i] = true;
					}
				}
				PlayerPrefs.SetString(Key, string.Concat(_foundObjects.Select(found => found ? '1' : '0')));
			}
		}
	}

	public bool HasBeenFound(int Id)
	{
		if (Id >= 0 && Id < _foundObjects.Count)
		{
			return _foundObjects[Id];
		}
		return false;
	}

	public int GetNumFound()
	{
		int numFound = 0;
		for (int i = 0; i < _foundObjects.Count; i ++)
		{
			if (_foundObjects[i])
			{
				numFound++;
			}
		}
		return numFound;
	}

	public void MarkAsFound(int Id)
	{
		Debug.Log("Mark as found " + Id);
		Debug.Log(_foundObjects.Count);
		if (Id >= 0 && Id < _foundObjects.Count)
		{
			Debug.Log("OKKK");
			GA.OnSecretItemFound(SecretKey);
			_foundObjects[Id] = true;
			// Rebuilds the full '1'/'0' string from the list, so it always has Count characters.
			string str = string.Empty;

			int numFoundTotal = 0;

			for(int i = 0; i < _foundObjects.Count; i ++)
			{
				str += _foundObjects[i] ? '1' : '0';
				if(_foundObjects[i])
				{
					numFoundTotal ++;
				}
			}

			if(OnSecretObjectFound != null)
			{
				OnSecretObjectFound(this, numFoundTotal);
			}

			// With the defaults (51 items, 50 needed), one collectible can be missed.
			bool unlockedHole = numFoundTotal >= NumNeededToFind;

			// The SecretFound check keeps the unlock, save and hole-won event from firing again on
			// later finds.
			if (unlockedHole && !HoleToUnlock.SecretFound)
			{
				HoleToUnlock.SecretFound = true;
				PlayerData.Save();
				if (GameScene.OnHoleWon != null)
				{
					GameScene.OnHoleWon(null, HoleToUnlock);
				}

				GA.OnSecretUnlocked(SecretKey);
			}

			// Local save, cloud-prefixed copy and cloud submission are all updated together, so
			// the startup seeding in Init sees the cloud key as present.
			PlayerPrefs.SetString(SecretKey, str);
			PlayerPrefs.SetString(CLOUD_STR_PREFIX + SecretKey, str);
			CloudSave.SubmitGameDataToCloud(CLOUD_STR_PREFIX + SecretKey, str);
		}
	}
}
