using System;

/// <summary>Starts the game from scene 0 and obeys the commands on standard input until quit or its end.</summary>
public static class Program
{
    public static void Main()
    {
        Commands.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Commands.Run(line, Console.Out)) return;
        Commands.Quit();
    }
}
