/*
 * Runs the weapon shop. Start resets Time.timeScale and StaticManager.numEnemy, defaults HP to
 * 180, fills the labels from StaticManager counters, shows arrGun[0], and registers a store
 * handler and a rewarded-video listener. next and preview move currentGunIndex across arrGun, and
 * updateStatusLockedGun then chooses which buy buttons are visible. buyGun sends the purchase to
 * one method per gun; each checks a PlayerPrefs ownership key and the price at currentGunIndex,
 * then deducts coins and saves. Update hides toasts once timeShowToast runs out, and play loads
 * the map's scene asynchronously while a spinner turns.
 */
using System.Collections;
using StartApp;
using UnityEngine;
using UnityEngine.UI;

public class ShopActionScript : MonoBehaviour
{
    /// <summary>
    /// Set by loadScene; while it is true, Update shows spriteLoad and spins it.
    /// </summary>
    private bool drawLoading = false;
    public Texture rotateTexture;
    private float rotAngle = 0;
    private float size = 70;
    /// <summary>
    /// In degrees per second. Update multiplies it by Time.deltaTime, so at 60 fps each frame turns
    /// 5°.
    /// </summary>
    private float rotSpeed = 300;

    /// <summary>
    /// Seconds left before Update hides both toasts. Failed purchases set it to 4 and a coin
    /// purchase sets it to 6. Once it reaches zero or below, both toasts are hidden every frame.
    /// </summary>
    private float timeShowToast = 0f;
    private GameObject toast;
    private GameObject toastBuySuccess;
    public static Text textCoins;
    private Text textHP;
    private Text textBullet;
    private Text textFirstAidKit;
    private Text textShotGun;
    private Text textSniper;
    private Text textRocket;
    private Text textGrenade;
    private Transform spriteLoad;

    private GameObject buttonEquip;
    private GameObject buttonBuyGrenade;
    private GameObject buyBulletShotGun;
    private GameObject buyBulletSniper;
    private GameObject buyBulletRPG;
    private Text textPriceGuns;
    /// <summary>
    /// Assigned in the inspector. Its order must match arrPriceGun and the switch cases: 0 AK47, 1
    /// M4A1, 2 shotgun, 3 sniper, 4 RPG, 5 grenade. It must have at least one element, because
    /// Start shows arrGun[0].
    /// </summary>
    public GameObject[] arrGun;
    
    /// <summary>
    /// Index into arrGun and arrPriceGun, kept within 0..arrGun.Length-1 by next and preview.
    /// </summary>
    private int currentGunIndex = 0;
    private System.Action<string, string> purchaseSucceeded;

    void Start()
    {
        // timeScale is global and survives scene loads. Setting it to 1 undoes any pause, so
        // Time.deltaTime-driven toasts and the spinner advance.
        Time.timeScale = 1;

        StaticManager.numEnemy = 0;
        textCoins = GameObject.Find ("Canvas").transform.FindChild ("Coins").GetComponent<Text> ();
        textCoins.text = "Coins : " + StaticManager.coins;
        textHP = this.transform.FindChild ("HP").GetComponent<Text> ();
        
        // An HP of 0 is treated as unset and becomes 180, which is then saved.
        if (StaticManager.HP == 0) {
            StaticManager.HP = 180;
        }

        PlayerPrefs.SetInt ("HP", StaticManager.HP);
        PlayerPrefs.Save ();
        textHP.text = "HP : " + StaticManager.HP;

        textBullet = this.transform.FindChild ("Bullet").GetComponent<Text> ();
        textBullet.text = "Bullet : " + StaticManager.numBullet;

        textFirstAidKit = this.transform.FindChild ("TextFirstAidKit").GetComponent<Text> ();
        textFirstAidKit.text = "First Aid Kit : " + StaticManager.numEmergency;

        textShotGun = this.transform.FindChild ("TextShotGun").GetComponent<Text> ();
        textShotGun.text = "ShotGun Bullet : " + StaticManager.numShotGun;

        textSniper = this.transform.FindChild ("TextSniper").GetComponent<Text> ();
        textSniper.text = "Sniper Bullet : " + StaticManager.numSniper;

        textRocket = this.transform.FindChild ("TextRocket").GetComponent<Text> ();
        textRocket.text = "Rocket : " + StaticManager.numMissile;

        textGrenade = this.transform.FindChild ("TextGrenade").GetComponent<Text> ();
        textGrenade.text = "Grenade : " + StaticManager.numGrenade;

        toast = this.transform.FindChild ("ImageToast").gameObject;
        
        toastBuySuccess = this.transform.FindChild("ImageToast1").gameObject;

        Text textLevel = this.transform.FindChild ("Level").GetComponent<Text> ();
        textLevel.text = "Level " + StaticManager.level;

        spriteLoad = GameObject.Find ("Canvas").transform.FindChild ("ImageRotateLoading");

        buttonEquip = GameObject.Find("Canvas").transform.FindChild ("ButtonEquip").gameObject;
        textPriceGuns = buttonEquip.transform.FindChild ("Price").GetComponent<Text> ();

        buttonBuyGrenade = GameObject.Find("Canvas").transform.FindChild ("ButtonBuyGrenade").gameObject;
        // Shown here, but updateStatusLockedGun hides it again at index 0 later in Start.
        buttonBuyGrenade.SetActive (true);

        buyBulletShotGun = GameObject.Find("Canvas").transform.FindChild ("ShotGunBullet").gameObject;
        buyBulletSniper = GameObject.Find("Canvas").transform.FindChild ("SniperBullet").gameObject;
        buyBulletRPG = GameObject.Find("Canvas").transform.FindChild ("RocketBullet").gameObject;

        buyBulletShotGun.SetActive (false);
        buyBulletSniper.SetActive (false);
        buyBulletRPG.SetActive (false);

        for (int i = 0; i < arrGun.Length; ++i) {
            arrGun[i].SetActive(false);
        }

        arrGun [currentGunIndex].SetActive (true);
        
        // Stored in a field so OnDestroy can remove this exact delegate from the static store
        // event.
        purchaseSucceeded = (storeSku, payload) =>
        {
            StaticManager.coins += 100000;
            textCoins.text = "coins : " + StaticManager.coins;
            PlayerPrefs.SetInt("coins", StaticManager.coins);
            PlayerPrefs.Save();
            timeShowToast = 6;
            toastBuySuccess.SetActive(true);
        };
        OnePF.WP8.Store.PurchaseSucceeded += purchaseSucceeded;

        // Must run after buttonEquip, textPriceGuns and the ammo buttons are looked up, because it
        // toggles all of them.
        updateStatusLockedGun ();
        
        VideoListenerImplementation video = new VideoListenerImplementation ();
        StartAppWrapper.setVideoListener (video);
        StartAppWrapper.loadAd(StartAppWrapper.AdMode.REWARDED_VIDEO);
    }

