/*
 * Per-hole asset with its star count and whether its secret was found.
 */
using UnityEngine;

public class HoleData : ScriptableObject
{
	public int Stars;
	public bool SecretFound;
}
