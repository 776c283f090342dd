/*
 * Checks that StaticManager.getInstance reloads player state from PlayerPrefs, using defaults for
 * unset keys, and that getEnemyBeastInLevel splits each level's enemy total across enemy kinds.
 */
using UnityEngine;
using Xunit;

public class StaticManagerTests
{
    [Fact]
    public void GetInstanceReloadsSavedValuesWithTheirDefaults()
    {
        Game.Fresh();
        // These values are set first so the asserts show that getInstance overwrites them rather
        // than keeping them.
        StaticManager.coins = 5;
        StaticManager.score = 7;
        PlayerPrefs.SetInt("numBullet", 120);
        StaticManager.getInstance();
        Assert.Equal(10000, StaticManager.coins);
        Assert.Equal(800, StaticManager.HP);
        Assert.Equal(120, StaticManager.numBullet);
        Assert.Equal(4, StaticManager.numMissile);
        Assert.Equal(0, StaticManager.score);
    }

    [Fact]
    public void AWeaponIsOwnedOnlyWhenItsKeyIsExactlyOne()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("Ak47", 1);
        // A value of 2 checks that a weapon is owned only when its key is exactly 1, not any
        // nonzero value.
        PlayerPrefs.SetInt("ShotGun", 2);
        StaticManager.getInstance();
        Assert.True(StaticManager.hasAK47);
        Assert.False(StaticManager.hasShotGun);
        Assert.False(StaticManager.hasRPG);
    }

    [Theory]
    [InlineData(5, 17)]
    [InlineData(21, 15)]
    public void EnemyTotalsByLevel(int level, int total)
    {
        StaticManager.level = level;
        structNumberEnemy quota = StaticManager.getEnemyBeastInLevel();
        // The quota's per-kind counts must add up to the total stored in numEnemy, for example 17
        // at level 5.
        Assert.Equal(total, StaticManager.numEnemy);
        Assert.Equal(total, quota.numBeast + quota.numNormalZombie + quota.numFastZombie + quota.numAxeZombie + quota.numEnemyRobot + quota.numEnemyM1 + quota.numEnemyM2);
    }
}
