/*
 * Boots the game, then reads commands from standard input one line at a time until the input ends
 * or quit sets Game.Over.
 */
using System;

static class Program
{
    static void Main()
    {
        Game.Boot();
        Console.WriteLine("Scenes 0 and 1 loaded. Commands: " + Game.Commands);
        string line;
        while (!Game.Over && (line = Console.ReadLine()) != null)
            Game.Run(line);
    }
}
