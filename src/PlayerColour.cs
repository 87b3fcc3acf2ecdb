/*
 * Gives every renderer in ThingsToColour the PlayerColours material at index amt, which must be in
 * range.
 */
using UnityEngine;

public class PlayerColour : MonoBehaviour
{
    public Material [] PlayerColours;
    public Renderer [] ThingsToColour;

    public void Change(int amt){
        foreach (Renderer rend in ThingsToColour){
            rend.material = PlayerColours[amt];
        }
    }
}
