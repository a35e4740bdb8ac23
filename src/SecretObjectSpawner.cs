using UnityEngine;

public class SecretObjectSpawner : MonoBehaviour {

	public SecretObject.EType SecretType;
	public int Id;


	void Start () {
		SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();
		for(int i = 0; i < controllers.Length; i++)
		{
			// Spawns only for the hunt that is currently active and only for Ids not yet found, so
			// collected items stay gone across sessions.
			if(controllers[i].SecretType == SecretType && controllers[i].IsActive && !controllers[i].HasBeenFound(Id))
			{
				SecretObject obj = Instantiate(controllers[i].Prefab, transform.position, transform.rotation);
				obj.transform.localScale = transform.localScale;
				// Scale is copied before parenting, so it is applied in world terms relative to
				// the spawner.
				obj.transform.parent = transform;
				obj.Id = Id;
				break;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		// Editor-only preview; at runtime the real spawned instance is visible instead.
		if(!Application.isPlaying)
		{
			SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();
			for (int i = 0; i < controllers.Length; i++)
			{
				if (controllers[i].SecretType == SecretType)
				{
					SecretObject s = controllers[i].Prefab;
					if(s != null && s.MeshFilter != null)
					{
						Vector3 scale = transform.localScale;
						Quaternion rotation = transform.rotation;
						if(s.MeshFilter.transform != s.transform)
						{
							// If the prefab was designed as a child of another object, then the scale and rotation of the spawner is not the same...
							// The scale of the prefab should be inherited by the spawner
							// The rotation of the prefab should simply be added up
							scale.Scale(s.MeshFilter.transform.localScale);
							rotation *= s.MeshFilter.transform.localRotation;
						}
						// DrawMeshNow needs a material pass set first, or the mesh is drawn with
						// whatever material was last bound.
						s.MeshFilter.GetComponent<MeshRenderer>().sharedMaterial.SetPass(0);
						Matrix4x4 m = new Matrix4x4();
						m.SetTRS(transform.position, rotation, scale);
						Graphics.DrawMeshNow(s.MeshFilter.sharedMesh, m);
					}
					else
					{
						Gizmos.color = new Color(0, 1f, 1f);
						// Gizmos.matrix returns a copy, so the matrix is set whole.
						Matrix4x4 cubeMatrix = new Matrix4x4();
						cubeMatrix.SetTRS(transform.position, transform.rotation, Vector3.one);
						Gizmos.matrix = cubeMatrix;
						Gizmos.DrawCube(Vector3.zero, transform.localScale);
					}
					// Only the first matching controller is previewed.
					return;
				}
			}
		}
	}
}
