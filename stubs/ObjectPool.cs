// Stands in for the object pool extensions (CreatePool, Spawn, Recycle, RecycleAll): keeps inactive copies of each prefab to reuse.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ObjectPool
{
    static Dictionary<GameObject, Stack<GameObject>> pooled = new Dictionary<GameObject, Stack<GameObject>>();
    static Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();

    public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
    {
        for (int i = 0; i < initialPoolSize; i++)
            Pool(prefab.gameObject).Push(Object.Instantiate(prefab.gameObject));
    }

    public static T Spawn<T>(this T prefab, Transform parent, Vector3 localPosition, Quaternion rotation) where T : Component
    {
        var pool = Pool(prefab.gameObject);
        var obj = pool.Count > 0 ? pool.Pop() : Object.Instantiate(prefab.gameObject);
        spawned[obj] = prefab.gameObject;
        obj.transform.parent = parent;
        obj.transform.localPosition = localPosition;
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public static T Spawn<T>(this T prefab, Transform parent, Vector3 localPosition) where T : Component
    {
        return prefab.Spawn(parent, localPosition, Quaternion.identity);
    }

    public static void Recycle<T>(this T obj) where T : Component
    {
        obj.gameObject.Recycle();
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        if (!spawned.Remove(obj, out prefab))
            return;
        obj.SetActive(false);
        obj.transform.parent = null;
        Pool(prefab).Push(obj);
    }

    public static void RecycleAll<T>(this T prefab) where T : Component
    {
        foreach (var obj in spawned.Where(s => s.Value == prefab.gameObject).Select(s => s.Key).ToList())
            obj.Recycle();
    }

    static Stack<GameObject> Pool(GameObject prefab)
    {
        Stack<GameObject> pool;
        if (!pooled.TryGetValue(prefab, out pool))
            pooled[prefab] = pool = new Stack<GameObject>();
        return pool;
    }
}
