/*
 * In Awake, sets ThingToSet active or inactive according to Active.
 */
using UnityEngine;

public class SetActiveOnStart : MonoBehaviour
{
    public bool Active = true;
    public GameObject ThingToSet;
    

    
    void Awake()
    {
        ThingToSet.SetActive(Active);
    }
}
