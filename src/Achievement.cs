using System;

[Serializable]
public class Achievement
{
	public string Id;
	public HoleData Hole;

	// Called after each sign-in: unsubscribing first keeps repeated sign-ins from stacking it.
	public void Register()
	{
		GameScene.OnHoleWon -= HandleHoleWon;
		GameScene.OnHoleWon += HandleHoleWon;
	}

	private void HandleHoleWon(GolfBall ball, HoleData hole)
	{
		if(hole == Hole)
		{
			UM_GameServiceManager.Instance.UnlockAchievement(Id);
		}
	}
}
