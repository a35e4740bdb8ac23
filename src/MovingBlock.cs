/*
 * Moves this object under TerrainParent at Start, when one is set.
 */
using UnityEngine;

public class MovingBlock : MonoBehaviour {

	public Terrain TerrainParent;

	// Use this for initialization
	private void Start () {
		if(TerrainParent != null)
		{
			transform.parent = TerrainParent.transform;
		}
	}
}
