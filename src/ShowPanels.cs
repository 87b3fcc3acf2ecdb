/*
 * A menu controller exposed as a static instance, through which menu elements share hover and
 * button state. At start it opens the sparkling panel and focuses that panel's first element. Each
 * frame it reapplies the saved frame-rate cap. Its public handlers pass defaults, save-and-quit
 * and save deletion to GameControl, disconnecting from Photon first where needed.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShowPanels : MonoBehaviour
{
    public static ShowPanels instance;

    public GameObject sparklingPanel;

    /// <summary>
    /// Last button submitted through GS_Selectable.
    /// </summary>
    [HideInInspector]
    public Button currentButton;

    /// <summary>
    /// Object under the pointer, set and cleared by GS_Selectable's pointer events.
    /// </summary>
    [HideInInspector]
    public GameObject currentMouseOverGameObject;

    private void Awake()
    {
        // Each instance that wakes replaces the previous one.
        instance = this;
    }

    void Start()
    {
        if (sparklingPanel != null)
        {
            sparklingPanel.SetActive(true);
            // The panel must carry a GS_Panel for its first element to get focus.
            sparklingPanel.GetComponent<GS_Panel>().SelectFirstElement();
        }
    }
    private void Update()
    {
        // Reapplied every frame, so a changed maxFPS takes effect without a separate call.
        Application.targetFrameRate = GameControl.control.maxFPS;
    }

    public void Defaults()
    {
        GameControl.control.DefaultSettings();
    }

    public void SaveAndQuit()
    {
        GameControl.control.SaveAndQuit();
    }
    IEnumerator QuitGame()
    {
        yield return new WaitForSeconds(0.1f);
        Application.Quit();
    }

    public void DeleteSave()
    {
        // Leaves the Photon session before the saves are removed.
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
        }
        GameControl.control.DeleteSaves();
    }

    public void Bind()
    {
        
    }

    public void ReConnect()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
        }

        // Reloads the first scene in the build after disconnecting, then asks GameControl to close
        // the sparkling menu.
        SceneManager.LoadScene(0);
        GameControl.control.CloseSparklingMenu();

    }

    public void GenericBackButton()
    {
    }
}
