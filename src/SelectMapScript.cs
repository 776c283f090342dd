/*
 * Drives a map-selection screen. Start looks up named children of "Canvas", shows the map at
 * StaticManager.currentMapIndex, and hooks up a store purchase handler and a rewarded-video
 * listener. nextMap and prevMap move that shared index within 0..4 and refresh the price label,
 * the unlock button and the visible map. race and raceWait check the per-map PlayerPrefs flag
 * "Map"+index before loading "selectlevel", and yes spends priceMap coins to set that flag. Map 0
 * always counts as unlocked, and every coin change is written back to the PlayerPrefs key "coins".
 */
using System;
using System.Collections;
using StartApp;
using UnityEngine;
using UnityEngine.UI;

public class SelectMapScript : MonoBehaviour
{
    private Transform scroll;
    /// <summary>
    /// Indexed by StaticManager.currentMapIndex. Its five entries line up with the five map
    /// children and with the 0..4 clamp in nextMap and prevMap. Entry 0 is shown as a price, but
    /// the unlock button stays hidden for map 0.
    /// </summary>
    private int[] priceMap = new int[]{10000, 15000, 30000, 45000, 68000};
    private float width;

    private GameObject toast;
    private GameObject unLockButton;
    /// <summary>
    /// Static so the nested VideoListenerImplementation, which holds no reference to this screen,
    /// can still update the coin label.
    /// </summary>
    public static Text textCoins;    
    private Text textPrice;
    private Text textLap;
    private Text textCPU;
    private float scale = 1f;    
    private float dscale = 0.25f;

    private GameObject btnBuyCoins;
    
    private bool loading;
    
    private Transform spriteLoad;
    private Transform spriteLoadImage;
    
    private GameObject[] arrChild;
    private Action<string, string> purchaseSucceeded;

    public static event Action showInterstitial;

    void Start()
    {
        btnBuyCoins = GameObject.Find("Canvas").transform.FindChild ("ButtonBuyCoins").gameObject;        
        
        spriteLoad = GameObject.Find ("Canvas").transform.FindChild ("Image");
        spriteLoadImage = spriteLoad.FindChild ("Image");
                
        scroll = GameObject.Find("Canvas").transform.FindChild ("MapScroll");
        
        // Children are named "map1" to "map5", so arrChild[i] holds map i+1 and matches the
        // zero-based currentMapIndex.
        arrChild = new GameObject[5];
        for (int i = 0; i < arrChild.Length; ++i)
        {
            arrChild [i] = scroll.FindChild (("map" + (i + 1))).gameObject;
        }
        
        width = 192.5f;

        unLockButton = GameObject.Find ("Canvas").transform.FindChild ("UnLock").gameObject;

        textCoins = GameObject.Find ("Canvas").transform.FindChild ("TextCoins").FindChild ("Image").FindChild("Text").gameObject.GetComponent<Text> ();
        textCoins.text = "Coins:" + StaticManager.coins;
        textPrice = GameObject.Find ("Canvas").transform.FindChild ("UnLock").FindChild ("TextPrice").GetComponent<Text> ();
        // currentMapIndex lives in StaticManager and outlasts the scene, so the screen reopens on
        // the last viewed map. It must be in 0..4 or this lookup throws.
        textPrice.text = "" + priceMap [StaticManager.currentMapIndex] + " coins";
        toast = GameObject.Find ("Canvas").transform.FindChild ("ImageToast").gameObject;
        
        //set current map
        updateShowCurrentMap ();

        // A missing "Map"+index key reads as 0, which means locked. Index 0 is excluded, so the
        // first map never offers an unlock.
        if (PlayerPrefs.GetInt ("Map" + StaticManager.currentMapIndex, 0) == 0 && StaticManager.currentMapIndex > 0) {
            unLockButton.SetActive (true);
        } else {
            unLockButton.SetActive (false);
        }

        // Kept in a field so OnDestroy can unsubscribe the same delegate instance.
        purchaseSucceeded = (storeSku, payload) =>
        {
            StaticManager.coins += 100000;
            textCoins.text = "Coins : " + StaticManager.coins;
            PlayerPrefs.SetInt("coins", StaticManager.coins);
            PlayerPrefs.Save();
            toast.SetActive(true);
            StartCoroutine(waitShowToast("You have recieved 100000 coins!"));
        };
        OnePF.WP8.Store.PurchaseSucceeded += purchaseSucceeded;
        // Registers the listener and preloads a rewarded video so that buyCoins has one ready to
        // show.
        StartAppWrapper.loadAd ();
        VideoListenerImplementation video = new VideoListenerImplementation ();
        StartAppWrapper.setVideoListener (video);
        StartAppWrapper.loadAd(StartAppWrapper.AdMode.REWARDED_VIDEO);
    }

