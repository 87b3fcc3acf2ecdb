using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A button of a map menu. Pressing it loads its bundled map through SpeedRunningThings when it has
/// one, else the saved map named by its label through MapBuildMenu; selecting it scrolls the menu to
/// it.
/// </summary>
public class LoadMapButton : MonoBehaviour, ISelectHandler
{
    public TextAsset TextAss;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(LoadThisMap);
    }

    void LoadThisMap()
    {
        if (TextAss != null)
        {
            GameObject.Find("SpdRunThings").GetComponent<SpeedRunningThings>().LoadMap(TextAss);
        }
        else
        {
            GetComponentInParent<MapBuildMenu>().LoadMap(GetComponentInChildren<Text>().text);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Buttons are laid out downwards from the top of the content, so the depth is -y.
        float buttonY = -transform.localPosition.y;
        if (TextAss != null)
        {
            GameObject.Find("SpdRunThings").GetComponent<SpeedRunningThings>().CurrentButtonY = buttonY;
        }
        else
        {
            GetComponentInParent<MapBuildMenu>().CurrentButtonY = buttonY;
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
