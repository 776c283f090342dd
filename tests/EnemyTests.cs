/*
 * Drives enemy behaviour through a running level. Each fact resets shared state with Game.Fresh
 * and starts a level with Play, which stores the returned spawner in a static field that Spawn and
 * the prefab lookups read. Time is then advanced with Game.Do runs or single Engine.Step frames,
 * and the fact checks positions, hit points, coins, HUD texts and saved prefs. The spawner and
 * StaticManager values are static, so every fact must call Game.Fresh and then Play before
 * touching them. Facts also rely on the fresh start of 800 hit points and 10000 coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Only Play assigns this field, so a fact that reads spawner prefabs without calling Play
    /// first gets whatever the last Play stored.
    /// </summary>
    static SpawEnemy spawner;

    static void Play(int weapon = 0) => spawner = Game.Play(weapon);

    static GameObject Spawn(GameObject prefab, Vector3 at, bool thinking = true)
    {
        // LookRotation(-at) points the new enemy's forward axis from its spot back toward the
        // origin, so one placed at (0, 1, 8) faces along (0, -1, -8).
        GameObject enemy = Object.Instantiate(prefab, at, Quaternion.LookRotation(-at));
        // With thinking false, every Pathfinding component on the root object is disabled and the
        // enemy stays where it was placed, which keeps a fixed aim on target. GetComponents does
        // not reach child objects.
        foreach (Pathfinding ai in enemy.GetComponents<Pathfinding>()) ai.enabled = thinking;
        return enemy;
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects with the Enemy tag, so the kill facts can
    /// reach zero while a body is still in the scene.
    /// </summary>
    static int Alive() => GameObject.FindGameObjectsWithTag("Enemy").Length;

    [Fact]
    public void WavesBringTheQuotaAtTheWaypointsNeverMoreAliveThanTheCap()
    {
        Game.Fresh();
        // The level is set before Play so that the level starts as level 2, the level for which a
        // quota of 10 and a cap of 5 are asserted below.
        StaticManager.level = 2;
        Play();
        spawner.gameObject.SetActive(true);
        // Cast<Transform> enumerates only the direct children of WaypointPathfinder, so only their
        // world positions count as spawn points.
        Vector3[] waypoints = Game.Get("WaypointPathfinder").transform.Cast<Transform>().Select(t => t.position).ToArray();
        while (Alive() == 0) Engine.Step();
        Vector3 first = GameObject.FindWithTag("Enemy").transform.position;
        // Only x and z are compared, within 0.01, so a spawn height that differs from the
        // waypoint's height still matches.
        Assert.Contains(waypoints, w => Mathf.Abs(w.x - first.x) < 0.01f && Mathf.Abs(w.z - first.z) < 0.01f);
        int most = 0;
        // Mathf.Clamp(Alive(), most, 100) acts as a running maximum. With most at 3 and 2 alive it
        // keeps 3, and with 5 alive it becomes 5. The 150 one-second runs give every wave time to
        // arrive.
        for (int i = 0; i < 150; i++) { Game.Do("run 1"); most = Mathf.Clamp(Alive(), most, 100); }
        Assert.Equal(5, most);
        // No enemy is killed here, so numEnemy keeps the level's count of 10 even though at most 5
        // were ever alive at once.
        Assert.Equal(10, StaticManager.numEnemy);
    }

    [Fact]
    public void EnemiesWanderAlongPathsAndChaseAndStrikeThePlayerOnSight()
    {
        Game.Fresh();
        Play();
        // The wanderer and the player are 120 units apart, so the wanderer follows its own path
        // instead of chasing.
        GameObject wanderer = Spawn(spawner.objectGen1, new Vector3(0, 1, -60));
        GameObject.FindWithTag("Player").transform.position = new Vector3(0, 1, 60);
        // A short run lets AIMonster plan a path before its first point is read.
        Game.Do("run 0.1");
        var path = wanderer.GetComponent<AIMonster>().Path;
        Assert.NotEmpty(path);
        Vector3 next = path[0];
        float before = Vector3.Distance(wanderer.transform.position, next);
        Game.Do("run 1");
        // Gaining more than 2 units on the first path point within one second shows that the
        // wanderer walks along its path.
        Assert.True(Vector3.Distance(wanderer.transform.position, next) < before - 2);

        GameObject.FindWithTag("Player").transform.position = new Vector3(0, 1, 0);
        // This enemy is spawned 10 units from the player with pathfinding on, so within five
        // seconds it must close in and strike. The HUD must then show the lowered HP over 800.
        Spawn(spawner.objectGen2, new Vector3(0, 1, 10));
        Game.Do("run 5");
        Assert.True(StaticManager.HP < 800);
        Assert.Equal(StaticManager.HP + "/800", Game.Text("CanvasB/HP/Text"));
    }

    [Fact]
    public void AnEnemyThatReachedItsSpotHeadsAgainForThePlayerSeenOnALedge()
    {
        Game.Fresh();
        Play();
        GameObject ledge = new GameObject("Ledge");
        // The 2-unit box centred at height 1 has its top at height 2, so the player at y 3 stands
        // on a raised spot the zombie must plan toward.
        ledge.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        ledge.transform.position = new Vector3(0, 1, 0);
        Transform player = GameObject.FindWithTag("Player").transform;
        player.position = new Vector3(0, 3, 0);
        var zombie = Spawn(spawner.objectGen2, new Vector3(0, 1, -10)).GetComponent<AIZombieInteligent>();
        Game.Do("run 0.04");
        // The zombie's plan must end within 0.1 of the player, even though the player stands on
        // the ledge.
        Assert.True(Vector3.Distance(player.position, zombie.Path.Last()) < 0.1f);
        // As when it has reached the end of its path: it wanders again, sees the player and replans.
        zombie.Path.Clear();
        Game.Do("run 0.04");
        // The second plan must again end at the player's position, not at an old target.
        Assert.True(Vector3.Distance(player.position, zombie.Path.Last()) < 0.1f);
    }

    [Fact]
    public void GunmenFireThroughTheirGun()
    {
        Game.Fresh();
        Play();
        Spawn(spawner.objectGen6, new Vector3(0, 1, 8));
        // Four seconds give the gunman time to fire several shots. HP must drop by whole 20-point
        // hits, so a drop from 800 to 760 means two hits.
        Game.Do("run 4");
        Assert.True(StaticManager.HP < 800);
        Assert.Equal(0, (800 - StaticManager.HP) % 20);
    }

    [Fact]
    public void TheGunHitsOnlyAlongItsAim()
    {
        Game.Fresh();
        Play();
        // Pathfinding is switched off so that the rotations set below are not turned back toward
        // the player.
        GameObject gunman = Spawn(spawner.objectGen7, new Vector3(0, 1, 8), false);
        Game.Do("run 0.04");
        // Aimed 45 degrees off toward (1, 0, -1), Fire misses and HP stays at 800.
        gunman.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, -1));
        gunman.BroadcastMessage("Fire");
        Assert.Equal(800, StaticManager.HP);
        // Facing straight along -z, one Fire costs 40 hit points, taking HP from 800 to 760.
        gunman.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        gunman.BroadcastMessage("Fire");
        Assert.Equal(760, StaticManager.HP);
        // The gunman stands 8 units away, so a range of 5 puts the player out of reach and the
        // third Fire changes nothing. Only the first EnemyGun among the children gets the new
        // range.
        gunman.GetComponentsInChildren<EnemyGun>()[0].range = 5;
        gunman.BroadcastMessage("Fire");
        Assert.Equal(760, StaticManager.HP);
    }

    [Fact]
    public void AKilledEnemyLeavesABodyThatFadesAndPaysItsReward()
    {
        Game.Fresh();
        Play(1);
        // A 0.06 s hold of the look stick turns the view 90 degrees, so this 0.12 s hold turns it
        // 180 degrees, from +z to the -z side where the zombie is placed.
        Game.Do("stick LookJoystick 1 0", "run 0.12", "stick LookJoystick 0 0");
        Spawn(spawner.objectGen2, new Vector3(0, 1, -4));
        // Three pistol shots of 40 for its 100 hit points; each pushes it back, yet it stays in reach.
        for (int shot = 0; shot < 3; shot++) Game.Do("press FireButton", "run 0.1", "release FireButton", "run 1.4");
        Assert.Equal(0, Alive());
        // The body is found by its clone name and must lie between z -8 and 0, pushed back from -4
        // but never past the player.
        Assert.InRange(GameObject.Find("NormalZombieDead(Clone)").transform.position.z, -8, 0);
        // Coins rise from 10000 to 10100 for this kill's 100 reward.
        Assert.Equal(10100, StaticManager.coins);
        Assert.Equal(4, StaticManager.numEnemy);
        Assert.Equal("+100 coins", Game.Text("CanvasB/TextToast"));
        // After 3.1 s more the body has faded. numEnemy still reads 4, so the win panel must stay
        // hidden.
        Game.Do("run 3.1");
        Assert.Null(GameObject.Find("NormalZombieDead(Clone)"));
        Assert.False(Game.Shown("MenuTag/PanelWin"));
    }

    [Fact]
    public void TheLastBodyGoneWinsTheLevelWithItsRewardAndSavesProgress()
    {
        Game.Fresh();
        // Setting levelPass1 to 2 with map 1 and level 2 makes this level the map's highest open
        // one, so the win must raise it to 3. numEnemy is set to 2 so that these two kills are the
        // last, and numBullet 123 is the count the win must save.
        PlayerPrefs.SetInt("levelPass1", 2);
        StaticManager.currentMapIndex = 1;
        StaticManager.level = 2;
        Play();
        StaticManager.numEnemy = 2;
        StaticManager.numBullet = 123;
        // The last two die 1.2 s apart, while the first body still fades: the level is won once.
        for (int i = 0; i < 2; i++)
        {
            // The zombie is placed just right of straight ahead at 2.5 units, inside the knife's
            // reach for the default weapon 0. With 1 hit point, one strike kills it.
            Spawn(spawner.objectGen2, new Vector3(0.3f, 1, 2.5f), false).GetComponent<CharacterDamage>().hitPoints = 1;
            Game.Do("press FireButton", "run 0.6", "release FireButton", "run 0.6");
        }
        // The extra 2.5 s lets the last body fade, and only after that does the win appear.
        Game.Do("run 2.5");
        Assert.True(Game.Shown("MenuTag/PanelWin"));
        Assert.Equal("Pass level!\nYou've recvieved 1200 coins", Game.Text("MenuTag/PanelWin/RCCoins"));
        // The saved coins are the 10000 start, plus 200 for two kills at 100 each, plus the 1200
        // level reward.
        Assert.Equal(10000 + 200 + 1200, PlayerPrefs.GetInt("coins"));
        Assert.Equal(123, PlayerPrefs.GetInt("numBullet"));
        Assert.Equal(3, PlayerPrefs.GetInt("levelPass1"));
        Assert.Equal(3, StaticManager.level);
    }

    [Fact]
    public void WinningAReplayedLevelKeepsTheMapsHigherProgress()
    {
        Game.Fresh();
        // The replayed level 2 is below map 1's saved progress of 5, while the plain levelPass key
        // holds 1. The win must keep the per-map 5 and copy it into StaticManager.levelPass.
        PlayerPrefs.SetInt("levelPass1", 5);
        PlayerPrefs.SetInt("levelPass", 1);
        StaticManager.currentMapIndex = 1;
        StaticManager.level = 2;
        Play();
        StaticManager.numEnemy = 1;
        Spawn(spawner.objectGen2, new Vector3(0.3f, 1, 2.5f), false).GetComponent<CharacterDamage>().hitPoints = 1;
        // The 3.1 s after the strike cover the body's fade, after which the win panel shows.
        Game.Do("press FireButton", "run 0.6", "release FireButton", "run 3.1");
        Assert.True(Game.Shown("MenuTag/PanelWin"));
        Assert.Equal(5, PlayerPrefs.GetInt("levelPass1"));
        Assert.Equal(5, StaticManager.levelPass);
    }

    [Fact]
    public void ThePlayersDeathShowsGameOverAfterTwoSecondsAndSaves()
    {
        Game.Fresh();
        Play();
        // With only 40 HP left, a zombie 2.5 units away kills the player within a few strikes.
        // numBullet 77 is the count the death must save.
        StaticManager.HP = 40;
        StaticManager.numBullet = 77;
        Spawn(spawner.objectGen2, new Vector3(0, 1, 2.5f));
        while (StaticManager.HP > 0) Engine.Step();
        Assert.Equal("0/800", Game.Text("CanvasB/HP/Text"));
        // GetInt falls back to 800 when the key is absent, so reading 0 shows that HP was written
        // at death.
        Assert.Equal(0, PlayerPrefs.GetInt("HP", 800));
        Assert.Equal(77, PlayerPrefs.GetInt("numBullet"));
        // The panel is still hidden at 1.9 s and shown by 2.1 s, which places the delay at two
        // seconds.
        Game.Do("run 1.9");
        Assert.False(Game.Shown("MenuTag/PanelGameOver"));
        Game.Do("run 0.2");
        Assert.True(Game.Shown("MenuTag/PanelGameOver"));
    }
}
