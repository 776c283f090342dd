/*
 * Each dead body counts as one kill, pays coinsAdd with a toast, waits fadeDuration and then
 * destroys target. For the last enemy it also opens PanelWin, pays a level bonus, saves coins and
 * ammo, advances the level, records progress per map and shows an ad.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FadeOutDeadBody : MonoBehaviour
{
	public GameObject target;
	public float fadeDuration = 3f;
	public int coinsAdd = 100;
	public static event System.Action showInterstitial;
	// Use this for initialization
	void Start ()
	{
		StartCoroutine (start ());
	}
	
	IEnumerator start ()
	{
		// Only the kill that takes numEnemy to 0 wins the level, so a body fading beside it pays
		// no second win. The check keeps numEnemy from going negative.
		bool lastEnemy = StaticManager.numEnemy == 1;
		if (StaticManager.numEnemy > 0)
			StaticManager.numEnemy--;
		CNController.showToast ("+" + coinsAdd + " coins");
		StaticManager.coins += coinsAdd;
		
		yield return new WaitForSeconds (fadeDuration);
		Destroy (target);
		if (lastEnemy) {
			GameObject go = GameObject.FindWithTag("MenuTag");
			go.transform.FindChild("PanelWin").gameObject.SetActive(true);
			Text text = go.transform.FindChild("PanelWin").FindChild("RCCoins").gameObject.GetComponent<Text> ();
			// The bonus grows with level and map: level 2 on map index 1 gives 400 + 2 × 200 × 2 =
			// 1200.
			int coinsRecieved = 400 + StaticManager.level * 200 * (StaticManager.currentMapIndex + 1);
			text.text = "Pass level!\nYou've recvieved " + coinsRecieved + " coins";
			StaticManager.coins += coinsRecieved;
			PlayerPrefs.SetInt ("coins", StaticManager.coins);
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

			// levelPass only ever rises, and it is stored under one key per map index, e.g.
			// levelPass0 for map 0.
			StaticManager.level ++;
			if (StaticManager.level > StaticManager.levelPass) {
				StaticManager.levelPass = StaticManager.level;
				PlayerPrefs.SetInt ("levelPass" + StaticManager.currentMapIndex, StaticManager.levelPass);
				PlayerPrefs.Save ();
			}

            StartApp.StartAppWrapper.loadAd();
            StartApp.StartAppWrapper.showAd();
            StartApp.StartAppWrapper.loadAd();
		}

	}
}
