/*
 * Acts as the parking goal of a map. When a player car that may park touches it, the car is marked
 * parked and its time is reported: to WareControl's EventTimer when that object exists, otherwise
 * to the speed-run finish and the race clock. Then an explosion spawns, the dummy gets the time as
 * its score, and every gate under the parent MapBuilder is reset.
 */
using UnityEngine;

public class WareGoal : MonoBehaviour
{
    public GateCheckpoint[] gates;
    public GameObject ExplodeFX;

    public void GetGates()
    {
        // Gathers every GateCheckpoint under the MapBuilder this goal sits in.
        var m = GetComponentInParent<MapBuilder>();
        gates = m.GetComponentsInChildren<GateCheckpoint>();

    }

    public void ResetGates()
    {
        var m = GetComponentInParent<MapBuilder>();
        // Collects the gates again before resetting, so gates added since GetGates are included.
        gates = m.GetComponentsInChildren<GateCheckpoint>();
        foreach (var g in gates)
        {
            g.ResetGate();
        }

    }



    private void OnCollisionEnter(Collision collision)
    {
        var racecar = collision.collider.GetComponentInParent<Racecar>();

        if (racecar != null && racecar.PlayerControl == true && racecar.CanPark == true)
        {
            // Clearing CanPark allows one finish per run; SpeedRunningThings sets it again when a
            // run restarts.
            racecar.CanPark = false;
            //Reset Respawn
            racecar.RespawnPos = Vector3.zero;


            string name = GameControl.control.playerName;
            // 99.99 is only a default; solo runs keep it as the dummy's score, a race takes its clock.
            var timer = 99.99f;

            var eControl = GameObject.FindWithTag("WareControl");
            if (eControl != null)
            {
                var e = eControl.GetComponent<WareControl>();
                timer = e.EventTimer;

                e.EventFinished(name, timer);
            }
            else
            {
                var s = GameObject.Find("SpdRunThings");
                if(s != null)
                {
                    s.GetComponent<SpeedRunningThings>().Finish();
                }
                // In a race, this client's race clock stops and its time is the finish.
                var raceTimer = GameObject.FindWithTag("Control").GetComponentInChildren<pelberia.RaceTimer>();
                if (raceTimer != null)
                {
                    raceTimer.Finished = true;
                    timer = raceTimer.ClockTimer;
                }
            }

            // The explosion spawns at the first contact point of the hit.
            var posi = collision.contacts[0].point;

            Destroy(Instantiate(ExplodeFX, posi, Quaternion.identity), 4f);
            if (racecar.Dummy != null)
            {
                racecar.Dummy.Score = timer;
                racecar.Dummy.SpawnGoalPart(posi);
            }



            ResetGates();
        }
    }



}
