using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Starts each test from a fresh save, as a first run of the example does, and drives it with the
// example's own commands.
static class Game
{
    static bool registered;

    public static void Fresh(string scene = "menu")
    {
        if (!registered) { Scenes.Register(); registered = true; }
        PlayerPrefs.DeleteAll();
        StaticManager.getInstance();
        StaticManager.currentMapIndex = 0;
        StaticManager.level = 1;
        StaticManager.numEmergency = 1;
        WeaponManager.currentIndexWeapon = 0;
        Engine.log.Clear();
        Engine.LoadScene(scene);
        Engine.Step();
    }

    // A play scene with the given weapon drawn (the knife by default) and its draw over. The spawner
    // is stopped before its first frame (a spawn then would be random); the level's quota is read
    // as its Start does.
    public static SpawEnemy Play(int weapon = 0)
    {
        WeaponManager.currentIndexWeapon = weapon;
        Engine.LoadScene("scene1");
        SpawEnemy spawner = GameObject.Find("Spawner").GetComponent<SpawEnemy>();
        spawner.gameObject.SetActive(false);
        StaticManager.getEnemyBeastInLevel();
        Engine.Step();
        Do("run 1.6");
        return spawner;
    }

    // Runs commands and returns what they printed.
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands) Commands.Run(command, output);
        return output.ToString();
    }

    // A scene object by its path from an active root, active or not.
    public static GameObject Get(string path)
    {
        string[] names = path.Split('/');
        Transform t = GameObject.Find(names[0]).transform;
        foreach (string name in names.Skip(1)) t = t.Find(name);
        return t.gameObject;
    }

    public static string Text(string path) => Get(path).GetComponent<Text>().text;
    public static bool Shown(string path) => Get(path).activeInHierarchy;
    public static bool Logged(string line) => Engine.log.Contains(line);
}
