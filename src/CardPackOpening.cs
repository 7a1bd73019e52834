/*
 * Runs a popup that opens a purchased card pack. The pack is shown first. Tapping it plays a
 * flash-and-rays animation that ends in CardPackClicked, which swaps the closed pack for the
 * opened view. The rewards form a horizontal row of CardReward objects. Each card reports its flip
 * back through CardFlipped, which slides the row 426 units per card and unlocks the next card;
 * OpenAllCards schedules the remaining flips instead. If the purchase also carried gift bonuses,
 * closing rebuilds the same popup with those gifts, and only the following close fades the panel
 * out.
 */
using System;
using static AM; // AM is the API root class
using APIJSON.SHOP.CARDHOLDER;
using AssetBundles;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

public class CardPackOpening : MonoBehaviour
{
    #region Inspector Variables
    [SerializeField] private UIPanel _myPanel;
    [SerializeField] private UIScrollView _myScrollview;
    [SerializeField] private UILabel _cardPackTitleLabel;
    [SerializeField] private UITexture _cardPackTexture;
    [SerializeField] private GameObject[] _cardPackOpeningTopSkins;
    [SerializeField] private GameObject _closeButton;
    [SerializeField] private Texture[] _cardPackWhiteTextures;    
    [SerializeField] private ParticleSystem _flashPs;
    [SerializeField] private ParticleSystem _sparksPs;
    [SerializeField] private TweenAlpha _cardPackOpenedAlpha;
    [SerializeField] private TweenAlpha _raysAlpha;
    [SerializeField] private UITexture _ray01;
    [SerializeField] private UITexture _ray02;
    [SerializeField] private UITexture _ray03;
    [SerializeField] private GameObject _cardRewardPrefab;
    [SerializeField] private GameObject _cardPackNotOpenedObject;
    [SerializeField] private GameObject _cardPackOpenedObject;
    [SerializeField] private GameObject _openAllCardsButtonObject;
    [SerializeField] private UIGrid _cardRewardsGridContainer;
    [SerializeField] private Texture _giftTextureSD;
    [SerializeField] private Texture _giftTextureHD;
    [SerializeField] private Texture _giftWhiteTexture;

    #endregion


    #region Private Variables

    /// <summary>
    /// False until CardPackClicked runs; it decides whether the closed-pack object is shown.
    /// </summary>
    private bool _cardPackOpened;
    private CardHolderBuy _currentCardPackContent;
    /// <summary>
    /// Array whose length CardFlipped and OpenAllCards compare against to detect the last card; it
    /// points at either the bought bonuses or the gift bonuses.
    /// </summary>
    private BonusesActivated[] _currentCardRewards;
    private bool _bonusGiftToHandle;
    /// <summary>
    /// Set only when a purchase carried a non-empty gift list, and cleared once that list has been
    /// shown. CloseCardsPackOpeningPopup tests it to choose between showing gifts and fading out.
    /// </summary>
    private BonusesActivated[] _currentGiftBonus;
    /// <summary>
    /// Texture swapped onto the pack the moment it is tapped; set by InitializeParameters or by the
    /// gift setup.
    /// </summary>
    private Texture _cardPackWhiteTextureToUse;

    #endregion
    
