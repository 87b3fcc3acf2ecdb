using UnityEngine;

public class LoadMapButton : MonoBehaviour
{
    public TextAsset TextAss;

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
