/*
 * Runs a hitscan rifle. While it is selected, each frame reads the fire and reload buttons, fires
 * rate-limited raycast shots, and moves the weapon between hip and aim positions while zooming the
 * camera. A spread value rises and falls with movement and firing; it both scatters shots and
 * widens the on-screen crosshair. Ammo is split from the shared StaticManager.numBullet count into
 * a loaded count and a reserve, read differently per ammoMode. Each shot records its frame number
 * so LateUpdate shows the muzzle flash on that frame only, and the draw and reload flags block
 * firing while their coroutines run.
 */
using System.Collections;
using UnityEngine;

public class Ak47 : MonoBehaviour
{
	public enum Ammo
	{
		Magazines,
		Bullets
	}

	public enum fireMode
	{
		none,
		semi,
		auto,
		burst,
		launcher
	}

	/// <summary>
	/// In Magazines mode the reserve in magazines counts whole magazines; in Bullets mode Start,
	/// DrawWeapon and Reload treat it as a count of loose spare rounds.
	/// </summary>
	public Ammo ammoMode;

	public fireMode currentMode = fireMode.semi;

	public CNAbstractController FireButton;

	public CNAbstractController ReloadButton;

	public CNAbstractController ZoomButton;

	public GameObject weaponAnim;

	public AudioClip soundDraw;

	public AudioClip soundEmpty;

	public AudioClip soundFire;

	public AudioClip soundReload;

	public int damage = 50;

	public int bulletsPerMag = 50;

	public int magazines = 5;

	public LayerMask layerMask;

	public Renderer muzzleFlash;

	public Light muzzleLight;

	private float baseInaccuracy;

	private float maximumInaccuracy;

	public Vector3 hipPosition;

	public Vector3 aimPosition;

	private bool aiming = false;

	private Vector3 curVect;

	private int bulletsLeft;

	private float fireRate = 0.1f;

	public float fireRateFirstMode = 0.1f;

	public float fireRateSecondMode = 0.1f;

	private float nextFireTime;

	public float reloadTime = 3f;

	public float reloadAnimSpeed = 1.2f;

	public float drawTime = 1.5f;

	private bool reloading;

	private bool draw;

	private bool playing;

	public bool selected;

	public float range = 250f;

	public float force = 200f;

	private float baseInaccuracyAIM = 0.005f;

	private float baseInaccuracyHIP = 1.5f;

	private float inaccuracyIncreaseOverTime = 0.2f;

	private float inaccuracyDecreaseOverTime = 0.5f;

	private float maxInaccuracyHIP = 5f;

	private float maxInaccuracyAIM = 1f;

	/// <summary>
	/// Current spread. Update clamps it each frame between baseInaccuracy and maximumInaccuracy,
	/// fireOneBullet scales ray scatter by it, and OnGUI pushes the crosshair arms outward by it.
	/// </summary>
	private float triggerTime = 0.05f;

	private bool isFiring;

	private bool bursting;

	public float aimSpeed = 0.25f;

	public float zoomSpeed = 0.5f;

	public float FOV = 40f;

	private GameObject mainCamera;

	private GameObject player;

	public GameObject Concrete;

	public GameObject Wood;

	public GameObject Metal;

	public GameObject Dirt;

	public GameObject Blood;

	public GameObject untagged;

	/// <summary>
	/// Starts at -10 so it cannot equal Time.frameCount before the first shot, which keeps the
	/// flash hidden.
	/// </summary>
	private int m_LastFrameShot = -10;

	public GUISkin mySkin;

	public Texture2D crosshairFirstModeHorizontal;

	public Texture2D crosshairFirstModeVertical;

	public Texture2D crosshairSecondMode;

	private float adjustMaxCroshairSize = 6f;

	private int sizegui = 1;

	/// <summary>
	/// Virtual GUI resolution. OnGUI lays out its labels and crosshair in this 800x480 space, and
	/// GUIsF scales them to the real screen.
	/// </summary>
	private int Screen_width = 800;

	private int Screen_height = 480;

