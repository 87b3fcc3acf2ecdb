/*
 * A single placeable map piece that shows one of its Pieces children, chosen by PieceNr. While
 * Active, it reads player 0's input to move, rotate and change type, and it pulls the build cursor
 * onto its own position. When it is inactive, it only runs StackedCheck once after it was last
 * active. StackedCheck destroys any other piece of the same type at exactly the same position.
 */
using Rewired;
using pelberia;

using UnityEngine;

public class MapPiece : MonoBehaviour
{
    public LayerMask BuildLayer;
    public int PieceNr;
    /// <summary>
    /// Starts at -1, so the first Update always enables the right child.
    /// </summary>
    int activePiece = -1;
    public bool Active;
    public float TileSize = 10;
    /// <summary>
    /// Set in every active frame; the first inactive frame after that runs StackedCheck once.
    /// </summary>
    bool doStackCheck;

    private Player rewiredPlayer;
    private MapBuildControls buildControls;

    public MapBuilder MapBuilder;

    public GameObject[] Pieces;

    private float nrChangeTimer;
    private Vector3 resetPos;
    private Quaternion resetRot;

    void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        foreach (GameObject gObj in Pieces) gObj.SetActive(false);
    }

    public void GetResets()
    {
        resetPos = transform.position;
        resetRot = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        // Children are swapped only when PieceNr changes; PieceNr must be a valid index into
        // Pieces.
        if (activePiece != PieceNr)
        {
            activePiece = PieceNr;
            foreach (GameObject gObj in Pieces) gObj.SetActive(false);
            Pieces[PieceNr].SetActive(true);
        }
        if (!Active)
        {
            if (doStackCheck)
            {
                doStackCheck = false;
                StackedCheck();
            }
            return;
        }
        doStackCheck = true;

        if (buildControls == null)
        {
            // The frame that finds the controls by tag returns without moving the piece.
            buildControls = GameObject.FindWithTag("MapBuildControls").GetComponent<MapBuildControls>();
            return;
        }

        if (MapBuilder != null && MapBuilder.CurrentPieceNr != PieceNr)
        {
            MapBuilder.CurrentPieceNr = PieceNr;
        }


        float horizontalMove = rewiredPlayer.GetAxis("Horizontal");
        transform.Translate(horizontalMove * Vector3.right * Time.deltaTime * 60f, Space.Self);
        float verticalMove = rewiredPlayer.GetAxis("Vertical");
        transform.Translate(verticalMove * Vector3.forward * Time.deltaTime * 60f, Space.Self);
        float verticalMove2 = rewiredPlayer.GetAxis("BuildMoveVertical");
        transform.Translate(verticalMove2 * Vector3.up * Time.deltaTime * 30f, Space.Self);

        // Without the modifier, the horizontal stick yaws about the local up axis. With the
        // modifier, the vertical stick pitches about the local right axis and the horizontal stick
        // rolls about the local back axis. All rotations run at 120°/s.
        Vector3 relPlane = Vector3.up;
        if (rewiredPlayer.GetButton("BuildRotationModifier"))
        {
            relPlane = Vector3.back;
            float vertiRot = rewiredPlayer.GetAxis("BuildRotVertical");
            transform.Rotate(vertiRot * Vector3.right * Time.deltaTime * 120, Space.Self);
        }

        float horiRot = rewiredPlayer.GetAxis("BuildRotHorizontal");
        transform.Rotate(horiRot * relPlane * Time.deltaTime * 120, Space.Self);

        if (rewiredPlayer.GetButtonDown("BuildRotationReset"))
        {
            transform.rotation = resetRot;
            transform.position = resetPos;
        }

        // A stick push past ±0.5 steps PieceNr by one, wrapping both ways, at most once per 0.2 s.
        // For example, with four pieces, pushing right from 3 gives 0.
        float pieceChange = rewiredPlayer.GetAxis("BuildPieceChangeHorizontal");
        nrChangeTimer -= Time.deltaTime;
        if (nrChangeTimer < 0)
        {
            if (pieceChange > 0.5f)
            {
                PieceNr++;
                if (PieceNr > Pieces.Length - 1)
                {
                    PieceNr = 0;
                }
                nrChangeTimer = 0.2f;
            }
            if (pieceChange < -0.5f)
            {
                PieceNr--;
                if (PieceNr < 0)
                {
                    PieceNr = Pieces.Length - 1;
                }
                nrChangeTimer = 0.2f;
            }
        }

        // Keeps the build cursor on this piece, so the camera and later spawns follow it.
        buildControls.transform.position = transform.position;

        // MapBuildControls uses this value as the grid step: 30 for types 2 and 3, and 10
        // otherwise.
        switch (PieceNr)
        {
            case 2:
                TileSize = 30;
                break;
            case 3:
                TileSize = 30;
                break;
            default:
                TileSize = 10;
                break;
        }

    }

    public void StackedCheck()
    {
        // The sphere is only a coarse search; a piece is destroyed only if it has the same PieceNr
        // and an exactly equal position.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 0.1f, BuildLayer, QueryTriggerInteraction.Collide);
        foreach (Collider col in hitColliders)
        {
            MapPiece tempPiece = col.GetComponentInParent<MapPiece>();
            if (tempPiece != null && tempPiece != this)
            {
                if (tempPiece.PieceNr == PieceNr && tempPiece.transform.position == transform.position)
                {
                    Destroy(tempPiece.gameObject);
                    pelberia.Online.Things.LocalChat("Cleaned stacked.");
                }
            }
        }
    }
}
