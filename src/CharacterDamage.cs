/*
 * Counts hitPoints down on damage; on reaching zero it destroys the object, plays dieSound and
 * spawns deadReplacement posed like mesh.
 */
using UnityEngine;

public class CharacterDamage : MonoBehaviour
{
	public Transform mesh;
	public Transform deadReplacement;
	public AudioClip dieSound;
	public float hitPoints = 100.0f;
	
	private void ApplyDamage (float damage)
	{
		// Damage arriving after hitPoints reach zero is ignored, so Detonate runs once.
		if (hitPoints <= 0.0f)
			return;
            
		hitPoints -= damage;
		if (hitPoints <= 0.0f) {
			Detonate ();
		}
	}
	
	private void Detonate ()
	{
		Destroy (gameObject);
		if (dieSound) {
			AudioSource.PlayClipAtPoint (dieSound, transform.position);
		}
        
		// Switch out the regular mesh with the dead version
		if (deadReplacement) {
			var dead = Instantiate (deadReplacement, transform.position, transform.rotation);
			CopyTransformsRecurse (mesh, dead);
		}
	}
	
	/// <summary>
	/// Children of dst with no same-named direct child under src keep their spawned pose.
	/// </summary>
	private static void CopyTransformsRecurse (Transform src, Transform dst)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;        
		
		foreach (Transform child in dst) {
			// Match the transform with the same name
			var curSrc = src.Find (child.name);
			if (curSrc)
				CopyTransformsRecurse (curSrc, child);
		}
	}
}
