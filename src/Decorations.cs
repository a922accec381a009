/*
 * Holds a table of int keys to decoration prefab paths, read from Game/Decorations.txt.
 */
using UnityEngine;
using System;
#pragma warning disable 649

[Serializable]
public sealed class Decorations
{
    public sKeyValuePair<int, string>[] decorationPrefabPaths;
    public static Decorations Load()
    {
		string file = "Game/Decorations.txt";
		return ResourceManager.DeserializeFromTextFile<Decorations>(file);
    }
}
