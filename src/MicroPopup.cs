/*
 * Base for small overlay popups. Open activates the root, pushes an entry onto a static stack that
 * pairs this popup with the AMPopup current at that moment, applies the header, and plays a
 * DOTween scale-and-fade sequence. The close variants either play the reverse sequence or disable
 * at once, may run registered close callbacks, and prompt a parent guided tour. The stack entry is
 * removed only when DisableRoot runs, at the end of the closing scale tween or immediately in
 * CloseWithoutAnimation. ReturnButtonUse sends the back action to the top entry.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class MicroPopup : MonoBehaviour, I_InstantiablePopup
{
    [Header("Micro Popup")]
    public GameObject RootObject;

    public UIWidget BackgroundWidget;
    protected UIButton BackgroundWidgetButton;

    public bool backgroundShouldTakeWholeScreen = true;
    
    public UIWidget CloseWidget;
    protected UIButton CloseWidgetButton;

    /// <summary>
    /// Filled by AddCloseAction and run by Close in insertion order; every close variant clears the
    /// list, so callbacks must be added again for each opening.
    /// </summary>
    private List<EventDelegate.Callback> _closeCallbacks = new List<EventDelegate.Callback>();
    
    /// <summary>
    /// One sequence at a time: each open or close kills the previous sequence if it is still
    /// playing before building a new one.
    /// </summary>
    private Sequence _animationSequence;

    public Header.SimpleHeaderInfo HeaderInfo;

    public UILabel ContentUILabel;

    protected const float FADE_DURATION = 0.25f;

    [Header("Guided Tour")][SerializeField]
    private GuidedTourScreen _guidedTourParentScreen;

    /// <summary>
    /// Static stack shared by all micro popups, with the topmost popup as the last entry; opening a
    /// popup twice without closing adds two entries.
    /// </summary>
    protected static List<OpenPopupInfo> _currentPopups = new List<OpenPopupInfo>();

    protected static MicroPopup currentPopup => _currentPopups.Count > 0 ? _currentPopups[_currentPopups.Count - 1].microPopup : null;
    protected static AMPopup associatedPopup => _currentPopups.Count > 0 ? _currentPopups[_currentPopups.Count - 1].associatedPopup : null;

    /// <summary>
    /// True when the stack is not empty and either no popup manager exists or the manager's current
    /// popup is the one recorded when the top micro popup opened, so a micro popup counts as hidden
    /// while another screen covers its own.
    /// </summary>
    public static bool IsMicroPopupOpen => currentPopup!=null && (AMPopupManager.instance == null || associatedPopup == AMPopupManager.instance.GetCurrentPopup());

    private const float ScaleInDuration = 0.3f;
    protected const float ScaleOutDuration = 0.15f;
    
    private Vector3 scaleOutVector = new Vector3(0.8f,0.8f,0.8f), scaleInVector = new Vector3(0.85f, 0.85f,0.85f) ;

    private GuidedTourScreen _guidedTourScreen;
    
    protected struct OpenPopupInfo
    {
        public MicroPopup microPopup;
        public AMPopup associatedPopup;

        public OpenPopupInfo(MicroPopup micro, AMPopup associated)
        {
            microPopup = micro;
            associatedPopup = associated;
        }
    }

    private void Awake()
    {
        _guidedTourScreen = GetComponent<GuidedTourScreen>();

        // Subclasses may call InitBackgroundAndCloseButtons before Awake; this check avoids a
        // second lookup.
        if (!CloseWidgetButton)
        {
            InitBackgroundAndCloseButtons();
        }
    }

    protected void InitBackgroundAndCloseButtons()
    {
        if (BackgroundWidget!=null)
        {
            BackgroundWidgetButton = BackgroundWidget.GetComponentInChildren<UIButton>();
        }

        if (CloseWidget!=null)
        {
            CloseWidgetButton = CloseWidget.GetComponentInChildren<UIButton>();
        }
    }

    void KillCurrentSequence()
    {
        if (_animationSequence!=null && _animationSequence.IsPlaying())
        {
            _animationSequence.Kill();
        }
    }

    public virtual void Open(string overrideTitleTranslationKey = "")
    {
        InitializePopup(overrideTitleTranslationKey);
        AnimatePopupOpening();

        if (gameObject.activeInHierarchy) 
            StartCoroutine(ShowGuidedTourIfNeededCoroutine());
    }

    protected virtual void InitializePopup(string overrideTitleTranslationKey)
    {
        if (!RootObject.activeSelf)
        {
            RootObject.SetActive(true);
        }
        
        // Records which manager popup was on top at opening for IsMicroPopupOpen; the recorded
        // value is null when no manager instance exists.
        _currentPopups.Add(new OpenPopupInfo(this, AMPopupManager.instance? AMPopupManager.instance.GetCurrentPopup() : null));
    
        if (!string.IsNullOrEmpty(overrideTitleTranslationKey))
        {
            HeaderInfo.HeaderTitleTranslationKey = overrideTitleTranslationKey;
        }

        HeaderInfo.ApplyHeader();

        if (backgroundShouldTakeWholeScreen)
        {
            // The backdrop is centred at the world origin and sized to twice the resolution plus
            // 10, so it covers the screen under UI scaling; for example, 1920×1080 gives
            // 3850×2170.
            Resolution currentResolution = PerformanceManager.OriginalResolution == null ? Screen.currentResolution : PerformanceManager.OriginalResolution.ResolutionValue;

            BackgroundWidget.transform.position = Vector3.zero;
            BackgroundWidget.height = currentResolution.height * 2 + 10;
            BackgroundWidget.width = currentResolution.width * 2 + 10;
        }
    }

    public virtual void UpdatePopupContentLabel(string content)
    {
        ContentUILabel.text = content;
    }

    public virtual void UpdatePopupContentLabelWithKey(string contentKey)
    {
        ContentUILabel.text = LocalizationManager.GetTermTranslation(contentKey);
    }

    protected virtual void AnimatePopupOpening()
    {
        InitializeAnimationSequence();
        
        // Content scales from 0.85 to 1 in 0.3 s with overshoot while the background fades from 0
        // to 0.7 in 0.25 s.
        StartContentScalingAnimationWithoutDelay(scaleInVector, Vector3.one, ScaleInDuration, 1, Ease.OutBack);
        StartFadingBackgroundAnimationWithoutDelay(0, 0.7f, FADE_DURATION, Ease.InOutQuad);
        
        if (CloseWidget)
            StartFadingCloseAnimationWithoutDelay(CloseWidget.alpha, 1, FADE_DURATION, Ease.InOutQuad);
    }

    IEnumerator ShowGuidedTourIfNeededCoroutine()
    {
        yield return WaitBeforeShowGuidedTour();
        StartGuidedTourIfNeeded();
    }

    /// <summary>
    /// Override to return a yield instruction that delays the guided tour check; returning null
    /// resumes on the next frame.
    /// </summary>
    protected virtual object WaitBeforeShowGuidedTour()
    {
        return null;
    }

    void StartGuidedTourIfNeeded()
    {
        var guidedTourScreen = GetComponent<GuidedTourScreen>();
        if (guidedTourScreen)
            guidedTourScreen.StartGuidedTourIfNeeded();
    }

    protected virtual void AnimatePopupClosing()
    {
        InitializeAnimationSequence();
        
        // DisableRoot runs when the scale tween completes and deactivates the root and removes the
        // stack entry; a sequence killed before then never calls it.
        StartContentScalingAnimationWithoutDelay(RootObject.transform.localScale, scaleOutVector, ScaleOutDuration, 0, Ease.InOutQuad, DisableRoot);
        StartFadingBackgroundAnimationWithoutDelay(BackgroundWidget.alpha, 0, FADE_DURATION, Ease.InOutQuad);

        if (CloseWidget)
            StartFadingCloseAnimationWithoutDelay(CloseWidget.alpha, 0, FADE_DURATION, Ease.InOutQuad);
    }

    private void InitializeAnimationSequence()
    {
        KillCurrentSequence();
        _animationSequence = DOTween.Sequence();
    }
        
    protected void StartContentScalingAnimationWithoutDelay(Vector3 startValue, Vector3 endValue, float duration, float fadeContentDuration, Ease ease, TweenCallback callback = null)
    {
        RootObject.transform.localScale = startValue;
        // Join starts these tweens together at the beginning of the sequence instead of one after
        // another.
        _animationSequence.Join(RootObject.transform.DOScale(endValue, duration).SetEase(ease).OnComplete(callback));
    }

    protected void StartFadingBackgroundAnimationWithoutDelay(float startValue, float endValue, float duration, Ease ease, TweenCallback callback = null)
    {
        BackgroundWidget.alpha = startValue;
        _animationSequence.Join(DOTween.To(()=> BackgroundWidget.alpha, x=> BackgroundWidget.alpha = x, endValue, duration).SetEase(ease)
            .OnComplete(callback));
    }

    private void StartFadingCloseAnimationWithoutDelay(float startValue, float endValue, float duration, Ease ease, TweenCallback callback = null)
    {
        CloseWidget.alpha = startValue;
        _animationSequence.Join(DOTween.To(()=> CloseWidget.alpha, x=> CloseWidget.alpha = x, endValue, duration).SetEase(ease).OnComplete(callback));
    }

    protected void StartContentScalingAnimationWithDelay(Vector3 startValue, Vector3 endValue, float duration, Ease ease, float delay, TweenCallback callback = null)
    {
        RootObject.transform.localScale = startValue;
        // The delayed variants use Append, so each tween starts after its delay and after whatever
        // was already appended; here the callback goes on the whole sequence, not on the scale
        // tween.
        _animationSequence.AppendInterval(delay);
        _animationSequence.Append(RootObject.transform.DOScale(endValue, duration).SetEase(ease)).OnComplete(callback);
    }

    protected void StartFadingBackgroundAnimationWithDelay(float startValue, float endValue, float duration, Ease ease, float delay, TweenCallback callback = null)
    {
        BackgroundWidget.alpha = startValue;
        _animationSequence.AppendInterval(delay);
        _animationSequence.Append(DOTween.To(()=> BackgroundWidget.alpha, x=> BackgroundWidget.alpha = x, endValue, duration).SetEase(ease)
            .OnComplete(callback));
    }

    protected void StartFadingCloseAnimationWithDelay(float startValue, float endValue, float duration, Ease ease, float delay, TweenCallback callback = null)
    {
        CloseWidget.alpha = startValue;
        _animationSequence.AppendInterval(delay);
        _animationSequence.Append(DOTween.To(()=> CloseWidget.alpha, x=> CloseWidget.alpha = x, endValue, 0.01f)
            .SetEase(ease).OnComplete(callback));
    }

    /// <summary>
    /// The close animation starts first, then a parent guided tour is prompted, then the callbacks
    /// run before the list is cleared; the root deactivates later, when the tween ends.
    /// </summary>
    public virtual void Close()
    {
        AnimatePopupClosing();
        
        if (_guidedTourParentScreen)
            _guidedTourParentScreen.StartGuidedTourIfNeeded();

        ExecuteOnCloseCallbacks();
        _closeCallbacks.Clear();
    }

    public void CloseWithoutCloseCallbacks()
    {
        AnimatePopupClosing();
        
        if (_guidedTourParentScreen)
            _guidedTourParentScreen.StartGuidedTourIfNeeded();

        _closeCallbacks.Clear();
    }
    
    /// <summary>
    /// Deactivates the root and removes the stack entry immediately; pending close callbacks are
    /// dropped without being invoked.
    /// </summary>
    public virtual void CloseWithoutAnimation()
    {
        DisableRoot();
        
        if (_guidedTourParentScreen)
            _guidedTourParentScreen.StartGuidedTourIfNeeded();

        _closeCallbacks.Clear();
    }

    protected virtual void BackAction()
    {
        // While this popup's guided tour is active, back asks to end the tour instead of closing.
        if (GuidedTourManager.Instance != null && GuidedTourManager.IsGuidedScreenActive(_guidedTourScreen))
        {
            GuidedTourManager.EndGuidedTourConfirmation();
            
            return;
        }

        Close();
    }

    public static void ReturnButtonUse()
    {
        if (currentPopup != null)
        {
            currentPopup.BackAction();
        }
    }

    private void DisableRoot()
    {
        if (RootObject.activeSelf)
        {
            RootObject.SetActive(false);
        }
        
        // Removes every stack entry for this popup, not just the top one, so the back action and
        // IsMicroPopupOpen move to the popup below.
        _currentPopups.RemoveAll(x => x.microPopup == this);
    }

    public bool IsOpen()
    {
        return RootObject.activeSelf;
    }

    public void SetContent(string text)
    {
        ContentUILabel.text = text;
    }
    
    public virtual void AddCloseAction(EventDelegate.Callback callback)
    {
        _closeCallbacks.Add(callback);
    }

    protected void ExecuteOnCloseCallbacks()
    {
        foreach (var item in _closeCallbacks)
        {
            item();
        }
    }
}
