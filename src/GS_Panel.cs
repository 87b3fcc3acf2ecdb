/*
 * Gives a menu panel a way to move focus to its assigned first element; firstSelected must be set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GS_Panel : MonoBehaviour
{
    public Selectable firstSelected;

    public void SelectFirstElement()
    {
        firstSelected.Select();
    }
}
