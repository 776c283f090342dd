/*
 * A hitscan weapon driven by on-screen buttons: semi or automatic fire, raycast hits with impact
 * effects and damage messages, spread that grows while firing or moving, and reloads in magazine
 * or loose-bullet mode. WeaponManager sends DrawWeapon and Deselect. DrawWeapon derives ammo from
 * the shared StaticManager.numBullet, and every shot subtracts from that count. Input is read only
 * while selected is true, which the draw coroutine sets after drawTime. triggerTime holds the
 * current spread and scales the random ray offset, and LateUpdate shows the muzzle flash only in
 * the frame a shot was recorded.
 */
using UnityEngine;
using System.Collections;

public class WeaponPistolAndScar : MonoBehaviour
{
    
    public CNAbstractController FireButton;
    public CNAbstractController ReloadButton;
    
    public enum fireMode { none, semi, auto, burst, launcher };
    public fireMode currentMode = fireMode.semi;
	
    public enum Ammo { Magazines, Bullets }
    public Ammo ammoMode = Ammo.Magazines;

    public GameObject weaponAnim;
    public GameObject Concrete;
    public GameObject Wood;
    public GameObject Metal;
    public GameObject Dirt;
    public GameObject Blood;
    public GameObject untagged;

    public AudioClip soundDraw;
    public AudioClip soundEmpty;
    public AudioClip soundFire;
    public AudioClip soundReload;

    public LayerMask layerMask;
    public Renderer muzzleFlash;
    public Light muzzleLight;

    public int damage = 50;
    public int bulletsPerMag = 50;
    public int magazines = 5;

    /// <summary>
    /// This is the minimum gap in seconds between shots, enforced through nextFireTime in fireSemi.
    /// </summary>
    private float fireRate = 0.1f;
    public float fireRateFirstMode = 0.1f;
    public float fireRateSecondMode = 0.1f;
    public float reloadTime = 3f;
	public float reloadAnimSpeed = 1.2f;
    public float drawTime = 1.5f;
	
	public float range = 250.0f;
	public float force = 200.0f;

	//Stats for inaccuracy when aiming and hipfiring
	//Aiming
	private float baseInaccuracyAIM = 0.005f;
    private float baseInaccuracyHIP = 1.5f;
    private float inaccuracyIncreaseOverTime = 0.2f;
    private float inaccuracyDecreaseOverTime = 0.5f;
	
	private float maxInaccuracyHIP = 5f;
	private float maxInaccuracyAIM = 1f;
	
	/// <summary>
	/// triggerTime is the current spread. Each frame clamps it between the base and maximum values,
	/// and it multiplies the ±0.01 offset of each ray.
	/// </summary>
	private float triggerTime = 0.05f;
	private float baseInaccuracy;
	private float maximumInaccuracy;
	
	//Weapon ADS
	public float aimSpeed = 0.25f;
	public float zoomSpeed = 0.5f;
	public float FOV = 40.0f;
	
	/// <summary>
	/// Starting at -10 means no frame matches, so the flash stays off until the first shot.
	/// </summary>
	private int m_LastFrameShot = -10;
	private float adjustMaxCroshairSize = 6f;
	private bool aiming;
	private Vector3 curVect;
	private int bulletsLeft;
	private float nextFireTime;
    private bool reloading;
    private bool draw;
    private bool playing;
    public bool selected;
    private bool isFiring;
    private bool bursting;

	private GameObject mainCamera;
	private GameObject player;

    private bool flag;
	
	void Start(){
		mainCamera = GameObject.FindWithTag("MainCamera");
        player = GameObject.FindWithTag("Player");
        muzzleFlash.enabled = false;
        muzzleLight.enabled = false;
	}

