using UnityEngine;

public class SmashObject : MonoBehaviour
{

	public ParticleGroup DestroyFx;

	public MeshFilter MeshFilter; // Used only for gizmo drawing.

	public void OnTriggerEnter(Collider other)
	{
		// only if it's the ball!
		if (other.GetComponent<GolfBall>() != null)
		{
			// Instantiating is not a good idea!!!
			if (DestroyFx != null)
			{
				// Detached before Destroy so the particles outlive the prop.
				DestroyFx.transform.parent = null;
				DestroyFx.StartParticles();
			}

			Destroy(gameObject);
		}
	}
}
