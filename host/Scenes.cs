using StandIn;
using UnityEngine;

/// <summary>The game's scenes as the engine would load them: the objects and the components they carry.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "GameLoader", () => new GameObject("GameLoader").AddComponent<GameLoader>());
        Engine.RegisterScene(1, "Preload", () => Scene(new GameObject("Preload").AddComponent<Preload>()));
        Engine.RegisterScene(2, "BD_MainScene", MainScene);
    }

    /// <summary>The main scene: the objects that the game's code finds by name or is handed in the inspector.</summary>
    static void MainScene()
    {
    }

    /// <summary>A component placed in a scene: its unset inspector fields get what the engine gives them.</summary>
    static T Scene<T>(T component) where T : Component
    {
        View.FillInspectorDefaults(component);
        return component;
    }
}
