/*
 * Destroys its GameObject destroyAfter seconds after Start.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
	public float destroyAfter = 15f;
	
	void Start ()
	{
		Destroy (gameObject, destroyAfter);
	}
}
