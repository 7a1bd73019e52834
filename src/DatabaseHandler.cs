/*
 * Keeps one SQLite connection, created on first use through the Database property, and reads or
 * deletes login credentials stored as key/value rows in the Parametres table.
 */
using UnityEngine;

public static class DatabaseHandler
{
	public static SQLiteAPI database;

	public static string _CACHE = "Cache";
	public static string _PARAMS = "Parametres";

	public enum ColumParam { key, value }

	private const string DatabaseName = "MainDatabase.db";

	/// <summary>
	/// Reading the database field directly skips this initialization, so such callers need this
	/// property or InitDatabaseIfNeeded to have run first.
	/// </summary>
	public static SQLiteAPI Database { get { InitDatabaseIfNeeded(); return database; } }

	public static void InitDatabaseIfNeeded()
	{
		if (database == null)
		{
			database = new SQLiteAPI(DatabaseName);
		}
	}

	public static bool LoginKeyExists() { return KeyExists("login"); }

	public static bool SpeedLoginKeyExists() { return KeyExists("loginSpeed"); }

	public static (string, string) GetProCredentials() { return (Value("login"), Value("password")); }

	public static (string, string) GetSpeedCredentials() { return (Value("loginSpeed"), Value("passwordSpeed")); }

	// Forgets the saved credentials of the current mode (Tycoon or Pro)
	public static void DeleteLoginAndPassword()
	{
		// With IsSpeed set, the rows removed are loginSpeed and passwordSpeed, the keys
		// GetSpeedCredentials reads.
		string suffix = API_AM_Info.IsSpeed ? "Speed" : "";
		Database.DeleteFromWhere(_PARAMS, "key = 'login" + suffix + "' OR key = 'password" + suffix + "'");
	}

	private static bool KeyExists(string key)
	{
		return Database.CountLinesFromTable(_PARAMS, "key", "key = '" + key + "'") > 0;
	}

	private static string Value(string key)
	{
		var rows = Database.SelectAllFromTable(_PARAMS, "key = '" + key + "'");
		// A missing row or a null value both yield an empty string.
		return rows.Count > 0 ? (rows[0].FindData("value") ?? "").ToString() : "";
	}
}
