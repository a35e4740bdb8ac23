// Plays the Unity engine's part: loads the scene as the inspector set it, sends the engine's
// messages, does the physics engine's triggers and runs frames.
using System.Linq;
using UnityEngine;

// The assets.
HoleData firstHole = ScriptableObject.CreateInstance<HoleData>();
HoleData secondHole = ScriptableObject.CreateInstance<HoleData>();
HoleData secretHole = ScriptableObject.CreateInstance<HoleData>();
CourseData course = ScriptableObject.CreateInstance<CourseData>();
// Leaderboards that this course's reported scores and times go to.
course.ScoresLeaderboardID = "course_1_scores";
course.TimesLeaderboardID = "course_1_times";
course.Holes = new HoleData[] { firstHole, secondHole, secretHole };
GameData gameData = ScriptableObject.CreateInstance<GameData>();
gameData.Courses = new CourseData[] { course };
SocialConfig socialConfig = ScriptableObject.CreateInstance<SocialConfig>();
// Winning secretHole unlocks this achievement once SocialConfig registers it at sign-in.
socialConfig.Achievements = new Achievement[] { new Achievement { Id = "achievement_secret_hole", Hole = secretHole } };

// The scene's objects.
new GameObject("GameUI").AddComponent<GameUI>();
// GameScene's Start initialises SocialConfig, so both assets must be set before the messages
// below.
GameScene gameScene = new GameObject("GameScene").AddComponent<GameScene>();
gameScene.GameData = gameData;
gameScene.SocialConfig = socialConfig;

GameObject statue = new GameObject("EgyptStatue");
SecretObject prefab = statue.AddComponent<SecretObject>();
prefab.SecretType = SecretObject.EType.EgyptStatue2018;
// With a mesh filter and renderer, the spawners' editor preview draws this mesh instead of a plain
// cube.
prefab.MeshFilter = statue.AddComponent<MeshFilter>();
prefab.MeshFilter.sharedMesh = new Mesh { name = "Statue" };
statue.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Sandstone" };

SecretObjectController controller = new GameObject("SecretHunt").AddComponent<SecretObjectController>();
controller.SecretType = SecretObject.EType.EgyptStatue2018;
controller.SecretKey = "secrets_EgyptStatue2018";
// Found collectibles are saved as one 0 or 1 per spawner Id, e.g. "100" once Id 0 is found.
controller.Count = 3;
controller.NumNeededToFind = 2;
controller.HoleToUnlock = secretHole;
controller.Prefab = prefab;

// Ids 0 to 2 match Count; spawners stand at x = 0, 10 and 20.
for(int id = 0; id < 3; id ++)
{
	SecretObjectSpawner spawner = new GameObject("Spawner" + id).AddComponent<SecretObjectSpawner>();
	spawner.SecretType = SecretObject.EType.EgyptStatue2018;
	spawner.Id = id;
	spawner.transform.position = new Vector3(id * 10f, 0f, 5f);
}

GameObject ball = new GameObject("Ball");
ball.AddComponent<GolfBall>();
// The GolfBall beside the collider is what makes triggers count it as the ball.
Collider ballCollider = ball.AddComponent<Collider>();

SmashObject smash = new GameObject("Crate").AddComponent<SmashObject>();
smash.DestroyFx = new GameObject("Splinters").AddComponent<ParticleGroup>();
// The splinters are a child of the crate; the tests show the smash detaches them before the crate
// goes.
smash.DestroyFx.transform.parent = smash.transform;
ParticleSystem splinters = smash.DestroyFx.gameObject.AddComponent<ParticleSystem>();
smash.DestroyFx.Particles = new ParticleSystem[] { splinters };

MovingBlock block = new GameObject("Block").AddComponent<MovingBlock>();
// Start reparents the block under this terrain, as the last log line reports.
block.TerrainParent = new GameObject("Terrain").AddComponent<Terrain>();

Windmill windmill = new GameObject("Windmill").AddComponent<Windmill>();
windmill.SpinTarget = new GameObject("Blades").transform;
windmill.CreakSound = "WindmillCreak";
windmill.SpinLoopSound = "WindmillSpinLoop";
// Equal bounds pin every random draw, so the windmill's timing is the same on each run.
windmill.MinDelay = windmill.MaxDelay = 0.5f;
windmill.MinSpinAngleSpeed = windmill.MaxSpinAngleSpeed = 120f;
windmill.DegreesTurnedForCreak = 30f;

// The editor's preview, then the scene loads: all Awakes before any Start.
Application.isPlaying = false;
foreach(SecretObjectSpawner spawner in Object.FindObjectsOfType<SecretObjectSpawner>())
{
	spawner.gameObject.SendMessage("OnDrawGizmos");
}
Application.isPlaying = true;
// The list is taken once, so collectibles the spawners create during Start receive none of these
// three messages.
GameObject[] scene = LiveObjects();
foreach(string message in new string[] { "Awake", "OnEnable", "Start" })
{
	foreach(GameObject gameObject in scene)
	{
		gameObject.SendMessage(message);
	}
}

// The physics engine: the ball rolls through two collectibles and the crate.
foreach(SecretObject collectible in Object.FindObjectsOfType<SecretObject>().Where(s => s != prefab).Take(2))
{
	collectible.OnTriggerEnter(ballCollider);
}
smash.OnTriggerEnter(ballCollider);

// 40 frames of 0.1 s give four seconds of game time.
Time.deltaTime = 0.1f;
for(int frame = 0; frame < 40; frame ++)
{
	foreach(GameObject gameObject in LiveObjects())
	{
		gameObject.SendMessage("Update");
	}
}
// Destroy sends OnDestroy, which the tests show stops the windmill's looping sound.
Object.Destroy(windmill.gameObject);

Debug.Log("collectibles found: " + controller.GetNumFound() + " of " + controller.Count);
Debug.Log("secret hole unlocked: " + secretHole.SecretFound);
Debug.Log("crate gone: " + (Object.FindObjectsOfType<SmashObject>().Length == 0) + ", splinters playing: " + splinters.isPlaying);
Debug.Log("block's parent: " + block.transform.parent.gameObject.name);
Debug.Log("windmill blades' rotation: " + windmill.SpinTarget.localRotation);

GameObject[] LiveObjects()
{
	return Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Distinct().ToArray();
}
