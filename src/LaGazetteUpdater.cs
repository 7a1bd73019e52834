/*
 * Builds a popup that lists news articles from a gazette API response in three tabs, keyed
 * "AVenir" (publishedEvents), "ALaUne" (currentEvents) and "Archive" (oldEvents). Init subscribes
 * to the articles response and sends the request. The response handler spawns one prefab per
 * event, chains the articles vertically and wires each "see more" button either to expand and
 * collapse the article or, for articles flagged new, to fetch their full content first. The
 * articles dictionary maps tab keys to spawned articles, and the reactions dictionary maps
 * reaction objects to server ids. Each request subscribes its handlers just before it is sent and
 * removes them when it finishes or fails, and Close removes any that are left.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.GAZETTE;

/// <summary>
/// The articles and reactions dictionaries are created in SetParameters, so it must have run before
/// the articles response arrives or a tab button is clicked.
/// </summary>
public class LaGazetteUpdater : AMPopup
{
    /// <summary>
    /// Spawned once per event under a tab container. The code expects it to carry UISprite,
    /// UIAnchor, TweenHeight and Article components, plus the children "VoirPlusButton",
    /// "VoirPlusButton/Label", "Article Head/Date", "Article Title", "Article SubTitle", "IsNew"
    /// and "Contenu".
    /// </summary>
    [SerializeField]
    private GameObject articlePrefab;

    /// <summary>
    /// Pairs a spawned article with its expanded state. OpenArticle and CloseAllArticle flip
    /// articleOpen, and EnableContenuArticle reads it when a height tween ends.
    /// </summary>
    private class ArticleData
    {
        public ArticleData(GameObject _article)
        {
            article = _article;
            articleOpen = false;
        }

        public GameObject article { get; private set; }
        public Boolean articleOpen;
    }

    /// <summary>
    /// Keys are "AVenir", "ALaUne" and "Archive", each added once by the articles response handler.
    /// A list index equals the event's index in its response array, and the button closures capture
    /// that same index.
    /// </summary>
    private Dictionary<string, List<ArticleData>> articles;
    /// <summary>
    /// Maps GetInstanceID of a spawned reaction GameObject to the server's reaction id. It is
    /// filled for AVenir articles at build time and for every article whose content is fetched
    /// later, and ReactionChoice reads it on click.
    /// </summary>
    private Dictionary<int, int> reactions;

    [SerializeField]
    private GameObject articleALaUne, articleArchive, articleAVenir;
    [SerializeField]
    private GameObject errorCurrent, errorArchive, errorAVenir;
    [SerializeField]
    private GameObject buttonALaUne, buttonArchive, buttonAVenir;

    /// <summary>
    /// True from Init until the articles response has been handled. While it is true, UpdateArticle
    /// ignores tab clicks, so no tab reads an articles key before that key exists.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// True while a reaction choice request is outstanding. If the popup closes before the success
    /// callback, Close sends a failure notification.
    /// </summary>
    private bool choiceSaving = false;

    /// <summary>
    /// Server id of the last chosen reaction, passed to the error handler if the choice request
    /// hits a bad connection.
    /// </summary>
    private int lastReactionID = -1;

    /// <summary>
    /// Counts articles flagged new whose content has not been fetched yet. They go up in
    /// SetArticleParameters and down after a successful fetch, and they drive the badge sprites.
    /// </summary>
    private int newArticleCurrentEvent = 0;
    private int newArticlePublishedEvent = 0;
    private int testDebug = 0;

    /// <summary>
    /// Together with the next three fields, this describes the one lazy article fetch in flight.
    /// The fetch callbacks receive only the response, so they find the article through these
    /// fields.
    /// </summary>
    private int lastArticleToLoadId = -1;
    private int lastArticleIndex = -1;
    private string lastArticleCat = String.Empty;
    private GameObject lastArticleToLoad;

    /// <summary>
    /// Allows only one lazy fetch at a time. LoadNewArticle returns at once while it is set.
    /// </summary>
    private Boolean alreadyLoaddingNewArticle = false;

    /// <summary>
    /// Points _loadingContainer at this popup so that the indicator spawned in LoadNewArticle is
    /// parented here. Each tab button passes its own key to UpdateArticle.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters ();
        _loadingContainer = gameObject;

        articles = new Dictionary<string, List<ArticleData>>();
        reactions = new Dictionary<int, int>();

        EventDelegate.Add(buttonALaUne.GetComponent<UIEventTrigger>().onClick, () => { UpdateArticle("ALaUne"); });
        EventDelegate.Add(buttonArchive.GetComponent<UIEventTrigger>().onClick, () => { UpdateArticle("Archive"); });
        EventDelegate.Add(buttonAVenir.GetComponent<UIEventTrigger>().onClick, () => { UpdateArticle("AVenir"); });
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, () =>
        {
            AMPopupManager.ClosePopup();
        });

        isLoading = false;
        choiceSaving = false;
    }

    /// <summary>
    /// Stores the count and shows the ALaUne tab badge when it is non-zero. The hamburger badge is
    /// only hidden here, once both counters are at or below zero; it is shown only by the articles
    /// response handler. For example, counters of 1 and 0 become 0 and 0 after the current article
    /// is fetched, and both badges hide.
    /// </summary>
    private void SetNewArticleCurrentEvent(int value)
    {
        newArticleCurrentEvent = value;
        // If some the new Articles has no opened yet
        if (value == 0)
        {
            buttonALaUne.transform.Find("newArticleSprite").gameObject.SetActive(false);
        }
        else
        {
            buttonALaUne.transform.Find("newArticleSprite").gameObject.SetActive(true);
        }
        // Signaled the new article in the Hamburger Menu
        if (newArticleCurrentEvent <= 0 && newArticlePublishedEvent <= 0)
        {
            transform.Find("HamburgerMenu/HamburgerButton/newArticleSprite").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same as SetNewArticleCurrentEvent, but for the AVenir tab badge and the published counter.
    /// </summary>
    private void SetNewArticlePublishedEvent(int value)
    {
        newArticlePublishedEvent = value;
        // If some the new Articles has no opened yet
        if (value == 0)
        {
            buttonAVenir.transform.Find("newArticleSprite").gameObject.SetActive(false);
        }
        else
        {
            buttonAVenir.transform.Find("newArticleSprite").gameObject.SetActive(true);
        }
        // Signaled the new article in the Hamburger Menu
        if (newArticleCurrentEvent <= 0 && newArticlePublishedEvent <= 0)
        {
            transform.Find("HamburgerMenu/HamburgerButton/newArticleSprite").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles one article. Collapsing hides the content first, tweens the height back, sets the
    /// label to "+" and springs the scroll panel to the article's y so the view follows it. The
    /// panel is reached through articleALaUne's parent for every tab key. Expanding sets the flag
    /// before the tween starts so that EnableContenuArticle sees it as true when the tween
    /// finishes. The tween target is taken from Article.size, and the tween is reset so it always
    /// grows from its start height.
    /// </summary>
    public void OpenArticle(string key, int indiceArticle)
    {
        if(articles[key][indiceArticle].articleOpen) {
            articles[key][indiceArticle].article.GetComponent<Article>().OpenArticle(false);
            articles[key][indiceArticle].article.GetComponent<TweenHeight>().PlayReverse();
            articles[key][indiceArticle].article.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label") + " +";
            articleALaUne.transform.parent.GetComponent<SpringPanel>().target = new Vector3(0f, articles[key][indiceArticle].article.transform.position.y, 0f);
            articleALaUne.transform.parent.GetComponent<SpringPanel>().enabled = true;
            articles[key][indiceArticle].articleOpen = false;
        }
        else {
            articles[key][indiceArticle].articleOpen = true;
            // The target height is read on each open, so a size that changed after the content
            // loaded is used.
            articles[key][indiceArticle].article.GetComponent<TweenHeight>().to = articles[key][indiceArticle].article.GetComponent<Article>().size;
            articles[key][indiceArticle].article.GetComponent<TweenHeight>().ResetToBeginning();
            articles[key][indiceArticle].article.GetComponent<TweenHeight>().PlayForward();
            articles[key][indiceArticle].article.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label") + " -";
        }
    }

    /// <summary>
    /// Called when an article's TweenHeight finishes, in either direction. Content is shown only
    /// when the article is marked open, so the end of a collapse tween does not show it again.
    /// </summary>
    public void EnableContenuArticle(string key, int indice)
    {
        Debug.Log(indice);
        if(articles[key][indice].articleOpen) {
            articles[key][indice].article.GetComponent<Article>().OpenArticle(true);
        }
    }

	/// <summary>
	/// The indicator is spawned only if none exists. The response handler is subscribed before the
	/// request is sent, and the bad-connection handler for this request is removed again in the
	/// response handler and in Close.
	/// </summary>
	public override void Init()
    {
        base.Init();

        if(_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1f, 11000);
        }

        PlayerPrefs.SetString("MDJGazetteDisplayed", "true");
        BugHandler.SetCurrentPosition("La Gazette");
        isLoading = true;
		AM.API.Gazette.OnGazetteArticlesRequestFinished += OnGazetteArticlesRequestFinished;
        gameObject.SetActive(true);
        transform.localPosition = new Vector3((AMTools.isHD ? 4096 : 2048), (AMTools.isHD ? -75 : -37), 0);
        AM.API.Gazette.RequestGazetteArticles();
        MainRouter.Bars.PlayTweenForward();
        // liste des erreurs
        AM.API.User.OnBadConnection += HandleOnBadConnection;
	}

    /// <summary>
    /// Destroys any remaining indicator and removes every handler this popup may have added. If a
    /// reaction choice is still saving at close, a failure notification is sent.
    /// </summary>
    public override void Close()
    {
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        if (choiceSaving)
        {
            MainRouter.Instance.gazetteNotificationHandler.NotifyFailed();
        }

        AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished -= OnReactionChoiceRequestFinished;
        AM.API.Gazette.OnGazetteArticlesRequestFinished -= OnGazetteArticlesRequestFinished;
        AM.API.Gazette.OnGazetteNewArticlesRequestFinished -= OnLoadNewArticleFinished;
        AM.API.Gazette.OnGazetteNewArticlesRequestFailed -= OnLoadNewArticleFailed;

        // liste des erreurs
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionReactionChoiceRequest;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionNewArticleRequest;
    }

    /// <summary>
    /// buttonName must be one of the three articles keys. The chosen tab's error label is only
    /// turned on when its list is empty, and the other two error labels are hidden. Both the sprite
    /// color and UIButton.defaultColor are set so the highlight survives hover and press color
    /// resets. Finally the tab's open articles are collapsed and the scroll view is reset.
    /// </summary>
    private void UpdateArticle(string buttonName)
    {
        if (isLoading) return;
        if (buttonName == "ALaUne")
        {
            errorArchive.SetActive(false);
            errorAVenir.SetActive(false);
            if (articles["ALaUne"].Count == 0)
            {
                errorCurrent.SetActive(true);
            }
            articleALaUne.SetActive(true);
            articleAVenir.SetActive(false);
            articleArchive.SetActive(false);
            buttonALaUne.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            buttonALaUne.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            buttonAVenir.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonAVenir.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonArchive.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonArchive.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        }
        else if (buttonName == "Archive")
        {
            errorCurrent.SetActive(false);
            errorAVenir.SetActive(false);
            if (articles["Archive"].Count == 0)
            {
                errorArchive.SetActive(true);
            }
            articleALaUne.SetActive(false);
            articleAVenir.SetActive(false);
            articleArchive.SetActive(true);
            buttonALaUne.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonALaUne.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonAVenir.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonAVenir.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonArchive.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            buttonArchive.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        }
        else if (buttonName == "AVenir")
        {
            errorCurrent.SetActive(false);
            errorArchive.SetActive(false);
            if (articles["AVenir"].Count == 0)
            {
                errorAVenir.SetActive(true);
            }
            articleALaUne.SetActive(false);
            articleAVenir.SetActive(true);
            articleArchive.SetActive(false);
            buttonALaUne.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonALaUne.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonAVenir.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            buttonAVenir.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            buttonArchive.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            buttonArchive.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        }

        // Collapsing runs before ResetPosition, so the scroll view is reset against collapsed
        // heights.
        CloseAllArticle(buttonName);
        articleALaUne.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Collapses every open article in one tab without moving the spring panel, because
    /// UpdateArticle resets the scroll view right after. In HD, the sprite is first set back to
    /// 1680x280.
    /// </summary>
    private void CloseAllArticle(string buttonName)
    {
        for (int i = 0; i < articles[buttonName].Count; i++) {
            if(articles[buttonName][i].articleOpen) {
                if(AMTools.isHD) {
                    articles[buttonName][i].article.GetComponent<UISprite>().SetDimensions(1680,280);
                }
                articles[buttonName][i].article.GetComponent<Article>().OpenArticle(false);
                articles[buttonName][i].article.GetComponent<TweenHeight>().PlayReverse();
                articles[buttonName][i].article.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label") + " +";
                articles[buttonName][i].articleOpen = false;
            }
        }
    }

    /// <summary>
    /// Builds all three tabs from one response. The three loops share one pattern: spawn the
    /// prefab, fill it, place it, wire its button and height tween, and record it. The counters are
    /// incremented inside SetArticleParameters during the loops, so the badge checks after each
    /// loop see final counts. Dictionary.Add throws on an existing key, so this runs once per
    /// popup, and it unsubscribes itself at the end.
    /// </summary>
    private void OnGazetteArticlesRequestFinished(GazetteRequest gazetteRequest)
    {
        // The hamburger menu state is switched only when HamburgerMenu reports enough room to fit
        // it open.
        if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()) {
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
        }
        Debug.Log("Get Article Finished");
        List<ArticleData> listArticleBufferAVenir = new List<ArticleData>();
        if (gazetteRequest.gazette.publishedEvents != null)
        {
            for (var i = 0; i < gazetteRequest.gazette.publishedEvents.Length; i++)
            {
                // The loop variable is copied because a C# for variable is shared across
                // iterations. Without the copy, every closure would see the final value of i.
                int indice = i;
                GameObject article = NGUITools.AddChild(articleAVenir, articlePrefab);
                if (AMTools.isHD)
                {
                    article.GetComponent<UISprite>().SetDimensions(1680, 280);
                }
                SetArticleParameters(article, gazetteRequest.gazette.publishedEvents, indice, "publishedEvents");
                // Each later article is anchored to the one before it, so a height tween pushes
                // the following articles along. The first article is unanchored and placed by
                // hand, half its own height above the container origin.
                if (indice > 0)
                {
                    article.GetComponent<UIAnchor>().container = listArticleBufferAVenir[indice - 1].article;
                    article.GetComponent<UIAnchor>().enabled = true;
                }
                else
                {
                    article.GetComponent<UIAnchor>().enabled = false;
                    article.transform.localPosition = new Vector3(
                        0f,
                        article.GetComponent<UISprite>().localSize.y / 2,
                        0f
                    );
                }

                // Articles already read expand directly. Articles flagged new fetch their content
                // on the first click through LoadNewArticle, which later replaces this handler.
                if (!gazetteRequest.gazette.publishedEvents[indice].isNewArticleForPlayer)
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        OpenArticle("AVenir", indice);
                    });
                }
                else
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        LoadNewArticle(article, gazetteRequest.gazette.publishedEvents[indice].id, indice, "AVenir");
                    });
                }

                // Runs after both the open and the close tween. EnableContenuArticle decides from
                // articleOpen whether to show the content.
                EventDelegate.Add(article.GetComponent<TweenHeight>().onFinished, () =>
                {
                    EnableContenuArticle("AVenir", indice);
                });

                listArticleBufferAVenir.Add(new ArticleData(article));
            }
        }
        if (newArticlePublishedEvent == 0)
        {
            buttonAVenir.transform.Find("newArticleSprite").gameObject.SetActive(false);
        }
        articles.Add("AVenir", listArticleBufferAVenir);
        if (articles["AVenir"].Count == 0)
        {
            errorAVenir.SetActive(true);
        }

        List<ArticleData> listArticleBufferAlaUne = new List<ArticleData>();
        if (gazetteRequest.gazette.currentEvents != null)
        {
            for (var i = 0; i < gazetteRequest.gazette.currentEvents.Length; i++)
            {
                int indice = i;
                GameObject article = NGUITools.AddChild(articleALaUne, articlePrefab);
                if (AMTools.isHD)
                {
                    article.GetComponent<UISprite>().SetDimensions(1680, 280);
                }
                SetArticleParameters(article, gazetteRequest.gazette.currentEvents, indice, "currentEvents");
                if (indice > 0)
                {
                    article.GetComponent<UIAnchor>().container = listArticleBufferAlaUne[indice - 1].article;
                    article.GetComponent<UIAnchor>().enabled = true;
                }
                else
                {
                    article.GetComponent<UIAnchor>().enabled = false;
                    article.transform.localPosition = new Vector3(
                        0f,
                        article.GetComponent<UISprite>().localSize.y / 2,
                        0f
                    );
                }

                if (!gazetteRequest.gazette.currentEvents[indice].isNewArticleForPlayer)
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        OpenArticle("ALaUne", indice);
                    });
                }
                else
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        LoadNewArticle(article, gazetteRequest.gazette.currentEvents[indice].id, indice, "ALaUne");
                    });
                }

                EventDelegate.Add(article.GetComponent<TweenHeight>().onFinished, () =>
                {
                    EnableContenuArticle("ALaUne", indice);
                });
                listArticleBufferAlaUne.Add(new ArticleData(article));
            }
        }
        if (newArticleCurrentEvent == 0)
        {
            buttonALaUne.transform.Find("newArticleSprite").gameObject.SetActive(false);
        }
        articles.Add("ALaUne", listArticleBufferAlaUne);

        List<ArticleData> listArticleBufferArchive = new List<ArticleData>();
        if (gazetteRequest.gazette.oldEvents != null)
        {
            for (var i = 0; i < gazetteRequest.gazette.oldEvents.Length; i++)
            {
                int indice = i;
                GameObject article = NGUITools.AddChild(articleArchive, articlePrefab);
                if (AMTools.isHD)
                {
                    article.GetComponent<UISprite>().SetDimensions(1680, 280);
                }
                SetArticleParameters(article, gazetteRequest.gazette.oldEvents, indice, "oldEvents");
                if (indice > 0)
                {
                    article.GetComponent<UIAnchor>().container = listArticleBufferArchive[indice - 1].article;
                    article.GetComponent<UIAnchor>().enabled = true;
                }
                else
                {
                    article.GetComponent<UIAnchor>().enabled = false;
                    article.transform.localPosition = new Vector3(
                        0f,
                        article.GetComponent<UISprite>().localSize.y / 2,
                        0f
                    );
                }

                if (!gazetteRequest.gazette.oldEvents[indice].isNewArticleForPlayer)
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        OpenArticle("Archive", indice);
                    });
                }
                else
                {
                    EventDelegate.Add(article.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        LoadNewArticle(article, gazetteRequest.gazette.oldEvents[indice].id, indice, "Archive");
                    });
                }

                EventDelegate.Add(article.GetComponent<TweenHeight>().onFinished, () =>
                {
                    EnableContenuArticle("Archive", indice);
                });

                listArticleBufferArchive.Add(new ArticleData(article));
            }
        }
        articles.Add("Archive", listArticleBufferArchive);

        if (newArticlePublishedEvent == 0)
        {
            buttonAVenir.transform.Find("newArticleSprite").gameObject.SetActive(false);
        }

        if (articles["AVenir"].Count == 0)
        {
            errorAVenir.SetActive(true);
        }

        // The indicator spawned in Init is removed only after all three tabs are built.
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        // This is the only place that turns the hamburger badge on. The two setters can only turn
        // it off.
        if (newArticleCurrentEvent != 0 || newArticlePublishedEvent != 0)
        {
            transform.Find("HamburgerMenu/HamburgerButton/newArticleSprite").gameObject.SetActive(true);
        }

		AM.API.Gazette.OnGazetteArticlesRequestFinished -= OnGazetteArticlesRequestFinished;
        // liste des erreurs
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        // Unlocks the tab buttons.
        isLoading = false;
    }

    /// <summary>
    /// Fills one article from events[indice]. The date label comes from a localized template whose
    /// #STARTDATE, #HOURSTART, #ENDDATE and #HOUREND placeholders are replaced with SplitDate
    /// parts. Content and reactions are built only for articles not flagged new. For new ones, the
    /// matching counter is raised instead; a new oldEvents article raises neither counter.
    /// </summary>
    private void SetArticleParameters(GameObject article, CompanyEvent[] events, int indice, string typeEvent)
    {
        string[] date1 = SplitDate(events[indice].startPublishDate.date);
        string[] date2 = SplitDate(events[indice].endPublishDate.date);
        string date = I2.Loc.ScriptLocalization.Get("Prefab/Article/ArticleHead/Date");
        date = date.Replace("#STARTDATE", date1[0]);
        date = date.Replace("#HOURSTART", date1[1]);
        date = date.Replace("#ENDDATE", date2[0]);
        date = date.Replace("#HOUREND", date2[1]);
        article.transform.Find("Article Head/Date").GetComponent<UILabel>().text = date;
        article.transform.Find("Article Title").GetComponent<UILabel>().text = events[indice].title;
        article.transform.Find("Article SubTitle").GetComponent<UILabel>().text = events[indice].subtitle;
        article.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label") + " +";
        article.GetComponent<Article>().url = events[indice].image;
        // Initialize is called after url is assigned, since url is set on the component just
        // before.
        article.GetComponent<Article>().Initialize();

        article.transform.Find("IsNew").gameObject.SetActive(events[indice].isNewArticleForPlayer);
        if (AMTools.isHD)
        {
            article.transform.Find("VoirPlusButton").GetComponent<UISprite>().SetDimensions(204,94);
        }
        else
        {
            article.transform.Find("VoirPlusButton").GetComponent<UISprite>().SetDimensions(102,47);
        }

        if (!events[indice].isNewArticleForPlayer)
        {
            // Converts the server's HTML-like tags to NGUI BBCode. For example, "<b>Hi</b><br>"
            // becomes "[b]Hi[/b]" plus a newline, and <a href="X"target="_blank">T</a> becomes
            // [url=X][009fff][u]T[/u][-][/url]. The link pattern matches only when target= follows
            // the closing quote with no space. %director% is filled with
            // ResumeCompagnie.DirectorName.
            string bufferDescription = events[indice].description.Replace("<br>", "\n")
                        .Replace("<b>", "[b]")
                        .Replace("</b>", "[/b]")
                        .Replace("<u>", "[u]")
                        .Replace("</u>", "[/u]")
                        .Replace("<i>", "[i]")
                        .Replace("</i>", "[/i]")
                        .Replace("<a href=\"", "[url=")
                        .Replace("\"target=\"_blank\">", "][009fff][u]")
                        .Replace("</a>", "[/u][-][/url]")
                        .Replace("%director%", ResumeCompagnie.DirectorName);
            article.GetComponent<Article>().articleDescription = bufferDescription;
            article.GetComponent<Article>().LoadArticleContenus();


            for (int d = 0; d < events[indice].reactions.Length; d++)
            {
                GameObject objReaction = article.GetComponent<Article>().LoadArticleReaction(events[indice].reactions[d]);

                // Only publishedEvents reactions stay clickable and are registered in reactions.
                // Reactions of current and old events are read-only: the one that is not selected
                // is dimmed to alpha 0.5, the selected one is checked, and their trigger, scale
                // and collider are all disabled.
                if (typeEvent != "oldEvents" && typeEvent != "currentEvents")
                {
                    // GetInstanceID is the key, so the click closure can look up the server id
                    // from the clicked object.
                    reactions.Add(objReaction.GetInstanceID(), events[indice].reactions[d].id);

                    if (events[indice].reactions[d].id == events[indice].selectedReactionId)
                    {
                        objReaction.transform.Find("ButtonBackground/Button").GetComponent<UISprite>().spriteName = "coche_rempli";
                    }

                    EventDelegate.Add(objReaction.transform.Find("ButtonBackground").GetComponent<UIEventTrigger>().onClick, () =>
                    {
                        ReactionChoice(article.transform.Find("Contenu"), objReaction.GetInstanceID());
                    });
                }
                else
                {
                    if (events[indice].reactions[d].id != events[indice].selectedReactionId)
                    {
                        objReaction.GetComponent<UIWidget>().alpha = 0.5f;
                    }
                    else
                    {
                        objReaction.transform.Find("ButtonBackground/Button").GetComponent<UISprite>().spriteName = "coche_rempli";
                    }
                    objReaction.transform.Find("ButtonBackground").GetComponent<UIEventTrigger>().enabled = false;
                    objReaction.transform.Find("ButtonBackground").GetComponent<UIButtonScale>().enabled = false;
                    objReaction.transform.Find("ButtonBackground").GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
        else if (typeEvent == "publishedEvents")
        {
            SetNewArticlePublishedEvent(newArticlePublishedEvent + 1);
        }
        else if (typeEvent == "currentEvents")
        {
            SetNewArticleCurrentEvent(newArticleCurrentEvent + 1);
        }
    }

    /// <summary>
    /// Expects "date time" separated by the first space, optionally with a fractional part after a
    /// dot. tab[1] keeps the leading space, and the dot and everything after it are removed, so "
    /// 12:30:00.000" becomes " 12:30:00". A value with no space makes IndexOf return -1, and
    /// Substring then throws.
    /// </summary>
    private String[] SplitDate(String date) {
        String[] tab = new String[2];
        tab[0] = date.Substring(0, date.IndexOf(' ')); // the date
        // Reformats the date part through AMTools and keeps as many characters as the raw date
        // part had.
        tab[0] = AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(tab[0])).Substring(0, date.IndexOf(' '));
        tab[1] = date.Substring(date.IndexOf(' '), date.Length - date.IndexOf(' ')); // the time
        if(tab[1].IndexOf('.') != -1) {
            tab[1] = tab[1].Remove(tab[1].IndexOf('.'));
        }

        return tab;
    }

    /// <summary>
    /// Scans children of the article's Contenu whose name contains "Reaction". The clicked one is
    /// checked and the others are unchecked, so at most one appears selected. The choice is sent to
    /// the server, and choiceSaving stays true until the success callback.
    /// </summary>
    private void ReactionChoice(Transform contenu, int idReactionObj)
    {
        foreach (Transform d in contenu)
        {
            if (d.name.Contains("Reaction"))
            {
                if (d.gameObject.GetInstanceID() == idReactionObj)
                {
                    lastReactionID = reactions[idReactionObj];
                    d.Find("ButtonBackground/Button").GetComponent<UISprite>().spriteName = "coche_rempli";
                    choiceSaving = true;
                    AM.API_INSTANCE.Gazette.GiveGazetteReactionChoice(lastReactionID);
                    // Removing the handler before adding it keeps repeated clicks from stacking
                    // several copies of the handler.
                    AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished -= OnReactionChoiceRequestFinished;
                    AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished += OnReactionChoiceRequestFinished;

                    // liste des erreurs
                    AM.API.User.OnBadConnection -= HandleOnBadConnectionReactionChoiceRequest;
                    AM.API.User.OnBadConnection += HandleOnBadConnectionReactionChoiceRequest;
                }
                else
                {
                    d.Find("ButtonBackground/Button").GetComponent<UISprite>().spriteName = "coche_vide";
                }
            }
        }

    }

    /// <summary>
    /// Success path of a reaction choice: both handlers are removed, a success notification is sent
    /// and the saving flag is cleared.
    /// </summary>
    private void OnReactionChoiceRequestFinished()
    {
        AM.API_INSTANCE.Gazette.OnGazetteReactionChoiceRequestFinished -= OnReactionChoiceRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionReactionChoiceRequest;
        MainRouter.Instance.gazetteNotificationHandler.NotifySuccess();
        choiceSaving = false;
    }

    /// <summary>
    /// Starts the content fetch for an article flagged new. Its context is stored in the last*
    /// fields for the callbacks, and the button's collider is disabled until a callback re-enables
    /// it. Calls made while another fetch runs are dropped.
    /// </summary>
    private void LoadNewArticle(GameObject article, int articleID, int articleIndex, string articleCat)
    {
        if(alreadyLoaddingNewArticle) return;

        lastArticleToLoad = article;
        lastArticleToLoadId = articleID;
        lastArticleIndex = articleIndex;
        lastArticleCat = articleCat;

        alreadyLoaddingNewArticle = true;
        lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<BoxCollider>().enabled = false;
        if(_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
        }
        AM.API.Gazette.OnGazetteNewArticlesRequestFinished += OnLoadNewArticleFinished;
        AM.API.Gazette.OnGazetteNewArticlesRequestFailed += OnLoadNewArticleFailed;
        // liste des erreurs
        AM.API.User.OnBadConnection += HandleOnBadConnectionNewArticleRequest;
        AM.API.Gazette.RequestGazetteNewArticles(articleID);
    }

    /// <summary>
    /// A status of 0 is treated like a failure: the message is shown as content, and the button
    /// becomes a reload button. Any other status fills the content and reactions, clears IsNew,
    /// rewires the button to a plain toggle, opens the article and lowers the tab's new-article
    /// counter. Both paths re-enable the button, remove the handlers and clear the busy flag.
    /// </summary>
    private void OnLoadNewArticleFinished(ArticleRequest articleRequest)
    {
        if (articleRequest.status == 0)
        {
            lastArticleToLoad.GetComponent<Article>().articleDescription = articleRequest.message;
            lastArticleToLoad.GetComponent<Article>().LoadArticleContenus();
            OpenArticle(lastArticleCat, lastArticleIndex);

            // Set after OpenArticle, which writes "-" to the same label, so the Label2 text is
            // what stays visible.
            lastArticleToLoad.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label2");
            lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick.Clear();

            // Ce qui ce passe si on veut recharger la page une fois en erreur
            GameObject tmpObj = lastArticleToLoad;
            int tmpId = lastArticleToLoadId;
            int tmpIndex = lastArticleIndex;
            string tmpCat = lastArticleCat;
            EventDelegate.Add(lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
            {
                ReloadNewArticle(tmpObj, tmpId, tmpIndex, tmpCat);
            });
        }
        else
        {
            string bufferDescription = articleRequest.article.description.Replace("<br>", "\n")
                .Replace("<b>", "[b]")
                .Replace("</b>", "[/b]")
                .Replace("<u>", "[u]")
                .Replace("</u>", "[/u]")
                .Replace("<i>", "[i]")
                .Replace("</i>", "[/i]")
                .Replace("<a href=\"", "[url=")
                .Replace("\"target=\"_blank\">", "][009fff][u]")
                .Replace("</a>", "[/u][-][/url]")
                .Replace("%director%", ResumeCompagnie.DirectorName);
            lastArticleToLoad.GetComponent<Article>().articleDescription = bufferDescription;
            lastArticleToLoad.GetComponent<Article>().LoadArticleContenus();

            for (int a = 0; a < articleRequest.article.reactions.Length; a++)
            {
                GameObject objReaction = lastArticleToLoad.GetComponent<Article>().LoadArticleReaction(articleRequest.article.reactions[a]);
                // Reactions of ALaUne and Archive articles are made read-only here, just as in
                // SetArticleParameters. Every reaction is still registered in reactions and given
                // a click closure.
                if (lastArticleCat == "Archive" || lastArticleCat == "ALaUne")
                {
                    objReaction.transform.Find("ButtonBackground").GetComponent<UIEventTrigger>().enabled = false;
                    objReaction.transform.Find("ButtonBackground").GetComponent<UIButtonScale>().enabled = false;
                    objReaction.transform.Find("ButtonBackground").GetComponent<BoxCollider>().enabled = false;
                }
                reactions.Add(objReaction.GetInstanceID(), articleRequest.article.reactions[a].id);
                if(articleRequest.article.reactions[a].id == articleRequest.article.selectedReactionId) {
                    objReaction.transform.Find("ButtonBackground/Button").GetComponent<UISprite>().spriteName = "coche_rempli";
                }
                else if (lastArticleCat == "Archive" || lastArticleCat == "ALaUne") {
                    objReaction.GetComponent<UIWidget>().alpha = 0.5f;
                }

                // Copied for the same reason as the reload locals: the closure must keep pointing
                // at this article after the field changes.
                GameObject lastArticleToLoadCopy = lastArticleToLoad;
                EventDelegate.Add(objReaction.transform.Find("ButtonBackground").GetComponent<UIEventTrigger>().onClick, () =>
                {
                    ReactionChoice(lastArticleToLoadCopy.transform.Find("Contenu"), objReaction.GetInstanceID());
                });
            }

            lastArticleToLoad.transform.Find("IsNew").gameObject.SetActive(false);
            // Clears the fetch handler so that later clicks only expand and collapse the article,
            // which already has its content.
            lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick.Clear();

            int lastArticleIndexCopy = lastArticleIndex;
            string lastArticleCatCopy = lastArticleCat;
            EventDelegate.Add(lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
            {
                OpenArticle(lastArticleCatCopy, lastArticleIndexCopy);
            });
            OpenArticle(lastArticleCat, lastArticleIndex);

            // Archive has no counter, so a fetched Archive article changes no badge.
            if(lastArticleCat == "AVenir") {
                SetNewArticlePublishedEvent(newArticlePublishedEvent - 1);
            }
            else if (lastArticleCat == "ALaUne") {
                SetNewArticleCurrentEvent(newArticleCurrentEvent - 1);
            }
        }
        lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<BoxCollider>().enabled = true;


        AM.API.Gazette.OnGazetteNewArticlesRequestFinished -= OnLoadNewArticleFinished;
        // liste des erreurs
        AM.API.User.OnBadConnection -= HandleOnBadConnectionNewArticleRequest;
        AM.API.Gazette.OnGazetteNewArticlesRequestFailed -= OnLoadNewArticleFailed;
        alreadyLoaddingNewArticle = false;

        if(_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Resets the Article and toggles it closed, then fetches again. The reset and the toggle still
    /// happen if LoadNewArticle returns early because another fetch is in flight.
    /// </summary>
    private void ReloadNewArticle(GameObject article, int articleID, int articleIndex, string articleCat)
    {
        article.GetComponent<Article>().Reset();
        OpenArticle(articleCat, articleIndex);
        LoadNewArticle(article, articleID, articleIndex, articleCat);
    }

    /// <summary>
    /// Shows the error text as the article's content and turns the button into a reload button with
    /// captured copies of the context. It then undoes the busy state set in LoadNewArticle, just as
    /// the success path does.
    /// </summary>
    private void OnLoadNewArticleFailed(string error)
    {
        lastArticleToLoad.GetComponent<Article>().articleDescription = error;
        lastArticleToLoad.GetComponent<Article>().LoadArticleContenus();
        OpenArticle(lastArticleCat, lastArticleIndex);

        lastArticleToLoad.transform.Find("VoirPlusButton/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/Article/VoirPlusButton/Label2");
        lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick.Clear();

        // Ce qui ce passe si on veut recharger la page une fois en erreur
        GameObject tmpObj = lastArticleToLoad;
        int tmpId = lastArticleToLoadId;
        int tmpIndex = lastArticleIndex;
        string tmpCat = lastArticleCat;
        EventDelegate.Add(lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<UIEventTrigger>().onClick, () =>
        {
            ReloadNewArticle(tmpObj, tmpId, tmpIndex, tmpCat);
        });

        if(_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        AM.API.Gazette.OnGazetteNewArticlesRequestFinished -= OnLoadNewArticleFinished;
        AM.API.Gazette.OnGazetteNewArticlesRequestFailed -= OnLoadNewArticleFailed;
        // liste des erreurs
        AM.API.User.OnBadConnection -= HandleOnBadConnectionNewArticleRequest;
        lastArticleToLoad.transform.Find("VoirPlusButton").GetComponent<BoxCollider>().enabled = true;
        alreadyLoaddingNewArticle = false;
    }

    // erreur de connexaion pour la requete des articles
    private void HandleOnBadConnection()
    {
        // The "Request" value tells the error handler which call failed; this one is the initial
        // articles list.
        Hashtable dataRequest = new Hashtable ();
        dataRequest.Add ("Request", "LaGazetteArticle");
       
        MainRouter.ErrorHandler.OpenError (dataRequest);
    }
   
    // erreur de connexaion pour la requete du choix de reponse
    private void HandleOnBadConnectionReactionChoiceRequest()
    {

        Hashtable dataRequest = new Hashtable();
        // The reaction id from lastReactionID is included with the failed reaction choice request.
        dataRequest.Add ("Request", "LaGazetteReactionChoice");
        dataRequest.Add ("IDReaction", lastReactionID);
        MainRouter.ErrorHandler.OpenError (dataRequest);
    }

    // erreur de connexaion pour la requete d'un nouvel article
    private void HandleOnBadConnectionNewArticleRequest()
    {

        Hashtable dataRequest = new Hashtable();
        // The article id from lastArticleToLoadId is included with the failed content fetch.
        dataRequest.Add ("Request", "LaGazetteNewArticles");
        dataRequest.Add ("IDArticle", lastArticleToLoadId);
        MainRouter.ErrorHandler.OpenError (dataRequest);
    }
}
