using UnityEngine;

public class PooledObject : MonoBehaviour
{
    public void ReturnToPool()
    {
    }
}

public static class SpawnPooled
{
    public static PooledObject Spawn(PooledObject prefab, Vector3 position, Quaternion rotation)
    {
        return null;
    }
}
