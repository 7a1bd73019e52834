using UnityEngine;

public static class DatabaseHandler
{
	public static SQLiteAPI database;

	public static string _CACHE = "Cache";
	public static string _PARAMS = "Parametres";

}