	void Update(){
		if( selected ){

            // The display shows rounds in the weapon, then magazines, or spare rounds in Bullets
            // mode.
            CNController.textAmmo.text = ""+bulletsLeft+" | "+magazines;

			if( currentMode == fireMode.semi ){
                // In semi mode flag gives one shot per press, cleared once the button reads as up.
                if( ((CNButton)FireButton).GetButtonDown("Fire1") && !flag){
                    flag = true;
                    fireSemi();
                }
                if( !((CNButton)FireButton).GetButtonDown("Fire1") ){
                    flag = false;
                }
            }

            if( currentMode == fireMode.auto ){
                // In auto mode fireSemi is called every frame while the button is held, and its
                // nextFireTime gate limits the actual rate.
                if( ((CNButton)FireButton).GetButtonDown("Fire1") ){
                    fireSemi();
                    if( bulletsLeft > 0 ){
                        isFiring = true;
                    }
                }
            }

            if( ((CNButton)ReloadButton).GetButtonDown("Reload") ){
                StartCoroutine("Reload");
            }
        }

		// Check whether you are aiming or not
        if( aiming ){
            maximumInaccuracy = maxInaccuracyAIM;
            baseInaccuracy = baseInaccuracyAIM;
        }else{
            maximumInaccuracy = maxInaccuracyHIP;
            baseInaccuracy = baseInaccuracyHIP;
        }

        // Moving faster than 3 units per second adds 0.5 per frame, so movement widens spread
        // despite the field's name.
        if( player.GetComponent<Rigidbody>().velocity.magnitude > 3f ){
            triggerTime += inaccuracyDecreaseOverTime;
        }
        
        if( isFiring ){
            triggerTime += inaccuracyIncreaseOverTime;
        }else{
            // Spread shrinks only while not firing and moving slowly. From the hip maximum of 5
            // down to the base of 1.5, at 0.5 per frame, takes 7 frames.
            if( player.GetComponent<Rigidbody>().velocity.magnitude < 3f ){
                triggerTime -= inaccuracyDecreaseOverTime;
            }
		}
		
        // The starting value of 0.05 is below the hip base of 1.5, so the first unaimed frame
        // raises it to 1.5.
        if( triggerTime >= maximumInaccuracy ){
            triggerTime = maximumInaccuracy;
        }

        if( triggerTime <= baseInaccuracy ){
            triggerTime = baseInaccuracy;
        }
		
		// This runs after the spread update, so an isFiring raised this frame still adds to
		// triggerTime once before it is cleared.
		if( nextFireTime > Time.time ){
            isFiring = false;
        }
	}
	
	void LateUpdate(){
		// Muzzleflash
	    if( m_LastFrameShot == Time.frameCount ){
	        muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
	        muzzleFlash.enabled = true;
	        muzzleLight.enabled = true;
	    }else{
	        muzzleFlash.enabled = false;
	        muzzleLight.enabled = false;
	    }
	}
	
	void fireSemi(){
        // Firing is refused while reloading or empty. The empty click plays only at exactly zero
        // rounds.
        if ( reloading || bulletsLeft <= 0 ){
            if ( bulletsLeft == 0 ){
                StartCoroutine(OutOfAmmo());
            }
            return;
        }

        // After a long pause, nextFireTime is pulled to just before now so the loop below runs.
        if( (Time.time - fireRate) > nextFireTime ){
            nextFireTime = Time.time - Time.deltaTime;
        }

        // The body pushes nextFireTime to now plus fireRate, so the loop runs at most once per
        // call. With fireRate 0.1, calls at 1.00 and 1.05 give only one shot.
        while( nextFireTime < Time.time ){
            StartCoroutine(fireOneBullet());
            nextFireTime = Time.time + fireRate;
        }
    }
	
