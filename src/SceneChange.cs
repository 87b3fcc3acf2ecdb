/*
 * Loads the scene at the given build index.
 */
using UnityEngine;

public class SceneChange : MonoBehaviour
{
    public void Change(int i)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(i);
    }
}
