/*
 * Moves a Rigidbody player from on-screen joystick and jump-button input, plays walk or idle
 * weapon animations with timed footsteps, and sells health and ammo for coins. Awake finds the HUD
 * widgets under CanvasB and stores them, with the instance ins, in static fields that other
 * scripts and the static showToast use. FixedUpdate records isMoving, which OnCollisionStay then
 * reads to pick the animation. Each purchase changes the shared StaticManager totals and writes
 * them to PlayerPrefs straight away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent (typeof(Rigidbody))]
public class CNController : MonoBehaviour
{
	public const float ROTATE_SPEED = 15f;

	// Assign this parameters in Inspector.
	public CNAbstractController MovementJoystick;
	public CNAbstractController JumpButton;
	private GameObject mainCameraGO;
	public bool grounded = false;
	public bool sliding = false;
	private RaycastHit hit;

	public float movementSpeed = 5;

	public bool canJump = true;
	public float inAirControl = 0.1f;
	public float maxVelocityChange = 10f;
	public float jumpHeight = 2f;
	public float gravity = 20;
	public float speed = 10;
	public float walkSpeed = 8;
	public bool limitDiagonalSpeed = true;
	/// <summary>
	/// WalkOnCMap clears this while a clip plays and sets it again after audioStepLengthWalk
	/// seconds, so at most one footstep starts per interval.
	/// </summary>
	private bool step = true;
	public float audioStepLengthWalk = 1.0f;
	public AudioClip[] concrete;
	private Transform myTransform;
	private float rayDistance;
	// Weapon prefabs.
	public GameObject playerWeapons;

	/// <summary>
	/// These are static so any script can write to the HUD, but they stay null until Awake has run.
	/// </summary>
	public static Text textCoins;
	public static Text textHP;
	public static Text textHPInc;
	public static RectTransform rectHP;
	public static Text textAmmo;
	public static Text textLevel;
	public static Text textEnemy;
	public static GameObject ammorInfo;
	public GameObject textToast;

	public static CNController ins;
	public static MonoBehaviour currentWeapon;
	Transform transformCam;

	// Initialization.
	void Awake ()
	{
		ins = this;
		transformCam = transform.FindChild ("MainCamera");
		Transform canvas = GameObject.Find ("CanvasB").transform;	
		textLevel = canvas.FindChild ("TextLevel").gameObject.GetComponent<Text> ();
		textEnemy = canvas.FindChild ("TextEnemy").gameObject.GetComponent<Text> ();
		textCoins = canvas.FindChild ("Money").FindChild ("Text").gameObject.GetComponent<Text> ();
		textHP = canvas.FindChild ("HP").FindChild ("Text").gameObject.GetComponent<Text> ();
		rectHP = canvas.FindChild ("HP").FindChild ("ImageHP").gameObject.GetComponent<RectTransform> ();
		textHPInc = canvas.FindChild ("HPInc").FindChild ("Text").gameObject.GetComponent<Text> ();
		textToast = canvas.FindChild ("TextToast").gameObject;
		textToast.SetActive (false);
		ammorInfo = canvas.FindChild ("Bullet").gameObject;
		textAmmo = ammorInfo.transform.FindChild ("Text").gameObject.GetComponent<Text> ();
		myTransform = transform;

		// Freeze physics rotation.
		GetComponent<Rigidbody> ().freezeRotation = true;
		rayDistance = GetComponent<CapsuleCollider> ().height * .5f + GetComponent<CapsuleCollider> ().radius;
	}
	 
	// Movement, mobile.
	void FixedUpdate ()
	{
		if (grounded) {
			float h = MovementJoystick.GetAxis ("Horizontal");
			float v = MovementJoystick.GetAxis ("Vertical");
			if (h != 0 || v != 0) {
				isMoving = true;
			} else {
				isMoving = false;
			}
			// When pushing diagonally both axes are scaled by about 1/√2, so h = v = 1 becomes
			// (0.7071, 0.7071) with length 1 instead of 1.414.
			float directionFactor = ((h != 0) && (v != 0) && limitDiagonalSpeed) ? .7071f : 1;
			Vector3 inputDir = new Vector3 (h * directionFactor, 0f, v * directionFactor);
			inputDir = (transformCam.TransformDirection (inputDir));
			// Get velocity of character in movment direction.
			Vector3 velocity = inputDir * speed;
			// Clearing the vertical part stops a tilted camera from lifting or sinking the player.
			velocity.y = 0;
			transform.position = transform.position + velocity * Time.deltaTime;

			
			// Jump.
			if (canJump && ((CNButton)JumpButton).GetButtonDown ("Jump")) {
				// A 1.2-unit ray cast down from the pivot has to hit ground before a jump is
				// allowed.
				bool cast = Physics.Raycast (myTransform.position, -Vector3.up, out hit, 1.2f);
				if (cast) {
					// The default ForceMode.Force applies mass × 140 for one step, which changes
					// upward velocity by 140 × the fixed step, e.g. 2.8 m/s at 0.02 s.
					GetComponent<Rigidbody> ().AddForce (new Vector3 (0, GetComponent<Rigidbody> ().mass * 140, 0));
				}
            }
			speed = walkSpeed;
		} else {
			Vector3 inputDir = new Vector3 (MovementJoystick.GetAxis ("Horizontal"), 0f, MovementJoystick.GetAxis ("Vertical"));

			// In the air the input is scaled by inAirControl and added each physics step as a
			// velocity change, e.g. full stick with 0.1 adds 0.1 m/s per step.
			inputDir = (transform.FindChild ("MainCamera").GetComponent<Camera> ().transform.TransformDirection (inputDir)) * inAirControl;
			
			// Apply a force that attempts to reach our target velocity.
			GetComponent<Rigidbody> ().AddForce (inputDir, ForceMode.VelocityChange);
		}
	}

	IEnumerator WalkOnCMap ()
	{
		step = false;
		GetComponent<AudioSource> ().clip = concrete [Random.Range (0, concrete.Length)];
		GetComponent<AudioSource> ().volume = 1;
		GetComponent<AudioSource> ().Play ();
		yield return new WaitForSeconds (audioStepLengthWalk);
		step = true;
	}

	bool isMoving = false;

	/// <summary>
	/// Runs each physics step while the player touches any collider, and marks the player grounded.
	/// </summary>
	void OnCollisionStay (Collision col)
	{
		// Set grounded.
		grounded = true;
		if (isMoving) {
			playerWeapons.GetComponent<Animation> ().CrossFade ("Walk");
			if (step) {
				StartCoroutine (WalkOnCMap ());
			}
		} else {
			playerWeapons.GetComponent<Animation> ().CrossFade ("IdleBreath");
		}
	}

	// A function to handle colliding with jump pads.
	void HitJumpPad (float velocity)
	{
		GetComponent<Rigidbody> ().velocity += new Vector3 (0f, velocity, 0);
	}

	/// <summary>
	/// For jumpHeight 2 and gravity 20 this gives √80 ≈ 8.94, the launch speed that rises 2 units
	/// under that gravity.
	/// </summary>
	float CalculateJumpVerticalSpeed ()
	{
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt (2 * jumpHeight * gravity);
	}

	/// <summary>
	/// A static method cannot start a coroutine, so this sets the text and runs showT on the
	/// instance ins.
	/// </summary>
	public static void showToast (string str)
	{
		ins.textToast.GetComponent<Text> ().text = str;
		ins.StartCoroutine (ins.showT ());
	}

    public IEnumerator showT ()
    {
        textToast.SetActive(true);
        yield return new WaitForSeconds(2f);
        textToast.SetActive(false);
	}

	/// <summary>
	/// With no kits left and more than 600 coins, it buys one kit and returns without healing. With
	/// a kit in stock, it uses it for +300 HP capped at 800, e.g. 650 becomes 800. At exactly 800
	/// HP, or with no kit and 600 coins or fewer, nothing changes.
	/// </summary>
	public void incHP ()
	{
		if (StaticManager.HP == 800)
			return;
		if (StaticManager.numEmergency <= 0) {
			if (StaticManager.coins > 600) {
				StaticManager.coins -= 600;
				StaticManager.numEmergency++;
				PlayerPrefs.SetInt ("coins", StaticManager.coins);
				PlayerPrefs.Save ();
				PlayerPrefs.SetInt ("numEmergency", StaticManager.numEmergency);
				PlayerPrefs.Save ();
				showToast ("You've +1 Emergency!");
				return;
			}
		} else {
			StaticManager.numEmergency--;
			PlayerPrefs.SetInt ("numEmergency", StaticManager.numEmergency);
			PlayerPrefs.Save ();
			StaticManager.HP += 300;
			if (StaticManager.HP > 800)
				StaticManager.HP = 800;
		}
	}

	/// <summary>
	/// The weapon slot picks the purchase: slots 1–3 share numBullet (+100 for 1000 coins), 4 the
	/// shotgun (+20 for 500), 5 the sniper (+30 for 1000) and 6 missiles (+5 for 1000). Any other
	/// slot, or too few coins, changes nothing.
	/// </summary>
	public void incAmmo ()
	{
		switch (WeaponManager.currentIndexWeapon) {
		case 1:
		case 2:
		case 3:
			if (StaticManager.coins >= 1000) {
				StaticManager.coins -= 1000;
				PlayerPrefs.SetInt ("coins", StaticManager.coins);
				PlayerPrefs.Save ();
                
				StaticManager.numBullet += 100;
				PlayerPrefs.SetInt ("numBullet", StaticManager.numBullet);
				PlayerPrefs.Save ();

				showToast ("You've +100 bullet!");
				// DontRequireReceiver avoids an error when the current weapon has no
				// reCalcBulletMagazine.
				currentWeapon.SendMessage ("reCalcBulletMagazine", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case 4:
			if (StaticManager.coins >= 500) {
				StaticManager.coins -= 500;
				PlayerPrefs.SetInt ("coins", StaticManager.coins);
				PlayerPrefs.Save ();

				StaticManager.numShotGun += 20;
				PlayerPrefs.SetInt ("numShotGun", StaticManager.numShotGun);
				PlayerPrefs.Save ();

				showToast ("You've +20 bullet for shot gun !");
				currentWeapon.SendMessage ("reCalcBulletMagazine", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case 5:
			if (StaticManager.coins >= 1000) {
				StaticManager.coins -= 1000;
				PlayerPrefs.SetInt ("coins", StaticManager.coins);
				PlayerPrefs.Save ();

				StaticManager.numSniper += 30;
				PlayerPrefs.SetInt ("numSniper", StaticManager.numSniper);
				PlayerPrefs.Save ();

				showToast ("You've +30 bullet for awp sniper !");
				currentWeapon.SendMessage ("reCalcBulletMagazine", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case 6:
			if (StaticManager.coins >= 1000) {
				StaticManager.coins -= 1000;
				PlayerPrefs.SetInt ("coins", StaticManager.coins);
				PlayerPrefs.Save ();

				StaticManager.numMissile += 5;
				PlayerPrefs.SetInt ("numMissile", StaticManager.numMissile);
				PlayerPrefs.Save ();

				showToast ("You've +5 rocket for RPG !");
				currentWeapon.SendMessage ("reCalcBulletMagazine", SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}
}
