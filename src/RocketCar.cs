using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// One axle. The motor and steering flags choose which inputs reach its two wheels.
/// </summary>
[System.Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor; // is this wheel attached to motor?
    public bool steering; // does this wheel apply steer angle?
}

/// <summary>
/// Rewired player 0's vertical axis drives both the wheel torque and the thruster throttle. The
/// axis runs from -1 to 1, so reverse input gives negative torque.
/// </summary>
public class RocketCar: MonoBehaviour
{
    public List<AxleInfo> axleInfos; // the information about each individual axle
    public float maxMotorTorque; // maximum torque the motor can apply to wheel
    public float maxSteeringAngle; // maximum steer angle the wheel can have
    Player rewiredPlayer;
    public LanderThruster Thruster;

    private void Awake() {
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    public void FixedUpdate()
    {
        float motor = maxMotorTorque * rewiredPlayer.GetAxis("Vertical");
        
        Thruster.Throttle = rewiredPlayer.GetAxis("Vertical");

        float steering = maxSteeringAngle * rewiredPlayer.GetAxis("Horizontal");

        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = steering;
                axleInfo.rightWheel.steerAngle = steering;
            }
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = motor;
                axleInfo.rightWheel.motorTorque = motor;
            }
        }
    }
}
