/*
 * Waits time seconds after the object starts, then removes it and spawns explosion at its position
 * and rotation.
 */
using System.Collections;
using UnityEngine;

public class DelayExpolde : MonoBehaviour
{
	public GameObject explosion;

	public float time;

	private void Start()
	{
		StartCoroutine(waitExpolde(time));
	}

	private IEnumerator waitExpolde(float t)
	{
		yield return new WaitForSeconds(t);
		Object.Destroy(base.gameObject);
		Object.Instantiate(explosion, base.transform.position, base.transform.rotation);
	}
}