    #region Public Methods
    /// <summary>
    /// Prepares the pack view for a new pack. Pack ids 5 to 8 select white texture 0 to 3. Id 5
    /// hides every top skin, while ids 6, 7 and 8 show skin 0 plus exactly one of skins 1, 2 or 3.
    /// For example, id 7 gives white texture 2 with skins 0 and 2 active. Any other id leaves the
    /// skins and white texture as the previous call set them.
    /// </summary>
    public void InitializeParameters(CardHolder cardPack, Texture cardPackTexture)
    {
        _cardPackTitleLabel.text = cardPack.title;
        _cardPackTexture.mainTexture = cardPackTexture;
        _closeButton.SetActive(false);
        ResetAnimations();
        
        switch (cardPack.id)
        {
            case 5:
                _cardPackOpeningTopSkins[0].SetActive(false);
                _cardPackWhiteTextureToUse = _cardPackWhiteTextures[0];
                for (int i = 1; i < _cardPackOpeningTopSkins.Length; i++)
                {
                    _cardPackOpeningTopSkins[i].SetActive(false);
                }
                break;
            
            case 6:
                _cardPackOpeningTopSkins[0].SetActive(true);
                _cardPackWhiteTextureToUse = _cardPackWhiteTextures[1];
                for (int i = 1; i < _cardPackOpeningTopSkins.Length; i++)
                {
                    _cardPackOpeningTopSkins[i].SetActive(i == 1);
                }
                break;
            
            case 7:
                _cardPackOpeningTopSkins[0].SetActive(true);
                _cardPackWhiteTextureToUse = _cardPackWhiteTextures[2];
                for (int i = 1; i < _cardPackOpeningTopSkins.Length; i++)
                {
                    _cardPackOpeningTopSkins[i].SetActive(i == 2);
                }
                break;
            
            case 8:
                _cardPackOpeningTopSkins[0].SetActive(true);
                _cardPackWhiteTextureToUse = _cardPackWhiteTextures[3];
                for (int i = 1; i < _cardPackOpeningTopSkins.Length; i++)
                {
                    _cardPackOpeningTopSkins[i].SetActive(i == 3);
                }
                break;
        }

        _cardPackOpened = false;
    }
    
    /// <summary>
    /// Reuses the popup to show gift bonuses after the pack is closed. _currentCardRewards is
    /// pointed at the gift array before the grid is built, so flip tracking counts gifts.
    /// _currentGiftBonus is cleared only at the end because CreateCardRewardsGrid(true) still reads
    /// it, and clearing it makes the next close fade the panel out.
    /// </summary>
    private void InitializeGiftParametersAndShowGift()
    {
        _cardPackTitleLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupShop/CardsWallet/GiftTitle");
        _cardPackTexture.mainTexture = AMTools.IsHd ? _giftTextureHD : _giftTextureSD;
        _cardPackWhiteTextureToUse = _giftWhiteTexture;
        _closeButton.SetActive(false);
        ResetAnimations();
        
        
        // Starting at 1 leaves skin 0 as the previous pack set it; among the rest, only skin 3 is
        // shown.
        for (int i = 1; i < _cardPackOpeningTopSkins.Length; i++)
        {
            _cardPackOpeningTopSkins[i].SetActive(i == 3);
        }

        _cardPackOpened = false;

        _openAllCardsButtonObject.SetActive(true);
        _currentCardRewards = _currentGiftBonus;
        CreateCardRewardsGrid(true);
        _cardPackNotOpenedObject.SetActive(!_cardPackOpened);
        _cardPackTexture.GetComponent<BoxCollider>().enabled = true;

        _currentGiftBonus = null;
    }
    
    /// <summary>
    /// Returns the pack and the three rays to their pre-tap state so the tap animation can play
    /// again. The pack goes back to scale 1 with its idle TweenScale on, and the alpha tweens are
    /// rewound. The rays become transparent and unfilled, rotated to -55, 55 and 155 degrees, the
    /// angles CardPackClickedAnimation turns them from.
    /// </summary>
    private void ResetAnimations()
    {
        _cardPackTexture.transform.localScale = Vector3.one;
        _cardPackTexture.GetComponent<TweenScale>().enabled = true;
        
        _cardPackOpenedAlpha.ResetToBeginning();
        _raysAlpha.ResetToBeginning();

        _ray01.color = new Color(1f, 1f, 1f, 0f);
        _ray01.GetComponent<AnimatedFill>().fillAmount = 0f;
        _ray02.color = new Color(1f, 1f, 1f, 0f);
        _ray02.GetComponent<AnimatedFill>().fillAmount = 0f;
        _ray03.color = new Color(1f, 1f, 1f, 0f);
        _ray03.GetComponent<AnimatedFill>().fillAmount = 0f;

        // The rotation is copied, changed and written back, because setting eulerAngles on a
        // Quaternion copy does not move the transform.
        var ray01Rotation = _ray01.transform.rotation;
        ray01Rotation.eulerAngles = new Vector3(0f,0f, -55f);
        _ray01.transform.rotation = ray01Rotation;
        
        var ray02Rotation = _ray02.transform.rotation;
        ray02Rotation.eulerAngles = new Vector3(0f,0f, 55f);
        _ray02.transform.rotation = ray02Rotation;
        
        var ray03Rotation = _ray03.transform.rotation;
        ray03Rotation.eulerAngles = new Vector3(0f,0f, 155f);
        _ray03.transform.rotation = ray03Rotation;
    }