    // The store's event is static: this screen's handler leaves it with the screen.
    void OnDestroy()
    {
        OnePF.WP8.Store.PurchaseSucceeded -= purchaseSucceeded;
    }

    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            Application.LoadLevel ("menu");            
        }        
        // Reapplies the scale field to the buy-coins button every frame.
        btnBuyCoins.transform.localScale = new Vector3 (scale, scale, 1);
        if (loading) {
            spriteLoad.gameObject.SetActive(true);
            // Rotates by Time.time degrees each frame, so the step grows with time since startup.
            // For example, at 10 s each frame turns 10°.
            spriteLoadImage.Rotate (new Vector3 (0, 0, Time.time));
        }
    }

    public void race()
    {
        if (PlayerPrefs.GetInt ("Map" + StaticManager.currentMapIndex, 0) == 0 && StaticManager.currentMapIndex > 0) {
            toast.SetActive (true);
            StartCoroutine(waitShowToast ("This map is locked"));
        } else {
            StartCoroutine (raceWait ());        
        }
    }

    /// <summary>
    /// Checks the lock again inside the coroutine and waits 0.1 s before loading "selectlevel". The
    /// condition is the inverse of the one in race.
    /// </summary>
    public IEnumerator raceWait()
    {
        if (PlayerPrefs.GetInt ("Map" + StaticManager.currentMapIndex, 0) != 0 || StaticManager.currentMapIndex == 0) {
            yield return new WaitForSeconds (0.1f);
            Application.LoadLevel ("selectlevel");
        } else {
            toast.SetActive (true);
            StartCoroutine(waitShowToast ("This map is locked"));
        }
    }

    public void updateShowCurrentMap()
    {
        // Hides every map first so that exactly one, the selected map, stays active.
        for (int i = 0; i < arrChild.Length; ++i) {
            arrChild[i].SetActive(false);
        }
        arrChild[StaticManager.currentMapIndex].SetActive(true);
    }

    public void nextMap()
    {
        // Clamps at 4. Pressing next on map 4 keeps index 4 and still refreshes the labels.
        StaticManager.currentMapIndex += 1;
        if (StaticManager.currentMapIndex > 4) {
            StaticManager.currentMapIndex = 4;
        }
        textPrice.text = "" + priceMap [StaticManager.currentMapIndex] + " coins";
        if (PlayerPrefs.GetInt ("Map" + StaticManager.currentMapIndex, 0) == 0 && StaticManager.currentMapIndex > 0) {
            unLockButton.SetActive (true);
        } else {
            unLockButton.SetActive (false);
        }
        updateShowCurrentMap ();
    }

    public void prevMap()
    {
        StaticManager.currentMapIndex -= 1;
        // Clamps at 0, the map that is always unlocked, so the unlock button is hidden there.
        if (StaticManager.currentMapIndex < 0) {
            StaticManager.currentMapIndex = 0;
        }
        textPrice.text = "" + priceMap [StaticManager.currentMapIndex] + " coins";
        if (PlayerPrefs.GetInt ("Map" + StaticManager.currentMapIndex, 0) == 0 && StaticManager.currentMapIndex > 0) {
            unLockButton.SetActive (true);
        } else {
            unLockButton.SetActive (false);
        }
        updateShowCurrentMap ();
    }

    public void unLockMap()
    {
        // Only opens the confirmation box; yes or no closes it.
        GameObject.Find ("Canvas").transform.FindChild ("ImageBoxQuestion").gameObject.SetActive (true);
    }

    public void yes()
    {
        // Example: with 20000 coins at index 2 (price 30000), the toast appears. At index 1 (price
        // 15000), coins drop to 5000, "Map1" is set to 1 and the box closes.
        if (StaticManager.coins >= priceMap [StaticManager.currentMapIndex]) {
            StaticManager.coins -= priceMap [StaticManager.currentMapIndex];
            PlayerPrefs.SetInt ("coins", StaticManager.coins);
            PlayerPrefs.Save ();
            PlayerPrefs.SetInt ("Map"+StaticManager.currentMapIndex, 1);
            PlayerPrefs.Save ();
            unLockButton.SetActive (false);
            textCoins.text = "Coins:" + StaticManager.coins;
            GameObject.Find ("Canvas").transform.FindChild ("ImageBoxQuestion").gameObject.SetActive (false);
        } else {
            toast.SetActive (true);
            StartCoroutine(waitShowToast ("You have not engought coins!"));
        }
    }
    
    private IEnumerator waitShowToast(string str)
    {
        // The text is set before the wait and the toast is hidden after 4 s of scaled game time.
        toast.transform.FindChild ("Text").GetComponent<Text> ().text = str;
        yield return new WaitForSeconds (4);
        toast.SetActive (false);
    }

    public void no()
    {
        GameObject.Find ("Canvas").transform.FindChild ("ImageBoxQuestion").gameObject.SetActive (false);
    }

    public void setting()
    {
        GameObject.Find ("Canvas").transform.FindChild ("Setting").gameObject.SetActive (true);
    }

    public void back()
    {
        GameObject.Find ("Canvas").transform.FindChild ("Setting").gameObject.SetActive (false);
    }
    
    public void buyCoins() {
        // The store purchase is only attempted on the WP8 player. The ad is shown, and a fresh
        // rewarded video loaded, on every platform.
        if (Application.platform == RuntimePlatform.WP8Player) {
            OnePF.WP8.Store.PurchaseProduct("CSCoins", "");
        }
        
        StartAppWrapper.showAd ();
        StartAppWrapper.loadAd(StartAppWrapper.AdMode.REWARDED_VIDEO);
        
        // Runs showMessage on the Android UI thread through MenuAction.activityContext.
        MenuAction.activityContext.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
            MenuAction.toastExample.Call("showMessage", "Xem het video de nhan thuong 800 coins");
        }));
    }
    
    /// <summary>
    /// Grants 800 coins when a rewarded video completes, saves them and posts a message on the
    /// Android UI thread.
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
