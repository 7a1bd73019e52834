/*
 * Shows a card pack in the shop with a price label (free, come back later, or a currency amount)
 * and counts down until the pack becomes free or available again. SetParametersAndInitialize
 * stores the pack data and runs Initialize, which converts the pack's target date into a remaining
 * TimeSpan and starts the countdown if the object is active. The countdown runs as a one-second
 * coroutine that decrements the stored span and updates the label and gauge. OnDisable records the
 * UTC time so that, when the object is enabled again, the hidden time is subtracted before the
 * countdown resumes. Buying opens the card pack details panel rather than purchasing directly.
 */
using APIJSON.SHOP.CARDHOLDER;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using TimeSpan = System.TimeSpan;
using DateTime = System.DateTime;

public class ShopPurchasableCardPack : ShopPurchasable
{
	[Header("Purchasable Card Pack")] 
	[SerializeField] private GameObject _countdownObject;
	[SerializeField] private UISprite _countdownGaugeFillSprite;
	[SerializeField] private GameObject _freeNotification;
	[SerializeField] private TweenScale _freeNotificationScale;
    
	private CardHolder _myCardPack;
	private CardPackDetails _cardPackDetails;
	private TimeSpan _timeSpanUntilFree, _timeSpanUntilAvailable;
	private DateTime _onDisableDateTime;
	private string _apiRequestDateTime;
	
	private bool _initialized, _refreshCountdown;
	
	private int _playerGiftProgressValue;
	
	public void SetParametersAndInitialize(CardHolder cardPack, int giftProgressValue, string apiRequestDateTime, ShopPopup shopPopupRef, CardPackDetails cardPackDetailsRef)
	{
		_myCardPack = cardPack;
		_playerGiftProgressValue = giftProgressValue;
		_shopPopup = shopPopupRef;
		_cardPackDetails = cardPackDetailsRef;
		_apiRequestDateTime = apiRequestDateTime;
		// Initialize runs only on the first call or after FullInitializationRequired; later calls
		// only replace the stored references, so the price and countdown are not recomputed.
		if (!_initialized) Initialize();
	}

	public void FullInitializationRequired() => _initialized = false;
	
	protected override void Initialize()
	{
		if (_myCardPack.isFree)
		{
			_buyPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free");
		}
		else if (!_myCardPack.isAvailable)
		{
			_buyPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/ComeBack");
		}
		else
		{
			_buyPrice.text = AMTools.AddCurrencyAndFormat(_myCardPack.amount, ":tc:");
		}
       
		_refreshCountdown = false;
		if (_myCardPack.canBeFree)
		{
			// Remaining time is measured against the time parsed from the API request string, not
			// the device clock; for example, a free-after time of 12:00 with a request at 11:30
			// leaves 30 minutes.
			_timeSpanUntilFree = _myCardPack.GetFreeAfterDate() - AMTools.GetDateTime(_apiRequestDateTime);
		}
		else if (!_myCardPack.isAvailable)
		{
			_timeSpanUntilAvailable = _myCardPack.availableAfterDate.GetDateTime() - AMTools.GetDateTime(_apiRequestDateTime);
		}
		// When the object is inactive here, OnEnable launches the countdown later once
		// _initialized is true.
		if (gameObject.activeInHierarchy) LaunchCountdownIfApplicable(_countdownObject != null);
		if (_freeNotification != null && _freeNotificationScale != null)
		{
			_freeNotification.SetActive(_myCardPack.isFree);
			_freeNotificationScale.enabled = _myCardPack.isFree;
		}
		base.Initialize();
		// OnEnable checks this flag, so enabling the object before this point starts no countdown.
		_initialized = true;
	}
	
	protected override void BuyPurchasable() => ShowCardPackDetails();

	protected override void OnEnable() => LaunchCountdownIfApplicable(_countdownObject != null && _initialized);

	private void OnDisable()
	{
		if (_countdownObject != null && _updateCountdownRoutine != null)
		{
			// This is only set while a countdown routine exists; the next launch subtracts the
			// time spent hidden.
			_refreshCountdown = true;
			_onDisableDateTime = System.DateTime.UtcNow;
		}
	}
	
	private void ShowCardPackDetails() => _cardPackDetails.InitializeCardPackDetailsAndShow(_myCardPack, _purchasableTexture.mainTexture, 
		_buyPrice.text, _playerGiftProgressValue, _shopPopup.ReloadCardsWalletAfterSuccessfulBuy);
	
