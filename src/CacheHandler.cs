using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;

public class CacheHandler : MonoBehaviour
{
	//delegates so user can know when the texture are cached or not
	public delegate void OnTextureCachedHandler(string name, Texture2D texture);
	public static event OnTextureCachedHandler OnTextureCached;

	public delegate void OnTextureFailedToCacheHandler (string name);
	public static event OnTextureFailedToCacheHandler OnTextureFailedToCache;

	/// <summary>
	/// INFOS
	/// In order to get your image to be retrived from database you'll need to query it with it's complete Path and if 
	/// you wan't a faster querying by precising it's name at adding image.
	/// On our images address "http://i.picresize.com/d/4c/41f92b63a2f79e3dc06edd6b1839e.png"
	/// the image's name could be 41f92b63a2f79e3dc06edd6b1839e.png and the path d/4c/41f92b63a2f79e3dc06edd6b1839e.png
	/// </summary>


	//variables
	static string lastItemNameRequested;
	static List<SQLiteAPIRow> lastRowsGetted;
	public static Dictionary<string, Texture2D> texturesPool;
	// The textures downloaded during this session, shared by the screens that show them (WebTextureHelper)
	public static List<Helper.TextureData> SessionTextureCache;
	static int _maxPoolSize;
	static string lastItemName;
	

	#region MONOBEHAVIOURS

	private static CacheHandler instance = null;
	
	void Awake()
	{
		//init singleton
		if (instance != null)
		{
			Destroy(this);
		}
		else
		{
			instance = this;
		}
	}

	#endregion

	#region PUBLIC

	/// <summary>
	/// Inits the cache pool. You can set the max pool size by changing maxPoolSize argument.
	/// When the pool is full, the first element in pool is replaced by the new one 
	/// </summary>
	/// <param name="maxPoolSize">maximum number of elements in the pool.</param>
	public static void InitCachePool (int maxPoolSize = 10)
	{
		texturesPool = new Dictionary<string, Texture2D>();
		_maxPoolSize = maxPoolSize;
	}

	//with this method you can check if your item is in the database or not and get the texture related
	//while contacting the database lonely one time

	public static bool IsItemExisting(string itemName, out Texture2D texture)
	{
		SQLiteAPI database = DatabaseHandler.database;

		List<SQLiteAPIRow> rows = null;
		//check in memory the last rows getted
		if (lastItemName == itemName) {
			rows = lastRowsGetted;
		} else {
			rows = database.SelectAllFromTable(DatabaseHandler._CACHE, API_AM_Info.ITEM_NAME + " = '" + EscapeSql(itemName)+"'", -1);
			lastRowsGetted = rows;
		}

		//store item name to use in lastRowsGetted var
		lastItemName = itemName;

		if(rows.Count > 0)
		{
			SQLiteAPIRow cachedTexture = rows[0];
			texture = null;
			string fileName = cachedTexture.FindData(API_AM_Info.FILE_NAME).ToString();
			string absolutePath = PathHolder.SavePath + fileName;
			texture = GetTextureFromCache(itemName, TextureFormat.ARGB32, false);

			if (texture != null)
				return true;
			else
				return false;
		}
		else
		{
			texture = null;
			return false;
		}
	}

	public static bool IsItemExistingThenResize(string itemName, out Texture2D texture)
	{
		SQLiteAPI database = DatabaseHandler.database;

		List<SQLiteAPIRow> rows = null;
		//check in memory the last rows getted
		if (lastItemName == itemName) {
			rows = lastRowsGetted;
		} else {
			rows = database.SelectAllFromTable(DatabaseHandler._CACHE, API_AM_Info.ITEM_NAME + " = '" + EscapeSql(itemName)+"'", -1);
			lastRowsGetted = rows;
		}
		
		//store item name to use in lastRowsGetted var
		lastItemName = itemName;

		if(rows.Count > 0)
		{
			SQLiteAPIRow cachedTexture = rows[0];
			texture = null;
			string fileName = cachedTexture.FindData(API_AM_Info.FILE_NAME).ToString();
			string absolutePath = PathHolder.SavePath + fileName;
			texture = GetTextureFromCache(itemName, TextureFormat.ARGB32, true);

			if (texture != null)
				return true;
			else
				return false;
		}
		else
		{
			texture = null;
			return false;
		}
	}