    /// <summary>
    /// Entry point after a purchase. The gift list is kept only when it is non-null and has
    /// entries, so an empty list never triggers the gift pass on close.
    /// </summary>
    public void ShowCardPackOpeningPopup(CardHolderBuy cardPackBought)
    {
        _currentCardPackContent = cardPackBought;

        if (_currentCardPackContent.gift20BonusesActivated != null &&
            _currentCardPackContent.gift20BonusesActivated.Length > 0)
        {
            _currentGiftBonus = _currentCardPackContent.gift20BonusesActivated;
        }
        
        _openAllCardsButtonObject.SetActive(true);
        _currentCardRewards = _currentCardPackContent.bonusesActivated;
        CreateCardRewardsGrid();
        // The panel fades from 0 to 1 over half a second after the row is built.
        _myPanel.alpha = 0f;
        DOTween.To(() => _myPanel.alpha, x => _myPanel.alpha = x, 1f, .5f);
        _cardPackNotOpenedObject.SetActive(!_cardPackOpened);
        // Re-enabled here because CardPackClickedAnimation turns it off once the pack is tapped.
        _cardPackTexture.GetComponent<BoxCollider>().enabled = true;
        
        AudioManager.Instance.PlayOneShot("event:/Specials/open_cardHolder");
    }

    /// <summary>
    /// Rebuilds the reward row: one CardReward per entry, each given its index and CardFlipped as
    /// callback, with only the first card tappable. The grid and scroll view are then zeroed, and
    /// scrolling is kept off until the last card is flipped.
    /// </summary>
    private void CreateCardRewardsGrid(bool isGift = false)
    {
        // The loop ends only once each destroyed child has left the hierarchy, so it depends on
        // removal taking effect at once.
        while (_cardRewardsGridContainer.transform.childCount > 0)
        {
            NGUITools.Destroy(_cardRewardsGridContainer.transform.GetChild(0).gameObject);
        }

        if (!isGift)
        {
            for (int i = 0; i < _currentCardRewards.Length; i++)
            {
                NGUITools.AddChild(_cardRewardsGridContainer.transform, _cardRewardPrefab).GetComponent<CardReward>()
                    .InitializeParameters(_currentCardRewards[i], i, CardFlipped, i == 0);
            }
        }
        else
        {
            for (int i = 0; i < _currentGiftBonus.Length; i++)
            {
                NGUITools.AddChild(_cardRewardsGridContainer.transform, _cardRewardPrefab).GetComponent<CardReward>()
                    .InitializeParameters(_currentGiftBonus[i], i, CardFlipped, i == 0);
            }
        }

        _cardRewardsGridContainer.Reposition();
        _cardRewardsGridContainer.transform.localPosition = Vector3.zero;
        // A SpringPanel left over from earlier scrolling would keep driving the view, so it is
        // removed before the position is zeroed.
        if (_myScrollview.transform.GetComponent<SpringPanel>() != null)
        {
            NGUITools.Destroy(_myScrollview.transform.GetComponent<SpringPanel>());
        }

        _myScrollview.transform.localPosition = Vector3.zero;
        _myScrollview.transform.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        _myScrollview.ResetPosition();
        _myScrollview.enabled = false;
    }