	private void LaunchCountdownIfApplicable(bool countDownObjectExists)
	{
		if (!countDownObjectExists) return;
		
		if (_myCardPack.canBeFree && !_myCardPack.isFree)
		{
			if (_updateCountdownRoutine != null) StopCoroutine(_updateCountdownRoutine);

			if (_refreshCountdown)
			{
				// For example, 300 s left and 120 s hidden resumes the countdown at 180 s.
				_timeSpanUntilFree -= System.DateTime.UtcNow - _onDisableDateTime;
				_refreshCountdown = false;
			}

			_countdownObject.SetActive(_timeSpanUntilFree.TotalSeconds > 0);
			if (_timeSpanUntilFree.TotalSeconds > 0)
			{
				_updateCountdownRoutine = UpdateCountdownRoutine();
				_countdownLabel.text = AMTools.FormatTime(_timeSpanUntilFree, false);
				_countdownGaugeFillSprite.fillAmount = 0;
				
				// Over one second the gauge tweens from 0 to the elapsed fraction; a 3600 s wait
				// with 900 s left tweens to 0.75.
				DOTween.To(() => _countdownGaugeFillSprite.fillAmount, x => _countdownGaugeFillSprite.fillAmount = x,  1 - (float)_timeSpanUntilFree.TotalSeconds / _myCardPack.waitingTimeForFree, 1f)
					.OnComplete(() =>
					{
						// The routine was created before the tween but starts only when the tween
						// completes, and only if the object is still active.
						if (gameObject.activeInHierarchy) StartCoroutine(_updateCountdownRoutine);
					});
			}
		}
		else if (!_myCardPack.isAvailable)
		{
			if (_updateCountdownRoutine != null) StopCoroutine(_updateCountdownRoutine);

			if (_refreshCountdown)
			{
				_timeSpanUntilAvailable -= System.DateTime.UtcNow - _onDisableDateTime;
				_refreshCountdown = false;
			}

			_countdownObject.SetActive(_timeSpanUntilAvailable.TotalSeconds > 0);
			if (_timeSpanUntilAvailable.TotalSeconds > 0)
			{
				_updateCountdownRoutine = UpdateCountdownRoutine();
				// The availability countdown starts at once, without a gauge tween.
				StartCoroutine(_updateCountdownRoutine);
			}
		}
		else
		{
			_countdownObject.SetActive(false);
		}
	}
	
	private IEnumerator UpdateCountdownRoutine()
	{
		// The loop ends when the object goes inactive; OnEnable then creates a fresh routine.
		while (gameObject.activeInHierarchy)
		{
			if (_myCardPack.canBeFree)
			{
				// Each pass removes one second, and the WaitFor1Sec at the end of the loop paces
				// the passes.
				_timeSpanUntilFree = _timeSpanUntilFree.Add(TimeSpan.FromSeconds(-1));

				_countdownLabel.text = AMTools.FormatTime(_timeSpanUntilFree, false);
				_countdownGaugeFillSprite.fillAmount = 1 - (float)_timeSpanUntilFree.TotalSeconds / _myCardPack.waitingTimeForFree;
				if (_timeSpanUntilFree.TotalSeconds <= 0)
				{
					// Marking the pack free locally makes later launches skip the countdown.
					_myCardPack.isFree = true;
					_buyPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free");
					_countdownObject.SetActive(false);
					yield break;
				}
			}
			else
			{
				_timeSpanUntilAvailable = _timeSpanUntilAvailable.Add(TimeSpan.FromSeconds(-1));

				_countdownLabel.text = AMTools.FormatTime(_timeSpanUntilAvailable, false);
				// The total here is the time-of-day part of the available date; a 10:00 time of
				// day (36000 s) with 9000 s left gives 0.75.
				_countdownGaugeFillSprite.fillAmount = (float)(_myCardPack.availableAfterDate.GetDateTime().TimeOfDay - _timeSpanUntilAvailable).TotalSeconds /
				                                       (float)_myCardPack.availableAfterDate.GetDateTime().TimeOfDay.TotalSeconds;
				
				if (_timeSpanUntilAvailable.TotalSeconds <= 0)
				{
					_myCardPack.isAvailable = true;
					_buyPrice.text = AMTools.AddCurrencyAndFormat(_myCardPack.amount, ":tc:");
					_countdownObject.SetActive(false);
					yield break;
				}
			}
			yield return WaitFor1Sec;
		}
	}
}
