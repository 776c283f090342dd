/*
 * Interprets one typed command line at a time to drive the running scene. It loads scenes, calls
 * public methods of the scene's script as button clicks, taps runtime-cloned buttons by position,
 * and feeds keys and touch controls. It also steps frames and prints a state dump. Run returns
 * false only for quit, and bad arguments or failed lookups are printed rather than thrown. Show
 * keeps logShown between calls, so each dump adds only new log lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The example's commands, which stand in for scene loads, touches and keys.
public static class Commands
{
    /// <summary>
    /// Counts the Engine.log lines already printed; at 0, the first show prints the whole log.
    /// </summary>
    static int logShown;

    // Runs one command; false when it is quit.
    public static bool Run(string line, TextWriter output)
    {
        // Empty entries are dropped, so repeated spaces do no harm, and a blank line yields no
        // words and is ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "load":
                    // An unknown name only gets logged by LoadScene, so the old scene name is
                    // printed again; a missing name throws IndexOutOfRangeException, which the
                    // first catch prints.
                    Engine.LoadScene(words[1]);
                    output.WriteLine("scene " + Engine.sceneName);
                    break;
                case "click":
                    // Only a public instance method with no parameters matches; a null script
                    // throws NullReferenceException, which is caught below.
                    MethodInfo method = Scenes.script.GetType().GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
                    if (method == null) { output.WriteLine("no button calls " + words[1]); break; }
                    method.Invoke(Scenes.script, null);
                    output.WriteLine("clicked " + words[1]);
                    break;
                case "tap":
                    // Candidates are Button components on active scene objects whose names end in
                    // (Clone), numbered from one in SceneObjects order, so "tap 1" fires the first
                    // and "tap 0" prints no button.
                    Button[] buttons = Engine.SceneObjects().Where(g => g.name.EndsWith("(Clone)")).Select(g => g.GetComponent<Button>()).Where(b => b != null).ToArray();
                    int n = int.Parse(words[1]);
                    if (n < 1 || n > buttons.Length) { output.WriteLine("no button " + n); break; }
                    buttons[n - 1].onClick.Invoke();
                    output.WriteLine("tapped " + n);
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw ArgumentException; after the
                    // press, one frame is stepped so that scripts polling Input can see it.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                    Engine.Step();
                    output.WriteLine("pressed " + words[1]);
                    break;
                case "press":
                case "release":
                    Control<CNButton>(words[1]).SetHeld(words[0] == "press");
                    output.WriteLine((words[0] == "press" ? "pressed " : "released ") + words[1]);
                    break;
                case "stick":
                    Control<CNAbstractController>(words[1]).SetAxis(float.Parse(words[2]), float.Parse(words[3]));
                    output.WriteLine("stick " + words[1] + " " + words[2] + " " + words[3]);
                    break;
                case "run":
                    // With the default step of 0.02, "run 1" rounds to 50 frames; the scene is
                    // printed again because a frame may have loaded another.
                    Engine.Run(float.Parse(words[1]));
                    output.WriteLine("ran " + words[1] + " s, scene " + Engine.sceneName);
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    output.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
        {
            // Only these four exception types are reported; any other propagates out of Run.
            output.WriteLine("cannot " + line + ": " + e.Message);
        }
        catch (TargetInvocationException e)
        {
            // Reflection wraps an exception thrown inside the clicked method, so the inner
            // exception's type and message are printed.
            output.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
        return true;
    }

    static T Control<T>(string name) where T : CNAbstractController
    {
        T control = GameObject.Find(name)?.GetComponent<T>();
        if (control == null) throw new ArgumentException("no control " + name);
        return control;
    }

    /// <summary>
    /// Builds a slash-joined name path from the root down, for example Canvas/ImageToast/Text.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    // The scene, its texts, what OnGUI drew, the player, the enemies, StaticManager's values and
    // the log since the last show.
    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Engine.sceneName + ", time " + Time.time.ToString("0.00"));
        foreach (Text text in Engine.SceneObjects().SelectMany(g => g.GetComponents<Text>()).Where(t => t.enabled))
            output.WriteLine("  text " + Path(text.transform) + ": " + text.text.Replace("\n", " | "));
        foreach (string drawn in GUI.drawn) output.WriteLine("  gui " + drawn);
        GameObject player = GameObject.FindWithTag("Player");
        // If no object is tagged MainCamera, the ?. makes the whole fov value null, which
        // concatenates as empty text.
        if (player != null) output.WriteLine("  player " + player.transform.position + " weapon " + WeaponManager.currentIndexWeapon
            + " fov " + GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>().fieldOfView);
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
            output.WriteLine("  enemy " + enemy.name + " " + enemy.transform.position + " hp " + enemy.GetComponent<CharacterDamage>().hitPoints);
        output.WriteLine("  static coins " + StaticManager.coins + ", HP " + StaticManager.HP + ", map " + StaticManager.currentMapIndex
            + ", level " + StaticManager.level + ", levelPass " + StaticManager.levelPass + ", enemies " + StaticManager.numEnemy
            + ", bullets " + StaticManager.numBullet + ", shotgun " + StaticManager.numShotGun + ", sniper " + StaticManager.numSniper
            + ", rockets " + StaticManager.numMissile + ", grenades " + StaticManager.numGrenade + ", first aid " + StaticManager.numEmergency
            + ", owned " + (StaticManager.hasAK47 ? "AK47 " : "") + (StaticManager.hasM4a1 ? "M4A1 " : "") + (StaticManager.hasShotGun ? "ShotGun " : "")
            + (StaticManager.hasAwpSniper ? "Sniper " : "") + (StaticManager.hasRPG ? "RPG" : ""));
        foreach (string line in Engine.log.Skip(logShown)) output.WriteLine("  log " + line);
        logShown = Engine.log.Count;
    }
}
