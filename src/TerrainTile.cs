/*
 * Component holding only the ETileType enum: Sand, LongGrass and Other.
 */
using UnityEngine;

public class TerrainTile : MonoBehaviour
{
	public enum ETileType
	{
		Sand,
		LongGrass,
		Other
	}
}
