/*
 * Each frame, sets the light's intensity to a third of maxDot plus a small ping-pong pulse.
 */
using UnityEngine;

public class DirLight : MonoBehaviour
{
	private void Update()
	{
		float baseIntensity = GameControl.control.maxDot * 0.333f;
		this.Light.intensity = baseIntensity + Mathf.PingPong(Time.time * 3f, 0.02f + baseIntensity * 0.15f);
	}

	public Light Light;
}
