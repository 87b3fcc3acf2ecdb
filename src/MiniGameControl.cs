using UnityEngine;

public class MiniGameControl : MonoBehaviour
{
    public GameObject[] Games;
    public GameObject StartBox;

    public void ActiveGameThings()
    {
    }

    public void HideGames()
    {
    }

    public void StartMiniGame(int i)
    {
    }
}
