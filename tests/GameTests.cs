/*
 * xUnit tests that drive the game's scripts through the stubbed engine and services. The shared
 * scene with GameUI and GameScene is built and started once in the static constructor; each
 * instance constructor clears PlayerPrefs, the cloud data, hole progress and the splash flag, and
 * Dispose destroys every object a test made. Helpers make components on fresh objects, capture
 * console output and pick lines from it, since sounds, saves, gizmos and services report by
 * logging. Parallel runs are off because all this state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps static state (sign-in and cloud handlers, the cloud dictionary), so the scene is
// loaded and signed in once for the run; each test starts from empty PlayerPrefs and cloud.
public class GameTests : IDisposable
{
	private const SecretObject.EType Egypt = SecretObject.EType.EgyptStatue2018;

	/// <summary>
	/// Holes[2] is the hole that the scene's achievement and every hunt unlock.
	/// </summary>
	private static HoleData[] Holes = { ScriptableObject.CreateInstance<HoleData>(), ScriptableObject.CreateInstance<HoleData>(), ScriptableObject.CreateInstance<HoleData>() };
	private static GameData Data = ScriptableObject.CreateInstance<GameData>();
	private static GameObject Scene = new GameObject("Scene");
	private static GameUI UI = Scene.AddComponent<GameUI>();

	/// <summary>
	/// Awake sets both singletons, then Start runs SocialConfig.Init, which the first test shows
	/// signs in and registers the achievements.
	/// </summary>
	static GameTests()
	{
		CourseData course = ScriptableObject.CreateInstance<CourseData>();
		course.Holes = Holes;
		Data.Courses = new CourseData[] { course };
		GameScene gameScene = Scene.AddComponent<GameScene>();
		gameScene.GameData = Data;
		gameScene.SocialConfig = Social(new Achievement { Id = "secret_hole", Hole = Holes[2] });
		Scene.SendMessage("Awake");
		Scene.SendMessage("Start");
	}

	/// <summary>
	/// xUnit makes a new instance for each test, so this reset runs before every one.
	/// </summary>
	public GameTests()
	{
		PlayerPrefs.DeleteAll();
		CloudSave.DeleteCloudData();
		Application.isPlaying = true;
		UI.LoadedSplashScene = false;
		foreach(HoleData hole in Holes)
		{
			hole.Stars = 0;
			hole.SecretFound = false;
		}
	}

	/// <summary>
	/// Resending Awake points GameScene.Instance and GameUI.Instance back at the shared scene after
	/// a test made its own GameScene.
	/// </summary>
	public void Dispose()
	{
		foreach(GameObject made in UnityEngine.Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Where(g => g != Scene).Distinct().ToArray())
		{
			UnityEngine.Object.Destroy(made);
		}
		Scene.SendMessage("Awake");
	}

	private static SocialConfig Social(Achievement achievement)
	{
		SocialConfig social = ScriptableObject.CreateInstance<SocialConfig>();
		social.Achievements = new Achievement[] { achievement };
		return social;
	}

	/// <summary>
	/// A new named GameObject with a Transform; no Awake or Start is sent.
	/// </summary>
	private static T Make<T>() where T : Component, new()
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	private static Collider Ball()
	{
		Collider ball = Make<Collider>();
		ball.gameObject.AddComponent<GolfBall>();
		return ball;
	}

	private static void SignIn()
	{
		SocialConfig.Connect(false);
	}

	/// <summary>
	/// Debug.Log writes to the console, so redirecting it captures the logs; finally restores it
	/// even when the action throws.
	/// </summary>
	private static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	private static string[] Lines(string output, string part)
	{
		// Trim drops the carriage returns that Windows line endings leave after splitting on
		// newline.
		return output.Split('\n').Where(line => line.Contains(part)).Select(line => line.Trim()).ToArray();
	}

	private static SecretObjectController Hunt(string key, SecretObject.EType type)
	{
		SecretObjectController hunt = Make<SecretObjectController>();
		hunt.SecretType = type;
		hunt.SecretKey = key;
		hunt.Count = 3;
		hunt.NumNeededToFind = 2;
		hunt.HoleToUnlock = Holes[2];
		hunt.Prefab = Make<SecretObject>();
		hunt.Prefab.SecretType = type;
		// Only Awake is sent; the saved-progress test shows it copies the string under key to the
		// cloud key "secrets:" plus key.
		hunt.gameObject.SendMessage("Awake");
		return hunt;
	}

	private static SecretObjectSpawner[] Spawners(SecretObject.EType type)
	{
		SecretObjectSpawner[] spawners = { Make<SecretObjectSpawner>(), Make<SecretObjectSpawner>(), Make<SecretObjectSpawner>() };
		for(int id = 0; id < spawners.Length; id ++)
		{
			spawners[id].SecretType = type;
			spawners[id].Id = id;
		}
		return spawners;
	}

	private static SecretObject[] Spawned()
	{
		// Spawned collectibles are the only SecretObjects given a parent here, so the prefabs are
		// left out.
		return UnityEngine.Object.FindObjectsOfType<SecretObject>().Where(s => s.transform.parent != null).ToArray();
	}

	[Fact]
	public void StartSignsInRegistersAchievementsAndLoadsTheCloudSave()
	{
		// Signed out with no prefs, so the new GameScene's Start must sign in by itself; its Awake
		// replaces GameScene.Instance until Dispose.
		SocialConfig.Disconnect();
		PlayerPrefs.DeleteAll();
		GameScene gameScene = Make<GameScene>();
		gameScene.GameData = Data;
		gameScene.SocialConfig = Social(new Achievement { Id = "first_hole", Hole = Holes[0] });
		gameScene.gameObject.SendMessage("Awake");
		gameScene.gameObject.SendMessage("Start");

		Assert.True(SocialConfig.IsConnected());
		Assert.Equal(1, PlayerPrefs.GetInt("connectionPref", 0));
		Assert.True(GameData.TetheredToCloud);
		Assert.Contains("achievement unlocked: first_hole", Output(() => GameScene.OnHoleWon(null, Holes[0])));

		SocialConfig.Disconnect();
		SocialConfig.Connect(true);
		Assert.False(SocialConfig.IsConnected());
		SocialConfig.Connect(false);
		Assert.True(SocialConfig.IsConnected());
	}

	[Fact]
	public void ScoresTimesAndAchievementsReachTheServices()
	{
		SignIn();
		CourseData course = ScriptableObject.CreateInstance<CourseData>();
		course.ScoresLeaderboardID = "scores";
		// An empty times ID, a null course and a signed-out player each submit nothing, leaving
		// only 42 and the later 7.
		course.TimesLeaderboardID = "";
		SocialConfig.ReportScore(course, 42);
		SocialConfig.ReportTime(course, 7);
		SocialConfig.ReportScore(null, 1);
		course.TimesLeaderboardID = "times";
		SocialConfig.ReportTime(course, 7);
		SocialConfig.Disconnect();
		SocialConfig.ReportScore(course, 3);
		SignIn();
		// The single unlock listed after two sign-ins shows the handler is attached once.
		SignIn();
		SocialConfig.ResetAchievements();
		GameScene.OnHoleWon(null, Holes[2]);

		string shown = Output(() => { SocialConfig.ShowLeaderboards(); SocialConfig.ShowAchievements(); });
		// ReportTime shows 7 as 7000.
		Assert.Equal(new[] { "leaderboard scores: 42", "leaderboard times: 7000" }, Lines(shown, "leaderboard"));
		Assert.Equal("achievements: secret_hole", Lines(shown, "achievements")[0]);
		SocialConfig.ResetAchievements();
		Assert.Equal("achievements:", Lines(Output(SocialConfig.ShowAchievements), "achievements")[0]);
	}

	[Fact]
	public void SaveCommitsOneSnapshotThatANewDeviceLoads()
	{
		SignIn();
		Holes[0].Stars = 3;
		Holes[1].Stars = 2;
		Holes[1].SecretFound = true;
		PlayerData.ParseStats("putts:7");
		CloudSave.SubmitGameDataToCloud("secrets:secrets_Egypt", "101");
		// Stars 3, 2 and 0 total 5, the played time the saved game reports; one stored line means
		// one commit for all entries.
		Assert.Single(Lines(Output(PlayerData.Save), "stored, played time 5"));

		// A device with no stars and no PlayerPrefs signs in.
		Holes[0].Stars = Holes[1].Stars = 0;
		Holes[1].SecretFound = false;
		PlayerPrefs.DeleteAll();
		// Made before sign-in, the hunt receives the cloud's "101", giving 2 found.
		SecretObjectController hunt = Hunt("secrets_Egypt", Egypt);
		SignIn();

		Assert.Equal(new[] { 3, 2, 0 }, Holes.Select(h => h.Stars));
		Assert.True(Holes[1].SecretFound);
		Assert.Equal("3,0|2,1|0,0", PlayerPrefs.GetString("course_0"));
		Assert.Equal("putts:7", PlayerPrefs.GetString("stats"));
		Assert.Equal(2, hunt.GetNumFound());
		Assert.True(GameData.TetheredToCloud);

		// A tethered device with fewer stars takes the cloud's courses too.
		Holes[0].Stars = 1;
		PlayerPrefs.DeleteAll();
		GameData.TetheredToCloud = true;
		SignIn();
		Assert.Equal(3, Holes[0].Stars);
	}

	[Fact]
	public void MissingCloudSaveTethersUnlessSyncWasDeclined()
	{
		SignIn();
		PlayerData.Save();
		CloudSave.DeleteCloudData();
		PlayerPrefs.DeleteAll();
		bool initialized = false;
		Action onInit = () => initialized = true;
		CloudSave.OnCloudInit += onInit;
		SignIn();
		CloudSave.OnCloudInit -= onInit;
		Assert.True(initialized);
		Assert.True(GameData.TetheredToCloud);

		PlayerPrefs.DeleteAll();
		GameData.DismissedCloudSync = true;
		SignIn();
		Assert.False(GameData.TetheredToCloud);
	}

	[Fact]
	public void FewerStarsInTheCloudAskBeforeSyncing()
	{
		// The cloud holds one star; this device has three.
		SignIn();
		// The cloud keeps 1 star while this device then holds 3 on another hole.
		Holes[0].Stars = 1;
		PlayerData.Save();
		Holes[0].Stars = 0;
		Holes[1].Stars = 3;
		PlayerPrefs.DeleteAll();
		UI.LoadedSplashScene = true;
		Assert.Single(Lines(Output(SignIn), "popup: Progress was found in the cloud. Load it on this device? [Yes] [No]"));
		bool synced = false;
		Action onSynced = () => synced = true;
		CloudSave.OnCloudSynced += onSynced;
		// Yes loads the cloud: holes become 1, 0, 0.
		UI.OnPopupYes();
		CloudSave.OnCloudSynced -= onSynced;
		Assert.True(synced);
		Assert.Equal(new[] { 1, 0, 0 }, Holes.Select(h => h.Stars));

		// Before the splash scene has loaded, the prompt waits for its event.
		Holes[0].Stars = 0;
		Holes[1].Stars = 3;
		PlayerPrefs.DeleteAll();
		UI.LoadedSplashScene = false;
		Assert.Empty(Lines(Output(SignIn), "popup"));
		Assert.Single(Lines(Output(UI.SplashSceneLoaded), "popup"));
		UI.OnPopupNo();
		Assert.Equal(new[] { 0, 3, 0 }, Holes.Select(h => h.Stars));

		// After No, this device's saves leave the cloud's entries as they were.
		Holes[0].Stars = 4;
		PlayerData.Save();
		Holes[0].Stars = Holes[1].Stars = 0;
		PlayerPrefs.DeleteAll();
		SignIn();
		// 1 is the count saved before No, so the save of 4 never reached the cloud.
		Assert.Equal(1, Holes[0].Stars);
	}

	/// <summary>
	/// Rows: 100 played beats this device's 3, its star total, so the other copy stays; with 0
	/// played, 200 entries still win; with 0 played and one entry, this device's save is kept at 3.
	/// </summary>
	[Theory]
	[InlineData(100, 1, 100)]
	[InlineData(0, 200, 0)]
	[InlineData(0, 1, 3)]
	public void ConflictKeepsTheCopyWithMorePlayOrEntries(long otherPlayedTime, int otherEntries, long keptPlayedTime)
	{
		SignIn();
		Holes[0].Stars = 3;
		MemoryStream other = new MemoryStream();
		new BinaryFormatter().Serialize(other, Enumerable.Range(0, otherEntries).ToDictionary(i => "key" + i, i => ""));
		// A second manager is another device; it stores a snapshot this device never loaded, so
		// PlayerData.Save meets a conflict.
		new GooglePlaySavedGamesManager().CreateNewSnapshot("lordaBexCloudSave", "", null, other.ToArray(), otherPlayedTime);

		// Distinct folds repeated lines for the same kept snapshot into one.
		string[] stored = Lines(Output(PlayerData.Save), "stored").Distinct().ToArray();
		Assert.Equal(new[] { "saved game lordaBexCloudSave stored, played time " + keptPlayedTime }, stored);
	}

	[Fact]
	public void BallFindsCollectiblesAndUnlocksTheHoleOnce()
	{
		SignIn();
		SecretObjectController hunt = Hunt("secrets_Egypt", Egypt);
		foreach(SecretObjectSpawner spawner in Spawners(Egypt))
		{
			spawner.gameObject.SendMessage("Start");
		}
		SecretObject[] collectibles = Spawned();
		int total = 0;
		// The handler is static, so it is cleared at the end.
		SecretObjectController.OnSecretObjectFound = (controller, newTotal) => total = newTotal;
		int won = 0;
		GameScene.OnHoleWonDelegate onWon = (ball, hole) => won ++;
		GameScene.OnHoleWon += onWon;
		Collider golfBall = Ball();

		collectibles[0].OnTriggerEnter(Make<Collider>());
		Assert.Equal(0, hunt.GetNumFound());
		collectibles[0].OnTriggerEnter(golfBall);
		Assert.Equal(1, total);
		// Finding Id 0 saves "100" under both the hunt's key and its cloud key.
		Assert.Equal("100", PlayerPrefs.GetString("secrets_Egypt"));
		Assert.Equal("100", PlayerPrefs.GetString("secrets:secrets_Egypt"));
		Assert.DoesNotContain(collectibles[0], UnityEngine.Object.FindObjectsOfType<SecretObject>());
		string unlocked = Output(() => { collectibles[1].OnTriggerEnter(golfBall); collectibles[2].OnTriggerEnter(golfBall); });
		GameScene.OnHoleWon -= onWon;
		SecretObjectController.OnSecretObjectFound = null;

		// Across the second and third finds the hole is won once and the save stored once.
		Assert.Equal(3, total);
		Assert.True(Holes[2].SecretFound);
		Assert.Equal(1, won);
		Assert.Single(Lines(unlocked, "stored"));
	}

	[Fact]
	public void SavedAndCloudProgressDecideWhatIsFound()
	{
		PlayerPrefs.SetString("secrets_Egypt", "010");
		SecretObjectController hunt = Hunt("secrets_Egypt", Egypt);
		Hunt("secrets_Halloween2017", SecretObject.EType.Halloween2017);
		Assert.Equal("010", PlayerPrefs.GetString("secrets:secrets_Egypt"));
		foreach(SecretObjectSpawner spawner in Spawners(Egypt).Concat(Spawners(SecretObject.EType.Halloween2017)))
		{
			spawner.gameObject.SendMessage("Start");
		}
		// Id 1 is already found, so only 0 and 2 spawn; the Halloween2017 spawners add none.
		Assert.Equal(new[] { 0, 2 }, Spawned().Select(s => s.Id));
		Assert.All(Spawned(), s => Assert.Equal(Egypt, s.SecretType));

		// Merging keeps what is found: "010" with "000" stays "010", and with "101" becomes "111".
		hunt.ResolveDataFromCloud("secrets:secrets_Egypt", "000");
		Assert.Equal("010", PlayerPrefs.GetString("secrets_Egypt"));
		hunt.ResolveDataFromCloud("secrets:secrets_Egypt", "101");
		Assert.Equal("111", PlayerPrefs.GetString("secrets_Egypt"));
		Assert.Equal(3, hunt.GetNumFound());

		// A build with more collectibles saved a longer string.
		hunt.ResolveDataFromCloud("secrets:secrets_Egypt", "1111");
		PlayerPrefs.SetString("secrets_Egypt", "0101");
		// With Count 3 only "010", the first three characters of "0101", counts, so 1 is found.
		Assert.Equal(1, Hunt("secrets_Egypt", Egypt).GetNumFound());
	}

	[Fact]
	public void SpawnerPreviewDrawsThePrefabOrACubeInTheEditorOnly()
	{
		SecretObject prefab = Hunt("secrets_Egypt", Egypt).Prefab;
		SecretObjectSpawner spawner = Spawners(Egypt)[0];
		Application.isPlaying = false;
		// Outside play mode, a prefab with no mesh is previewed as a cube.
		Assert.Single(Lines(Output(() => spawner.gameObject.SendMessage("OnDrawGizmos")), "gizmo cube"));

		prefab.MeshFilter = prefab.gameObject.AddComponent<MeshFilter>();
		prefab.MeshFilter.sharedMesh = new Mesh { name = "Statue" };
		prefab.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Stone" };
		Assert.Single(Lines(Output(() => spawner.gameObject.SendMessage("OnDrawGizmos")), "mesh Statue drawn with Stone"));

		Application.isPlaying = true;
		Assert.Equal("", Output(() => spawner.gameObject.SendMessage("OnDrawGizmos")));
	}

	[Fact]
	public void BallSmashesThePropAndFreesItsParticles()
	{
		SmashObject crate = Make<SmashObject>();
		crate.DestroyFx = Make<ParticleGroup>();
		crate.DestroyFx.transform.parent = crate.transform;
		ParticleSystem dust = crate.DestroyFx.gameObject.AddComponent<ParticleSystem>();
		crate.DestroyFx.Particles = new ParticleSystem[] { dust };

		crate.OnTriggerEnter(Make<Collider>());
		Assert.False(dust.isPlaying);
		Assert.Contains(crate, UnityEngine.Object.FindObjectsOfType<SmashObject>());
		crate.OnTriggerEnter(Ball());
		Assert.True(dust.isPlaying);
		// The smash detaches the effect from the crate before removing it.
		Assert.Null(crate.DestroyFx.transform.parent);
		Assert.DoesNotContain(crate, UnityEngine.Object.FindObjectsOfType<SmashObject>());
	}

	[Fact]
	public void MovingBlockFollowsItsTerrain()
	{
		MovingBlock block = Make<MovingBlock>();
		block.TerrainParent = Make<Terrain>();
		MovingBlock loose = Make<MovingBlock>();
		// A block with no TerrainParent keeps the parent it has.
		Transform parent = Make<Collider>().transform;
		loose.transform.parent = parent;
		block.gameObject.SendMessage("Start");
		loose.gameObject.SendMessage("Start");
		Assert.Same(block.TerrainParent.transform, block.transform.parent);
		Assert.Same(parent, loose.transform.parent);
	}

	[Fact]
	public void WindmillIdlesSpinsCreaksAndLoops()
	{
		Windmill mill = Make<Windmill>();
		mill.SpinTarget = Make<Collider>().transform;
		mill.CreakSound = "Creak";
		mill.SpinLoopSound = "Loop";
		mill.MinDelay = mill.MaxDelay = 1f;
		mill.MinSpinDuration = mill.MaxSpinDuration = 1.5f;
		mill.MinSpinAngleSpeed = mill.MaxSpinAngleSpeed = 200f;
		mill.AccelRate = 100f;
		mill.DecelRate = 200f;
		mill.MinSpeedForLoopSound = 120f;
		mill.DegreesTurnedForCreak = 30f;
		mill.gameObject.SendMessage("OnEnable");
		Time.deltaTime = 0.5f;
		Func<int, string> frames = count => Output(() => { for(int i = 0; i < count; i ++) mill.gameObject.SendMessage("Update"); });

		// At 0.5 s a frame, two frames cover the 1 s delay with no sound or turn.
		Assert.Equal("", frames(2));
		Assert.Equal(Quaternion.identity, mill.SpinTarget.localRotation);
		Assert.Equal("", frames(1));
		// 25 degrees is one frame at 50 degrees a second, reached by accelerating at 100 a second
		// for 0.5 s.
		Assert.Equal(Quaternion.Euler(new Vector3(25f, 0f, 0f)), mill.SpinTarget.localRotation);
		string spinning = frames(3);
		Assert.Single(Lines(spinning, "sound played: Creak"));
		// Speeds of 100, 150 and 200 pass MinSpeedForLoopSound 120, starting the loop once.
		Assert.Single(Lines(spinning, "sound playing: Loop"));
		// Decelerating at 200 a second takes 100 off per frame, dropping under 120 and stopping
		// the loop.
		Assert.Single(Lines(frames(1), "sound stopped: Loop"));
		Assert.Single(Lines(frames(5), "sound playing: Loop"));
		// Destroying the windmill sends OnDestroy, which stops a loop still playing.
		Assert.Single(Lines(Output(() => UnityEngine.Object.Destroy(mill.gameObject)), "sound stopped: Loop"));
	}
}
