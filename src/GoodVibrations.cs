/*
 * Drives rumble on every joystick of Rewired player 0, scaled by
 * GameControl.control.goodVibrations. ShortVib starts a 0.2 s pulse whose strength grows with
 * force, and Update stops it through ButtonRelease. ButtonIsHeldDown starts a steady rumble at
 * 0.75 strength once, until ButtonRelease clears vibbin. Because the pulse ends through
 * ButtonRelease, it also stops any held rumble.
 */
using UnityEngine;
using Rewired;

public class GoodVibrations : MonoBehaviour
{
    private Player rewiredPlayer;
    public bool vibbin;
    private float vibTimer;
    public bool shortVibbin;

    private void Awake(){
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        // Only a timed pulse counts down here; held rumble waits for an explicit ButtonRelease.
        if(shortVibbin){
            vibTimer -= Time.deltaTime;
            if(vibTimer < 0){
                shortVibbin = false;
                ButtonRelease();
            }
        }

    
    }


    
    public void ShortVib(float force){
        // When botTest is set, no pulse starts.
        if(GameControl.control.botTest){return;}
        vibTimer = 0.2f;
        shortVibbin = true;
        // The pulse strength grows with damage; for example, force 10 gives 1 + 6.9 = 7.9 times
        // the base level.
        float bump = 1 + (force * 0.69f);
        // Sets up to four motors, one per motor index the joystick reports.
        foreach (Joystick joy in rewiredPlayer.controllers.Joysticks){ 
            if (joy.supportsVibration){ 
                if (joy.vibrationMotorCount > 0){ 
                    joy.SetVibration(0, GameControl.control.goodVibrations * bump); 
                } 
                if (joy.vibrationMotorCount > 1){ 
                    joy.SetVibration(1, GameControl.control.goodVibrations * bump); 
                } 
                if (joy.vibrationMotorCount > 2){ 
                    joy.SetVibration(2, GameControl.control.goodVibrations * bump); 
                } 
                if (joy.vibrationMotorCount > 3){ 
                    joy.SetVibration(3, GameControl.control.goodVibrations * bump); 
                } 
            } 
        }
    }
    
    public void ButtonIsHeldDown(){
        // The vibbin guard keeps repeated calls from resetting the motors.
        if (!vibbin){
            vibbin = true;
            foreach (Joystick joy in rewiredPlayer.controllers.Joysticks){ 
                if (joy.supportsVibration){ 
                    if (joy.vibrationMotorCount > 0){ 
                        joy.SetVibration(0, GameControl.control.goodVibrations * 0.75f); 
                    } 
                    if (joy.vibrationMotorCount > 1){ 
                        joy.SetVibration(1, GameControl.control.goodVibrations * 0.75f); 
                    } 
                    if (joy.vibrationMotorCount > 2){ 
                        joy.SetVibration(2, GameControl.control.goodVibrations * 0.75f); 
                    } 
                    if (joy.vibrationMotorCount > 3){ 
                        joy.SetVibration(3, GameControl.control.goodVibrations * 0.75f); 
                    } 
                } 
            } 
        }
    }

    public void ButtonRelease(){
        vibbin = false;
        foreach (Joystick joy in rewiredPlayer.controllers.Joysticks){ 
            joy.StopVibration(); 
        }
    }
}
