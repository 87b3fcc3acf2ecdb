/*
 * During WareControl's Stats state, lays car icons out in a row and raises each one toward a
 * height set by its WarePoints. When the local player's icon rises above 2.1, its car is marked as
 * winner, stats stop and WareCont is told. In the Winner state, once WinnerWait is false, the
 * icons reset to the baseline.
 */
using UnityEngine;
using TMPro;

public class WareStats : MonoBehaviour
{
    public bool ShowStats;
    public GameObject StatMess;
    public GameObject[] CarIcons;
    public WareControl WareCont;

    private float timer;

    private void FixedUpdate()
    {
        float lerpAmount;
        DummyCar[] Cars;
        if (WareCont.CurrentState == WareControl.State.Winner && !WareCont.WinnerWait)
        {
            foreach (GameObject icon in CarIcons)
            {
                Vector3 posi = icon.transform.localPosition;
                posi.y = -2f;
                icon.transform.localPosition = posi;
            }
        }
        if (WareCont.CurrentState != WareControl.State.Stats)
        {
            timer = 0f;
            return;
        }
        if (ShowStats)
        {
            timer += Time.deltaTime;
            // Inside FixedUpdate, Time.deltaTime is the fixed step; icons start rising only after
            // one second in Stats.
            lerpAmount = 1-Mathf.Exp(-3 * Time.deltaTime);
            foreach (GameObject icon in CarIcons)
            {
                icon.SetActive(false);
            }
            Cars = GameObject.Find("Dummies").GetComponentsInChildren<DummyCar>();
            for (int i=0; i<Cars.Length; i++)
            {
                CarIcons[i].SetActive(true);
                Vector3 pos = CarIcons[i].transform.localPosition;
                // Icons are spaced 0.5 apart starting at -Cars.Length*0.25, so with four cars x is
                // -1, -0.5, 0 and 0.5.
                pos.x = (-Cars.Length*0.25f)+(i*0.5f);
                CarIcons[i].transform.localPosition = pos;
                // Each point lifts the target by 0.05, so a car needs more than 82 points for its
                // icon to rise past 2.1.
                pos.y = -2f+(Cars[i].WarePoints * 0.05f);
                if (timer > 1f)
                {
                    CarIcons[i].transform.localPosition = Vector3.Lerp(CarIcons[i].transform.localPosition, pos, lerpAmount);
                }
                TextMeshPro[] texts = CarIcons[i].GetComponentsInChildren<TextMeshPro>();
                texts[0].text = Cars[i].PV.Owner.NickName;
                texts[1].text = "+" + Cars[i].NewWarePoints.ToString("F0");
                if (Cars[i].PV.IsMine && CarIcons[i].transform.localPosition.y> 2.1f)
                {
                    Cars[i].LocalCar.WinnerCar = true;
                    ShowStats = false;
                    WareCont.SomeoneWon(Cars[i].PV.Owner.NickName);
                }
            }
        }
    }
}
