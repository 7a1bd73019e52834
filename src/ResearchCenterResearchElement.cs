/*
 * Fills one entry of a research list from an item and its price category. Init hides entries whose
 * item is not implemented by setting the root alpha to 0. For any other item it works out a status
 * and shows either the unavailable object or the available panel with title, step progress,
 * picture, lock sprite and styles. GoToDetailPopup passes the stored item and category to the
 * popup singleton, so Init must run first.
 */
using APIJSON;
using APIJSON.RESEARCH;
using UnityEngine;
using UnityEngine.Serialization;

public class ResearchCenterResearchElement : MonoBehaviour
{
    private enum ItemStatus
    {
        Available,
        Locked,
        Unavailable
    }

    [SerializeField] private UIWidget _rootWidget;
    
    [Header("Available")]
    [SerializeField] private GameObject _availableObject;
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _subtitle;
    [SerializeField] private UILabel _stepLabel;
    [SerializeField] private UIButton _accessButton;
    [SerializeField] private UITexture _researchTexture;

    [Header("Step Style Management")]
    [SerializeField] private UISpriteStyleData _finishedResearchStyle;
    [SerializeField] private UISpriteStyleData _mainResearchStyle;
    [SerializeField] private UISpriteStyleApplier _titleBackground;
    [SerializeField] private UISpriteStyleApplier _stepBackground;

    [Header("Research Level Styles")]
    [SerializeField] private UISpriteStyleData _cheapResearchStyle;
    [SerializeField] private UISpriteStyleData _expensiveResearchStyle;
    [SerializeField] private UISpriteStyleData _genericResearchStyle;
    [SerializeField] private UISpriteStyleApplier _researchLevelBackground;
    
    [Header("Unavailable")]
    [SerializeField] private GameObject _unavailableObject;
    
    [Header("Locked")]
    [SerializeField] private UISprite _lockedSprite;
    
    private Item _researchItem;

    private ResearchCenterPopup.ResearchCategory _researchLevel;

    private ItemStatus _itemStatus;

    public void Init(Item researchItem, ResearchCenterPopup.ResearchCategory researchLevel)
    {
        // Hiding only changes alpha, so the object stays active. An entry reused for an
        // unimplemented item keeps the item and category stored earlier.
        Show(!researchItem.isNotImplemented);
        
        if (researchItem.isNotImplemented)
            return;

        _researchItem = researchItem;
        _researchLevel = researchLevel;

        _itemStatus = GetItemStatus();
        
        if (_itemStatus == ItemStatus.Unavailable)
        {
            _availableObject.SetActive(false);
            _unavailableObject.SetActive(true);
            return;
        }
        
        _availableObject.SetActive(true);
        _unavailableObject.SetActive(false);
        
        InitAvailablePanel();
    }

    public void Show(bool show)
    {
        _rootWidget.alpha = show ? 1 : 0;
    }

    private void InitAvailablePanel()
    {
        // The title and subtitle labels are optional and skipped when unassigned; the step label,
        // texture and lock sprite are used without a check.
        if (_title != null)
        {
            _title.text = _researchItem.title;
        }
        if (_subtitle != null)
        {
            _subtitle.text = _researchItem.subtitle;
        }
        _stepLabel.text = $"{GetCurrentStep()}/{GetMaxStep()}";

        Helper.WebTextureHelper.Instantiate(_researchItem.picturePath, _researchTexture).Load();

        // The lock sprite shows only for an implemented item that is not available.
        _lockedSprite.enabled = _itemStatus == ItemStatus.Locked;

        UpdateBackground();
        
        UpdateStepColor();
    }

    private void UpdateBackground()
    {
        UISpriteStyleData style;
        // Same mapping as in the details view: Cheap, Expensive, and anything else gets the
        // generic style.
        if (_researchLevel == ResearchCenterPopup.ResearchCategory.Cheap)
        {
            style = _cheapResearchStyle;
        }

        else if (_researchLevel == ResearchCenterPopup.ResearchCategory.Expensive)
        {
            style = _expensiveResearchStyle;
        }

        else
        {
            style = _genericResearchStyle;
        }
        
        _researchLevelBackground.SetStyle(style);
    }

    private void UpdateStepColor()
    {
        // The finished style applies when every step is unlocked, as in 3/3. An item with no steps
        // gives 0/0 and is also styled as finished.
        var style = GetCurrentStep() == GetMaxStep() ? _finishedResearchStyle : _mainResearchStyle;

        _stepBackground.SetStyle(style);
        _titleBackground.SetStyle(style);
    }

    public void RemoveListeners()
    {
        
    }

    public void GoToDetailPopup()
    {
        ResearchCenterPopup.Instance.GoToDetailCat(_researchItem, _researchLevel);
    }

    /// <summary>
    /// Counts unlocked steps up to the first locked one, the same rule as GetCurrentStep in the
    /// details view.
    /// </summary>
    private int GetCurrentStep()
    {
        int currentIndex = 0;

        foreach (Step step in _researchItem.steps)
        {
            if (step.unlocked == false)
            {
                return currentIndex;
            }

            currentIndex++;
        }

        return currentIndex;
    }

    private int GetMaxStep()
    {
        return _researchItem.steps.Length;
    }

    /// <summary>
    /// Not being implemented takes precedence over availability; otherwise an unavailable item is
    /// reported as Locked, not Unavailable.
    /// </summary>
    private ItemStatus GetItemStatus()
    {
        if (_researchItem.isNotImplemented)
            return ItemStatus.Unavailable;

        if (_researchItem.isAvailable)
            return ItemStatus.Available;
        
        return ItemStatus.Locked;
    }
}
