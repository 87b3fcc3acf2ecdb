/*
 * Manages cursor lock: Escape frees the cursor, and a left or right click locks it while
 * LockOnMouseDown is set and no menu is open. UnLockMouse frees the cursor and turns off
 * click-to-lock. LockMouse only turns click-to-lock back on, so locking waits for the next click.
 */
using UnityEngine;

public class MouseLock : MonoBehaviour
{

    private CursorLockMode wantedMode;
    public bool LockOnMouseDown;
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape)){
            Cursor.lockState = wantedMode = CursorLockMode.None;
            SetCursorState ();
        }
        
        // Escape is still handled when a menu is open, because this return comes after it.
        if(GameControl.control.menuOpen || !LockOnMouseDown){return;}
        if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)){
            wantedMode = CursorLockMode.Locked;
            SetCursorState ();
        }
    }

    private void SetCursorState(){
        Cursor.lockState = wantedMode;
        Cursor.visible = (CursorLockMode.Locked != wantedMode);
    }

    public void UnLockMouse(){
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        LockOnMouseDown = false;
    }

    public void LockMouse(){
        LockOnMouseDown = true;
    }
}
