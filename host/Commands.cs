using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>The start's commands, one a line: wait, press, hold, click, drag, show, quit.</summary>
public static class Commands
{
    /// <summary>Starts the game afresh from scene 0 (and the game server's stand-in, with GAME_SERVER_PORT set).</summary>
    public static void Boot()
    {
        GameServer.StartFromSettings();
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
                // KEY+KEY holds several keys together (Space+Left).
                KeyCode[] keys = words[1].Split('+').Select(Input.KeyOf).ToArray();
                if (keys.Contains(KeyCode.None)) { output.WriteLine("no key " + words[1]); break; }
                foreach (KeyCode key in keys) Input.Feed(key, true);
                Engine.Run(Seconds(words, 2, Engine.FrameTime));
                foreach (KeyCode key in keys) Input.Feed(key, false);
                Engine.Frame();
                break;
            case "click":
            case "drag":
                bool drag = words[0] == "drag";
                float held;
                bool hold = !drag && words.Length > 2 && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out held);
                string path = drag || hold ? string.Join(" ", words.Skip(1).Take(words.Length - (drag ? 3 : 2))) : rest;
                GameObject target = Active(path);
                if (target == null) { output.WriteLine("no active object " + path); break; }
                if (drag) UICamera.Drag(target, new Vector2(Seconds(words, words.Length - 2, 0f), Seconds(words, words.Length - 1, 0f)));
                else if (hold) UICamera.Click(target, () => Engine.Run(Seconds(words, words.Length - 1, 0f)));
                else UICamera.Click(target);
                Engine.Frame();
                break;
            case "show":
                Show(output);
                break;
            case "quit":
                Quit();
                return false;
            default:
                output.WriteLine("unknown command: " + words[0] + " (wait S, press KEY[+KEY] [S], hold KEY[+KEY] S, click PATH[#N] [S], drag PATH DX DY, show, quit)");
                break;
        }
        if (Engine.QuitRequested) { Quit(); return false; }
        return true;
    }

    /// <summary>The active object at a scene path ("/UI Root (2D)/Panel/..."), or whose path ends with the given one;
    /// "PATH#N" is the Nth of them (from 1), as in a list of copies of one prefab.</summary>
    static GameObject Active(string path)
    {
        int hash = path.LastIndexOf('#'), n;
        if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) n = 1; else path = path.Substring(0, hash);
        return Engine.AllSceneObjects().Where(g => g.activeInHierarchy &&
            (path.StartsWith("/") ? Engine.PathOf(g) == path : Engine.PathOf(g).EndsWith("/" + path))).Skip(n - 1).FirstOrDefault();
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

    /// <summary>The screen: the active UI objects, with the text of their labels.</summary>
    public static void Show(TextWriter output)
    {
        UIController ui = UIController.GetInstance();
        output.WriteLine("scene " + Engine.CurrentScene + (ui ? ", " + ui.currentState : "") + ", time " + Time.time.ToString("F1", CultureInfo.InvariantCulture));
        foreach (GameObject root in Engine.Roots.Where(r => r.GetComponent<UIRoot>() != null).ToList())
            foreach (GameObject go in root.GetComponentsInChildren<Transform>().Select(t => t.gameObject))
            {
                UILabel label = go.GetComponent<UILabel>();
                string depth = new string(' ', 2 * (Engine.PathOf(go).Count(c => c == '/') - 1));
                output.WriteLine(depth + go.name + (label != null && label.enabled ? " \"" + label.text + "\"" : ""));
            }
    }
}
