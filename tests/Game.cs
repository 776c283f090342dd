using System.IO;
using System.Linq;
using UnityEngine;

// Starts each test from a fresh save, as a first run of the example does, and drives it with the
// example's own commands.
static class Game
{
    static bool registered;

    public static void Fresh(string scene = null)
    {
        if (!registered) { Scenes.Register(); registered = true; }
        PlayerPrefs.DeleteAll();
        StaticManager.getInstance();
        StaticManager.currentMapIndex = 0;
        StaticManager.level = 1;
        StaticManager.numEmergency = 1;
        WeaponManager.currentIndexWeapon = 0;
        Engine.log.Clear();
        Engine.LoadScene(scene ?? "menu");
    }

    // Runs commands and returns what they printed.
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands) Commands.Run(command, output);
        return output.ToString();
    }

    public static string Text(string name) =>
        Engine.SceneObjects().Where(g => g.name == name).Select(g => g.GetComponent<UnityEngine.UI.Text>()).First(t => t != null).text;

    public static bool Active(string name) => GameObject.Find(name) != null;
}
