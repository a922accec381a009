using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>The start's commands, one a line: wait, press, hold, show, quit.</summary>
public static class Commands
{
    /// <summary>Starts the game afresh from scene 0.</summary>
    public static void Boot()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(0);
    }

    /// <summary>Runs one command; false once the game should stop.</summary>
    public static bool Run(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                Engine.Run(Seconds(words, 1, 1f));
                break;
            case "press":
            case "hold":
                KeyCode key = Input.KeyOf(words[1]);
                if (key == KeyCode.None) { output.WriteLine("no key " + words[1]); break; }
                Input.Feed(key, true);
                Engine.Run(Seconds(words, 2, Engine.FrameTime));
                Input.Feed(key, false);
                Engine.Frame();
                break;
            case "show":
                Show(output);
                break;
            case "quit":
                Quit();
                return false;
            default:
                output.WriteLine("unknown command: " + words[0] + " (wait S, press KEY [S], hold KEY S, show, quit)");
                break;
        }
        if (Engine.QuitRequested) { Quit(); return false; }
        return true;
    }

    static float Seconds(string[] words, int index, float fallback)
    {
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
    }

    /// <summary>Quits as the engine does: OnApplicationQuit to every object, then PlayerPrefs are written.</summary>
    public static void Quit()
    {
        foreach (GameObject go in Engine.AllSceneObjects().ToList()) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
        PlayerPrefs.Save();
    }

    /// <summary>The screen: the scene's active objects, with the text of the labels among them.</summary>
    public static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Engine.CurrentScene + ", time " + Time.time.ToString("F1", CultureInfo.InvariantCulture));
        foreach (GameObject go in Engine.AllSceneObjects().Where(g => g.activeInHierarchy))
        {
            string depth = new string(' ', 2 * (Engine.PathOf(go).Count(c => c == '/') - 1));
            output.WriteLine(depth + go.name);
        }
    }
}