	private void Start()
	{
		mainCamera = GameObject.FindWithTag("MainCamera");
		player = GameObject.FindWithTag("Player");
		muzzleFlash.enabled = false;
		muzzleLight.enabled = false;
		// Splits the shared count into full magazines plus a partial one. For example, 120 rounds
		// with 50 per magazine gives magazines 2 and bulletsLeft 20. With 100 rounds the remainder
		// is 0, so the next block loads one full magazine: bulletsLeft 50, magazines 1.
		magazines = StaticManager.numBullet / bulletsPerMag;
		bulletsLeft = StaticManager.numBullet - magazines * bulletsPerMag;
		if (bulletsLeft <= 0 && magazines > 0)
		{
			bulletsLeft = bulletsPerMag;
			magazines--;
		}
		fireRate = fireRateFirstMode;
		aiming = false;
		if (ammoMode == Ammo.Bullets)
		{
			// Converts the reserve to rounds. For example, 1 spare magazine becomes 50 spare
			// bullets.
			magazines *= bulletsPerMag;
		}
		sWidth = Screen.width;
		sHeight = Screen.height;
		// sWidth is a float, so this is real division. A 1600-pixel-wide screen gives a ratio of
		// 2.
		guiRatioX = sWidth / Screen_width * sizegui;
		guiRatioY = sHeight / Screen_height * sizegui;
		GUIsF = new Vector3(guiRatioX, guiRatioY, 1f);
	}

	/// <summary>
	/// Semi-auto latch. It is set on a shot and cleared only on a frame where the button reads up,
	/// so holding the button fires once.
	/// </summary>
	private bool flag;

	private void Update()
	{
		if (selected)
		{
			if (currentMode == fireMode.semi)
			{
				if (((CNButton)FireButton).GetButtonDown("Fire1") && !flag)
				{
					flag = true;
					fireSemi();
				}
				if (!((CNButton)FireButton).GetButtonDown("Fire1"))
				{
					flag = false;
				}
			}
			else if (currentMode == fireMode.auto && ((CNButton)FireButton).GetButtonDown("Fire1"))
			{
				fireSemi();
				if (bulletsLeft > 0)
				{
					isFiring = true;
				}
			}
			if (((CNButton)ReloadButton).GetButtonDown("Reload"))
			{
				StartCoroutine("Reload");
			}
		}
		// This zoom handling sits outside the selected check, so it also runs while the weapon is
		// not selected.
		if (((CNButton)ZoomButton).GetButtonDown("Fire1") && !reloading)
		{
			if (!aiming)
			{
				aiming = true;
				// curVect is captured only when aiming starts. Each frame then moves
				// curVect/aimSpeed per second, so the trip takes about aimSpeed seconds. When the
				// remaining distance is smaller than one step, the position snaps to the target
				// instead of overshooting.
				curVect = aimPosition - base.transform.localPosition;
			}
			if (base.transform.localPosition != aimPosition && aiming)
			{
				if (Mathf.Abs(Vector3.Distance(base.transform.localPosition, aimPosition)) < curVect.magnitude / aimSpeed * Time.deltaTime)
				{
					base.transform.localPosition = aimPosition;
				}
				else
				{
					base.transform.localPosition += curVect / aimSpeed * Time.deltaTime;
				}
			}
		}
		else
		{
			if (aiming)
			{
				aiming = false;
				curVect = hipPosition - base.transform.localPosition;
			}
			if (Mathf.Abs(Vector3.Distance(base.transform.localPosition, hipPosition)) < curVect.magnitude / aimSpeed * Time.deltaTime)
			{
				base.transform.localPosition = hipPosition;
			}
			else
			{
				base.transform.localPosition += curVect / aimSpeed * Time.deltaTime;
			}
		}
		if (aiming)
		{
			maximumInaccuracy = maxInaccuracyAIM;
			baseInaccuracy = baseInaccuracyAIM;
			mainCamera.GetComponent<Camera>().fieldOfView -= FOV * Time.deltaTime / zoomSpeed;
			if (mainCamera.GetComponent<Camera>().fieldOfView < FOV)
			{
				mainCamera.GetComponent<Camera>().fieldOfView = FOV;
			}
		}
		else
		{
			maximumInaccuracy = maxInaccuracyHIP;
			baseInaccuracy = baseInaccuracyHIP;
			// Zooming out moves the field of view back toward 50 at 100 degrees per second and is
			// capped at 50. Zooming in drops it by FOV/zoomSpeed per second, down to FOV.
			mainCamera.GetComponent<Camera>().fieldOfView += 50f * Time.deltaTime / 0.5f;
			if (mainCamera.GetComponent<Camera>().fieldOfView > 50f)
			{
				mainCamera.GetComponent<Camera>().fieldOfView = 50f;
			}
		}
		// These spread changes are per frame, not scaled by deltaTime. Moving faster than 3 adds
		// 0.5. Firing adds 0.2. A still or slow player below 3 loses 0.5, but only when not
		// firing. With hip limits of 1.5 and 5, a standing player settles back to 1.5 within about
		// seven frames.
		if (player.GetComponent<Rigidbody>().velocity.magnitude > 3f)
		{
			triggerTime += inaccuracyDecreaseOverTime;
		}
		if (isFiring)
		{
			triggerTime += inaccuracyIncreaseOverTime;
		}
		else if (player.GetComponent<Rigidbody>().velocity.magnitude < 3f)
		{
			triggerTime -= inaccuracyDecreaseOverTime;
		}
		// The maximum is applied before the minimum, so if the two limits ever crossed, the base
		// value would win.
		if (triggerTime >= maximumInaccuracy)
		{
			triggerTime = maximumInaccuracy;
		}
		if (triggerTime <= baseInaccuracy)
		{
			triggerTime = baseInaccuracy;
		}
		// isFiring was already counted toward the spread earlier this frame. It is cleared
		// whenever the next shot is still pending, which in practice is the frame of a shot and
		// the cooldown after it.
		if (nextFireTime > Time.time)
		{
			isFiring = false;
		}
	}

