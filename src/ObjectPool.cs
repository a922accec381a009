using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable effect objects by type name, made from the prefab VFX/&lt;type&gt;. An object is
/// reused once it has been switched off (inactive).
/// </summary>
public sealed class ObjectPool
{
    private static ObjectPool _instance;

    private Dictionary<string, List<GameObject>> _pooled = new Dictionary<string, List<GameObject>>();

    public static ObjectPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ObjectPool();
            }
            return _instance;
        }
    }

    /// <summary>
    /// An inactive pooled object of the type, switched on; otherwise a new one, unless
    /// onlyPooled (then null). Null also when there is no such prefab.
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled)
    {
        List<GameObject> pooled;
        if (!_pooled.TryGetValue(objectType, out pooled))
        {
            pooled = new List<GameObject>();
            _pooled[objectType] = pooled;
        }
        pooled.RemoveAll(delegate(GameObject o) { return o == null; });
        for (int i = 0; i < pooled.Count; ++i)
        {
            if (!pooled[i].activeSelf)
            {
                pooled[i].SetActive(true);
                return pooled[i];
            }
        }
        if (onlyPooled)
        {
            return null;
        }
        GameObject prefab = Resources.Load("VFX/" + objectType, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        GameObject created = (GameObject)Object.Instantiate(prefab);
        created.name = objectType;
        pooled.Add(created);
        return created;
    }
}
