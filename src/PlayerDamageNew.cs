/*
 * Lowers the shared StaticManager.HP when the player is hit, plays a pain sound and spawns blood.
 * At zero HP it saves HP and ammo, swaps in the dead body and, 2 seconds later, shows the
 * game-over panel and an ad. Every frame, Update rewrites the HUD widgets that CNController found
 * in Awake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerDamageNew : MonoBehaviour
{
	public AudioClip painSound;
	public AudioClip die;
	public Transform deadReplacement;
	public GUISkin mySkin;
	public GameObject damageTexture;
	public GameObject bloodParticle;
	public static event System.Action showInterstitial;
	bool isDie = false;

	private Transform transCam;
	void Start ()
	{
		transCam = GameObject.FindWithTag ("MainCamera").transform;
		isDie = false;
	}

	private void ApplyDamage (int damage)
	{
		PlayerDamage (damage);
	}

	void PlayerDamage (int damage)
	{
		if (isDie)
			return;
		StaticManager.HP -= damage;
		GetComponent <AudioSource>().PlayOneShot (painSound, 1f);
		// The random offset is rotated by the camera, and the blood spawns at position + (p.x,
		// 2.5, p.z) + p. With a level camera the horizontal offset counts twice and the height
		// ends 0.5–0.7 above the pivot.
		Vector3 p = transCam.rotation * new Vector3 (Random.Range (-0.5f, 0.5f), Random.Range (-2f, -1.8f), 1);
		Instantiate (bloodParticle, transform.position + new Vector3 (p.x, 2.5f, p.z)+p, transCam.rotation);
		
		if (StaticManager.HP <= 0) {
			StaticManager.HP = 0;
			// The HUD is set here because Die disables every MonoBehaviour on the player, this one
			// included, so Update stops refreshing it.
			CNController.textHP.text = string.Empty + StaticManager.HP + "/800";
			CNController.rectHP.localScale = new Vector3 (StaticManager.HP / 800f, 1, 1);
			Die ();
			isDie = true;
			PlayerPrefs.SetInt ("HP", StaticManager.HP);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("numBullet", StaticManager.numBullet);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("numShotGun", StaticManager.numShotGun);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("numSniper", StaticManager.numSniper);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("numMissile", StaticManager.numMissile);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("numGrenade", StaticManager.numGrenade);
			PlayerPrefs.Save ();
			return;
		}
	}

	/// <summary>
	/// Disables every MonoBehaviour and Renderer in the hierarchy, then places deadReplacement at
	/// the player's pose. showAds still runs because disabling a component does not stop its
	/// coroutines.
	/// </summary>
	void Die ()
	{
		//Die Sound
		if (die) {
			AudioSource.PlayClipAtPoint (die, transform.position);
		}

		// Disable everything
		// disable everything but the dead body!
		MonoBehaviour[] mb = gameObject.GetComponentsInChildren<MonoBehaviour> ();
		
		foreach (MonoBehaviour c in mb) {
			if (c)
				c.enabled = false;
		}
		Renderer[] r = gameObject.GetComponentsInChildren<Renderer> ();
		foreach (Renderer aRenderer in r) {
			aRenderer.enabled = false;
		}
		
		// activate the new gameobject
		deadReplacement.gameObject.SetActive (true);
		deadReplacement.position = transform.position;
		deadReplacement.rotation = transform.rotation;
		StartCoroutine (showAds ());
	}
	
	IEnumerator showAds ()
	{
		yield return new WaitForSeconds (2f);
		GameObject.FindWithTag ("MainCamera").SetActive (false);
		GameObject go = GameObject.FindWithTag ("MenuTag");
		go.transform.FindChild ("PanelGameOver").gameObject.SetActive (true);
        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.showAd();
        StartApp.StartAppWrapper.loadAd();
	}
	

	void Update ()
	{
		CNController.textCoins.text = string.Empty + StaticManager.coins;
		CNController.textHP.text = string.Empty + StaticManager.HP + "/800";
		CNController.textHPInc.text = string.Empty + StaticManager.numEmergency;
		// The bar's width is HP / 800, e.g. 600 HP scales it to 0.75.
		CNController.rectHP.localScale = new Vector3 (StaticManager.HP / 800f, 1, 1);
		CNController.textEnemy.text = "Enemy : " + StaticManager.numEnemy;
		CNController.textLevel.text = "Level : " + StaticManager.level;
	}
}
