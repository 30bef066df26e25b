// The host's part of the stand-in: registers the project's scenes and runs the player on standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        SceneSetup.Register();
        Player.Run(Console.In);
    }
}
