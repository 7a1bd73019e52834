/*
 * A list entry that cross-fades between a main widget and a detail widget over 0.2 seconds, driven
 * by its detail and back buttons.
 */
using DG.Tweening;
using UnityEngine;

public class DetailedListEntry : StandardListEntry
{
    public UIButton DetailButton;

    public UIButton BackButton;

    public UIWidget MainWidget;

    public UIWidget DetailWidget;

    private Tween _currentMainTween;

    private Tween _currentDetailTween;

    private void Start()
    {
        EventDelegate.Add(DetailButton.onClick, DisplayDetail);
        EventDelegate.Add(BackButton.onClick, DisplayMain);
    }

    /// <summary>
    /// Kills both running tweens first so rapid clicks never leave two tweens driving the same
    /// alpha. The main widget is deactivated only once its fade-out completes, while the detail
    /// widget is activated as soon as its fade-in starts.
    /// </summary>
    public void DisplayDetail()
    {
        _currentMainTween?.Kill();
        _currentDetailTween?.Kill();
        _currentMainTween = DOTween.To(() => MainWidget.alpha, delegate (float x)
        {
            MainWidget.alpha = x;
        }, 0f, 0.2f).OnComplete(delegate
        {
            // The widget may already be destroyed by the time the tween completes, so it is
            // checked before use.
            if (MainWidget != null)
            {
                MainWidget.gameObject.SetActive(value: false);
            }
        }).SetEase(Ease.InOutQuad);
        _currentDetailTween = DOTween.To(() => DetailWidget.alpha, delegate (float x)
        {
            DetailWidget.alpha = x;
        }, 1f, 0.2f).OnStart(delegate
        {
            if (DetailWidget != null)
            {
                DetailWidget.gameObject.SetActive(value: true);
            }
        }).SetEase(Ease.InOutQuad);
        // During a guided tour, opening the detail view requests the tutorial route and waits for
        // it to finish before the agenda's ended objectives are requested.
        if (GuidedTourManager.Instance.InProgress)
        {
            AM.API.Agenda.OnRequestRouteFinished += OnRequestRouteFinished;
            AM.API.Agenda.RequestRoute("tuto_3.0_followTheGuide1_aircraftDetail");
        }
    }

    private void OnRequestRouteFinished()
    {
        // Unsubscribes itself first, so each subscription runs only once.
        AM.API.Agenda.OnRequestRouteFinished -= OnRequestRouteFinished;
        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

    /// <summary>
    /// The reverse of DisplayDetail: the main widget is shown when its fade-in starts and the
    /// detail widget is hidden once its fade-out completes.
    /// </summary>
    public void DisplayMain()
    {
        _currentMainTween?.Kill();
        _currentDetailTween?.Kill();
        _currentMainTween = DOTween.To(() => MainWidget.alpha, delegate (float x)
        {
            MainWidget.alpha = x;
        }, 1f, 0.2f).OnStart(delegate
        {
            if (MainWidget != null)
            {
                MainWidget.gameObject.SetActive(value: true);
            }
        }).SetEase(Ease.InOutQuad);
        _currentDetailTween = DOTween.To(() => DetailWidget.alpha, delegate (float x)
        {
            DetailWidget.alpha = x;
        }, 0f, 0.2f).OnComplete(delegate
        {
            if (DetailWidget != null)
            {
                DetailWidget.gameObject.SetActive(value: false);
            }
        }).SetEase(Ease.InOutQuad);
    }
}