	//use this method to get the texture from the cache 
	public static Texture2D GetTextureFromCache (string itemName, TextureFormat quality = TextureFormat.ARGB32, bool resize = false)
	{
		SQLiteAPI database = DatabaseHandler.database;

		//check if the texture is in the texture pool Dictionary
		if (texturesPool == null) {
			Debug.LogError("You need to initiliaze the texture pool before requesting a Texture, please execute InitCachePool function");
			return null;
		}

		if (texturesPool.ContainsKey(itemName)) {
			return texturesPool[itemName];
		}

		//try getting the texture if we got just one answer
		List<SQLiteAPIRow> rows = database.SelectItemFromTable (DatabaseHandler._CACHE, API_AM_Info.FILE_NAME+","+API_AM_Info.CACHE_ID, API_AM_Info.ITEM_NAME + " = '" + EscapeSql(itemName)+"'", 1);

		if (rows.Count == 0 || rows == null) {
			Debug.LogError("No texture found in cache with name "+itemName+" . Please check if the texture exist in the database first (call IsItemExisting method)");
			return null;
		}
			

		SQLiteAPIRow result = rows[0];

		Texture2D resultTexture = new Texture2D (1, 1, quality, false);
		string fileAbsolutePath = result.FindData (API_AM_Info.FILE_NAME).ToString ();
		string fileName = PathHolder.SavePath + fileAbsolutePath;

		//little check to see if the file exist
		if (File.Exists (fileName)) {
			byte[] texBytes = File.ReadAllBytes (fileName);
			resultTexture.LoadImage (texBytes);

			if (resize) {
				Debug.Log ("Resize Texture");

				if (resultTexture.width > 400 || resultTexture.height > 400)
				{


					TextureScale.Point(resultTexture, resultTexture.width / 2, resultTexture.height / 2);
				}
			} 

			//update item last requested field
			database.UpdateTable (DatabaseHandler._CACHE, new List<SQLiteAPIData>{
				new SQLiteAPIData(API_AM_Info.LAST_REQUESTED, DateTime.Now.ToString())
			}, API_AM_Info.CACHE_ID + " = "+(int)result.FindData(API_AM_Info.CACHE_ID));

			//check pool size, if it has reached it's size, delete the first element of dico and add the new one
			if (texturesPool.Count == _maxPoolSize) {
				texturesPool.Remove(texturesPool.First().Key);
			}

			//finaly add the newly texture to pool
			texturesPool.Add (itemName, resultTexture);

			return resultTexture;
		} else {
			Debug.LogError ("Can't find the texture in path : " + fileName + ". Please check the texture is existing");
			return null;
		}
	}


	public static void CleanPool ()
	{
		texturesPool.Clear();
	}
		

	//cleans the cache by last requested date against each item's validity (in seconds)
	//launch this method on startup (or in minimum at the launch of the app)
	public static void CacheCleaner ()
	{
		SQLiteAPI database = DatabaseHandler.database;

		List<SQLiteAPIRow> rows = database.SelectItemFromTable (
			DatabaseHandler._CACHE, 
			API_AM_Info.VALIDITY+","+API_AM_Info.LAST_REQUESTED+","+API_AM_Info.FILE_NAME+","+API_AM_Info.CACHE_ID,
			string.Empty,
			-1
			);

		string deleteFromCacheQuery = string.Empty;

		foreach (SQLiteAPIRow row in rows) {
			int validity = Convert.ToInt32(row.FindData(API_AM_Info.VALIDITY));
			string lastRequested = row.FindData(API_AM_Info.LAST_REQUESTED).ToString();

			DateTime lastRequestedDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);;

			if (!lastRequested.Contains("/") && !lastRequested.Contains(":")) {
				lastRequestedDate = lastRequestedDate.AddSeconds(double.Parse(lastRequested)).ToLocalTime();
			}
			else
			{
				lastRequestedDate = AMTools.GetDateTime(lastRequested);
			}


			TimeSpan difference = System.DateTime.Now - lastRequestedDate;

			if (difference.TotalSeconds > validity) {
				string fileName = row.FindData(API_AM_Info.FILE_NAME).ToString();
				string path = PathHolder.SavePath+fileName;

				if (File.Exists(path)) {
					File.Delete(path);

				}
				deleteFromCacheQuery += API_AM_Info.CACHE_ID+" = "+row.FindData(API_AM_Info.CACHE_ID)+" OR ";
			}
		}

