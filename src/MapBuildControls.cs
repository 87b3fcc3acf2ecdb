/*
 * Runs the map editor's build mode from player 0's Rewired input every frame. A toggle freezes the
 * local car's rigidbody after storing its velocity and angular velocity, and swaps the car camera
 * for the build camera; toggling back restores both. While building, this object acts as a cursor
 * that flies through the level and picks, deletes and spawns pieces through MapBuilder. A selected
 * MapPiece moves itself and drags this cursor along. Holding spawn lays a chain of pieces that
 * snap one TileSize apart.
 */
using Rewired;
using pelberia;

using UnityEngine;

public class MapBuildControls : MonoBehaviour
{
    /// <summary>
    /// Layers searched by the overlap spheres that find pieces near the cursor, for both deletion
    /// and selection.
    /// </summary>
    public LayerMask BuildLayer;
    public MapBuilder MapBuilder;
    public Racecar LocalCar;
    public CarCamera CarCam;
    public BuildCamera BuildCam;
    /// <summary>
    /// Player 0, fetched in Awake; every input read in this class goes through it.
    /// </summary>
    private Player rewiredPlayer;
    /// <summary>
    /// Set and cleared only by the BuildToggle branch of InputThings.
    /// </summary>
    public bool building;
    /// <summary>
    /// While non-null, the cursor ignores movement input and the build camera follows this piece
    /// instead.
    /// </summary>
    public Transform SelectedPiece;
    public GameObject BuildMenu;
    public GameObject SelectToOpen;

    private float moveBoost;
    /// <summary>
    /// Counts down in every building frame, and BuildSelect acts only once it is below zero. It is
    /// reset to 0.1 s in each frame that the build menu or a game menu blocks these controls, so
    /// selecting waits that long after they close.
    /// </summary>
    private float selectCooldown;
    /// <summary>
    /// Captured on entering build mode and written back on leaving, because the rigidbody is
    /// kinematic in between.
    /// </summary>
    private Vector3 carVelo;
    private Vector3 carAngVelo;

    /// <summary>
    /// Grid anchor during a held spawn: it starts at the first spawn point and steps one TileSize
    /// each time the held piece is dragged past a tile.
    /// </summary>
    private Vector3 gridStartPos;
    private Quaternion gridStartRot;
    /// <summary>
    /// Cleared when a piece spawns, so holding BuildSpawn spawns only one piece until MemSpawnMess
    /// or a release sets it again.
    /// </summary>
    private bool canSpawn;
    /// <summary>
    /// True from the first spawn of a hold until release; later spawns in the same hold take
    /// gridStartRot.
    /// </summary>
    private bool gridding;
    /// <summary>
    /// Most recent piece spawned in the current hold; its distance from gridStartPos decides when
    /// the grid steps.
    /// </summary>
    private MapPiece memPiece;

