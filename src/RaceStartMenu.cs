using UnityEngine;
using UnityEngine.UI;

public class RaceStartMenu : MonoBehaviour
{
    public Selectable Selected;
}
