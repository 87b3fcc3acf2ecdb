using UnityEngine;

/// <summary>
/// The party's mini-games: one object per game, only the chosen one shown while the Game state
/// runs. The start box belongs to the table and is hidden once a game starts.
/// </summary>
public class MiniGameControl : MonoBehaviour
{
    public GameObject[] Games;
    public GameObject StartBox;
    private GameObject activeGame;

    /// <summary>
    /// Each frame of the Game state: the chosen game keeps running, so it stays shown.
    /// </summary>
    public void ActiveGameThings()
    {
        if (activeGame != null && activeGame.activeSelf == false)
        {
            activeGame.SetActive(true);
        }
    }

    public void HideGames()
    {
        foreach (GameObject game in Games)
        {
            game.SetActive(false);
        }
        activeGame = null;
    }

    public void StartMiniGame(int i)
    {
        HideGames();
        StartBox.SetActive(false);
        activeGame = Games[i];
        activeGame.SetActive(true);
    }
}
