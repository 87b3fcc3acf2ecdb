/*
 * Shows a menu while the local player is dead and frees the cursor for it, then hides the menu and
 * re-enables click-to-lock after respawn. Its buttons respawn at a random point or reset the
 * counters and return to the House state.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using pelberia;

public class EarningsMenu : MonoBehaviour
{
    public Text EarningText;
    
    private float amount;
    public DemonHealth LocalHealth;
    public GameObject MenuMess;
    public GameState GState;
    public MouseLock Lock;
    private bool active;
    private int kills;
    private int hits;

    private void Start()
    {
        MenuMess.SetActive(false);
    }

    void Update()
    {
        // Acts only when Dead changes, so the cursor calls run once per death or respawn rather
        // than every frame.
        if(active != LocalHealth.Dead){
            active = LocalHealth.Dead;
            if(active){
                Lock.UnLockMouse();
                
            }
            else{
                Lock.LockMouse();
            }
            MenuMess.SetActive(active);
        }
    }

    public void ReEnterBattle(){
        LocalHealth.Respawn(Vector3.zero, Quaternion.identity);
    }

    public void Retire(){
        kills = 0;
        hits = 0;
        amount = 0;
        GState.StartHouse();
    }

    public void ScoredKill(){
        kills++;
    }

    public void ScoredHit(){
        hits++;
    }

}
