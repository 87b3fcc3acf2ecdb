/*
 * Scores a Racecar that hits this object. The score is the larger of the squared relative
 * collision speed and the car's own squared speed, divided by the distance from the first contact
 * point to Bullseye. A car scores once, and its CanPark is set again when it leaves a trigger
 * collider on this object. For a car with PlayerControl, the score is shown, kept as the best for
 * racecar.Dummy and for the parent TowerLevel, and the parent TowerControl's current level is set
 * to this one.
 */
using UnityEngine;

public class Satellite : MonoBehaviour
{
    public Transform Bullseye;
    public GameObject ExplodeFX;
    TowerLevel myLevel;
    TowerControl towerControl;
    private void Start()
    {
        myLevel = GetComponentInParent<TowerLevel>();
        towerControl = GetComponentInParent<TowerControl>();
    }

    private void OnCollisionEnter(Collision _collision)
    {
        Racecar racecar = _collision.collider.GetComponentInParent<Racecar>();
        if (racecar!=null && racecar.CanPark)
        {
            // Cleared before scoring, so further contacts do not score again until the trigger
            // exit.
            racecar.CanPark = false;
            float distance = Vector3.Distance(_collision.contacts[0].point, Bullseye.position);
            float velocity = _collision.relativeVelocity.sqrMagnitude;
            if(racecar.Rb.velocity.sqrMagnitude > velocity) { velocity = racecar.Rb.velocity.sqrMagnitude; }
            // Faster and closer hits score higher; speed 10 (squared 100) at 0.5 units scores 200,
            // and a contact exactly on Bullseye gives Infinity.
            float scoreThis = velocity / distance;
            // The effect instance is destroyed after 4 seconds.
            Destroy(Instantiate(ExplodeFX, _collision.contacts[0].point, Quaternion.identity), 4);

            if (racecar.PlayerControl)
            {
                // Needs an object tagged Control with a ParkedText somewhere below it.
                GameObject control = GameObject.FindWithTag("Control");
                control.GetComponentInChildren<ParkedText>().ShowText(scoreThis, velocity, distance);
                // The copy's 9999 means no park yet, so the first park always replaces it.
                if (racecar.Dummy != null && (racecar.Dummy.Score == 9999f || racecar.Dummy.Score < scoreThis)) { racecar.Dummy.Score = scoreThis; }
                // The level score only ever rises.
                if(myLevel.LevelScore < scoreThis) { myLevel.LevelScore = scoreThis; }
                towerControl.CurrentLevel = myLevel.LevelNr;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        Racecar racecar = other.GetComponentInParent<Racecar>();
        if (racecar != null)
        {
            racecar.CanPark = true;
        }
    }
}
