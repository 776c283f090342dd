using UnityEngine;

/// <summary>
/// The gunman's gun. AITeroist broadcasts Fire after its shoot animation starts; the shot hits
/// whatever lies first along the gun's forward direction within range.
/// </summary>
public class EnemyGun : MonoBehaviour
{
	public float range = 50f;
	public int damage = 20;
	public LayerMask layerMask;

	void Fire ()
	{
		RaycastHit hit;
		if (Physics.Raycast (transform.position, transform.forward, out hit, range, layerMask.value)) {
			hit.collider.SendMessageUpwards ("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
		}
	}
}