    // Use this for initialization
    void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        BuildMenu.SetActive(false);
        SelectToOpen.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        InputThings();
        if (GameControl.control.menuOpen) BuildMenu.SetActive(false);
    }

    private void InputThings()
    {
        // Toggling the menu first deactivates every piece, so none keeps reading movement input
        // behind the menu. After the first press, no shown code shows the hint again.
        if (rewiredPlayer.GetButtonDown("BuildMenu"))
        {
            DeselectAll();
            BuildMenu.SetActive(!BuildMenu.activeSelf);
            SelectToOpen.SetActive(false);
        }

        // The press is read once and used twice. With the menu open, BuildToggle only closes the
        // menu and leaves build mode unchanged.
        bool buildToggle = rewiredPlayer.GetButtonDown("BuildToggle");
        if (buildToggle && BuildMenu.activeSelf)
        {
            BuildMenu.SetActive(false);
            DeselectAll();
        }
        else if (!BuildMenu.activeSelf && !GameControl.control.menuOpen)
        {
            if (buildToggle)
            {
                if (!building)
                {
                    building = true;
                    carVelo = LocalCar.Rb.velocity;
                    carAngVelo = LocalCar.Rb.angularVelocity;
                    LocalCar.Rb.isKinematic = true;
                    CarCam.enabled = false;
                    BuildCam.enabled = true;
                }
                else
                {
                    // Velocities are restored only after the body is dynamic again, so the car
                    // resumes with the motion it had when build mode began.
                    CarCam.enabled = true;
                    BuildCam.enabled = false;
                    LocalCar.Rb.isKinematic = false;
                    LocalCar.Rb.velocity = carVelo;
                    LocalCar.Rb.angularVelocity = carAngVelo;
                    building = false;
                    DeselectAll();
                }
            }
			
            if (building)
            {
                // With a selection, Delete removes just that piece and skips the rest of this
                // frame. Without one, it destroys every piece with a collider within 1 unit of the
                // cursor.
                if (rewiredPlayer.GetButtonDown("BuildDelete"))
                {
                    if (SelectedPiece != null)
                    {
                        Destroy(SelectedPiece.gameObject);
                        SelectedPiece = null;
                        return;
                    }
					else
					{
						Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1, BuildLayer, QueryTriggerInteraction.Collide);
		                foreach (Collider col in hitColliders)
		                {
		                    MapPiece tempPiece = col.GetComponentInParent<MapPiece>();
		                    if (tempPiece != null)
		                    {
		                        Destroy(tempPiece.gameObject);
		                    }
		                }
					}
                }
				
				// With no selection, the cursor moves along its own axes at 60 units/s sideways
				// and forward and 30 units/s vertically, and yaws at 120°/s around world up. For
				// example, full stick held for 0.5 s moves it 30 units.
				if (SelectedPiece == null)
				{
					float horizontalMove = rewiredPlayer.GetAxis("Horizontal");
					transform.Translate(horizontalMove * Vector3.right * Time.deltaTime * 60f, Space.Self);
					float verticalMove = rewiredPlayer.GetAxis("Vertical");
					transform.Translate(verticalMove * Vector3.forward * Time.deltaTime * 60f, Space.Self);
					float verticalMove2 = rewiredPlayer.GetAxis("BuildMoveVertical");
					transform.Translate(verticalMove2 * Vector3.up * Time.deltaTime * 30f, Space.Self);

					float horiRot = rewiredPlayer.GetAxis("BuildRotHorizontal");
					transform.Rotate(horiRot * Vector3.up * Time.deltaTime * 120, Space.World);
					BuildCam.Target = transform;

					if (rewiredPlayer.GetButtonDown("BuildRotationReset"))
					{
						// Resets only the rotation, to identity; the position is left where it is.
						transform.rotation = Quaternion.Euler(0, 0, 0);
					}
				}
				else
				{
					BuildCam.Target = SelectedPiece;
				}

                selectCooldown -= Time.deltaTime;
                if (rewiredPlayer.GetButtonDown("BuildSelect") && selectCooldown < 0)
                {
                    // Chooses the piece whose collider transform is nearest among the colliders
                    // within 2 units. Marking it Active hands movement to its own Update. A second
                    // press deselects everything.
                    if (!SelectedPiece)
                    {
                        float hitDistance = Mathf.Infinity;
                        MapPiece selected = null;
                        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 2, BuildLayer, QueryTriggerInteraction.Collide);
                        foreach (Collider col in hitColliders)
                        {
                            MapPiece tempPiece = col.GetComponentInParent<MapPiece>();
                            float tempDist = Vector3.Distance(transform.position, col.transform.position);
                            if (tempPiece != null && tempDist < hitDistance)
                            {
                                selected = tempPiece;
                                hitDistance = tempDist;
                            }
                        }
                        if (selected != null)
                        {
                            SelectedPiece = selected.transform;
                            selected.Active = true;
                        }

                    }
                    else
                    {
                        DeselectAll();
                    }
                }
                
                // GetButton fires on every held frame. Each spawn uses the cursor position, plus
                // the selected piece's rotation if there is one. The first spawn of a hold fixes
                // the grid anchor; later ones reuse its rotation. SpawnNewPiece makes the new
                // piece active, so it follows the stick.
                if (rewiredPlayer.GetButton("BuildSpawn"))
                {

                    if (canSpawn)
                    {
                        canSpawn = false;
                        Vector3 sPos = transform.position;
                        Quaternion sRot = transform.rotation;
						
                        if (SelectedPiece != null)
                        {
                            sRot = SelectedPiece.rotation;
                        }

                        if (!gridding)
                        {
                            gridding = true;
                            gridStartPos = sPos;
                            gridStartRot = sRot;
                        }
                        else
                        {
                            sRot = gridStartRot;
                        }

                        memPiece = MapBuilder.SpawnNewPiece(sPos, sRot);
                        SelectedPiece = memPiece.transform;

                        
                    }
                    // Once the held piece is more than TileSize from the anchor, it snaps to the
                    // nearest of six cells, one TileSize along each axis of the anchor rotation.
                    // For example, with TileSize 10, an identity anchor at the origin and the
                    // piece at (12,0,3), the distance is 12.4; the right cell (10,0,0) is 3.6 away
                    // and wins.
                    if (memPiece != null && gridding && Vector3.Distance(memPiece.transform.position, gridStartPos) > memPiece.TileSize)
                    {
                        Vector3[] checkSpots = new Vector3[6];
                        checkSpots[0] = gridStartPos + gridStartRot * Vector3.forward * memPiece.TileSize;
                        checkSpots[1] = gridStartPos + gridStartRot * Vector3.back * memPiece.TileSize;
                        checkSpots[2] = gridStartPos + gridStartRot * Vector3.right * memPiece.TileSize;
                        checkSpots[3] = gridStartPos + gridStartRot * Vector3.left * memPiece.TileSize;
                        checkSpots[4] = gridStartPos + gridStartRot * Vector3.up * memPiece.TileSize;
                        checkSpots[5] = gridStartPos + gridStartRot * Vector3.down * memPiece.TileSize;
                        Vector3 bestPos = Vector3.zero;
                        float bestDist = Mathf.Infinity;
                        foreach (Vector3 posCheck in checkSpots)
                        {
                            float curDist = Vector3.Distance(memPiece.transform.position, posCheck);
                            if (curDist < bestDist)
                            {
                                bestDist = curDist;
                                bestPos = posCheck;
                            }
                        }
                        gridStartPos = bestPos;
                        MemSpawnMess(memPiece.TileSize);
                    }
                }
                else
                {
                    // Releasing the button clears the hold state, so the next press anchors a new
                    // grid.
                    memPiece = null;
                    canSpawn = true;
                    gridding = false;
                }
            }
        }
        else
        {
            selectCooldown = 0.1f;
        }
    }

    /// <summary>
    /// Places the dragged piece exactly on the new anchor with the grid rotation, deactivates it
    /// and clears the selection. It then re-arms canSpawn, so the next frame, with spawn still
    /// held, spawns the following piece at the cursor. For tiles over 10 (types 2 and 3 use 30),
    /// the cursor also jumps to the anchor. StackedCheck removes an identical piece already there,
    /// and GetResets makes the snapped pose the reset pose.
    /// </summary>
    void MemSpawnMess(float tsize)
    {
        BuildCam.RotDelay = 0.1f;
        BuildCam.Target = transform;
        memPiece.Active = false;
        memPiece.transform.position = gridStartPos;
        memPiece.transform.rotation = gridStartRot;
        if (tsize > 10)
        {
            BuildCam.Slow();
            transform.position = gridStartPos;
            transform.rotation = gridStartRot;
        }
        memPiece.StackedCheck();
        memPiece.GetResets();
        SelectedPiece = null;
        canSpawn = true;
    }

    void DeselectAll()
    {
        SelectedPiece = null;
        // Covers every piece under MapBuilder, not just SelectedPiece, because SpawnNewPiece and
        // selection both set Active flags.
        MapPiece[] mapPieces = MapBuilder.GetComponentsInChildren<MapPiece>();
        if (mapPieces.Length > 0)
        {
            foreach (MapPiece tPiece in mapPieces)
            {
                tPiece.Active = false;
            }
        }
    }
}