		if (!string.IsNullOrEmpty(deleteFromCacheQuery))
		{
			Debug.Log (deleteFromCacheQuery);
			deleteFromCacheQuery.TrimEnd(' ');
			deleteFromCacheQuery = deleteFromCacheQuery.Remove (deleteFromCacheQuery.Length - 4);
			database.DeleteFromWhere (DatabaseHandler._CACHE, deleteFromCacheQuery);
		}
	}

	/// <summary>
	/// Download the image and add it to the cache
	/// CONFIG REQUIRED --> /!\ You need to set the BASE_IMAGE_DOWNLOAD in config of AppManagerV3 before using
	/// use : API_AM_Info.BASE_IMAGE_DOWNLOAD="link of the folder for images"
	/// </summary>
	/// <param name="needToCompleteURL">Base value is true, so the final URL is BASE_IMAGE_DOWNLOAD + absolutePath
	/// 						        If false, final URL is exactly what is sent in "absolutePath"</param>
	/// <param name="name">Name of the Texture (used for the query and for the TextureCached delegate)</param>
	/// <param name="waitOtherDownloadsToFinish">If another download is processing, whether to wait for it to finish first</param>
	/// <param name="absolutePath">path to the file to download or url to download.</param>
	public static void AddToCache(string absolutePath, string name = "", bool waitOtherDownloadsToFinish = false, bool needToCompleteURL = true)
	{
		instance.StartCoroutine(instance.AddToCacheRoutine(absolutePath, name, waitOtherDownloadsToFinish, needToCompleteURL));
	}
	
	public IEnumerator AddToCacheRoutine(string absolutePath, string name = "", bool waitOtherDownloadsToFinish = false, bool needToCompleteURL = true)
	{
		if (waitOtherDownloadsToFinish)
		{
			while(API_AM_Info.downloadingImage)
			{
				yield return null;
			}
		}
		
		API_AM_Info.downloadingImage = true;
		
		string completeURL = string.Empty;
		
		if (needToCompleteURL)
			completeURL = API_AM_Info.BASE_IMAGE_DOWNLOAD + absolutePath;
		else
			completeURL = absolutePath;
		
		WWW www = new WWW(completeURL);
		
		while (!www.isDone) {
			yield return null;
		}
		
		if (string.IsNullOrEmpty(www.error))
		{				
			byte[] bytes = www.bytes;
			
			string fileName = absolutePath;
			fileName = WWW.UnEscapeURL(fileName);
			string[] splittedFileName = fileName.Split ('/');
			if (splittedFileName.Length > 1)
				fileName = splittedFileName [splittedFileName.Length-2] + "-" + splittedFileName [splittedFileName.Length-1];
			else
				fileName = splittedFileName [0];
			string[] minimisedSplitted = fileName.Split('?');

			if (absolutePath.Contains(".png"))
			{
				fileName = minimisedSplitted [0];
			}
			else
			{
				fileName = minimisedSplitted [0] + ".png";
			}
			
			
			string path = PathHolder.SavePath;
			
			path = path + "/" + fileName;
			
			File.WriteAllBytes (path, bytes);
			
			List<SQLiteAPIData> datas = new List<SQLiteAPIData> ();
			
			if (name != string.Empty) {
				datas.Add(new SQLiteAPIData("itemName", name));
			} else {
				datas.Add(new SQLiteAPIData("itemName", fileName));
			}
			
			datas.Add(new SQLiteAPIData("fileName", "/"+fileName));
			datas.Add(new SQLiteAPIData("lastRequested", System.DateTime.Now.ToString()));
			
			//add the texture to database
			DatabaseHandler.database.InsertValues ("Cache", datas);
			lastItemName = null;
			
			TextureCached(name, www.texture);
			
			API_AM_Info.downloadingImage = false;
			
		}
		else
		{
			Debug.Log(www.error+ " when contacting " + completeURL);
			
			TextureFailedToCache(name);
			
			API_AM_Info.downloadingImage = false;
		}
	}
	
	#endregion
	
	#region PRIVATE

	private static string EscapeSql(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	private static void TextureCached(string name, Texture2D texture)
	{
		if (OnTextureCached != null)
		{
			OnTextureCached(name, texture);
		}
	}
	
	private static void TextureFailedToCache(string name)
	{
		if (OnTextureFailedToCache != null)
		{
			OnTextureFailedToCache(name);
		}
	}

	#endregion
	
}