	IEnumerator fireOneBullet(){
		
        // A coroutine runs synchronously up to its first yield, so this check sees nextFireTime
        // before fireSemi advances it. In practice draw is what blocks shots during the draw
        // animation.
        if( nextFireTime > Time.time || draw ){
            if( bulletsLeft <= 0 ){
                StartCoroutine(OutOfAmmo());
            }
        }else{
            // The x and y offsets stay within ±0.01×triggerTime against a forward of 1. At
            // triggerTime 5 that is up to ±0.05, about 2.9 degrees.
            Vector3 direction = transform.TransformDirection(new Vector3(Random.Range(-0.01f, 0.01f) * triggerTime, Random.Range(-0.01f, 0.01f) * triggerTime, 1f));
            Vector3 position = transform.position;
            RaycastHit hit;
            if (Physics.Raycast(position, direction, out hit, range, layerMask.value))
            {
                Vector3 contact = hit.point;
                // This turns the impact prefab's up axis to match the surface normal.
                Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                if (hit.rigidbody){
                    hit.rigidbody.AddForceAtPosition(force * direction, hit.point );
                }
                if (hit.transform.tag == "Terrain"){
                    GameObject impact = Instantiate(untagged, contact, rotation);
                    hit.collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
                    // Parenting makes the impact mark follow the object it hit.
                    impact.transform.parent = hit.transform;
                }
                if (hit.transform.tag == "Enemy"){
                    hit.collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
                    // For enemies this yield delays the blood, the second push, the sound, the
                    // flash and the ammo decrement by 0.01 seconds, so the flash may fall in a
                    // later frame. The ray is then cast again to push whatever is on the line at
                    // that point.
                    yield return new WaitForSeconds(0.01f);
                    Instantiate(Blood, contact, rotation);
                    if (Physics.Raycast(position, direction, out hit, range, layerMask.value) && hit.rigidbody){
                        hit.rigidbody.AddForceAtPosition(force * direction, hit.point );
                    }
                }
            }
            PlayAudioClip(soundFire, transform.position, 1f);
            m_LastFrameShot = Time.frameCount;
            weaponAnim.GetComponent<Animation>().Rewind("Fire");
            weaponAnim.GetComponent<Animation>().Play("Fire");
            // The local count and the shared count drop together, so the next DrawWeapon reflects
            // the shots.
            bulletsLeft--;
            StaticManager.numBullet--;
		}
	}
	
	void PlayAudioClip(AudioClip clip, Vector3 position, float volume){
		GameObject go = new GameObject("One shot audio");
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        // A small random pitch keeps repeated shots from sounding identical. The temporary object
        // is destroyed once the clip has played.
        source.pitch = Random.Range(0.95f, 1.05f);
        source.Play();
        Destroy(go, clip.length); 
	}

    IEnumerator OutOfAmmo(){
        if( reloading ){}else{
            // playing keeps the empty click and its animation from restarting more than once every
            // 0.2 seconds.
            if (!playing)
            {
                playing = true;
                PlayAudioClip(soundEmpty, transform.position, 1f);
                weaponAnim.GetComponent<Animation>().Rewind("Fire");
                weaponAnim.GetComponent<Animation>().Play("Fire");
                yield return new WaitForSeconds(0.2f);
                playing = false;
            }
        }
    }
	
