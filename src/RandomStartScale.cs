/*
 * Overwrites the object's local scale at start with a random size per axis; the defaults give x
 * from 0.5 to 0.6, y from 0.5 to 0.7 and z fixed at 1.
 */
using System;
using UnityEngine;

public class RandomStartScale : MonoBehaviour
{
    private void Start()
    {
        float x = UnityEngine.Random.Range(this.Xmin, this.XMax);
        float y = UnityEngine.Random.Range(this.Ymin, this.YMax);
        float z = UnityEngine.Random.Range(this.Zmin, this.ZMax);
        Vector3 localScale = new Vector3(x, y, z);
        base.transform.localScale = localScale;
    }

    public float Xmin = 0.5f;

    public float XMax = 0.6f;

    public float Ymin = 0.5f;

    public float YMax = 0.7f;

    public float Zmin = 1f;

    public float ZMax = 1f;
}
