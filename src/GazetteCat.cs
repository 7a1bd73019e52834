/*
 * Base for a gazette side-overlay category. On activation it requests the gazette, builds a grid
 * from the subclass's event list and switches to a detail view when an entry is chosen. Unread
 * articles are first fetched from the server by id. API handlers are added on activation and on
 * selection, and removed on return to the list or when the article load finishes. A full-screen
 * loader covers each request.
 */
using System.Collections.Generic;
using static AM; // AM is the API root class
using APIJSON;
using APIJSON.GAZETTE;
using UnityEngine;

public abstract class GazetteCat : SideOverlayCat
{
	[SerializeField]
	private Helper.GridWithScrollView _grid = default;

	[SerializeField]
	private GameObject _gazetteList = default;

	[SerializeField]
	private GazetteDetail _detail = default;

	[SerializeField]
	private GameObject _prefab = default;

	[SerializeField]
	private GameObject _empty = default;

	protected Gazette _gazette;

	protected abstract CompanyEvent[] GetEventType();
	protected abstract bool IsActive();

	public override void Toggle(bool isActive)
	{
		base.Toggle(isActive);
		if (isActive)
		{
			// These subscriptions are removed in ReturnToList, which runs when the category is
			// deactivated.
			AM.API.Gazette.OnGazetteArticlesRequestFinished += OnGazetteArticlesRequestFinished;
			AM.API.User.OnBadConnection += HandleOnBadConnection;
			RequestGazette();
		}
		else
		{
			ReturnToList();
		}
	}

	private void RequestGazette()
	{
		AM.API.Gazette.RequestGazetteArticles();
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
	}

	private void HandleOnBadConnection()
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		// The popup retries by calling RequestGazette again, which restarts the loader.
		ErrorPopup.DisplayConnectionError(RequestGazette);
	}

	private void OnGazetteArticlesRequestFinished(GazetteRequest gazetteRequest)
	{
		// A status of 0 means the request failed; once the error popup closes, the parent overlay
		// panel closes too.
		if (gazetteRequest.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(gazetteRequest);
			ErrorPopup.Instance.AddActionOnClose(() => { Parent.overlayPanel.CloseIfOpened(); });
			return;
		}

		_gazette = gazetteRequest.gazette;
		DisplayEvents(GetEventType());
	}

	private void DisplayEvents(CompanyEvent[] companyEvent)
	{
		_grid.Clear();
		// The empty placeholder shows only when the subclass returns no events.
		_empty.SetActive(companyEvent.Length == 0);

		for (int i = 0; i < companyEvent.Length; i++)
		{
			KeyValuePair<GazetteElement, GameObject> element = _grid.AddGameObject<GazetteElement>(_prefab);
			var e = companyEvent[i];
			// Naming each element by its index lets SortRules restore the source order, e.g.
			// elements named 2, 0, 1 sort back to 0, 1, 2.
			element.Value.name = i.ToString();
			// Copying into the local e gives each lambda its own event rather than the shared loop
			// index.
			element.Key.Init(e, () => { SelectEvent(e); });
		}
		_grid.SetSortingMode(UIGrid.Sorting.Custom);
		_grid.SetCustomSorting(SortRules);
		_grid.Sort();
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	private void SelectEvent(CompanyEvent companyEvent)
	{
		// Unread articles are loaded from the server before display; read ones open the detail
		// view at once.
		if (companyEvent.isNewArticleForPlayer)
		{
			AM.API.Gazette.OnGazetteNewArticlesRequestFinished += OnLoadNewArticleFinished;
			AM.API.Gazette.OnGazetteNewArticlesRequestFailed += OnLoadNewArticleFailed;
			AM.API.User.OnBadConnection += HandleOnBadConnection;
			FullScreenLoader.InfiniteLoader.StaticBeginLoading();
			AM.API.Gazette.RequestGazetteNewArticles(companyEvent.id);
		}
		else
		{
			_detail.gameObject.SetActive(true);
			_detail.Init(companyEvent, IsActive());
			_gazetteList.gameObject.SetActive(false);
		}
	}

	private void OnLoadNewArticleFinished(ArticleRequest articleRequest)
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		AM.API.Gazette.OnGazetteNewArticlesRequestFinished -= OnLoadNewArticleFinished;
		AM.API.Gazette.OnGazetteNewArticlesRequestFailed -= OnLoadNewArticleFailed;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;

		// A nonzero status is success: the fetched article is shown and gazette badges refresh.
		if (articleRequest.status != 0)
        {
            _detail.gameObject.SetActive(true);
            _detail.Init(articleRequest.article, IsActive());
            _gazetteList.gameObject.SetActive(false);
			LoadingHandler.Instance.gameNotificationHandler.AllGazetteReaded();
			BadgesManager.RefreshBadges();
        }
		else
		{
			ErrorPopup.DisplayErrorFromServer(articleRequest);
        }
	}

	private void OnLoadNewArticleFailed(string error)
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		ErrorPopup.DisplayErrorWithContent(error);
	}

	public void ReturnToList()
	{
		AM.API.Gazette.OnGazetteArticlesRequestFinished -= OnGazetteArticlesRequestFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		_detail.gameObject.SetActive(false);
		_gazetteList.gameObject.SetActive(true);
		_detail.Unsubscribe();
	}

	private int SortRules(Transform x, Transform y)
	{
		return int.Parse(x.name) > int.Parse(y.name) ? 1 : -1;
	}
}
