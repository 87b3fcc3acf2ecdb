/*
 * Gives the object a random rotation at start, drawing each Euler angle in degrees from its own
 * range; by default only yaw varies, between 0 and 359.
 */
using System;
using UnityEngine;

public class RandomStartRot : MonoBehaviour
{
    private void Start()
    {
        float x = UnityEngine.Random.Range(this.Xmin, this.XMax);
        float y = UnityEngine.Random.Range(this.Ymin, this.YMax);
        float z = UnityEngine.Random.Range(this.Zmin, this.ZMax);
        Quaternion rotation = Quaternion.Euler(x, y, z);
        base.transform.rotation = rotation;
    }

    public float Xmin;

    public float XMax;

    public float Ymin;

    public float YMax = 359f;

    public float Zmin;

    public float ZMax;
}
