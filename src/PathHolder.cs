// Where the game keeps its files (cache, purchase receipts), written from its callers; it ends with a separator.
using System.IO;
using UnityEngine;

public static class PathHolder
{
	public static string SavePath => Application.persistentDataPath + Path.DirectorySeparatorChar;
}
