/*
 * Saves and loads maps as Base64 text holding a BinaryFormatter-serialized MapData, made of
 * parallel per-piece arrays of type, position and Euler rotation. Saving reads the MapPieces under
 * this object, writes <name>.txt to the persistent data folder in the background, and can also
 * pass the same string to Email. Loading, from a file or a TextAsset, decodes through
 * MapDataBinder, copies the arrays into this component's fields and calls MapBuilder.BuildMap,
 * which reads those fields.
 */
using System;
using System.IO;
using static pelberia.Online;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public class MapSaveLoad : MonoBehaviour
{
	public MapBuilder MapBuilder;
	public Emailer Email;
	public string MapName;
	/// <summary>
	/// Number of valid entries in each array below; BuildMap reads exactly this many.
	/// </summary>
	public int MapLenght;
	public int[] PieceNr;
	public float[] PiecePosX;
	public float[] PiecePosY;
	public float[] PiecePosZ;
	public float[] PieceRotX;
	public float[] PieceRotY;
	public float[] PieceRotZ;


	public void SaveMap(string mname, bool submitmap)
	{
		MapName = mname;
		MapPiece[] mapPieces = GetComponentsInChildren<MapPiece>();
		MapData MapData = new MapData();
		MapData.MapName = mname;
		MapData.MapLenght = mapPieces.Length;
		MapData.PieceNr = new int[mapPieces.Length];
		MapData.PiecePosX = new float[mapPieces.Length];
		MapData.PiecePosY = new float[mapPieces.Length];
		MapData.PiecePosZ = new float[mapPieces.Length];
		MapData.PieceRotX = new float[mapPieces.Length];
		MapData.PieceRotY = new float[mapPieces.Length];
		MapData.PieceRotZ = new float[mapPieces.Length];

		for (int i = 0; i < mapPieces.Length; i++)
		{
			MapData.PieceNr[i] = mapPieces[i].PieceNr;
			MapData.PiecePosX[i] = mapPieces[i].transform.position.x;
			MapData.PiecePosY[i] = mapPieces[i].transform.position.y;
			MapData.PiecePosZ[i] = mapPieces[i].transform.position.z;
			// Euler angles are stored, and BuildMap writes them back through eulerAngles.
			MapData.PieceRotX[i] = mapPieces[i].transform.eulerAngles.x;
			MapData.PieceRotY[i] = mapPieces[i].transform.eulerAngles.y;
			MapData.PieceRotZ[i] = mapPieces[i].transform.eulerAngles.z;
		}

		string path = Application.persistentDataPath + "/" + mname + ".txt";

		string save_string = "";
		using (MemoryStream ms = new MemoryStream())
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, MapData);
			save_string = Convert.ToBase64String(ms.ToArray());
		}
		// The write is not awaited, so SaveMap returns and the email goes out before the file is
		// finished. The "Saved" chat line appears once the text is written.
		WriteAsync(path, save_string, mname);

		if (submitmap)
		{
			Email.SendAnEmail(save_string, mname);
		}
	}

	private static async void WriteAsync(string path, string text, string mname)
	{
		// CreateText replaces any existing file with the same name.
		using (StreamWriter writer = File.CreateText(path))
		{
			await writer.WriteAsync(text);
			Things.LocalChat("Saved " + mname + "!");
		}
	}

	public bool LoadMap(string mname)
	{
		string path = Application.persistentDataPath + "/" + mname + ".txt";

		// Returns false if the file is missing, or if the decoded map is null or has no pieces; in
		// those cases the current map is left untouched. Text that is not valid Base64 throws.
		if (File.Exists(path))
		{
			StreamReader reader = new StreamReader(path);
			string strCon = reader.ReadToEnd();
			reader.Close();

			MapData MapData = null;
			byte[] bytes = Convert.FromBase64String(strCon);
			using (MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length))
			{
				// Set the position to the beginning of the stream.
				ms.Write(bytes, 0, bytes.Length);
				ms.Position = 0;
				BinaryFormatter bf = new BinaryFormatter();
				// Any type in the stream other than MapData makes deserialization throw.
				bf.Binder = new MapDataBinder();
				MapData = (MapData)bf.Deserialize(ms);
			}


			if (MapData == null || MapData.MapLenght == 0) return false;

			MapName = MapData.MapName;
			MapLenght = MapData.MapLenght;
			PieceNr = new int[MapData.MapLenght];
			PiecePosX = new float[MapData.MapLenght];
			PiecePosY = new float[MapData.MapLenght];
			PiecePosZ = new float[MapData.MapLenght];
			PieceRotX = new float[MapData.MapLenght];
			PieceRotY = new float[MapData.MapLenght];
			PieceRotZ = new float[MapData.MapLenght];
			for (int i = 0; i < MapData.MapLenght; i++)
			{
				PieceNr[i] = MapData.PieceNr[i];
				PiecePosX[i] = MapData.PiecePosX[i];
				PiecePosY[i] = MapData.PiecePosY[i];
				PiecePosZ[i] = MapData.PiecePosZ[i];
				PieceRotX[i] = MapData.PieceRotX[i];
				PieceRotY[i] = MapData.PieceRotY[i];
				PieceRotZ[i] = MapData.PieceRotZ[i];
			}
			MapBuilder.BuildMap();
			pelberia.Online.Things.LocalChat("Loaded " + mname + "!");
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Same decoding path for a bundled asset. It returns the map's name, or "" when the map is
	/// empty, and in that case nothing is rebuilt.
	/// </summary>
	public string LoadMapFromTextAsset(TextAsset textass)
	{
		string strCon = textass.text;

		MapData MapData = null;
		byte[] bytes = Convert.FromBase64String(strCon);
		using (MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length))
		{
			// Set the position to the beginning of the stream.
			ms.Write(bytes, 0, bytes.Length);
			ms.Position = 0;
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new MapDataBinder();
			MapData = (MapData)bf.Deserialize(ms);
		}
		if (MapData == null || MapData.MapLenght == 0) return "";

		MapName = MapData.MapName;
		MapLenght = MapData.MapLenght;
		PieceNr = new int[MapData.MapLenght];
		PiecePosX = new float[MapData.MapLenght];
		PiecePosY = new float[MapData.MapLenght];
		PiecePosZ = new float[MapData.MapLenght];
		PieceRotX = new float[MapData.MapLenght];
		PieceRotY = new float[MapData.MapLenght];
		PieceRotZ = new float[MapData.MapLenght];
		for (int i = 0; i < MapData.MapLenght; i++)
		{
			PieceNr[i] = MapData.PieceNr[i];
			PiecePosX[i] = MapData.PiecePosX[i];
			PiecePosY[i] = MapData.PiecePosY[i];
			PiecePosZ[i] = MapData.PiecePosZ[i];
			PieceRotX[i] = MapData.PieceRotX[i];
			PieceRotY[i] = MapData.PieceRotY[i];
			PieceRotZ[i] = MapData.PieceRotZ[i];
		}
		MapBuilder.BuildMap();
		return MapName;
	}
}

/// <summary>
/// Matches on MapData's full type name only and ignores the assembly name; every other name throws
/// SerializationException and aborts the load.
/// </summary>
sealed class MapDataBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(MapData).FullName) return typeof(MapData);
		throw new SerializationException("Unexpected type in map data: " + typeName);
	}
}

/// <summary>
/// BinaryFormatter stores field names, so renaming or retyping a field here changes what existing
/// save files deserialize into.
/// </summary>
[Serializable]
class MapData
{
	public string MapName;
	public int MapLenght;
	public int[] PieceNr;
	public float[] PiecePosX;
	public float[] PiecePosY;
	public float[] PiecePosZ;
	public float[] PieceRotX;
	public float[] PieceRotY;
	public float[] PieceRotZ;
}