	private void LateUpdate()
	{
		// The flash shows only on the frame that fireOneBullet stamped, with a random roll around
		// the barrel axis so repeated flashes look different.
		if (m_LastFrameShot == Time.frameCount)
		{
			muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);
			muzzleFlash.enabled = true;
			muzzleLight.enabled = true;
		}
		else
		{
			muzzleFlash.enabled = false;
			muzzleLight.enabled = false;
		}
	}

	private float guiRatioX;

	private float guiRatioY;

	private float sWidth;

	private float sHeight;

	private Vector3 GUIsF;

	private void OnGUI()
	{
		if (!selected)
		{
			return;
		}
		GUI.skin = mySkin;
		// The translation uses the same values as the scale, so the whole 800x480 layout is scaled
		// by GUIsF and also shifted by that small offset.
		GUI.matrix = Matrix4x4.TRS(new Vector3(GUIsF.x, GUIsF.y, 0f), Quaternion.identity, GUIsF);
		GUIStyle style = mySkin.customStyles[0];
		if (ammoMode == Ammo.Magazines)
		{
			GUI.Label(new Rect(Screen_width - 200, 6f, 200f, 80f), "Ammo : ", style);
			GUI.Label(new Rect(Screen_width - 110, 6f, 200f, 80f), string.Empty + bulletsLeft, style);
			GUI.Label(new Rect(Screen_width - 80, 6f, 200f, 80f), " / " + magazines, style);
		}
		if (ammoMode == Ammo.Bullets)
		{
			GUI.Label(new Rect(Screen_width - 200, 6f, 200f, 80f), "Bullets : ", style);
			GUI.Label(new Rect(Screen_width - 110, 6f, 200f, 80f), string.Empty + bulletsLeft, style);
			// In Bullets mode the number after the bar is the count of spare rounds, not
			// magazines.
			GUI.Label(new Rect(Screen_width - 80, 6f, 200f, 80f), " | " + magazines, style);
		}
		if (crosshairFirstModeHorizontal != null && currentMode != fireMode.launcher)
		{
			int width = crosshairFirstModeHorizontal.width;
			int height = crosshairFirstModeHorizontal.height;
			// Each arm sits triggerTime*6 units beyond the texture's half-size from the centre. At
			// spread 1.5 that gap is 9 units, and at spread 5 it is 30. The width and height
			// arithmetic is integer division.
			Rect rightRect = new Rect((Screen_width + width) / 2 + triggerTime * adjustMaxCroshairSize, (Screen_height - height) / 2, width, height);
			Rect bottomRect = new Rect((Screen_width - width) / 2, (Screen_height + height) / 2 + triggerTime * adjustMaxCroshairSize, width, height);
			Rect leftRect = new Rect((Screen_width - width) / 2 - triggerTime * adjustMaxCroshairSize - width, (Screen_height - height) / 2, width, height);
			Rect topRect = new Rect((Screen_width - width) / 2, (Screen_height - height) / 2 - triggerTime * adjustMaxCroshairSize - height, width, height);
			// Crosshairs are hidden while aiming.
			if (!aiming)
			{
				GUI.DrawTexture(rightRect, crosshairFirstModeHorizontal);
				GUI.DrawTexture(bottomRect, crosshairFirstModeVertical);
				GUI.DrawTexture(leftRect, crosshairFirstModeHorizontal);
				GUI.DrawTexture(topRect, crosshairFirstModeVertical);
			}
		}
		if (crosshairSecondMode != null && currentMode == fireMode.launcher)
		{
			int halfWidth = crosshairSecondMode.width / 2;
			int halfHeight = crosshairSecondMode.height / 2;
			// The launcher crosshair is drawn at half its texture size and uses a rough centring
			// formula.
			Rect centerRect = new Rect((Screen_width - halfWidth) / 2, (Screen_height - halfHeight) / 2, halfWidth, halfHeight);
			if (!aiming)
			{
				GUI.DrawTexture(centerRect, crosshairSecondMode);
			}
		}
	}

	private void fireSemi()
	{
		if (reloading || bulletsLeft <= 0)
		{
			// The empty sound plays only when exactly out of ammo. A call made during a reload
			// with rounds still loaded does nothing.
			if (bulletsLeft == 0)
			{
				StartCoroutine(OutOfAmmo());
			}
			return;
		}
		// If the last scheduled time is more than fireRate in the past, it is pulled to just
		// before now, so the loop below fires once. For example, with fireRate 0.1, nextFireTime
		// 5.0 and time now 5.3, it becomes 5.3 minus the frame time.
		if (Time.time - fireRate > nextFireTime)
		{
			nextFireTime = Time.time - Time.deltaTime;
		}
		// The loop runs at most once, because its body moves nextFireTime past now. StartCoroutine
		// runs fireOneBullet up to its first yield straight away, so that coroutine still sees the
		// old nextFireTime and passes its own check.
		while (nextFireTime < Time.time)
		{
			StartCoroutine(fireOneBullet());
			nextFireTime = Time.time + fireRate;
		}
	}

	private IEnumerator fireOneBullet()
	{
		// This check also blocks shots while the draw coroutine holds the draw flag.
		if (nextFireTime > Time.time || draw)
		{
			if (bulletsLeft <= 0)
			{
				StartCoroutine(OutOfAmmo());
			}
			yield break;
		}
		// Scatter is a random offset of up to ±0.01*triggerTime per unit of forward travel, in
		// weapon space. At spread 5 that is ±0.05, about 2.9 degrees.
		Vector3 direction = base.transform.TransformDirection(new Vector3(Random.Range(-0.01f, 0.01f) * triggerTime, Random.Range(-0.01f, 0.01f) * triggerTime, 1f));
		Vector3 position = base.transform.position;
		RaycastHit hit;
		if (Physics.Raycast(position, direction, out hit, range, layerMask.value))
		{
			Vector3 contact = hit.point;
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
			if (hit.rigidbody)
			{
				hit.rigidbody.AddForceAtPosition(force * direction, hit.point);
			}
			if (hit.transform.tag == "Untagged")
			{
				GameObject impact = Object.Instantiate(untagged, contact, rotation);
				hit.collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
				// The impact effect is parented to the hit object so it moves with it.
				impact.transform.parent = hit.transform;
			}
			if (hit.transform.tag == "Enemy")
			{
				hit.collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
				// For Enemy hits this wait delays everything below it by 0.01 s, including the
				// sound, flash stamp and ammo decrement. The second raycast along the same path
				// pushes again only if it hits a rigidbody.
				yield return new WaitForSeconds(0.01f);
				Object.Instantiate(Blood, contact, rotation);
				if (Physics.Raycast(position, direction, out hit, range, layerMask.value) && hit.rigidbody)
				{
					hit.rigidbody.AddForceAtPosition(force * direction, hit.point);
				}
			}
		}
		PlayAudioClip(soundFire, base.transform.position, 0.7f);
		m_LastFrameShot = Time.frameCount;
		weaponAnim.GetComponent<Animation>().Rewind("Fire");
		weaponAnim.GetComponent<Animation>().Play("Fire");
		bulletsLeft--;
		// Each shot reduces both the loaded count and the shared count that Start and DrawWeapon
		// split ammo from.
		StaticManager.numBullet--;
	}

	private void PlayAudioClip(AudioClip clip, Vector3 position, float volume)
	{
		// Each sound gets its own temporary object, destroyed once the clip length has passed. The
		// pitch varies by ±5% per play.
		GameObject audioObject = new GameObject("One shot audio");
		audioObject.transform.position = position;
		AudioSource audioSource = audioObject.AddComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.pitch = Random.Range(0.95f, 1.05f);
		audioSource.Play();
		Object.Destroy(audioObject, clip.length);
	}

	private IEnumerator OutOfAmmo()
	{
		// The playing flag makes repeated empty clicks within 0.2 s do nothing. The Fire animation
		// speed is set to 2 here and is not reset in this method.
		if (!reloading && !playing)
		{
			playing = true;
			PlayAudioClip(soundEmpty, base.transform.position, 0.7f);
			weaponAnim.GetComponent<Animation>()["Fire"].speed = 2f;
			weaponAnim.GetComponent<Animation>().Rewind("Fire");
			weaponAnim.GetComponent<Animation>().Play("Fire");
			yield return new WaitForSeconds(0.2f);
			playing = false;
		}
	}

	private IEnumerator Reload()
	{
		if (ammoMode == Ammo.Magazines)
		{
			// If a reload is already running, this whole method does nothing: the Bullets branch
			// below also checks reloading and ammoMode.
			if (!reloading)
			{
				reloading = true;
				// Magazines mode discards any rounds still loaded, also from the shared count, and uses
				// one whole magazine.
				if (magazines > 0 && bulletsLeft != bulletsPerMag)
				{
					weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
					weaponAnim.GetComponent<Animation>().Play("Reload", PlayMode.StopAll);
					weaponAnim.GetComponent<Animation>().CrossFade("Reload");
					GetComponent<AudioSource>().PlayOneShot(soundReload);
					yield return new WaitForSeconds(reloadTime);
					magazines--;
					StaticManager.numBullet -= bulletsLeft;
					bulletsLeft = bulletsPerMag;
				}
				reloading = false;
				isFiring = false;
				yield break;
			}
		}
		// Bullets mode tops up the loaded count from spare rounds. The reloading flag blocks
		// firing and zoom during reloadTime.
		if (!reloading && ammoMode == Ammo.Bullets && magazines > 0 && bulletsLeft != bulletsPerMag)
		{
			if (magazines > bulletsPerMag)
			{
				reloading = true;
				weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
				weaponAnim.GetComponent<Animation>().Play("Reload", PlayMode.StopAll);
				weaponAnim.GetComponent<Animation>().CrossFade("Reload");
				GetComponent<AudioSource>().PlayOneShot(soundReload);
				yield return new WaitForSeconds(reloadTime);
				// Takes only the shortfall. For example, 120 spare and 20 loaded gives 90 spare
				// and 50 loaded.
				magazines -= bulletsPerMag - bulletsLeft;
				bulletsLeft = bulletsPerMag;
				reloading = false;
				yield break;
			}
			reloading = true;
			weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
			weaponAnim.GetComponent<Animation>().Play("Reload", PlayMode.StopAll);
			weaponAnim.GetComponent<Animation>().CrossFade("Reload");
			GetComponent<AudioSource>().PlayOneShot(soundReload);
			yield return new WaitForSeconds(reloadTime);
			// Mathf.Clamp takes the value, then the minimum, then the maximum. With 40 spare and
			// 20 loaded, Clamp(50, 40, 60) is 50, leaving 10 spare. With 20 spare and 10 loaded,
			// Clamp(50, 20, 30) is 30, leaving 0 spare.
			int bullets = Mathf.Clamp(bulletsPerMag, magazines, bulletsLeft + magazines);
			magazines -= bullets - bulletsLeft;
			bulletsLeft = bullets;
			reloading = false;
		}
	}

	private void KickBack()
	{
	}

	private void DrawWeapon()
	{
		// Repeats Start's split so the counts reflect the shared total each time the weapon is
		// drawn.
		magazines = StaticManager.numBullet / bulletsPerMag;
		bulletsLeft = StaticManager.numBullet - magazines * bulletsPerMag;
		if (bulletsLeft <= 0 && magazines > 0)
		{
			bulletsLeft = bulletsPerMag;
			magazines--;
		}
		if (ammoMode == Ammo.Bullets)
		{
			magazines *= bulletsPerMag;
		}
		StartCoroutine(DrawWeapon1());
	}

	private IEnumerator DrawWeapon1()
	{
		// While draw is true, fireOneBullet refuses to shoot. Clearing reloading at the end
		// releases a reload flag that was left set.
		draw = true;
		GetComponent<AudioSource>().clip = soundDraw;
		GetComponent<AudioSource>().Play();
		weaponAnim.GetComponent<Animation>().Stop();
		weaponAnim.GetComponent<Animation>().CrossFade("Draw");
		yield return new WaitForSeconds(drawTime);
		draw = false;
		reloading = false;
		selected = true;
	}

	private void Deselect()
	{
		// Only stops input and the GUI. The aim, zoom and spread logic in Update keeps running.
		selected = false;
	}
}
