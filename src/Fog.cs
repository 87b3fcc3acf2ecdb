/*
 * Copies the skybox's _Tint colour into the fog colour every frame.
 */
using UnityEngine;

public class Fog : MonoBehaviour {
	void Update () {
        RenderSettings.fogColor = RenderSettings.skybox.GetColor("_Tint");
    }
}