    /// <summary>
    /// Plays the opening sequence. The pack shrinks to 0.7 in 0.25s and then shakes for 1.25s. The
    /// rays fill to 0.2 and fade in at 0, 0.25 and 0.5s, then turn slowly over 10s (-55 to -105, 55
    /// to 5, 155 to 135). After the shake the pack grows to 1.35 in 0.15s. Only then do the sparks
    /// play and CardPackClicked run, about 1.65s after the tap.
    /// </summary>
    public void CardPackClickedAnimation()
    {
        // The idle TweenScale is stopped so it does not fight DOScale, and the collider is
        // disabled so a second tap cannot restart the sequence.
        _cardPackTexture.GetComponent<TweenScale>().enabled = false;
        _cardPackTexture.GetComponent<BoxCollider>().enabled = false;
        _cardPackTexture.mainTexture = _cardPackWhiteTextureToUse;
        _raysAlpha.Toggle();
        _cardPackTexture.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.25f).OnComplete(() =>
        {
            _cardPackTexture.transform.DOShakePosition(1.25f, 15f, 15, 90f, false, false);
            _flashPs.Emit(1);
            DOTween.To(x => _ray01.GetComponent<AnimatedFill>().fillAmount = x, 0f, 0.2f, .25f);
            DOTween.To(() => _ray01.color, x => _ray01.color = x, new Color(1f, 1f, 1f, 1f), 0.25f);
            DOTween.To(x => _ray02.GetComponent<AnimatedFill>().fillAmount = x, 0f, 0.2f, .25f).SetDelay(0.25f);
            DOTween.To(() => _ray02.color, x => _ray02.color = x, new Color(1f, 1f, 1f, 1f), 0.25f).SetDelay(0.25f);
            DOTween.To(x => _ray03.GetComponent<AnimatedFill>().fillAmount = x, 0f, 0.2f, .25f).SetDelay(0.5f);
            DOTween.To(() => _ray03.color, x => _ray03.color = x, new Color(1f, 1f, 1f, 1f), 0.25f).SetDelay(0.5f);
            _ray01.transform.DORotate(new Vector3(0f, 0f, -105f), 10f);
            _ray02.transform.DORotate(new Vector3(0f, 0f, 5f), 10f);
            _ray03.transform.DORotate(new Vector3(0f, 0f, 135f), 10f);
            _cardPackTexture.transform.DOScale(new Vector3(1.35f, 1.35f, 1.35f), 0.15f).SetDelay(1.25f).OnComplete(() =>
            {
                _sparksPs.Play();
                CardPackClicked();
            });
        } );
    }

    /// <summary>
    /// Marks the pack opened, hides the closed-pack object and fades in the opened view through the
    /// alpha toggle.
    /// </summary>
    public void CardPackClicked()
    {
        _cardPackOpened = true;
        _cardPackNotOpenedObject.SetActive(!_cardPackOpened);
        _cardPackOpenedAlpha.Toggle();

        AudioManager.Instance.PlayOneShot("event:/Specials/cardDeploy");
    }

    /// <summary>
    /// Called by a CardReward after a tap flip, with that card's index. The grid's child order must
    /// match the reward indices. On the last card it turns scrolling on, swaps the open-all button
    /// for the close button and stops. Otherwise it slides the row so the next card is centred:
    /// index 0 moves to x = -426 and index 2 to -1278, over 0.6s after a 0.2s pause. When the slide
    /// finishes it enables the next card's collider and removes the flipped card's tap trigger.
    /// </summary>
    private void CardFlipped(int cardRewardIndex)
    {
        _myScrollview.enabled = cardRewardIndex == _currentCardRewards.Length - 1;
        
        if (cardRewardIndex == _currentCardRewards.Length - 1)
        {
            NGUITools.Destroy(_cardRewardsGridContainer.transform.GetChild(cardRewardIndex).GetComponent<UIEventTrigger>());
            _openAllCardsButtonObject.SetActive(false);
            _closeButton.SetActive(true);
            return;
        }

        _cardRewardsGridContainer.transform.DOLocalMoveX(-426f * (cardRewardIndex + 1), .6f).SetEase(Ease.OutCubic).SetDelay(0.2f).OnComplete(() =>
        {
            _cardRewardsGridContainer.transform.GetChild(cardRewardIndex+1).GetComponent<CardReward>().EnableCollider();
            NGUITools.Destroy(_cardRewardsGridContainer.transform.GetChild(cardRewardIndex).GetComponent<UIEventTrigger>());
        });
    }

    /// <summary>
    /// Flips every remaining card in sequence. The search finds the first unflipped card, and the
    /// index stays 0 if none is found. That card is flipped at once. Each later card gets its own
    /// slide-and-flip, delayed 1.05s per step of distance. For example, with four cards and card 1
    /// first unflipped, card 2 follows after 1.05s at x = -852 and card 3 after 2.1s at x = -1278.
    /// Scrolling and the close button turn on only when the step reaches the last index.
    /// </summary>
    public void OpenAllCards()
    {
        _openAllCardsButtonObject.SetActive(false);
        var lastFlippedCardIndex = 0;
        for (int i = 0; i < _cardRewardsGridContainer.transform.childCount; i++)
        {
            if (!_cardRewardsGridContainer.transform.GetChild(i).GetComponent<CardReward>().IsFlipped())
            {
                lastFlippedCardIndex = i;
                break;
            }
        }

        for (int i = lastFlippedCardIndex; i < _currentCardRewards.Length; i++)
        {
            var nextCardIndex = i+1;

            _cardRewardsGridContainer.transform.GetChild(lastFlippedCardIndex).GetComponent<CardReward>().AutomaticCardFLip();
            _cardRewardsGridContainer.transform.GetChild(lastFlippedCardIndex).GetComponent<CardReward>().EnableCollider();
            NGUITools.Destroy(_cardRewardsGridContainer.transform.GetChild(lastFlippedCardIndex).GetComponent<UIEventTrigger>());
            _myScrollview.enabled = lastFlippedCardIndex == _currentCardRewards.Length - 1;
            _closeButton.SetActive(lastFlippedCardIndex == _currentCardRewards.Length - 1);

            // The last card has no following slide to schedule.
            if (nextCardIndex >= _currentCardRewards.Length)
            {
                continue;
            }
            
            // nextCardIndex is declared inside the loop, so each completion closure captures its
            // own index rather than the final one.
            _cardRewardsGridContainer.transform.DOLocalMoveX(-426f * nextCardIndex, .6f).SetEase(Ease.OutCubic).SetDelay(1.05f * (nextCardIndex - lastFlippedCardIndex)).OnComplete(() =>
            {
                _cardRewardsGridContainer.transform.GetChild(nextCardIndex)?.GetComponent<CardReward>().AutomaticCardFLip();
                _cardRewardsGridContainer.transform.GetChild(nextCardIndex)?.GetComponent<CardReward>().EnableCollider();
                NGUITools.Destroy(_cardRewardsGridContainer.transform.GetChild(nextCardIndex)?.GetComponent<UIEventTrigger>());
                _myScrollview.enabled = nextCardIndex == _currentCardRewards.Length - 1;
                _closeButton.SetActive(nextCardIndex == _currentCardRewards.Length - 1);
            });
        }
    }

    /// <summary>
    /// If gifts are still pending, the popup is rebuilt with them and stays visible; otherwise it
    /// fades from 1 to 0 over half a second. Both paths ask the API to refresh the agenda
    /// objectives.
    /// </summary>
    public void CloseCardsPackOpeningPopup()
    {
        if (_currentGiftBonus != null)
        {
            InitializeGiftParametersAndShowGift();
        }
        else
        {
            _myPanel.alpha = 1f;
            DOTween.To(() => _myPanel.alpha, x => _myPanel.alpha = x, 0f, .5f);
        }
        API.Agenda.RequestAgendaObjectiveList();
        API.Agenda.RequestAgendaEndedObjectives();
    }
    #endregion
}
