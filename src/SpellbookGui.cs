/*
 * Opens and closes the witch's spellbook from the Spellbook button of the first Rewired player.
 * OpenBook freezes movement through GameControl, points the camera at the book, turns the witch
 * toward the camera and passes BookFollow to Hook as a leg target. Update then eases the book
 * between OpenPlace and ClosePlace. A shared quarter-second timer delays the opening motion and,
 * after closing, the leg release. A hint stays visible until the book has been opened once.
 */
using System.Collections;
using boatbuds;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpellbookGui : MonoBehaviour
{
    private void Awake()
    {
        this.rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    private void Update()
    {
        if (this.rewiredPlayer.GetButtonDown("Spellbook"))
        {
            this.ToggleBook();
        }
        if (this.open)
        {
            this.openedOnce = true;
            this.timer -= Time.deltaTime;
            // The book holds still until 0.25 s after opening, then eases toward OpenPlace; at 60
            // fps, t is 1 - e^-0.133, about 0.125 per frame.
            if (this.timer > 0f)
            {
                return;
            }
            float t = 1f - Mathf.Exp(-8f * Time.deltaTime);
            this.BookFollow.localPosition = Vector3.Lerp(this.BookFollow.localPosition, this.OpenPlace.localPosition, t);
            this.BookFollow.localRotation = Quaternion.Lerp(this.BookFollow.localRotation, this.OpenPlace.localRotation, t);
            this.LeftSide.localRotation = Quaternion.Euler(0f, 70f, 0f);
            this.RightSide.localRotation = Quaternion.Euler(0f, -70f, 0f);
        }
        else
        {
            float t = 1f - Mathf.Exp(-8f * Time.deltaTime);
            this.BookFollow.localPosition = Vector3.Lerp(this.BookFollow.localPosition, this.ClosePlace.localPosition, t);
            this.BookFollow.localRotation = Quaternion.Lerp(this.BookFollow.localRotation, this.ClosePlace.localRotation, t);
            this.timer -= Time.deltaTime;
            // legged makes UnHookLegs run once per opening, 0.25 s after closing.
            if (this.legged && this.timer < 0f)
            {
                this.legged = false;
                this.Hook.UnHookLegs();
            }
        }
        if (!this.openedOnce)
        {
            this.OpenBookText.text = "select / b-key";
            return;
        }
        this.OpenBookText.text = "";
    }

    private void ToggleBook()
    {
        if (!this.open)
        {
            this.OpenBook();
            return;
        }
        this.CloseBook();
    }

    public void OpenBook()
    {
        // A dead witch cannot open the book, though closing has no such check.
        if (this.WitchHealth.Dead)
        {
            return;
        }
        this.open = true;
        this.BudCam.BookTarget = this.BookTarget;
        GameControl.control.noMove = true;
        // The camera's backward direction, flattened, turns the witch to face the camera; setting
        // both RotTarget and rotation makes it face there at once.
        Vector3 toCamera = -Camera.main.transform.forward;
        toCamera.y = 0f;
        Quaternion rotTarget = Quaternion.LookRotation(toCamera);
        this.WitchMove.RotTarget = rotTarget;
        this.WitchMove.transform.rotation = rotTarget;
        this.Hook.SpecialTargetALeg(this.BookFollow, false);
        this.timer = 0.25f;
        this.legged = true;
    }

    public void CloseBook()
    {
        this.open = false;
        GameControl.control.noMove = false;
        this.BudCam.BookTarget = null;
        this.LeftSide.localRotation = Quaternion.Euler(0f, 45f, 0f);
        this.RightSide.localRotation = Quaternion.Euler(0f, -45f, 0f);
        this.timer = 0.25f;
    }

    public void FirstOpen()
    {
        base.StartCoroutine(this.WaitThenOpenBook());
    }

    private IEnumerator WaitThenOpenBook()
    {
        // This is a realtime wait, so it still elapses when the time scale is zero.
        yield return new WaitForSecondsRealtime(0.2f);
        this.OpenBook();
        yield break;
    }

    private Rewired.Player rewiredPlayer;

    public Transform BookTarget;

    public Transform LeftSide;

    public Transform RightSide;

    public Transform BookFollow;

    public Transform OpenPlace;

    public Transform ClosePlace;

    private bool open;

    private bool openedOnce;

    public WitchAnimation WitchAnim;

    public WitchHealth WitchHealth;

    public WitchMovement WitchMove;

    public BudCamera BudCam;

    public HookThings Hook;

    private float timer;

    private bool legged;

    public Text OpenBookText; 
}
