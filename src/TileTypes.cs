using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tile definitions (Game/TileSet.txt: id, map symbol, prefab path) and their loaded prefabs.
/// A library tile's prefab is shared by all worlds (Tiles/Library/&lt;path&gt;); any other comes
/// from the world's folder (Tiles/&lt;world&gt;/&lt;path&gt;). Loading is done at once, so
/// asyncLoadInProgress stays false.
/// </summary>
public static class TileTypes
{
    public static bool asyncLoadInProgress = false;

    private sealed class TileSetFile
    {
        public TileDefinition[] tiles = new TileDefinition[0];
    }

    private static List<TileDefinition> _definitions = new List<TileDefinition>();
    private static Dictionary<TileDefinition, GameObject> _prefabs = new Dictionary<TileDefinition, GameObject>();
    private static List<GameObject> _decorations = new List<GameObject>();

    static TileTypes()
    {
        // The tile set names ids by their enum names.
        LitJson.JsonMapper.RegisterImporter<string, TileId>(delegate(string id) { return (TileId)Enum.Parse(typeof(TileId), id); });
    }

    public static void LoadCommonTileAssets(string world, LevelFlow flow)
    {
        UnloadAllTileAssets();
        TileSetFile tileSet = ResourceManager.DeserializeFromTextFile<TileSetFile>("Game/TileSet.txt");
        if (tileSet == null)
        {
            return;
        }
        for (int i = 0; i < tileSet.tiles.Length; ++i)
        {
            TileDefinition definition = tileSet.tiles[i];
            string path = definition.IsLibrary ? "Tiles/Library/" + definition.PrefabPath : "Tiles/" + world + "/" + definition.PrefabPath;
            _definitions.Add(definition);
            _prefabs[definition] = Resources.Load(path, typeof(GameObject)) as GameObject;
        }
    }

    /// <summary>
    /// Loads the decoration prefabs listed in Game/Decorations.txt, if there is one.
    /// </summary>
    public static void LoadTileDecorationAssets()
    {
        UnloadAllDecorationAssets();
        Decorations decorations = Decorations.Load();
        if (decorations == null || decorations.decorationPrefabPaths == null)
        {
            return;
        }
        for (int i = 0; i < decorations.decorationPrefabPaths.Length; ++i)
        {
            _decorations.Add(Resources.Load(decorations.decorationPrefabPaths[i].Value, typeof(GameObject)) as GameObject);
        }
    }

    public static void UnloadAllTileAssets()
    {
        _definitions.Clear();
        _prefabs.Clear();
    }

    public static void UnloadAllDecorationAssets()
    {
        _decorations.Clear();
    }

    /// <summary>
    /// The definition of a map symbol; null when no tile has it.
    /// </summary>
    public static TileDefinition GetDefinition(string symbol)
    {
        for (int i = 0; i < _definitions.Count; ++i)
        {
            if (_definitions[i].Symbol == symbol)
            {
                return _definitions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The first definition of a kind; null when the tile set has none.
    /// </summary>
    public static TileDefinition GetDefinition(TileId id)
    {
        for (int i = 0; i < _definitions.Count; ++i)
        {
            if (_definitions[i].Id == id)
            {
                return _definitions[i];
            }
        }
        return null;
    }

    public static GameObject GetPrefab(TileDefinition definition)
    {
        GameObject prefab;
        if (definition != null && _prefabs.TryGetValue(definition, out prefab))
        {
            return prefab;
        }
        return null;
    }
}
