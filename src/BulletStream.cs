using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a mirrored spiral: each fixed step it fires two bullets whose angles widen by rotPlus,
/// then destroys itself.
/// </summary>
public class BulletStream : MonoBehaviour
{
    public PooledObject Bullet;
    private float bulletRot;
    public float rotPlus = 4f;
    public float dist = 5f;
    public int bulletAmount = 20;

    private void Start()
    {
        base.StartCoroutine(this.WaitAndSpawnBullet(this.bulletAmount));
    }

    private void Update()
    {
    }

    private IEnumerator WaitAndSpawnBullet(int amt)
    {
        for (int i = 0; i < amt; i++)
        {
            // One pair per physics step; 20 pairs take 20 fixed steps.
            yield return new WaitForFixedUpdate();
            this.bulletRot += this.rotPlus;
            Vector3 normalized = base.transform.forward;
            normalized.y = 0f;
            Quaternion quaternion = Quaternion.LookRotation(normalized, Vector3.up);
            // The angle builds up, for example 4, 8, 12 degrees; the second bullet mirrors it on
            // the other side, offset dist units sideways.
            Quaternion b = quaternion * Quaternion.Euler(0f, this.bulletRot, 0f);
            Quaternion b2 = quaternion * Quaternion.Euler(0f, -this.bulletRot, 0f);
            Vector3 a = b * Vector3.right * this.dist;
            Vector3 a2 = b2 * -Vector3.right * this.dist;
            if (this.Bullet != null)
            {
                SpawnPooled.Spawn(this.Bullet, base.transform.position + a, b);
            }
            if (this.Bullet != null)
            {
                SpawnPooled.Spawn(this.Bullet, base.transform.position + a2, b2);
            }
        }
        // The object is removed only after every pair has been spawned.
        UnityEngine.Object.Destroy(base.gameObject);
        yield break;
    }
}
