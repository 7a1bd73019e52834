/*
 * Caches accounting prevision JSON in the database's _PARAMS table as key/value rows, with two
 * rows per period: the JSON under dayPrevision, weekPrevision or monthPrevision, and an expiry
 * timestamp under the same key followed by Validity. AddPrevision writes both rows, inserting them
 * when alreadyExist is false and updating them by key when it is true. DoesCacheExist checks for
 * the JSON row, IsCacheStillValid compares the stored expiry with the current timestamp, and
 * GetPrevisionFigures reads the JSON back. The strings "daily", "weekly" and "monthly" select the
 * keys, and the three readers fall back to the daily keys for any other string.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public static class CacheLivreComptable {


	static private Dictionary<string, int> checkListDaily;
	static private Dictionary<string, int> checkListWeekly;
	static private Dictionary<string, int> checkListMonthly;
	static private Dictionary<string, int> checkListExport;
	static private Dictionary<string, int> checkListNetworkMarketingByPeriod;
	static private Dictionary<string, int> checkListNetworkMarketingTotal;
	static private Dictionary<string, int> checkListPrevision;
	
	/// <summary>
	/// Adds the prevision in the database
	/// </summary>
	/// <param name='json'>
	/// Json catched from the call Connexions.Statements_1_21.Statements_GetAccountingPrevision
	/// </param>
	/// <param name='validity'>
	/// Validity duration
	/// </param>
	/// <param name='alreadyExist'>
	/// If the prevision has already been cached we have to update it instead of create a new one.
	/// </param>
    static public void AddPrevision(string json, int validity, bool alreadyExist, string period)
    {
        // One list is reused for both rows: first the JSON row, then, after Clear, the expiry row.
        List<SQLiteAPIData> datasToCache = new List<SQLiteAPIData>();
        switch (period)
        {
            case "daily":
                datasToCache.Add(new SQLiteAPIData("key", "dayPrevision"));
                break;
            case "weekly":
                datasToCache.Add(new SQLiteAPIData("key", "weekPrevision"));
                break;
            case "monthly":
                datasToCache.Add(new SQLiteAPIData("key", "monthPrevision"));
                break;
        }
		Debug.Log(json);
        datasToCache.Add(new SQLiteAPIData("value", json));
        // alreadyExist decides the write: false inserts a new row, true rewrites the row whose key
        // matches the period.
        if (!alreadyExist)
        {
            DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, datasToCache);
        }
        else
        {
            switch (period)
            {
                case "daily":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'dayPrevision'");
                    break;
                case "weekly":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'weekPrevision'");
                    break;
                case "monthly":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'monthPrevision'");
                    break;
            }
        }
        // Emptied so the expiry row is built with only its own key and value.
        datasToCache.Clear();

        switch (period)
        {
            case "daily":
                datasToCache.Add(new SQLiteAPIData("key", "dayPrevisionValidity"));
                break;
            case "weekly":
                datasToCache.Add(new SQLiteAPIData("key", "weekPrevisionValidity"));
                break;
            case "monthly":
                datasToCache.Add(new SQLiteAPIData("key", "monthPrevisionValidity"));
                break;
        }
        // The expiry is an absolute time. With TimeStamp() at 1000 and validity 3600, 4600 is
        // stored, and IsCacheStillValid returns true while the current timestamp stays below 4600.
        datasToCache.Add(new SQLiteAPIData("value", AMTools.TimeStamp() + validity));
        if (!alreadyExist)
        {
            DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, datasToCache);
        }
        else
        {
            switch (period)
            {
                case "daily":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'dayPrevisionValidity'");
                    break;
                case "weekly":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'weekPrevisionValidity'");
                    break;
                case "monthly":
                    DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, datasToCache, "key = 'monthPrevisionValidity'");
                    break;
            }
        }
    }


	
	/// <summary>
	/// If a prevision has been cached
	/// </summary>
	/// <returns>
	/// true if found.
	/// </returns>
    static public bool DoesCacheExist(string period){
        // Only the JSON row is looked up here, and its validity row is checked separately by
        // IsCacheStillValid. Any period other than weekly or monthly uses the daily key.
        switch(period)
        {
            case "daily":
                if (DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevision'").Count > 0)
                {
                    Debug.Log("Cache for " + period + " exists");
                    return true;
                }
                else
                {
                    Debug.Log("Cache for " + period + " doesn't exists");
                    return false;
                }
            case "weekly":
                if (DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'weekPrevision'").Count > 0)
                {
                    Debug.Log("Cache for " + period + " exists");
                    return true;
                }
                else
                {
                    Debug.Log("Cache for " + period + " doesn't exists");
                    return false;
                }
            case "monthly":
                if (DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'monthPrevision'").Count > 0)
                {
                    Debug.Log("Cache for " + period + " exists");
                    return true;
                }
                else
                {
                    Debug.Log("Cache for " + period + " doesn't exists");
                    return false;
                }
            default:
                if (DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevision'").Count > 0)
                {
                    Debug.Log("Cache for " + period + " exists");
                    return true;
                }
                else
                {
                    Debug.Log("Cache for " + period + " doesn't exists");
                    return false;
                }
        }
	}
	
	/// <summary>
	/// Determines if the cache is still valid
	/// </summary>
	/// <returns>
	/// true if the cache is still valid
	/// </returns>
	static public bool IsCacheStillValid(string period)
	{
        // Takes the first row matching the period's validity key, so AddPrevision must already
        // have stored that row. Unknown periods read the daily row.
        SQLiteAPIRow row; 

        switch (period)
        {
            case "daily":
                row = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevisionValidity'")[0];
                break;
            case "weekly":
                row = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'weekPrevisionValidity'")[0];
                break;
            case "monthly":
                row = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'monthPrevisionValidity'")[0];
                break;
            default:
                row = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevisionValidity'")[0];
                break;
        }
		// The stored expiry comes back as an object, so it is turned into text and parsed back to
		// an int.
		int validity = int.Parse(row.FindData("value").ToString ());
		
		// The comparison is strict, so when the current timestamp equals the stored expiry the
		// cache already counts as invalid.
		if(validity > AMTools.TimeStamp()){
			Debug.Log("Accounting cache for " + period + " is still valid");
			return true;
		}else{
			Debug.Log("Accounting cache for " + period + " is not valid");
			return false;
		}
	}
	
	/// <summary>
	/// Gets the prevision json
    /// This function returns Connexions.Statements_1_21.Statements_GetAccountingPrevision.json
	/// </summary>
	/// <returns>
	/// The prevision.
	/// </returns>
    static public string GetPrevisionFigures(string period)
    {
        // Returns the JSON exactly as AddPrevision stored it, taken from the first row with the
        // period's key. No validity check is made here.
        switch (period)
        {
            case "daily":
                return DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevision'")[0].FindData("value").ToString();
            case "weekly":
                return DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'weekPrevision'")[0].FindData("value").ToString();
            case "monthly":
                return DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'monthPrevision'")[0].FindData("value").ToString();
            default:
                return DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'dayPrevision'")[0].FindData("value").ToString();
        }
    }
}
