using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: builds the game's scene, runs the frame loop and reads the player's commands,
/// one a line, from standard input or from the file named as the first argument.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        GameScene.Start();
        Session session = new Session();
        string line;
        while (!session.Quit && (line = input.ReadLine()) != null)
        {
            string output = session.Run(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}
