/*
 * Exercises the front-end scenes: the menu, map selection, level selection and the shop. Each fact
 * loads a scene, sends clicks, taps, key presses and timed runs through Game.Do, then checks the
 * scene name, UI texts, StaticManager values and PlayerPrefs. Every fact starts from Game.Fresh,
 * sometimes in a named scene, and relies on its start of 10000 coins and map index 0. Prices and
 * labels are compared as exact strings, so any change to a price or label must be matched here.
 * LevelButtons gathers the level buttons that the selection scene instantiates.
 */
using System.Linq;
using StartApp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrontTests
{
    [Fact]
    public void MenuLoadsSavedProgressMakesTheToastBridgeAndPlayOpensMapSelection()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("coins", 12345);
        // The coins are saved before the menu loads, so the label can show 12345 only if the menu
        // reads the saved value.
        Engine.LoadScene("menu");
        Game.Do("run 0.02", "click play", "run 0.04");
        Assert.Equal("selectmap", Engine.sceneName);
        Assert.Equal("Coins:12345", Game.Text("Canvas/TextCoins/Image/Text"));
        // The static toast bridge must be set once the menu has run.
        Assert.NotNull(MenuAction.toastExample);
    }

    [Fact]
    public void BrowsingMapsShowsEachPriceAndLockAndStopsAtTheEnds()
    {
        Game.Fresh("selectmap");
        // Map 0 is open from the start, so its unlock box is hidden.
        Assert.False(Game.Shown("Canvas/UnLock"));
        Game.Do("click nextMap");
        Assert.Equal("15000 coins", Game.Text("Canvas/UnLock/TextPrice"));
        Assert.True(Game.Shown("Canvas/UnLock"));
        Assert.True(Game.Shown("Canvas/MapScroll/map2"));
        Assert.False(Game.Shown("Canvas/MapScroll/map1"));
        // Four more clicks reach index 4, the last map, priced at 68000.
        Game.Do("click nextMap", "click nextMap", "click nextMap", "click nextMap");
        Assert.Equal(4, StaticManager.currentMapIndex);
        Assert.Equal("68000 coins", Game.Text("Canvas/UnLock/TextPrice"));
        // Six clicks back from index 4 stop at 0 rather than going below it, and the price text
        // shows map 0's 10000.
        for (int i = 0; i < 6; i++) Game.Do("click prevMap");
        Assert.Equal(0, StaticManager.currentMapIndex);
        Assert.Equal("10000 coins", Game.Text("Canvas/UnLock/TextPrice"));
    }

    [Fact]
    public void UnlockingAMapTakesItsPriceAndSavesIt()
    {
        Game.Fresh("selectmap");
        StaticManager.coins = 20000;
        Game.Do("click nextMap", "click unLockMap");
        Assert.True(Game.Shown("Canvas/ImageBoxQuestion"));
        Game.Do("click no");
        Assert.False(Game.Shown("Canvas/ImageBoxQuestion"));
        Game.Do("click unLockMap", "click yes");
        // 20000 minus map 1's price of 15000 leaves 5000, held both in StaticManager and in the
        // coins pref, and Map1 is saved as 1.
        Assert.Equal(5000, StaticManager.coins);
        Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("Map1"));
        Assert.False(Game.Shown("Canvas/UnLock"));
        Assert.Equal("Coins:5000", Game.Text("Canvas/TextCoins/Image/Text"));
        // Map 2 costs more than the 5000 left, so yes only shows the toast and the coins stay.
        Game.Do("click nextMap", "click unLockMap", "click yes");
        Assert.Equal(5000, StaticManager.coins);
        Assert.Equal("You have not engought coins!", Game.Text("Canvas/ImageToast/Text"));
        // The toast hides again within 4.1 s.
        Game.Do("run 4.1");
        Assert.False(Game.Shown("Canvas/ImageToast"));
    }

    [Fact]
    public void UnlockNeedsTheWholePriceOfThatMap()
    {
        Game.Fresh("selectmap");
        // Setting the map index directly makes yes act on map 3. 44999 is one coin short of its
        // 45000 price and buys nothing.
        StaticManager.currentMapIndex = 3;
        StaticManager.coins = 44999;
        Game.Do("click yes");
        Assert.Equal(0, PlayerPrefs.GetInt("Map3"));
        StaticManager.coins = 45000;
        Game.Do("click yes");
        Assert.Equal(1, PlayerPrefs.GetInt("Map3"));
        // The purchase at exactly 45000 leaves 0 coins.
        Assert.Equal(0, StaticManager.coins);
    }

    [Fact]
    public void RaceOpensOnlyAnUnlockedMapSettingsOpenAndCloseEscapeGoesBack()
    {
        Game.Fresh("selectmap");
        // Map 1 is locked in a fresh game, so race stays in selectmap and shows the locked toast.
        Game.Do("click nextMap", "click race", "run 0.2");
        Assert.Equal("selectmap", Engine.sceneName);
        Assert.Equal("This map is locked", Game.Text("Canvas/ImageToast/Text"));
        Game.Do("click setting");
        Assert.True(Game.Shown("Canvas/Setting"));
        Game.Do("click back");
        Assert.False(Game.Shown("Canvas/Setting"));
        Game.Do("click prevMap", "click race", "run 0.2");
        Assert.Equal("selectlevel", Engine.sceneName);
        // Escape steps back one scene at a time, first from selectlevel to selectmap, then to the
        // menu.
        Game.Do("key Escape");
        Assert.Equal("selectmap", Engine.sceneName);
        Game.Do("key Escape");
        Assert.Equal("menu", Engine.sceneName);
    }

    [Fact]
    public void BuyCoinsShowsTheAdAndRewardsOnlyACompletedVideo()
    {
        Game.Fresh();
        Game.Do("click play", "run 0.04", "click buyCoins", "run 5");
        Assert.True(Game.Logged("StartApp: ad shown"));
        Assert.True(Game.Logged("ToastExample.showMessage(Xem het video de nhan thuong 800 coins)"));
        // Showing the ad alone pays nothing. Coins change only when StartAppWrapper.completeVideo
        // reports a finished video, which adds 800 and saves the total.
        Assert.Equal(10000, StaticManager.coins);
        StartAppWrapper.completeVideo();
        Assert.Equal(10800, StaticManager.coins);
        Assert.Equal(10800, PlayerPrefs.GetInt("coins"));
        Assert.True(Game.Logged("ToastExample.showMessage(Chuc mung! Ban vua nhan thuong 800 coins)"));
        // A purchase pays once, however often the shop was opened.
        Game.Do("load shop", "run 0.02", "load shop", "run 0.02");
        OnePF.WP8.Store.succeed("coins", "");
        // 10800 plus one payment of 100000 gives 110800, whereas a double payment would give
        // 210800.
        Assert.Equal(110800, PlayerPrefs.GetInt("coins"));
        Assert.True(Game.Shown("Canvas/ImageToast1"));
    }

    /// <summary>
    /// Collects every object named ButtonLevel(Clone) and returns its Button. The facts read
    /// buttons[2] as level 3, so the array's order must follow the level numbers.
    /// </summary>
    static Button[] LevelButtons() =>
        Engine.SceneObjects().Where(g => g.name == "ButtonLevel(Clone)").Select(g => g.GetComponent<Button>()).ToArray();

    [Fact]
    public void LevelSelectionUnlocksToTheMapsProgressAndATapOpensTheShop()
    {
        Game.Fresh();
        // A map 0 progress of 3 opens levels 1 to 3, so the third button shows "3" and the fourth
        // shows its Lock.
        PlayerPrefs.SetInt("levelPass0", 3);
        Game.Do("load selectlevel", "run 0.02");
        Button[] buttons = LevelButtons();
        Assert.Equal(20, buttons.Length);
        Assert.Equal("3", buttons[2].transform.Find("Text").GetComponent<Text>().text);
        Assert.True(buttons[3].transform.Find("Lock").gameObject.activeSelf);
        // Tapping the locked level 4 does nothing. Tapping level 3 sets the level and opens the
        // shop.
        Game.Do("tap 4", "run 0.02");
        Assert.Equal("selectlevel", Engine.sceneName);
        Game.Do("tap 3", "run 0.04");
        Assert.Equal("shop", Engine.sceneName);
        Assert.Equal(3, StaticManager.level);
        Assert.Equal("Level 3", Game.Text("Canvas/Level"));
    }

    [Fact]
    public void LevelProgressIsKeptPerMap()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("levelPass1", 5);
        Game.Do("load selectlevel", "run 0.02");
        // The map index stays 0 in a fresh game, so map 1's progress of 5 does not apply. 19 of
        // the 20 buttons stay locked and only level 1 is open.
        Assert.Equal(19, LevelButtons().Count(b => b.transform.Find("Lock").gameObject.activeSelf));
        ((SelectLevelScript)Scenes.script).playGame(2);
        Game.Do("run 0.02");
        Assert.Equal("selectlevel", Engine.sceneName);
    }

    [Fact]
    public void TheShopBrowsesGunsWithPriceAndButtonsByOwnership()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("ShotGun", 1);
        // The ownership pref is set before StaticManager.getInstance and before the shop loads.
        StaticManager.getInstance();
        Game.Do("load shop", "run 0.02");
        // The shop opens on the AK47, priced at 15000.
        Assert.Equal("15000 coins", Game.Text("Canvas/ButtonEquip/Price"));
        Assert.True(Game.Shown("Guns/AK47"));
        // Two steps reach the already-owned shotgun, so the buy button hides and the shotgun ammo
        // button shows.
        Game.Do("click next", "click next");
        Assert.False(Game.Shown("Canvas/ButtonEquip"));
        Assert.True(Game.Shown("Canvas/ShotGunBullet"));
        Assert.False(Game.Shown("Guns/AK47"));
        // Four more steps reach the grenade, where the buy grenade button and the 1000 price show.
        Game.Do("click next", "click next", "click next", "click next");
        Assert.True(Game.Shown("Canvas/ButtonBuyGrenade"));
        Assert.True(Game.Shown("Guns/Grenade"));
        Assert.Equal("1000 coins", Game.Text("Canvas/ButtonEquip/Price"));
    }

    [Fact]
    public void BuyingAGunChargesOnceAndTooFewCoinsShowTheToastForFourSeconds()
    {
        Game.Fresh("shop");
        StaticManager.coins = 20000;
        Game.Do("click buyGun");
        // 20000 minus the AK47's 15000 leaves 5000. Buying the owned gun a second time charges
        // nothing.
        Assert.Equal(5000, StaticManager.coins);
        Assert.Equal(1, PlayerPrefs.GetInt("Ak47"));
        Assert.True(StaticManager.hasAK47);
        Assert.False(Game.Shown("Canvas/ButtonEquip"));
        Game.Do("click buyGun");
        Assert.Equal(5000, StaticManager.coins);
        // The M4a1 costs more than 5000, so its toast is still shown at 3.9 s and gone by 4.1 s.
        Game.Do("click next", "click buyGun", "run 3.9");
        Assert.True(Game.Shown("Canvas/ImageToast"));
        Assert.False(StaticManager.hasM4a1);
        Game.Do("run 0.2");
        Assert.False(Game.Shown("Canvas/ImageToast"));
    }

    [Fact]
    public void GunPricesFollowTheGunShown()
    {
        Game.Fresh("shop");
        StaticManager.coins = 65000;
        Game.Do("click next", "click next", "click next", "click buyGun");
        // 65000 pays 25000 for the AWP three steps on and then 40000 for the RPG after it, leaving
        // 0.
        Assert.Equal(40000, StaticManager.coins);
        Assert.Equal(1, PlayerPrefs.GetInt("AwpSniper"));
        Game.Do("click next", "click buyGun");
        Assert.Equal(0, StaticManager.coins);
        Assert.Equal(1, PlayerPrefs.GetInt("RPG"));
    }

    [Fact]
    public void BuyingSuppliesTakesCoinsAndSavesEach()
    {
        Game.Fresh("shop");
        Game.Do("click buyAmmo", "click buyHP", "click buyShotGunBullet", "click buySniperBullet", "click buyRocket");
        // The five supplies cost 4100 in all, leaving 5900. Each count is saved at once, for
        // example bullets from 200 to 300.
        Assert.Equal(10000 - 1000 - 600 - 500 - 1000 - 1000, StaticManager.coins);
        Assert.Equal(300, PlayerPrefs.GetInt("numBullet"));
        Assert.Equal(2, PlayerPrefs.GetInt("numEmergency"));
        Assert.Equal(30, PlayerPrefs.GetInt("numShotGun"));
        Assert.Equal(40, PlayerPrefs.GetInt("numSniper"));
        Assert.Equal(9, PlayerPrefs.GetInt("numMissile"));
        Assert.Equal("Bullet : 300", Game.Text("Canvas/Bullet"));
        // Five steps bring up the grenade view, where buyGrenade is used. The grenade costs 1000,
        // taking the coins from 5900 to 4900.
        for (int i = 0; i < 5; i++) Game.Do("click next");
        Game.Do("click buyGrenade");
        Assert.Equal(2, PlayerPrefs.GetInt("numGrenade"));
        Assert.Equal("Grenade : 2", Game.Text("Canvas/TextGrenade"));
        Assert.Equal(4900, StaticManager.coins);
    }

    [Fact]
    public void PlayOpensTheMapsPlayScene()
    {
        Game.Fresh("shop");
        StaticManager.currentMapIndex = 2;
        Game.Do("click play", "run 0.02");
        // Map index 2 opens scene3, so the play scene's number is the map index plus one.
        Assert.Equal("scene3", Engine.sceneName);
    }
}
