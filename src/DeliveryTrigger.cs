/*
 * Records a present delivery when the locally controlled witch flies into this trigger. It hooks
 * the witch here, hides its present and sends the deliverer's name and the rocket's clock time to
 * the scoreboard. It also spawns the rocket's launch effect. The trigger then stays disarmed until
 * the rocket is seen in its Fly state again.
 */
using UnityEngine;

public class DeliveryTrigger : MonoBehaviour
{
    public bool CanTrigger = true;
    DeliveryScoreboard deviScore;
    SantaRocket rocket;

    private void Start()
    {
        // Both references come from the object named SantaRocket, so that object must exist with
        // both components when this starts.
        deviScore = GameObject.Find("SantaRocket").GetComponent<DeliveryScoreboard>();
        rocket = GameObject.Find("SantaRocket").GetComponent<SantaRocket>();
    }

    private void Update()
    {
        if(rocket.CurrentState == SantaRocket.State.Fly)
        {
            CanTrigger = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (CanTrigger == false)
            return;

        if (other.gameObject.CompareTag("BulletHit"))
        {
            WitchMovement wit = other.GetComponent<WitchMovement>();

            if (wit.PlayerControl)
            {
                CanTrigger = false;

                wit.GetComponent<HookThings>().HookToThis(transform);
                // Used as the name when the witch has no DummyWitch; otherwise the DummyWitch
                // owner's nickname replaces it.
                string dname = "test";
                float dtime = rocket.ClockTimer;

                wit.XmasPresent.SetActive(false);
                if (wit.DummyWitch != null)
                {
                    wit.DummyWitch.XmasPresentToggle(false);
                    dname = wit.DummyWitch.PV.Owner.NickName;
                }

                deviScore.DeliveryComplete(dname, dtime);
                Instantiate(rocket.LaunchFX, transform.position, transform.rotation);
            }
        }
    }
}
