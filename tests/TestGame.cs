using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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
        Engine.Reset();
        // As in a new process, the game's own static fields start from their initial values.
        foreach (Type t in typeof(Controller).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition || t.Name.StartsWith("<")) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer == null) continue;
            var init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
            ILGenerator il = init.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            init.Invoke(null, null);
        }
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
