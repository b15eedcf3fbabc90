/*
 * Awake clones each configured prefab `size` times into a per-key list and publishes the component
 * as SharedInstance. GetPooledObject hands out the first clone in a key's list that is inactive,
 * and DisableAll frees every clone at once. A clone counts as free only while inactive, so
 * activating it is what takes it out of the pool.
 */
using System.Collections.Generic;
using UnityEngine;

// Pools of inactive clones of the scene's prefabs, one pool per key; callers position and activate what they get.
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string key;
        public GameObject prefab;
        public int size;
    }

    public static ObjectPooler SharedInstance;
    public List<Pool> pools = new List<Pool>();
    private readonly Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();

    void Awake()
    {
        SharedInstance = this;
        foreach (Pool pool in pools)
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                list.Add(obj);
            }
            // A later pool with a repeated key replaces the earlier list; the earlier clones stay
            // in the scene but are never handed out.
            pooled[pool.key] = list;
        }
    }

    public GameObject GetPooledObject(string key)
    {
        if (!pooled.TryGetValue(key, out List<GameObject> list))
            return null;
        foreach (GameObject obj in list)
            if (!obj.activeSelf)
                return obj;
        // Null comes back both for an unknown key and when every clone is active, so callers must
        // check.
        return null;
    }

    public void DisableAll()
    {
        foreach (List<GameObject> list in pooled.Values)
            foreach (GameObject obj in list)
                obj.SetActive(false);
    }
}
