/*
 * Holds the client's static settings, constants and session and screen state, with all server
 * addresses derived from the Server property. ROOT_URL keeps a login-supplied address only while
 * Server still has the value it had when that address was stored, and otherwise falls back to
 * Server. The remaining public static fields carry no logic beyond the IsAMPlus and IsInTuto
 * accessors, and their values persist until something assigns them.
 */
using UnityEngine;

// The client's settings and session. Every server address comes from one setting, the environment variable AM_SERVER
// (default http://127.0.0.1:8085), read at each use so that a new game in the same process may point elsewhere.
public static class API_AM_Info
{
	#region Addresses

	private static string Server
	{
		get
		{
			string server = System.Environment.GetEnvironmentVariable("AM_SERVER");
			return (string.IsNullOrEmpty(server) ? "http://127.0.0.1:8085" : server).TrimEnd('/');
		}
	}

	/// <summary>
	/// Address stored by the ROOT_URL setter, and the Server value in effect when it was stored.
	/// </summary>
	private static string _rootUrl;
	private static string _rootUrlServer;

	// The signed-in account's game server ("http(s)://" + the login answer's gameServer); AM_SERVER until a login sets it
	public static string ROOT_URL
	{
		get { return _rootUrl != null && _rootUrlServer == Server ? _rootUrl : Server; }
		// Records the current Server so that the getter can detect a later change of AM_SERVER.
		set { _rootUrl = value; _rootUrlServer = Server; }
	}

	public static string BASE_URL { get { return ROOT_URL; } }                     // + "/" + airlineId + "/loading/1" ...
	public static string AUTHENTIFICATION_URL { get { return Server; } }            // + "/server/list", "/regenPassword", "/ping"
	public static string OAUTH_URL { get { return Server + "/oauth/token"; } }      // login (POST), token refresh (GET)
	public static string REGISTER_URL { get { return Server + "/register"; } }      // guest account creation (POST)
	public static string URL_SPONSORSHIP { get { return Server + "/sponsorship"; } }
	public static string BASE_IMAGE_DOWNLOAD { get { return Server + "/images/"; } }

	#endregion

	#region Constants

	public const string APP_VERSION = "3.0.70";
	public const string VERSION_CODE = "30070";
	public const string CLIENT_ID = "CLIENT_ID_PLACEHOLDER";
	public const string CLIENT_SECRET = "CLIENT_SECRET_PLACEHOLDER";
	public const string GRANT_TYPE = "password";
	public const string NOT_YOUR_BUSINESS = "NOT_YOUR_BUSINESS_KEY_PLACEHOLDER";

	// Keys of the Parametres table
	public const string ACCESS_TOKEN = "access_token";
	public const string EXPIRES_AT = "expires_at";
	public const string REFRESH_TOKEN = "refresh_token";

	// Columns of the Cache table
	public const string CACHE_ID = "id";
	public const string ITEM_NAME = "item_name";
	public const string FILE_NAME = "file_name";
	public const string VALIDITY = "validity";
	public const string LAST_REQUESTED = "last_requested";

	public const string SPONSORSHIP_AVAILABLE = "1";
	public const string SPONSORSHIP_UNAVAILABLE = "0";
	public const string GOLD_STAR = "star_gold";
	public const string SILVER_STAR = "star_silver";
	public const string BlackButtonColor = "2B2B2B";
	public const string BlueButtonColor = "1E88E5";
	public static readonly string[] ForcedTablet = { "SM-T", "Nexus 7", "Nexus 9", "Nexus 10", "KFAPWI", "Kindle" };

	/// <summary>
	/// Unity's three-argument Color takes RGB components in the 0 to 1 range, and alpha defaults to
	/// 1.
	/// </summary>
	public static Color _positiveFigureColor = new Color(0.2f, 0.7f, 0.2f);
	public static Color _negativeFigureColor = new Color(0.85f, 0.15f, 0.15f);
	public static Color _neutralFigureColor = Color.white;
	public static Color _inactivePlane = Color.gray;

	#endregion

	#region Session

	public enum PremiumSubscriptionStatus { NONE, PREMIUM, AMPLUS }

	public static string _access_token;
	public static string SESSION_ID;
	public static int _id_player;
	public static string _deviceId;
	public static bool _AM_API_Init;
	/// <summary>
	/// Starts at 1, not 0.
	/// </summary>
	public static int multiplier = 1;
	public static long _premiumStatus;
	public static PremiumSubscriptionStatus PremiumStatus;
	/// <summary>
	/// True only for AMPLUS; PREMIUM and NONE both give false. The enum is not derived from the
	/// long _premiumStatus anywhere in this class.
	/// </summary>
	public static bool IsAMPlus { get { return PremiumStatus == PremiumSubscriptionStatus.AMPLUS; } }
	public static APIJSON.GLOBAL.DateTime EndOfPremiumDate;
	public static bool isLockout;
	public static bool internetReachable;
	public static bool IsSpeed;
	public static bool _isInTuto;
	/// <summary>
	/// The property only wraps the public field _isInTuto, so writes through either name change the
	/// same value.
	/// </summary>
	public static bool IsInTuto { get { return _isInTuto; } set { _isInTuto = value; } }
	public static bool IsInGame;
	public static bool loggingOut;
	/// <summary>
	/// Starts at -1, not 0.
	/// </summary>
	public static int _id_alliance = -1;
	public static int NbStars;
	public static bool HasCargo;
	public static long _tsActuelle;
	public static bool hasResetRD;
	public static bool fakeMaintenance;

	#endregion

	#region Screen state shared between screens

	/// <summary>
	/// Both flags start true.
	/// </summary>
	public static bool readyToOpenPopup = true;
	public static bool readyToOpenDetails = true;
	public static AMPopup _currentPopup;
	public static bool _fromIllust;
	public static string _lastLineBuy;
	public static string HubJSONSave;
	public static int LastHubID;
	public static int saveHubID;
	public static APIJSON.AIRCRAFTS.AircraftProfile currentPlaneInPlanning;
	public static string currentPlaneDisplayedInPlanning;
	public static APIJSON.EVENT.Event[] lastEventNode;
	public static System.DateTime lastEventServerDate;
	public static bool downloadingImage;
	public static float minDistanceClusterMap = 10f;
	public static float maxDistanceClusterMap = 60f;
	public static float currentPercentDistanceClusterMap = 1f;
	/// <summary>
	/// Copied from API_Request.TIMEOUT when the class's static fields initialize. Assigning
	/// globalTimeout later changes only this field.
	/// </summary>
	public static float globalTimeout = API_Request.TIMEOUT;
	public static float loadDuration = 0.5f;
	public static bool adLoaded;
	public static bool enableFlash = true;
	public static GameObject luggageGift;
	public static CameraFade camFade;
	public static int _unlockDuration = 1;
	public static OnePF.Inventory _inventory;
	public static int _id_base_offer_amcoins;
	public static int _unique_id_base_offer_amcoins;

	#endregion
}
