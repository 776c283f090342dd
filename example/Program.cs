using System;
using UnityEngine;

// The engine's part: loads the scene "menu", then reads commands, one a line.
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("menu");
        Console.WriteLine("scene menu");
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out)) { }
    }
}
