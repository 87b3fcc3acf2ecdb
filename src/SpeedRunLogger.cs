/*
 * Writes run results to SPDRUN-LOG.txt under persistentDataPath. Start truncates the file and
 * writes a version header, tagged SPDRUN in the "runnerscene" scene and RACE elsewhere.
 * WriteToFile then appends lines. The L key toggles whether those writes are also echoed to local
 * chat.
 */
using System.IO;
using UnityEngine;

public class SpeedRunLogger : MonoBehaviour
{
    private bool showinchat = true;

    void Start()
    {

        var name = "SPDRUN-LOG";
        string path = Application.persistentDataPath + "/" + name + ".txt" ;
        var tempVersion = "RACE";
        var spd = false;
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "runnerscene")
        {
            spd = true;
            tempVersion = "SPDRUN";
        }
        
        // false overwrites the file, so each load of this component starts a new log.
        StreamWriter swl = new StreamWriter(path, false);
        var message = "v" + GameControl.control.Version.ToString("F0") + " - " + tempVersion;
        swl.WriteLine(message);
        swl.Close();

        if (spd)
        {
            pelberia.Online.Things.LocalChat(message);
            pelberia.Online.Things.LocalChat("Press 'L' to hide this message");
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.L))
        {
            if(showinchat == true)
            {
                showinchat = false;
                pelberia.Online.Things.LocalChat("Toggled OFF");
            }
            else
            {
                showinchat = true;
                pelberia.Online.Things.LocalChat("Toggled ON");
            }
            
        }
    }

    public void WriteToFile(string dataString, bool showinchat2)
    {
        var name = "SPDRUN-LOG";
        string path = Application.persistentDataPath + "/" + name + ".txt";
        // true appends to the log that Start created.
        StreamWriter swl = new StreamWriter(path, true);
        swl.WriteLine(dataString);
        swl.Close();
        // Echoes only when the L toggle is on and the caller asked for it; file writes happen
        // either way.
        if (showinchat == true)
        {
            if (showinchat2)
            {
                pelberia.Online.Things.LocalChat("Wrote " + dataString + " in " + path + "!");
                pelberia.Online.Things.LocalChat("Press 'L' to hide this message");
            }
        }
            
    }
}
