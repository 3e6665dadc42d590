// The start: what Unity's player does, no more. It loads the first scene, runs a frame, then reads the player's actions, one a line, and prints what they give.
using System;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Assembly.Load("Game");
        Host.Start("Menu");
        Host.Frame();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(Host.Run(line));
        }
        return 0;
    }
}
