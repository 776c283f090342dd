/*
 * Runs a knife attack. On a fire press while selected and idle, it plays one of three stab
 * animations at random. After 0.5 s it plays the slash sound and casts a ray straight ahead. A hit
 * closer than meleeAttackRange is pushed, gets an effect by tag and receives meleeDamage. Another
 * attack is allowed 0.5 s later.
 */
using System.Collections;
using UnityEngine;

public class Knife : MonoBehaviour
{
	public CNAbstractController FireButton;

	public GameObject weaponAnim;

	public GameObject meleeHitUntagged;

	public GameObject meleeHitEnemy;

	private bool inAttack;

	private string idleAnim = "idle";

	public float meleeAttackRange = 3f;

	public float meleeDamage = 300f;

	public AudioClip soundAxeSlash;

	private string[] axeHit = new string[3] { "stabmiss", "stab", "midsplash" };

	public bool selected;

	public Texture2D crosshair;

	public LayerMask layerMask;

	private string DrawAnimation = "draw";

	public float force = 400f;

	private void Start()
	{
		inAttack = false;
	}

	private void Update()
	{
		if (selected && ((CNButton)FireButton).GetButtonDown("Fire1") && !inAttack)
		{
			StartCoroutine("MeleeAttack");
			inAttack = true;
		}
	}

	private IEnumerator MeleeAttack()
	{
		// Random.Range with int arguments excludes the maximum, so the index is 0, 1 or 2.
		weaponAnim.GetComponent<Animation>().CrossFade(axeHit[Random.Range(0, axeHit.Length)]);
		yield return new WaitForSeconds(0.5f);
		GetComponent<AudioSource>().clip = soundAxeSlash;
		GetComponent<AudioSource>().Play();
		StartCoroutine("MeleeAttackHit");
	}

	private IEnumerator MeleeAttackHit()
	{
		Vector3 direction = base.transform.TransformDirection(0f, 0f, 1f);
		RaycastHit hit;
		if (Physics.Raycast(base.transform.position, direction, out hit, 1000f, layerMask.value))
		{
			Vector3 contact = hit.point;
			Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
			// The ray reaches 1000 units, but only closer hits count. With a range of 3, a hit at
			// 2.5 counts and one at 4 is ignored.
			if (hit.distance < meleeAttackRange)
			{
				if (hit.rigidbody)
				{
					hit.rigidbody.AddForceAtPosition(force * direction, hit.point);
				}
				if (hit.transform.tag == "Terrain")
				{
					GameObject hitEffect = Object.Instantiate(meleeHitUntagged, contact, q);
					hitEffect.transform.position = hit.point;
					// The effect has no parent, so this lifts it 0.02 units off the surface along
					// the normal.
					hitEffect.transform.localPosition += 0.02f * hit.normal;
				}
				if (hit.transform.tag == "Enemy")
				{
					Object.Instantiate(meleeHitEnemy, contact, q);
				}
				// Damage goes to any hit within range, whatever its tag, and needs no receiver.
				hit.collider.SendMessageUpwards("ApplyDamage", meleeDamage, SendMessageOptions.DontRequireReceiver);
			}
		}
		weaponAnim.GetComponent<Animation>().CrossFade(idleAnim);
		yield return new WaitForSeconds(0.5f);
		inAttack = false;
	}

	private void DrawWeapon()
	{
		StartCoroutine("DrawWeapon1");
	}

	private IEnumerator DrawWeapon1()
	{
		weaponAnim.GetComponent<Animation>().Rewind(DrawAnimation);
		weaponAnim.GetComponent<Animation>().Play(DrawAnimation);
		yield return new WaitForSeconds(1f);
		selected = true;
		// Hides the ammo display, since the knife uses no ammo.
		CNController.ammorInfo.SetActive(false);
	}

	private void Deselect()
	{
		selected = false;
	}
}
