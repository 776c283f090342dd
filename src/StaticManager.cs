/*
 * Holds game-wide state as static fields that every script shares, such as level, score, ammo and
 * owned weapons. getInstance reloads most of it from PlayerPrefs, using currentMapIndex to pick
 * the saved level progress. getEnemyBeastInLevel turns the current level into per-type enemy
 * quotas, which SpawEnemy consumes, and records their total in numEnemy.
 */
using UnityEngine;

public class StaticManager
{
    /// <summary>
    /// Created on the first getInstance call and returned by each later one; it carries no state of
    /// its own, since every field is static.
    /// </summary>
    static StaticManager ins;
    public static int score = 0;
    public static int coins;
    public static int numEnemy;
    public static int HP;
    public static int numBullet;
    public static int numShotGun;
    public static int numSniper;
    public static int levelPass = 1;
    public static int level = 1;
    public static int numEmergency = 1;
    public static int numGrenade = 1;
    /// <summary>
    /// These starting values hold only until getInstance runs, and its defaults can differ:
    /// numMissile falls back to 4, not 10.
    /// </summary>
    public static int numMissile = 10;

    public static bool hasAK47;
    public static bool hasM4a1;
    public static bool hasAwpSniper;
    public static bool hasShotGun;
    public static bool hasRPG;

    //current map index
    public static int currentMapIndex;

    /// <summary>
    /// Each call resets score to 0 and overwrites coins, HP, ammo, first aid kits and owned weapons
    /// with the saved values, discarding unsaved changes.
    /// </summary>
    public static StaticManager getInstance()
    {
        if (ins == null)
        {
            ins = new StaticManager();
        }
        // Only the first call creates ins, but every call reloads the fields below.
        score = 0;
        coins = PlayerPrefs.GetInt("coins", 10000);
        // Progress is stored per map under "levelPass" followed by the map index, so
        // currentMapIndex must be set before this call; index 2 reads the key levelPass2.
        levelPass = PlayerPrefs.GetInt("levelPass" + currentMapIndex, 1);
        HP = PlayerPrefs.GetInt("HP", 800);
        numBullet = PlayerPrefs.GetInt("numBullet",200);
        numShotGun = PlayerPrefs.GetInt("numShotGun", 10);
        numSniper = PlayerPrefs.GetInt("numSniper", 10);
        numMissile = PlayerPrefs.GetInt("numMissile", 4);
        numGrenade = PlayerPrefs.GetInt("numGrenade",1);
        numEmergency = PlayerPrefs.GetInt("numEmergency", 1);
        // A weapon counts as owned only if the stored value is exactly 1; a missing key or any
        // other number reads as false.
        hasAK47 = (PlayerPrefs.GetInt("Ak47", 0) == 1) ? true : false;
        hasM4a1 = (PlayerPrefs.GetInt("M4a1", 0) == 1) ? true : false;
        hasAwpSniper = (PlayerPrefs.GetInt("AwpSniper", 0) == 1) ? true : false;
        hasShotGun = (PlayerPrefs.GetInt("ShotGun", 0) == 1) ? true : false;
        hasRPG = (PlayerPrefs.GetInt("RPG", 0) == 1) ? true : false;
        return ins;
    }
    
    public static structNumberEnemy getEnemyBeastInLevel()
    {
        // Fallback for any level outside 1 to 20: 5 beasts, 2 normal, 2 fast and 2 axe zombies and
        // 4 robots, 15 in all.
        structNumberEnemy value = new structNumberEnemy(5, 2, 2, 2, 4,0,0);
        switch (level)
        {
            // Arguments follow the constructor order: beast, normal, fast, axe zombie, robot,
            // enemyM1, enemyM2.
            case 1: value = new structNumberEnemy(5,0,0,0,0,0,0);
                break;
            case 2: value = new structNumberEnemy(10, 0, 0, 0, 0, 0, 0);
                break;
            case 3: value = new structNumberEnemy(4, 3, 0, 0, 0, 0, 0);
                break;
            case 4: value = new structNumberEnemy(10, 4, 0, 0, 0, 0, 0);
                break;
            case 5: value = new structNumberEnemy(10, 6, 1, 0, 0, 0, 0);
                break;
            case 6: value = new structNumberEnemy(14, 8, 2, 0, 1, 0, 0);
                break;
            case 7: value = new structNumberEnemy(10, 10, 4, 1, 0, 0, 0);
                break;
            case 8: value = new structNumberEnemy(15, 10, 5, 2, 1, 0, 0);
                break;
            case 9: value = new structNumberEnemy(20, 15, 8, 4, 0, 0, 0);
                break;
            case 10: value = new structNumberEnemy(6, 10, 10, 6, 1, 0, 0);
                break;
            case 11: value = new structNumberEnemy(4, 4, 6, 8, 2, 0, 0);
                break;
            case 12: value = new structNumberEnemy(5, 5, 10, 10, 1, 0, 0);
                break;
            case 13: value = new structNumberEnemy(10, 4, 5, 12, 2, 1, 0);
                break;
            case 14: value = new structNumberEnemy(10, 8, 12, 5, 4, 0, 1);
                break;
            case 15: value = new structNumberEnemy(18, 2, 2,12,2, 0, 0);
                break;
            case 16: value = new structNumberEnemy(10, 10,12,8,4, 2, 0);
                break;
            case 17: value = new structNumberEnemy(10, 4, 8, 20, 2, 0, 1);
                break;
            case 18: value = new structNumberEnemy(15, 10, 12, 12, 2, 1, 1);
                break;
            case 19: value = new structNumberEnemy(10, 20, 22, 2, 6, 2, 2);
                break;
            case 20: value = new structNumberEnemy(20, 4, 12, 12, 8, 2, 3);
                break;
        }
        // Stores the level's total for other scripts; level 20 gives 20 + 4 + 12 + 12 + 8 + 2 + 3
        // = 61.
        numEnemy = value.numBeast + value.numEnemyRobot + value.numAxeZombie + value.numNormalZombie + value.numFastZombie + value.numEnemyM1 + value.numEnemyM2;
        return value;
    }

    public static int getScore()
    {
        return score;
    }

    public static void addScore(int value)
    {
        // Adds with no bound, so a negative value lowers the score.
        score += value;
    }
}

/// <summary>
/// A class despite its name, so instances are passed by reference; getEnemyBeastInLevel builds a
/// new one on each call, so callers never share one.
/// </summary>
public class structNumberEnemy
{
    public int numBeast;
    public int numNormalZombie;
    public int numFastZombie;
    public int numAxeZombie;
    public int numEnemyRobot;
    public int numEnemyM1;
    public int numEnemyM2;
    
    public structNumberEnemy(int beast,int normalZombie,int fastZombie,int axeZombie,int enemyRobot,int enemyM1,int enemyM2)
    {
        numBeast = beast;
        numNormalZombie = normalZombie;
        numFastZombie = fastZombie;
        numAxeZombie = axeZombie;
        numEnemyRobot = enemyRobot;
        numEnemyM1 = enemyM1;
        numEnemyM2 = enemyM2;
    }
}
