/*
 * Runs a grenade throw. While selected, it shows the shared StaticManager.numGrenade count in the
 * shared ammo text and starts a throw on a fire press when no throw is in progress. A throw spawns
 * a grenade after 0.1 s; 0.5 s later it returns to idle, allows the next throw and decrements the
 * count. When the count is zero or less, it asks the weapon manager to change weapon.
 */
using System.Collections;
using UnityEngine;

public class Grenade : MonoBehaviour
{
	public CNAbstractController FireButton;

	public GameObject weaponAnim;

	public GameObject meleeHitUntagged;

	public GameObject meleeHitEnemy;

	private bool inAttack;

	private string idleAnim = "Idle";

	public float meleeAttackRange = 3f;

	public float meleeDamage = 300f;

	public AudioClip soundAxeSlash;

	public bool selected;

	public LayerMask layerMask;

	private string Throw = "Throw";

	private string DrawAnimation = "Draw";

	public GameObject grenade;

	public float force = 400f;

	public WeaponManager scriptWpManager;

	private Transform posThrow;

	private void Start()
	{
		inAttack = false;
		posThrow = base.transform.FindChild("posThrow");
	}

	private void Update()
	{
		if (!selected)
		{
			return;
		}
		if (StaticManager.numGrenade <= 0)
		{
			StaticManager.numGrenade = 0;
			// This runs on every selected frame while the count is zero, until the manager changes
			// weapon.
			scriptWpManager.changeWeapon();
		}
		else
		{
			CNController.textAmmo.text = string.Empty + StaticManager.numGrenade;
			if (((CNButton)FireButton).GetButtonDown("Fire1") && !inAttack)
			{
				StartCoroutine("ThrowGrenade");
				// Blocks further presses until ThrowGrenade clears the flag about 0.6 s later.
				inAttack = true;
			}
		}
	}

	private IEnumerator ThrowGrenade()
	{
		weaponAnim.GetComponent<Animation>().Play(Throw, PlayMode.StopAll);
		GetComponent<AudioSource>().clip = soundAxeSlash;
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("LaunchGrenade");
		yield return new WaitForSeconds(0.5f);
		weaponAnim.GetComponent<Animation>().CrossFade(idleAnim);
		inAttack = false;
		// The count drops only here, so the display shows the old count during the throw.
		StaticManager.numGrenade--;
	}

	private IEnumerator LaunchGrenade()
	{
		Vector3 direction = base.transform.TransformDirection(0f, 0f, 1f);
		GameObject instantGrenade = Object.Instantiate(grenade, posThrow.position, posThrow.rotation);
		// Pushes forward 220 along the weapon's facing plus 50 straight up in world space.
		// Collision with the player's capsule is then ignored so the grenade does not hit the
		// thrower.
		instantGrenade.GetComponent<Rigidbody>().AddForce(direction * 220f + new Vector3(0f, 50f, 0f));
		Physics.IgnoreCollision(instantGrenade.GetComponent<CapsuleCollider>(), GameObject.FindWithTag("Player").GetComponent<CapsuleCollider>());
		yield return new WaitForSeconds(0.5f);
	}

	private void DrawWeapon()
	{
		StartCoroutine("DrawWeapon1");
	}

	private IEnumerator DrawWeapon1()
	{
		weaponAnim.GetComponent<Animation>().Stop();
		weaponAnim.GetComponent<Animation>().CrossFade(DrawAnimation);
		yield return new WaitForSeconds(1f);
		selected = true;
		// Shows the ammo display, which the knife hides.
		CNController.ammorInfo.SetActive(true);
	}

	private void Deselect()
	{
		selected = false;
	}
}
