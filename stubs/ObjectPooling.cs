// Stand-in for ItchyOwl's object pooler (ItchyOwl.ObjectPooling): hands back a recycled instance of a prefab before
// it makes a new one.
using System.Collections.Generic;
using UnityEngine;

namespace ItchyOwl.ObjectPooling;

public static class GameObjectPooler
{
    static readonly Dictionary<GameObject, GameObject> prefabOf = new();
    static readonly List<GameObject> free = new();

    public static GameObject Spawn(GameObject prefab)
    {
        free.RemoveAll(o => o.destroyed);
        var obj = free.Find(o => prefabOf[o] == prefab);
        if (obj == null)
        {
            obj = Object.Instantiate(prefab);
            prefabOf[obj] = prefab;
            return obj;
        }
        free.Remove(obj);
        obj.SetActive(true);
        return obj;
    }

    public static void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        if (prefabOf.ContainsKey(obj)) free.Add(obj);
    }
}
