// The legacy service locator of the game's screens, written from its callers: each accessor answers the present
// component that does the job (found in the scene), or the fuller class that replaced it.
using System.Collections.Generic;
using UnityEngine;

public class MainRouter : MonoBehaviour
{
	private static MainRouter _instance;
	private static GameObject _exclamation;
	private static GameObject _exclamation2;

	// The router of the scene; one is made when the scene has none, so that coroutines can run on it.
	public static MainRouter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MainRouter>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("MainRouter").AddComponent<MainRouter>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	public void Init()
	{
		_instance = this;
	}

	public GazetteNotificationHandler gazetteNotificationHandler => FindObjectOfType<GazetteNotificationHandler>();

	public static ErrorHandler ErrorHandler => ErrorHandler.Instance;

	// The complex loader hides (deactivates) its own object between loadings: found also when inactive.
	public static ComplexLoader ComplexLoader
	{
		get
		{
			foreach (ComplexLoader loader in Resources.FindObjectsOfTypeAll<ComplexLoader>())
			{
				return loader;
			}
			return null;
		}
	}

	// The general notification banner (not one of its Messagerie/Budget/Gazette kinds when it can be told apart).
	public static InGameNotifHandler InGameNotifHandler
	{
		get
		{
			InGameNotifHandler[] handlers = FindObjectsOfType<InGameNotifHandler>();
			foreach (InGameNotifHandler handler in handlers)
			{
				if (handler.GetType() == typeof(InGameNotifHandler))
				{
					return handler;
				}
			}
			return handlers.Length > 0 ? handlers[0] : null;
		}
	}

	public static MessagerieNotificationHandler MessagerieNotificationHandler => FindObjectOfType<MessagerieNotificationHandler>();

	public static BudgetNotificationHandler BudgetNotificationHandler => FindObjectOfType<BudgetNotificationHandler>();

	// The home page's header and footer bars (FadeBars shows and hides them).
	public static FadeBars Bars => FadeBars.Instance;

	public static DrawerMover DrawerMover => DrawerMover.Instance;

	public static AgendaUpdater AgendaUpdater => AgendaUpdater.instance != null ? AgendaUpdater.instance : FindObjectOfType<AgendaUpdater>();

	public static WaitingListMover WaitingListMover => WaitingListMover.instance;

	public static TutoButton TutoButton => FindObjectOfType<TutoButton>();

	public static TutoBanque TutoBanque => FindObjectOfType<TutoBanque>();

	public static PlanningTuto PlanningTuto => FindObjectOfType<PlanningTuto>();

	public static StartupNotif StartupNotif => FindObjectOfType<StartupNotif>();

	public static HomePageLayoutAnimationManager HomePageLayoutAnimation => FindObjectOfType<HomePageLayoutAnimationManager>();

	// The strike / lock-out markers (shown by API_AM_USER.SetOnStrike).
	public static GameObject Exclamation => Marker(ref _exclamation, "Exclamation");

	public static GameObject Exclamation2 => Marker(ref _exclamation2, "Exclamation2");

	// The UI atlases, as AtlasesManager holds them.
	public static List<UIAtlas> Atlases
	{
		get
		{
			if (AtlasesManager.Instance == null || AtlasesManager.GetAtlases() == null)
			{
				return new List<UIAtlas>();
			}
			return new List<UIAtlas>(AtlasesManager.GetAtlases());
		}
	}

	// The font loaded by the RefAtlasFont of that slug.
	public static UIFont FindFontWithSlug(string slug)
	{
		foreach (RefAtlasFont font in FindObjectsOfType<RefAtlasFont>())
		{
			if (font.slug == slug)
			{
				return font.referenceFont;
			}
		}
		return null;
	}

	private static GameObject Marker(ref GameObject marker, string name)
	{
		if (marker == null)
		{
			marker = new GameObject(name);
			marker.transform.SetParent(Instance.transform, false);
			marker.SetActive(false);
		}
		return marker;
	}
}
