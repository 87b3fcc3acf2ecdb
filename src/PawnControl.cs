/*
 * Moves a player's pawn along the table's Dots path. The pawn is reparented under the table, shows
 * the local or remote mesh by ownership and glides toward its current dot on every client. While
 * the party is at the table and a roll is allowed, the owner rolls once with Jump, and the new dot
 * is sent to the others.
 */
using Photon.Pun;
using Rewired;
using UnityEngine;


public class PawnControl : MonoBehaviour
{
    public PhotonView PV;
    public Transform Pawn;
    public Transform LocalMesh;
    public Transform NotLocalMesh;
    TableControl table;
    Player rewiredPlayer;
    int currentDot;
    public float NewScore;

    private void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    private void Start()
    {
        table = GameObject.FindWithTag("Table").GetComponent<TableControl>();

        Pawn.transform.parent = table.transform;
        Pawn.transform.position = table.Dots[0].position;

        if (PV.IsMine)
        {
            NotLocalMesh.gameObject.SetActive(false);
        }
        else
        {
            LocalMesh.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Frame-rate independent smoothing: at 60 fps the pawn covers about 5% of the remaining
        // distance each frame.
        float lerp = 1 - Mathf.Exp(-3 * Time.deltaTime);
        Vector3 nextPos = table.Dots[currentDot].position;
        Pawn.transform.position = Vector3.Lerp(Pawn.transform.position, nextPos, lerp);

        if (PV.IsMine == false || table.Party.CurrentState != PartyControl.State.Table)
            return;

        if (table.CanRoll == false)
            return;

        if (rewiredPlayer.GetButtonDown("Jump"))
        {
            table.CanRoll = false;

            // The integer Range excludes its upper bound, so the roll is 1 or 2.
            int roll = UnityEngine.Random.Range(1, 3);
            currentDot += roll;
            // Passing the last dot sends the pawn back to the start and reports this owner as the
            // winner with amount 2.
            if (currentDot >= table.Dots.Length)
            {
                currentDot = 0;
                ////  WINNER
                table.Winner(2, PV.Owner.NickName);
            }

            PV.RPC(nameof(RPCSyncCurrentDot), RpcTarget.Others, currentDot);
        }
    }

    [PunRPC]
    void RPCSyncCurrentDot(int i)
    {
        currentDot = i;
    }

    public void Reset()
    {
        currentDot = 0;
    }

    /// <summary>
    /// The pawn is no longer a child after Start, so it is destroyed along with this component.
    /// </summary>
    private void OnDestroy()
    {
        if (Pawn != null)
        {
            Destroy(Pawn.gameObject);
        }
    }
}
