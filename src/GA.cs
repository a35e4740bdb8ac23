/*
 * Tallies shot outcomes in static counters: shots, out-of-bounds events, tree clips and landings
 * each bump their own count, and a flag from the last shot decides whether a bad result also
 * counts as a failed risky shot. DoShot has to run before the OOB or LandOnSurface call for the
 * same shot, or that result is charged against the previous shot. Reset zeroes every counter.
 */
using UnityEngine;

public static class GA
{
	private static int NumTimesInWater;
	private static int NumTimesOnOOB;
	private static int NumTimesOnBase;

	private static int NumRiskyShots;
	private static int NumMaxShots;

	private static int NumPutts;

	private static int NumTreeClips;

	private static int NumSand;
	private static int NumRough;

	private static int NumFailedRisky;

	/// <summary>
	/// Written by DoShot and read by OOB and LandOnSurface. Reset leaves it as it is.
	/// </summary>
	private static bool _lastShotRisky = false;

	public static void Reset()
	{
		NumTreeClips = NumPutts = NumMaxShots = NumRiskyShots = NumTimesOnBase = NumTimesOnOOB = NumTimesInWater = NumSand = NumRough = 0;
		NumFailedRisky = 0;
	}

	public static void StartMultiplayer(CourseData course)
	{
	}

	public static void FinishMultiplayer()
	{
	}

	public static void FinishHole(bool beatScore, bool firstTime, int starsGained)
	{
	}

	public static void FinishChampionship(bool beatScore, bool firstTime, int totalPar, int starsGained)
	{
	}

	public static void FinishTimedMode(bool beatScore, bool firstTime, int starsGained)
	{
	}

	public static void CountStars(int totalStars)
	{
	}

	public static void StartHole()
	{
	}

	public static void RetryHole()
	{
	}

	public static void OnSecretItemFound(string secret)
	{
	}

	public static void OnSecretUnlocked(string secret)
	{
	}

	/// <summary>
	/// The cases are exclusive and water wins: water and terrain both true counts only as water,
	/// and both false counts as base.
	/// </summary>
	public static void OOB(bool water, bool terrain)
	{
		if(water)
		{
			NumTimesInWater ++;
		}
		else if(terrain)
		{
			NumTimesOnOOB ++;
		}
		else 
		{
			NumTimesOnBase ++;
		}

		if(_lastShotRisky)
		{
			NumFailedRisky ++;
		}
	}

	public static void ClippedTree()
	{
		NumTreeClips ++;
	}

	/// <summary>
	/// Only sand and long grass are tallied. Any other tile type changes nothing, not even the
	/// failed-risky count.
	/// </summary>
	public static void LandOnSurface(TerrainTile.ETileType tileType)
	{
		if(tileType == TerrainTile.ETileType.Sand)
		{
			NumSand ++;
			if(_lastShotRisky)
			{
				NumFailedRisky ++;
			}
		}
		else if(tileType == TerrainTile.ETileType.LongGrass)
		{
			NumRough ++;
			if(_lastShotRisky)
			{
				NumFailedRisky ++;
			}
		}
	}

	public static void DoShot(float strength, bool isRisky, bool isPutt)
	{
		// A risky shot counts only as risky. Its strength and putt flag are not tallied.
		if(isRisky)
		{
			NumRiskyShots ++;
			_lastShotRisky = true;
		}
		else
		{
			_lastShotRisky = false;
			// A max shot is a strength of at least 1, so 1.0 counts and 0.99 does not.
			if(strength >= 1f)
			{
				NumMaxShots ++;
			}

			if(isPutt)
			{
				NumPutts ++;
			}
		}
	}

	public static void RateHole(int rating)
	{
	}
}
