/*
 * Starts every particle system in its list at once; an empty list does nothing.
 */
using UnityEngine;

public class ParticleGroup : MonoBehaviour
{
	public ParticleSystem[] Particles = new ParticleSystem[0];

	public void StartParticles()
	{
		foreach(ParticleSystem particles in Particles)
		{
			particles.Play();
		}
	}
}