    /// <summary>
    /// In Magazines mode a reload uses one whole magazine and refills fully; rounds still in the
    /// weapon are not returned and leave the shared count.
    /// </summary>
    IEnumerator Reload(){
        if( !reloading ){

            if( ammoMode == Ammo.Magazines ){

                reloading = true;
                // A weapon that is already full, or has no magazines left, skips the reload, and
                // reloading is cleared again at once.
                if (magazines > 0 && bulletsLeft != bulletsPerMag)
                {
                    weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
                    weaponAnim.GetComponent<Animation>().CrossFade("Reload");
            
                    PlayAudioClip(soundReload, transform.position, 1f);
            
                    yield return new WaitForSeconds(reloadTime);
                    magazines--;
                    StaticManager.numBullet -= bulletsLeft;
                    bulletsLeft = bulletsPerMag;
                }

                reloading = false;
                isFiring = false;
            }
			
			if( ammoMode == Ammo.Bullets ){
				
                if( magazines > 0 && bulletsLeft != bulletsPerMag ){
                    // In Bullets mode, magazines counts spare rounds. With 50 per magazine, 12
                    // loaded and 120 spare, the weapon refills to 50 and 82 spares remain.
                    if( magazines > bulletsPerMag ){
                        reloading = true;
                        weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
                        weaponAnim.GetComponent<Animation>().Play("Reload",PlayMode.StopAll);
                
                        PlayAudioClip(soundReload, transform.position, 1f);
                
                        yield return new WaitForSeconds(reloadTime);
                        magazines = magazines - (bulletsPerMag - bulletsLeft);
                        bulletsLeft = bulletsPerMag;
                        reloading = false;
                        yield break;
                    }else {
                        //Remaining bullets
                        reloading = true;
                        weaponAnim.GetComponent<Animation>()["Reload"].speed = reloadAnimSpeed;
                        weaponAnim.GetComponent<Animation>().Play("Reload",PlayMode.StopAll);
                
                        PlayAudioClip(soundReload, transform.position, 1f);
                
                        yield return new WaitForSeconds(reloadTime);
                        // Clamp takes bulletsPerMag as the value, magazines as the minimum and
                        // bulletsLeft plus magazines as the maximum. With 50 per magazine, 10
                        // loaded and 30 spare, that gives 40 loaded and 0 spare.
                        int bulletForReload = Mathf.Clamp(bulletsPerMag, magazines, bulletsLeft + magazines );
                        magazines -= bulletForReload - bulletsLeft;
                        bulletsLeft = bulletForReload;
                        reloading = false;
                        yield break;
                    }
                }
            }
		}
    }

    void KickBack(){}

    void reCalcBulletMagazine(){
        // Splits the shared total into full magazines plus a partial one. 120 with 50 per magazine
        // gives 2 and 20. 100 gives 2 and 0, which becomes 1 and 50. bulletsPerMag must not be 0.
        // In Bullets mode the full magazines count as spare rounds.
        magazines = StaticManager.numBullet / bulletsPerMag;
        bulletsLeft = StaticManager.numBullet - (magazines * bulletsPerMag);
        if (bulletsLeft<=0 && magazines>0)
        {
            bulletsLeft = bulletsPerMag;
            magazines -= 1;
        }
        if (ammoMode == Ammo.Bullets)
            magazines *= bulletsPerMag;
    }

    void DrawWeapon(){
        // This split matches reCalcBulletMagazine and is redone on every draw, so ammo follows the
        // shared count. In Bullets mode, 120 rounds become 20 loaded and 100 spare.
        magazines = StaticManager.numBullet / bulletsPerMag;
        bulletsLeft = StaticManager.numBullet - (magazines * bulletsPerMag);
        if (bulletsLeft<=0 && magazines>0)
        {
            bulletsLeft = bulletsPerMag;
            magazines -= 1;
        }
        if (ammoMode == Ammo.Bullets)
            magazines *= bulletsPerMag;
        StartCoroutine( DrawWeapon1() );
    }

    IEnumerator DrawWeapon1(){
        // draw stays true for drawTime and blocks fireOneBullet. selected is false until the wait
        // ends, so Update ignores input during the animation.
        draw = true;
        PlayAudioClip(soundDraw, transform.position, 1f);
        weaponAnim.GetComponent<Animation>().Rewind("Draw");
        weaponAnim.GetComponent<Animation>().Play("Draw");
        yield return new WaitForSeconds(drawTime);
        draw = false;
        reloading = false;
        selected = true;

        // This shows the ammo panel and registers the weapon as CNController's current weapon.
        CNController.ammorInfo.SetActive(true);
        CNController.currentWeapon = this;
    }

    void Deselect(){
        // Clearing selected stops input and ammo display updates, and WeaponManager deactivates
        // the object right after sending this.
        selected = false;
    }
}
