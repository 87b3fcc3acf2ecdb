/*
 * Spawns a spiral of pooled bullets: on each of bulletAmount fixed steps it places a mirrored pair
 * dist units to the right and left of its position, turned by a growing angle, and then destroys
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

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
            yield return new WaitForFixedUpdate();
            this.bulletRot += this.rotPlus;
            Vector3 flatForward = base.transform.forward;
            flatForward.y = 0f;
            Quaternion facing = Quaternion.LookRotation(flatForward, Vector3.up);
            // The angle grows by rotPlus every step, so with the defaults the 20th pair sits at
            // ±80°, for 40 bullets in all; forward is flattened, so any tilt is ignored.
            Quaternion rightRot = facing * Quaternion.Euler(0f, this.bulletRot, 0f);
            Quaternion leftRot = facing * Quaternion.Euler(0f, -this.bulletRot, 0f);
            Vector3 rightOffset = rightRot * Vector3.right * this.dist;
            Vector3 leftOffset = leftRot * -Vector3.right * this.dist;
            if (this.Bullet != null)
            {
                SpawnPooled.Spawn(this.Bullet, base.transform.position + rightOffset, rightRot);
            }
            if (this.Bullet != null)
            {
                SpawnPooled.Spawn(this.Bullet, base.transform.position + leftOffset, leftRot);
            }
        }
        UnityEngine.Object.Destroy(base.gameObject);
        yield break;
    }
}
