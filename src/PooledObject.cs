using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The component on a pooled prefab. Returning deactivates the instance so SpawnPooled can reuse it;
/// Start does not run again for a reused instance.
/// </summary>
public class PooledObject : MonoBehaviour
{
    public void ReturnToPool()
    {
        gameObject.SetActive(false);
    }

    // A pooled effect whose particle system stops with the Callback action returns once it has played.
    private void OnParticleSystemStopped()
    {
        ReturnToPool();
    }
}

/// <summary>
/// One pool per prefab: a spawn takes an inactive (returned) instance of that prefab, or makes a new
/// one, then places and activates it.
/// </summary>
public static class SpawnPooled
{
    private static Dictionary<PooledObject, List<PooledObject>> pools = new Dictionary<PooledObject, List<PooledObject>>();

    public static PooledObject Spawn(PooledObject prefab, Vector3 position, Quaternion rotation)
    {
        List<PooledObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<PooledObject>();
            pools[prefab] = pool;
        }
        // Instances destroyed elsewhere (scene loads, Destroy) drop out of the pool.
        pool.RemoveAll(p => p == null);
        foreach (PooledObject p in pool)
        {
            if (!p.gameObject.activeSelf)
            {
                p.transform.SetPositionAndRotation(position, rotation);
                p.gameObject.SetActive(true);
                return p;
            }
        }
        PooledObject made = Object.Instantiate(prefab, position, rotation);
        pool.Add(made);
        return made;
    }
}
