/*
 * When the scene starts, opens MainDatabase.db, publishes it through DatabaseHandler.database,
 * then runs CacheHandler.CacheCleaner.
 */
using UnityEngine;
 
public class CacheTester : MonoBehaviour 
{
    void Start()
	{

		SQLiteAPI lDatabase = new SQLiteAPI("MainDatabase.db");

		DatabaseHandler.database = lDatabase;

		CacheHandler.CacheCleaner ();

	}

}
