using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does, with its data in a fresh folder, and drives it with the start's commands.</summary>
public static class TestGame
{

    public static void Boot()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Settings.Set("GAME_DATA", data);
        Commands.Boot();
    }

    /// <summary>Runs the start's commands, one a line; returns what they printed.</summary>
    public static string Do(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines) Commands.Run(line, output);
        return output.ToString();
    }
}
