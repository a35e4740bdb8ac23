/*
 * Scene singleton set in Awake that holds the game and social assets, starts SocialConfig in
 * Start, and carries the static OnHoleWon delegate that achievements subscribe to.
 */
using UnityEngine;

public class GameScene : MonoBehaviour
{
	public static GameScene Instance;

	public GameData GameData;
	public SocialConfig SocialConfig;

	public delegate void OnHoleWonDelegate(GolfBall ball, HoleData hole);
	public static OnHoleWonDelegate OnHoleWon;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		SocialConfig.Init();
	}
}
