/*
 * Owns the MapHolder object that parents every map piece, and creates it on demand. SpawnNewPiece
 * adds one editable piece for the build controls. BuildMap replaces the whole holder with pieces
 * rebuilt from the parallel arrays that MapSaveLoad fills on load.
 */
using pelberia;

using UnityEngine;

public class MapBuilder : MonoBehaviour

{
    public GameObject MapPiecePrefab;
    public GameObject MapHolder;
    public MapSaveLoad MapSaveLoad;
    public MapBuildControls BuildControls;
    /// <summary>
    /// Type given to newly spawned pieces; an active MapPiece writes its own number here, so a new
    /// spawn starts as the last type edited.
    /// </summary>
    public int CurrentPieceNr;

    public MapPiece SpawnNewPiece(Vector3 pos, Quaternion rot)
    {
        if (MapHolder == null)
        {
            MapHolder = new GameObject();
            MapHolder.transform.parent = transform;
        }

        // Every existing piece is deactivated first, so only the new one follows input.
        MapPiece[] mapPieces = GetComponentsInChildren<MapPiece>();
        if (mapPieces.Length > 0)
        {
            foreach (MapPiece tPiece in mapPieces)
            {
                tPiece.Active = false;
            }
        }

        MapPiece newP = Instantiate(MapPiecePrefab, pos, rot, MapHolder.transform).GetComponent<MapPiece>();


        newP.PieceNr = CurrentPieceNr;
        newP.MapBuilder = this;
        newP.Active = true;
        // Records the spawn pose as the pose that BuildRotationReset returns to.
        newP.GetResets();
        return newP;
    }

    public void BuildMap()
    {
        if (MapHolder != null)
        {
            Destroy(MapHolder);
        }

        MapHolder = new GameObject();
        MapHolder.transform.parent = transform;

        // Reads exactly MapLenght entries, so each array must be at least that long. Rotation is
        // applied as Euler angles after instantiation, and pieces start inactive.
        for (int i = 0; i < MapSaveLoad.MapLenght; i++)
        {
            Vector3 newPos = new Vector3(MapSaveLoad.PiecePosX[i], MapSaveLoad.PiecePosY[i], MapSaveLoad.PiecePosZ[i]);
            GameObject newpiece = Instantiate(MapPiecePrefab, newPos, Quaternion.identity, MapHolder.transform);
            Vector3 newRot = new Vector3(MapSaveLoad.PieceRotX[i], MapSaveLoad.PieceRotY[i], MapSaveLoad.PieceRotZ[i]);
            newpiece.transform.eulerAngles = newRot;
            MapPiece newMapP = newpiece.GetComponent<MapPiece>();
            newMapP.PieceNr = MapSaveLoad.PieceNr[i];
            newMapP.MapBuilder = this;
            newMapP.Active = false;
            newMapP.GetResets();
        }
        if (BuildControls != null) BuildControls.SelectedPiece = null;
    }

    public void DeleteMapHolder()
    {
        if (MapHolder != null)
        {
            Destroy(MapHolder);
        }
    }
}
