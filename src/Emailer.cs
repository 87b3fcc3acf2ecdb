using UnityEngine;

public class Emailer : MonoBehaviour
{
    public void SendAnEmail(string mapData, string mapName)
    {
    }
}
