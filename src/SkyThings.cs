/*
 * Keeps the first SkyThings alive across scene loads; any later copy destroys its own GameObject
 * on Awake.
 */
using UnityEngine;

public class SkyThings : MonoBehaviour
{

    public static SkyThings single;

    void Awake()
    {
        if (single == null)
        {
            DontDestroyOnLoad(gameObject);
            single = this;
        }
        else
        {
            if (single != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
