/*
 * Plays a level and drives the player's movement, weapons, HUD buttons, radar and effects through
 * Game.Do commands. Each fact then checks positions, ammo texts, hit points, coins, prefs and the
 * calls recorded in GUI.drawn. Play starts a level with a chosen weapon index and keeps the
 * spawner's objectGen2 prefab, which Enemy clones as a still target with a set number of hit
 * points, so Play must come before Enemy. Many asserted numbers rely on the fresh start of 200
 * bullets, 800 HP, 10000 coins and one first-aid kit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Set only by Play, from the spawner returned for the current level.
    /// </summary>
    static GameObject zombie;

    static void Play(int weapon = 0) => zombie = Game.Play(weapon).objectGen2;

    // An enemy from the spawner's prefabs standing still at a place.
    static CharacterDamage Enemy(Vector3 at, float hitPoints = 1000)
    {
        GameObject enemy = Object.Instantiate(zombie, at, Quaternion.identity);
        // With its AI off, the clone loses hit points only to the player's attacks. The default of
        // 1000 keeps it alive through several hits.
        enemy.GetComponent<AIZombieInteligent>().enabled = false;
        var health = enemy.GetComponent<CharacterDamage>();
        health.hitPoints = hitPoints;
        return health;
    }

    static bool Exists(string name) => GameObject.Find(name) != null;

    [Fact]
    public void LevelStartReloadsProgressAndLoadoutAndFillsTheHud()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("coins", 7777);
        PlayerPrefs.SetInt("numBullet", 150);
        // StaticManager's coins are set to 0 while the pref holds 7777, so the HUD showing 7777
        // proves the level reloads progress from PlayerPrefs when it starts.
        StaticManager.coins = 0;
        StaticManager.level = 3;
        Game.Do("load scene1", "run 0.04");
        Assert.Equal("Level : 3", Game.Text("CanvasB/TextLevel"));
        Assert.Equal("Enemy : 7", Game.Text("CanvasB/TextEnemy"));
        Assert.Equal("7777", Game.Text("CanvasB/Money/Text"));
        Assert.Equal("800/800", Game.Text("CanvasB/HP/Text"));
        Assert.Equal("1", Game.Text("CanvasB/HPInc/Text"));
        Assert.Equal(150, StaticManager.numBullet);
    }

    [Fact]
    public void SticksMoveAndTurnAndJumpLifts()
    {
        Game.Fresh();
        Play();
        Transform player = GameObject.FindWithTag("Player").transform;
        Game.Do("stick MoveJoystick 0 1", "run 1", "stick MoveJoystick 0 0");
        // Holding forward for one second moves the player about 8 units.
        Assert.InRange(player.position.z, 7.5f, 8.5f);
        Assert.NotNull(player.GetComponent<AudioSource>().clip);
        // A 0.06 s hold of full right look turns the camera 90 degrees, so the next forward run
        // moves along +x instead.
        Game.Do("stick LookJoystick 1 0", "run 0.06", "stick LookJoystick 0 0");
        Assert.Equal(90f, GameObject.FindWithTag("MainCamera").transform.eulerAngles.y, 1);
        Game.Do("stick MoveJoystick 0 1", "run 1", "stick MoveJoystick 0 0");
        Assert.InRange(player.position.x, 7.5f, 8.5f);
        Assert.InRange(player.position.z, 7.5f, 8.5f);
        Game.Do("press JumpButton", "run 0.02", "release JumpButton", "run 0.1");
        // A jump lifts the player above 1.1, and after two more seconds it is back on the ground
        // at height 1.
        Assert.True(player.position.y > 1.1f);
        Game.Do("run 2");
        Assert.Equal(1f, player.position.y, 1);
    }

    [Fact]
    public void ChangeButtonStepsToTheNextWeaponOncePerPress()
    {
        Game.Fresh();
        Play();
        // Holding the button for 0.1 s still steps only once, from the knife at 0 to the pistol at
        // 1.
        Game.Do("press ChangeButton", "run 0.1");
        Assert.Equal(1, WeaponManager.currentIndexWeapon);
        Assert.True(Game.Shown("Player/MainCamera/Weapons/Pistol"));
        Assert.False(Game.Shown("Player/MainCamera/Weapons/Knife"));
    }

    [Fact]
    public void SwitchingSkipsWhatIsNotOwnedAndWraps()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("M4a1", 1);
        PlayerPrefs.SetInt("numGrenade", 0);
        Play(1);
        var manager = Game.Get("Player/MainCamera/Weapons").GetComponent<WeaponManager>();
        // Owning only the M4a1 at index 3 and no grenades, the next weapon from the pistol is 3,
        // and the one after that wraps to 0.
        manager.changeWeapon();
        Assert.Equal(3, WeaponManager.currentIndexWeapon);
        manager.changeWeapon();
        Assert.Equal(0, WeaponManager.currentIndexWeapon);
        StaticManager.numGrenade = 1;
        WeaponManager.currentIndexWeapon = 3;
        // With one grenade, the next weapon from 3 skips the unowned 4 to 6 and lands on 7.
        manager.changeWeapon();
        Assert.Equal(7, WeaponManager.currentIndexWeapon);
    }

    [Fact]
    public void AGunShootsOncePerPressAndReloadsAMagazine()
    {
        Game.Fresh();
        Play(1);
        CharacterDamage enemy = Enemy(new Vector3(0.3f, 1, 4));
        Game.Do("press FireButton", "run 0.3", "release FireButton", "run 0.1");
        // A pistol press held 0.3 s still fires one round, taking bullets from 200 to 199 and the
        // target from 1000 to 960.
        Assert.Equal(199, StaticManager.numBullet);
        Assert.Equal("7 | 16", Game.Text("CanvasB/Bullet/Text"));
        Assert.Equal(960, enemy.hitPoints);
        Game.Do("press ReloadButton", "run 0.04", "release ReloadButton", "run 3.1");
        Assert.Equal("12 | 15", Game.Text("CanvasB/Bullet/Text"));
    }

    // The shotgun, in Bullets mode with 8 a load and the rest as spare rounds: the HUD after one
    // shot, then after a reload.
    static string[] ShotgunShotAndReload(int bullets)
    {
        Game.Fresh();
        PlayerPrefs.SetInt("ShotGun", 1);
        PlayerPrefs.SetInt("numBullet", bullets);
        Play(4);
        Game.Do("press FireButton", "run 0.1", "release FireButton", "run 0.1");
        string shot = Game.Text("CanvasB/Bullet/Text");
        Game.Do("press ReloadButton", "run 0.04", "release ReloadButton", "run 3.1");
        return new[] { shot, Game.Text("CanvasB/Bullet/Text") };
    }

    [Fact]
    public void BulletsModeReloadTakesOnlyTheMissingRounds()
    {
        // The spares drop by exactly what the reload tops up. Refilling 2 to 8 takes 6, from 200
        // to 194, and refilling 4 to 8 takes 4, from 8 to 4.
        Assert.Equal(new[] { "2 | 200", "8 | 194" }, ShotgunShotAndReload(203));
        Assert.Equal(new[] { "4 | 8", "8 | 4" }, ShotgunShotAndReload(13));
    }

    [Fact]
    public void AutoFireShootsWhileHeldAndZoomNarrowsTheView()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("Ak47", 1);
        Play(2);
        Game.Do("press FireButton", "run 0.5", "release FireButton", "run 0.1");
        // Holding the trigger for 0.5 s fires 4 to 6 rounds from 200. The range allows for frame
        // timing.
        Assert.InRange(StaticManager.numBullet, 194, 196);
        Game.Do("press ZoomButton", "run 1");
        // Holding zoom for one second settles the field of view at 40.
        Assert.Equal(40f, GameObject.FindWithTag("MainCamera").GetComponent<Camera>().fieldOfView);
        // GUI.drawn records draw calls as text, so the ammo label is matched by its prefix.
        Assert.Contains(GUI.drawn, d => d.StartsWith("label \"Ammo : \""));
    }

    [Fact]
    public void TheKnifeStrikesOnlyWithinRange()
    {
        Game.Fresh();
        Play();
        CharacterDamage near = Enemy(new Vector3(0.3f, 1, 3));
        Game.Do("press FireButton", "run 1.1", "release FireButton");
        // At 3 units the strikes take 300 hit points. Moved to 5 units, the same press leaves 700,
        // so 5 units is beyond the knife's reach.
        Assert.Equal(700, near.hitPoints);
        near.transform.position = new Vector3(0.3f, 1, 5);
        Game.Do("press FireButton", "run 1.1", "release FireButton");
        Assert.Equal(700, near.hitPoints);
    }

    [Fact]
    public void AGrenadeIsThrownAndExplodesAfterItsDelay()
    {
        Game.Fresh();
        Play(7);
        Assert.Equal("1", Game.Text("CanvasB/Bullet/Text"));
        Game.Do("press FireButton", "run 0.2", "release FireButton");
        // After a 0.2 s press the thrown grenade exists. By 0.8 s the count is 0 and the hand
        // returns to the knife at 0.
        Assert.True(Exists("GrenadeThrown(Clone)"));
        Game.Do("run 0.6");
        Assert.Equal(0, StaticManager.numGrenade);
        Assert.Equal(0, WeaponManager.currentIndexWeapon);
        Game.Do("run 2.5");
        // Within 3.3 s of the throw the grenade is gone and Smoke exists, and the smoke itself is
        // gone 3.1 s later.
        Assert.False(Exists("GrenadeThrown(Clone)"));
        Assert.True(Exists("Smoke"));
        Game.Do("run 3.1");
        Assert.False(Exists("Smoke"));
    }

    [Fact]
    public void FirstAidHealsOrIsBoughtAndAmmoIsBoughtForTheWeaponInHand()
    {
        Game.Fresh();
        Play(1);
        StaticManager.HP = 650;
        Game.Do("click incHP");
        // At 650 HP, one kit heals to the full 800 and is used up. A second click at full HP with
        // no kits costs nothing.
        Assert.Equal(800, StaticManager.HP);
        Assert.Equal(0, StaticManager.numEmergency);
        Game.Do("click incHP");
        Assert.Equal(10000, StaticManager.coins);
        StaticManager.HP = 100;
        Game.Do("click incHP", "run 0.1");
        // At 100 HP with no kit, the click buys one for 600, from 10000 to 9400, and saves
        // numEmergency as 1.
        Assert.Equal(9400, StaticManager.coins);
        Assert.Equal(1, PlayerPrefs.GetInt("numEmergency"));
        Assert.Equal("You've +1 Emergency!", Game.Text("CanvasB/TextToast"));
        Game.Do("click incAmmo", "run 0.1");
        // Pistol ammo costs 1000, raising the saved bullets from 200 to 300.
        Assert.Equal(8400, StaticManager.coins);
        Assert.Equal(300, PlayerPrefs.GetInt("numBullet"));
        Assert.Equal("12 | 24", Game.Text("CanvasB/Bullet/Text"));
        Game.Do("run 2.1");
        Assert.False(Game.Shown("CanvasB/TextToast"));
    }

    [Fact]
    public void FirstAidAndAmmoFollowTheirPrices()
    {
        Game.Fresh();
        Play();
        StaticManager.HP = 100;
        StaticManager.numEmergency = 0;
        StaticManager.coins = 600;
        Game.Do("click incHP", "click incAmmo");
        // With exactly 600 coins, neither the kit nor ammo for the knife in hand is bought.
        Assert.Equal(600, StaticManager.coins);
        Assert.Equal(0, StaticManager.numEmergency);
        WeaponManager.currentIndexWeapon = 4;
        // The index and CNController.currentWeapon are both set so that the ammo bought matches
        // the shotgun in hand.
        CNController.currentWeapon = Game.Get("Player/MainCamera/Weapons/ShotGun").GetComponent<WeaponPistolAndScar>();
        Game.Do("click incAmmo");
        // Shotgun ammo costs 500, leaving 100 coins and setting numShotGun to 30.
        Assert.Equal(100, StaticManager.coins);
        Assert.Equal(30, StaticManager.numShotGun);
    }

    [Fact]
    public void TheRadarDrawsABlipForEachEnemyInRange()
    {
        Game.Fresh();
        Play();
        // The enemy at 65 units is inside the radar's reach and the one at 100 is outside, so
        // Assert.Single expects exactly one blip.
        Enemy(new Vector3(0, 1, 65));
        Enemy(new Vector3(0, 1, 100));
        Game.Do("run 0.04");
        // "texture blipChasing (x, y, 4, 4)": its centre lies within the radar's 60 of (61, 61).
        float[] blip = Assert.Single(GUI.drawn, d => d.StartsWith("texture blipChasing")).Split('(', ',', ')')[1..3].Select(float.Parse).ToArray();
        Assert.InRange(Vector3.Distance(new Vector3(blip[0] + 2, blip[1] + 2, 0), new Vector3(61, 61, 0)), 50, 58);
    }

    [Fact]
    public void EffectsRemoveThemselvesAndModelsSpin()
    {
        Game.Fresh();
        Play(1);
        Enemy(new Vector3(0.3f, 1, 4));
        Game.Do("press FireButton", "run 0.1", "release FireButton");
        // A pistol hit leaves Blood, and the blood removes itself within 2.1 s.
        Assert.True(Exists("Blood(Clone)"));
        Game.Do("run 2.1");
        Assert.False(Exists("Blood(Clone)"));
        Game.Do("load shop", "run 1");
        // In the shop the gun model turns about 20 degrees in one second, and its idle animation
        // loops.
        Assert.InRange(Game.Get("Guns/AK47").transform.eulerAngles.y, 19, 21);
        Assert.Equal(WrapMode.Loop, Game.Get("Guns/AK47/Model").GetComponent<Animation>()["idle"].wrapMode);
    }
}
