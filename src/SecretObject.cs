using UnityEngine;

public class SecretObject : MonoBehaviour {

	public enum EType
	{
		Halloween2017,
		Winter2017,
		ChineseNewYear2018,
		EgyptStatue2018
	}
	public EType SecretType;

	public int Id;

	public ParticleGroup DestroyFx;

	public MeshFilter MeshFilter; // Used only for gizmo drawing.

	public void OnTriggerEnter(Collider other)
	{
		// only if it's the ball!
		if (other.GetComponent<GolfBall>() != null)
		{
			// Only the first controller whose type matches gets the Id, so each hunt type needs
			// just one controller in the scene.
			SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();
			for(int i = 0; i < controllers.Length; i ++)
			{
				if(controllers[i].SecretType == SecretType)
				{
					controllers[i].MarkAsFound(Id);
					break;
				}
			}

			// Instantiating is not a good idea!!!
			if (DestroyFx != null)
			{
				// The effect is detached before the Destroy below, so it keeps playing after the
				// collectible's object is gone.
				DestroyFx.transform.parent = null;
				DestroyFx.StartParticles();
			}

			Destroy(gameObject);
		}
	}
}
