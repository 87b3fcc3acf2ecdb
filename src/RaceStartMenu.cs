using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remembers the menu item selected last; GS_Selectable sets it when an item is selected.
/// </summary>
public class RaceStartMenu : MonoBehaviour
{
    public Selectable Selected;
}