    // The store's event is static: this shop's handler leaves it with the shop.
    void OnDestroy()
    {
        OnePF.WP8.Store.PurchaseSucceeded -= purchaseSucceeded;
    }

    /// <summary>
    /// The sixth entry is what buyGrenade charges at index 5, the only index where its button is
    /// shown.
    /// </summary>
    private int[] arrPriceGun = new int[]{15000,18000,20000,25000,40000, 1000};
    public void buyAk47()
    {
        // Ownership is read from PlayerPrefs here, while the button logic reads
        // StaticManager.hasAK47. Both are set on purchase.
        if (PlayerPrefs.GetInt ("Ak47", 0) == 1) {
            return;        
        }

        // The price comes from currentGunIndex, so it matches this gun when reached through buyGun
        // at index 0. Example: 12000 coins against 15000 shows the toast for 4 s and changes
        // nothing.
        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);            
            return;
        }
        
        // The ownership flag is set before coins are deducted. Both the new coin total and the
        // "Ak47" key are saved.
        StaticManager.hasAK47 = true;

        StaticManager.coins -= arrPriceGun [currentGunIndex];
        textCoins.text = "Coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        PlayerPrefs.SetInt ("Ak47", 1);
        PlayerPrefs.Save ();
    }
    
    public void buyM4A1()
    {
        // Same flow as buyAk47, with the "M4a1" key and StaticManager.hasM4a1, charging the
        // index-1 price of 15000… reached through buyGun at index 1.
        if (PlayerPrefs.GetInt ("M4a1", 0) == 1) {
            return;        
        }
        
        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);            
            return;
        }
        
        StaticManager.hasM4a1 = true;
        
        StaticManager.coins -= arrPriceGun [currentGunIndex];
        textCoins.text = "Coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        PlayerPrefs.SetInt ("M4a1", 1);
        PlayerPrefs.Save ();
    }

    public void buyShotGun()
    {
        // Same flow, using the "ShotGun" key and hasShotGun. Owning it makes the shotgun ammo
        // button appear.
        if (PlayerPrefs.GetInt ("ShotGun", 0) == 1) {
            return;        
        }

        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        
        StaticManager.hasShotGun = true;
        
        StaticManager.coins -= arrPriceGun [currentGunIndex];
        textCoins.text = "Coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        PlayerPrefs.SetInt ("ShotGun", 1);
        PlayerPrefs.Save ();
    }

    public void buySniper()
    {
        // Same flow, using the "AwpSniper" key and hasAwpSniper, which enables the sniper ammo
        // button.
        if (PlayerPrefs.GetInt ("AwpSniper", 0) == 1) {
            return;        
        }

        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }

        StaticManager.hasAwpSniper = true;

        StaticManager.coins -= arrPriceGun [currentGunIndex];
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        PlayerPrefs.SetInt ("AwpSniper", 1);
        PlayerPrefs.Save ();
    }
    
    public void buyRPG()
    {
        // Same flow, using the "RPG" key and hasRPG, which enables the rocket ammo button.
        if (PlayerPrefs.GetInt ("RPG", 0) == 1) {
            return;        
        }
        
        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        
        StaticManager.hasRPG = true;

        StaticManager.coins -= arrPriceGun [currentGunIndex];
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        PlayerPrefs.SetInt ("RPG", 1);
        PlayerPrefs.Save ();
    }

    /// <summary>
    /// Fixed price: 1000 coins buys 100 bullets, each saved under its own key.
    /// </summary>
    public void buyAmmo()
    {
        if (StaticManager.coins < 1000) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= 1000;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        
        StaticManager.numBullet += 100;
        PlayerPrefs.SetInt ("numBullet", StaticManager.numBullet);
        PlayerPrefs.Save ();
        textBullet.text = "Bullet : " + StaticManager.numBullet;
    }

    /// <summary>
    /// 600 coins buys one first aid kit, stored as numEmergency.
    /// </summary>
    public void buyHP()
    {
        if (StaticManager.coins < 600) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= 600;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();

        StaticManager.numEmergency++;
        textFirstAidKit.text = "First Aid Kit : " + StaticManager.numEmergency;
        PlayerPrefs.SetInt ("numEmergency", StaticManager.numEmergency);
        PlayerPrefs.Save ();
    }
    
    /// <summary>
    /// Charges arrPriceGun[currentGunIndex]. Its button only shows at index 5, so a grenade costs
    /// 1000.
    /// </summary>
    public void buyGrenade()
    {
        if (StaticManager.coins < arrPriceGun [currentGunIndex]) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= arrPriceGun[currentGunIndex];
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        
        StaticManager.numGrenade ++;
        textGrenade.text = "Grenade : " + StaticManager.numGrenade;
        PlayerPrefs.SetInt ("numGrenade", StaticManager.numGrenade);
        PlayerPrefs.Save ();
    }
    
    /// <summary>
    /// Unlike the map screen, no store purchase is made here. Coins arrive only through the video
    /// listener after a completed rewarded video.
    /// </summary>
    public void buyCoins() {
        
        StartAppWrapper.showAd ();
        StartAppWrapper.loadAd(StartAppWrapper.AdMode.REWARDED_VIDEO);
        
        MenuAction.activityContext.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            MenuAction.toastExample.Call("showMessage", "Xem het video de nhan thuong 800 coins");
        }));
    }

    void Update()
    {
        // The countdown uses Time.deltaTime, so it pauses when Time.timeScale is 0.
        if (timeShowToast > 0) {
            timeShowToast -= Time.deltaTime;
        } else {
            toast.SetActive (false);
            toastBuySuccess.SetActive(false);
        }
        if (drawLoading) {
            spriteLoad.gameObject.SetActive(true);
            spriteLoad.Rotate (new Vector3 (0, 0, rotSpeed * Time.deltaTime));
        }
    }

    private void updateStatusLockedGun()
    {
        // All buttons are hidden first, then the switch re-enables the ones for the current index.
        // buttonEquip carries the price and shows only for guns not yet owned.
        textPriceGuns.text = "" + arrPriceGun [currentGunIndex] + " coins";

        buyBulletShotGun.SetActive (false);
        buyBulletSniper.SetActive (false);
        buyBulletRPG.SetActive (false);        
        buttonBuyGrenade.SetActive (false);
        buttonEquip.SetActive (false);

        switch (currentGunIndex) {
            case 0:
                if (StaticManager.hasAK47) {
                    buttonEquip.SetActive (false);               
                } else {
                    buttonEquip.SetActive (true);
                }
                break;
            case 1:
                if (StaticManager.hasM4a1) {
                    buttonEquip.SetActive (false);
                } else {
                    buttonEquip.SetActive (true);
                }
                break;
            case 2:
                if (StaticManager.hasShotGun) {
                    buttonEquip.SetActive (false);
                    buyBulletShotGun.SetActive(true);
                    buyBulletSniper.SetActive (false);
                    buyBulletRPG.SetActive (false);
                } else {
                    buttonEquip.SetActive (true);
                }
                break;
            case 3:
                // Example: at index 3 with hasAwpSniper true, only the sniper-bullet button stays
                // visible.
                if (StaticManager.hasAwpSniper) {
                    buttonEquip.SetActive (false);
                    buyBulletShotGun.SetActive(false);
                    buyBulletSniper.SetActive (true);
                    buyBulletRPG.SetActive (false);
                } else {
                    buttonEquip.SetActive (true);
                }
                break;
            case 4:
                if (StaticManager.hasRPG) {
                    buttonEquip.SetActive (false);
                    buyBulletShotGun.SetActive(false);
                    buyBulletSniper.SetActive(false);
                    buyBulletRPG.SetActive(true);
                } else {
                    buttonEquip.SetActive (true);
                }
                break;
            // The grenade slot has no ownership and is always offered through buttonBuyGrenade.
            case 5:
                buttonBuyGrenade.SetActive(true);
                break;
            default:
                buttonEquip.SetActive (false);
                break;
        }
    }
    
    /// <summary>
    /// Index 5 has no case here; grenades are bought through buyGrenade. Refreshing after the buy
    /// hides buttonEquip once the gun is owned.
    /// </summary>
    public void buyGun() {
        switch (currentGunIndex) {
            case 0:
                buyAk47();
                updateStatusLockedGun ();
                break;
            case 1:
                buyM4A1();
                updateStatusLockedGun ();
                break;
            case 2:
                buyShotGun();
                updateStatusLockedGun ();
                break;
            case 3:
                buySniper();
                updateStatusLockedGun ();
                break;
            case 4:
                buyRPG();
                updateStatusLockedGun ();
                break;
        }
    }

    public void buyShotGunBullet()
    {
        // 500 coins buys 20 shotgun shells.
        if (StaticManager.coins < 500) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= 500;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        
        StaticManager.numShotGun += 20;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("numShotGun", StaticManager.numShotGun);
        PlayerPrefs.Save ();
        textShotGun.text = "ShotGun Bullet : " + StaticManager.numShotGun;
    }

    public void buySniperBullet()
    {
        // 1000 coins buys 30 sniper rounds.
        if (StaticManager.coins < 1000) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= 1000;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        
        StaticManager.numSniper += 30;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("numSniper", StaticManager.numSniper);
        PlayerPrefs.Save ();
        textSniper.text = "Sniper Bullet : " + StaticManager.numSniper;
    }

    public void buyRocket()
    {
        // 1000 coins buys 5 rockets.
        if (StaticManager.coins < 1000) {
            timeShowToast = 4;
            toast.SetActive (true);
            return;
        }
        StaticManager.coins -= 1000;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("coins", StaticManager.coins);
        PlayerPrefs.Save ();
        
        StaticManager.numMissile += 5;
        textCoins.text = "coins : " + StaticManager.coins;
        PlayerPrefs.SetInt ("numMissile", StaticManager.numMissile);
        PlayerPrefs.Save ();
        textRocket.text = "Rocket : " + StaticManager.numMissile;
    }

    public void next()
    {
        currentGunIndex += 1;
        // Clamps at the last gun. With six guns, next at index 5 stays at 5 and still refreshes
        // the buttons.
        if (currentGunIndex > arrGun.Length - 1) {
            currentGunIndex = arrGun.Length - 1;
        }

        for (int i = 0; i < arrGun.Length; ++i) {            
            arrGun[i].SetActive(false);
        }
        arrGun [currentGunIndex].SetActive (true);

        updateStatusLockedGun ();
    }

    public void preview()
    {
        currentGunIndex -= 1;
        // Clamps at 0, so repeated presses stay on the first gun.
        if (currentGunIndex < 0) {
            currentGunIndex = 0;
        }

        for (int i = 0; i < arrGun.Length; ++i) {            
            arrGun[i].SetActive(false);
        }
        arrGun [currentGunIndex].SetActive (true);

        updateStatusLockedGun ();
    }

    public void play()
    {
        StartCoroutine (loadScene());
    }

    private IEnumerator loadScene()
    {        
        drawLoading = true;
        // Scene names are one-based: currentMapIndex 2 loads "scene3". The coroutine yields each
        // frame until loading finishes, while drawLoading keeps the spinner turning.
        AsyncOperation asyn = Application.LoadLevelAsync ("scene" + (StaticManager.currentMapIndex+1));          
        while (!asyn.isDone) {  
            yield return null;  
        }   
    }
    
    /// <summary>
    /// Grants 800 coins after a completed rewarded video through the static textCoins, then shows a
    /// message on the Android UI thread.
    /// </summary>
    public class VideoListenerImplementation:StartAppWrapper.VideoListener
    {
        public void onVideoCompleted() {
            StaticManager.coins += 800;
            textCoins.text = "coins : " + StaticManager.coins;
            PlayerPrefs.SetInt("coins", StaticManager.coins);
            PlayerPrefs.Save();
            
            MenuAction.activityContext.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                MenuAction.toastExample.Call("showMessage", "Chuc mung! Ban vua nhan thuong 800 coins");
            }));
        }
    }
}
