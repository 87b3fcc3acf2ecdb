/*
 * Shows frame time and frames per second in the top-right corner while ShowFPS is set, using a
 * smoothed frame time.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    public bool ShowFPS;
    float deltaTime = 0.0f;

    void Awake(){
        
    }

    void Update()
    {
        // A moving average with weight 0.1; for example, 0.016 followed by a 0.026 frame gives
        // 0.017.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
    if(!ShowFPS){return;}

    int w = Screen.width, h = Screen.height;
    GUIStyle style = new GUIStyle();

    Rect rect = new Rect(w - 45, 5, 40, 40);
    style.alignment = TextAnchor.UpperRight;
    // The font size is 2% of the screen height.
    style.fontSize = h * 2 / 100;
    style.normal.textColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
    
    float msec = deltaTime * 1000.0f;
    float fps = 1.0f / deltaTime;
    string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    GUI.Label(rect, text, style);
    
}

}
