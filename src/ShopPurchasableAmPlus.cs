/*
 * Displays the AM Plus subscription offer and runs its purchase. SetParametersAndInitialize stores
 * the subscription and popup, picks the top skin from the current premium status, starts a rolling
 * days-remaining animation for subscribers, and fills labels, textures and buttons once. Buying
 * opens a confirmation; with enough coins it subscribes to the payment events, registers a retry
 * and sends the payment, and each result handler unsubscribes both events. On success the premium
 * status and end date are updated, static listeners are notified, and SetParametersAndInitialize
 * is handed to the reward popup as its callback.
 */
using APIJSON.BUSINESS;
using UnityEngine;
using Object = UnityEngine.Component;

public class ShopPurchasableAmPlus : ShopPurchasable
{
	[Header("Purchasable Am Plus")]
	[SerializeField] private UITexture[] _featureTextures;
	[SerializeField] private UILabel[] _featureDescriptions;
	[SerializeField] private GameObject _classicAccountTopSkin;
	[SerializeField] private GameObject _amPlusAccountTopSkin;
	[SerializeField] private GameObject _rollingNumber1000Go;
	[SerializeField] private UILabel[] _rollingNumbers;
	[SerializeField] private ConfirmationPopup _moreInfosConfirmationPopup;
	[SerializeField] private UIButton _moreInfosButton;

	[Header("Delivery speed description")]
	[SerializeField] private UILabel _deliverySpeedDescriptionLabel;
	
	/// <summary>
	/// Only offers[0] is read for price and payment; features are matched to texture and label
	/// slots by position.
	/// </summary>
	private Subscription _myAmPlus;
	private System.Collections.IEnumerator _animateNumbersCoroutine;
	/// <summary>
	/// Feature slots 1 to 4 get their own helpers; slot 0 uses the inherited helper, so the base
	/// OnEnable reloads it.
	/// </summary>
	private Helper.WebTextureHelper _webTextureHelper1;
	private Helper.WebTextureHelper _webTextureHelper2; 
	private Helper.WebTextureHelper _webTextureHelper3; 
	private Helper.WebTextureHelper _webTextureHelper4;
	
	/// <summary>
	/// Set at the end of Initialize, so later calls such as the post-purchase callback only refresh
	/// the skin and the animation.
	/// </summary>
	private bool _initialized;
	
	private const string NotEnoughAMCoins = "notEnoughAmcoins";
	private const float NumberAnimationDuration = 3f;

	public delegate void AmPlusStatusUpdated();
	public static event AmPlusStatusUpdated OnAmPlusStatusUpdated;

	public void SetParametersAndInitialize(Subscription subscription, ConfirmationPopup confirmationPopupRef)
	{
		_myAmPlus = subscription;
		_confirmationPopup = confirmationPopupRef;
		bool isAmPlus = API_AM_Info.IsAMPlus;
		_classicAccountTopSkin.SetActive(!isAmPlus);
		_amPlusAccountTopSkin.SetActive(isAmPlus);

		if (isAmPlus)
		{
			// Days are rounded up: an end date 29.2 days away gives 30.
			_animateNumbersCoroutine = AnimateNumbers(NumberAnimationDuration, (int)System.Math.Ceiling((API_AM_Info.EndOfPremiumDate.GetDateTime() - System.DateTime.UtcNow).TotalDays));
			// An inactive object cannot start coroutines; OnEnable starts the stored enumerator
			// once the object becomes active.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(_animateNumbersCoroutine);
			}
		}
		
		if (!_initialized) Initialize();
	}
    
	protected override void Initialize()
	{
		// A positive discounted amount replaces the regular one, e.g. amount 600 with
		// amountDiscount 450 shows 450.
		bool discount = _myAmPlus.offers[0].amountDiscount > 0;
		int amount = discount ? (int)_myAmPlus.offers[0].amountDiscount : (int)_myAmPlus.offers[0].amount;
		for (int i = 0; i < _myAmPlus.features.Count; i++)
		{
			// Features beyond the available label or texture slots are skipped, and only indices 0
			// to 4 get a texture helper.
			if (i >= _featureDescriptions.Length || i >= _featureTextures.Length) continue;
			_featureDescriptions[i].text = _myAmPlus.features[i].label;
			if (i == 0)
			{
				_webTextureHelper = Helper.WebTextureHelper.Instantiate(_myAmPlus.features[i].image, _featureTextures[i]);
				// Loading waits for activation when inactive, since OnEnable calls Load on every
				// helper.
				if (gameObject.activeInHierarchy) _webTextureHelper.Load();
			}
			else if (i == 1)
			{
				_webTextureHelper1 = Helper.WebTextureHelper.Instantiate(_myAmPlus.features[i].image, _featureTextures[i]);
				if (gameObject.activeInHierarchy) _webTextureHelper1.Load();
			}
			else if (i == 2)
			{
				_webTextureHelper2 = Helper.WebTextureHelper.Instantiate(_myAmPlus.features[i].image, _featureTextures[i]);
				if (gameObject.activeInHierarchy) _webTextureHelper2.Load();
			}
			else if (i == 3)
			{
				_webTextureHelper3 = Helper.WebTextureHelper.Instantiate(_myAmPlus.features[i].image, _featureTextures[i]);
				if (gameObject.activeInHierarchy) _webTextureHelper3.Load();
			}
			else if (i == 4)
			{
				_webTextureHelper4 = Helper.WebTextureHelper.Instantiate(_myAmPlus.features[i].image, _featureTextures[i]);
				if (gameObject.activeInHierarchy) _webTextureHelper4.Load();
			}
		}
		
		// With an amount of 450 this reads "30 <translated Days> = 450 :amc:".
		_buyPrice.text = $"30 {I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Days")} = {amount} :amc:";

		// Requires a feature keyed "delivery"; Find returns null otherwise and reading value
		// throws.
		_deliverySpeedDescriptionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/AmPlus/MoreInfosDeliveryDescription")
			.Replace("%time%", _myAmPlus.features.Find(x => x.key.Equals("delivery")).value.ToString());
		
		// Cleared first so the more-info button keeps a single handler.
		_moreInfosButton.onClick.Clear();
		EventDelegate.Add(_moreInfosButton.onClick, () =>
		{
			_moreInfosConfirmationPopup.SetAction1(() => _moreInfosConfirmationPopup.Close());
			_moreInfosConfirmationPopup.SetAction2(() => _moreInfosConfirmationPopup.Close());
			_moreInfosConfirmationPopup.Open("");
		});
		
		base.Initialize();
		_initialized = true;
	}

	protected override void BuyPurchasable()
	{
		// Clicks before a popup has been supplied are ignored.
		if (_confirmationPopup == null) return;
		var amountAmPlusSubscription = _myAmPlus.offers[0].amountDiscount > 0 ? (int)_myAmPlus.offers[0].amountDiscount : (int)_myAmPlus.offers[0].amount;
		DisplayBuyConfirmationPopupAmPlus(() =>
		{
			_confirmationPopup.Close();
			// The local balance is checked first; the server can still refuse, which
			// OnAmPlusPurchaseFailed handles.
			if (ResourcesUpdater.amCoins >= amountAmPlusSubscription)
			{
				// Subscribing before sending ensures the reply reaches these handlers; both
				// handlers remove both subscriptions.
				AM.API.Business.OnPaymentAMCSuccessful += OnAmPlusPurchaseSuccessful;
				AM.API.Business.OnPaymentAMCFailed += OnAmPlusPurchaseFailed;
				AMPopupManager.instance.GetCurrentPopup().SetRetryAction(RequestPurchase);
				RequestPurchase();
				return;
			}

			// Shows the shortfall: price 450 with 320 coins asks for 130.
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, amountAmPlusSubscription - ResourcesUpdater.amCoins);
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
		}, amountAmPlusSubscription);
	}

	private void RequestPurchase()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing"));
		AM.API.Business.SendPaymentAMC(_myAmPlus.offers[0].id, (int)_myAmPlus.offers[0].amount);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_webTextureHelper1?.Load();
		_webTextureHelper2?.Load();
		_webTextureHelper3?.Load();
		_webTextureHelper4?.Load();
		
		// The enumerator exists only after a subscriber setup; restarting reuses the same
		// instance, so it continues from where it stood.
		if (_animateNumbersCoroutine != null)
		{
			StopCoroutine(_animateNumbersCoroutine);
			StartCoroutine(_animateNumbersCoroutine);
		}
	}
	
	private void DisplayBuyConfirmationPopupAmPlus(EventDelegate.Callback callback, double priceAmCoins)
	{
		_confirmationPopup.HeaderInfo.HeaderTitleTranslationKey = "Popup/PopupShop/AmPlus/SubscribeNow";
		_confirmationPopup.HeaderInfo.ApplyHeader();
		// #VALUEAMC in the translated text is replaced by the formatted price with the currency
		// tag.
		var viewAttachProductData = $"{I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/AmPlus/SubscribeNowConfirmationText")}".Replace("#VALUEAMC", AMTools.AddCurrencyAndFormat(priceAmCoins, ":amc:"));
		_confirmationPopup.UpdatePopupContentLabel(viewAttachProductData);
		_confirmationPopup.SetAction1(callback);
		_confirmationPopup.SetAction2(() => _confirmationPopup.Close());
		_confirmationPopup.Open("");
	}
	
	private System.Collections.IEnumerator AnimateNumbers(float duration, int nbOfDays)
	{
		// Digits are split out, e.g. 1234 gives ones 4, tens 3, hundreds 2, thousands 1; 9999 or
		// more shows every digit as 9.
		bool visualCap = nbOfDays >= 9999, overThousand = nbOfDays >= 1000;
		int ones = nbOfDays % 10;
		int tens = ((nbOfDays - ones) % 100) / 10;
		int hundreds = ((nbOfDays - tens) % 1000) / 100;
		int thousands = ((nbOfDays - hundreds) % 10000) / 1000;

		// The extra thousands object is shown only for four-digit counts.
		_rollingNumber1000Go.SetActive(overThousand);
		
		while (duration > 0f)
		{
			// Duration falls at twice real time, so the 3-unit animation lasts about 1.5 seconds.
			duration -= Time.deltaTime * 2f;
			
			if (overThousand)
			{
				// In four-digit mode each 0.75 of remaining duration locks one more digit from the
				// left while the rest keep rolling randomly.
				if (duration > 2.25f)
				{
					for (int i = 0; i < _rollingNumbers.Length; i++)
					{
						_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
					}
				}
				else if (duration > 1.5f)
				{
					_rollingNumbers[0].text = visualCap ? "9" : thousands.ToString();
					for (int i = 1; i < _rollingNumbers.Length; i++)
					{
						_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
					}
				}
				else if (duration > .75f)
				{
					_rollingNumbers[1].text = visualCap ? "9" : hundreds.ToString();
					for (int i = 2; i < _rollingNumbers.Length; i++)
					{
						_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
					}
				}
				else
				{
					_rollingNumbers[2].text = visualCap ? "9" : tens.ToString();
					for (int i = 3; i < _rollingNumbers.Length; i++)
					{
						_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
					}
				}
				
				yield return 0;
				continue;
			}
			
			// Below 1000 the phases are 1 unit each: all digits roll, then hundreds lock, then
			// tens; index 0 keeps its last random digit until the final write.
			if (duration > 2f)
			{
				for (int i = 0; i < _rollingNumbers.Length; i++)
				{
					_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
				}
			}
			else if (duration > 1f)
			{
				_rollingNumbers[1].text = hundreds.ToString();
				for (int i = 2; i < _rollingNumbers.Length; i++)
				{
					_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
				}
			}
			else
			{
				_rollingNumbers[2].text = tens.ToString();
				for (int i = 3; i < _rollingNumbers.Length; i++)
				{
					_rollingNumbers[i].text = UnityEngine.Random.Range(0, 10).ToString();
				}
			}
			
			yield return 0;
		}

		// The final write needs at least four labels; below 1000 the thousands digit written here
		// is 0.
		_rollingNumbers[0].text = visualCap ? "9" : thousands.ToString();
		_rollingNumbers[1].text = visualCap ? "9" : hundreds.ToString();
		_rollingNumbers[2].text = visualCap ? "9" : tens.ToString();
		_rollingNumbers[3].text = visualCap ? "9" : ones.ToString();
	}

	private void OnAmPlusPurchaseSuccessful(int status, string message)
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		AM.API.Business.OnPaymentAMCSuccessful -= OnAmPlusPurchaseSuccessful;
		AM.API.Business.OnPaymentAMCFailed -= OnAmPlusPurchaseFailed;
		
		// Status 0 closes the current popup and shows the standard error; statuses other than 0
		// and 1 change nothing besides ending the loader.
		if (status == 0)
		{
			AMPopupManager.ClosePopup();
			ErrorPopup.DisplayStandardError();
		}
		else
		{
			if (status == 1)
			{
				RewardPopupManager.ShowShopReward(_purchasableTexture.mainTexture, I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionSuccessOptionalTitle"),
					I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/AmPlus/Subscribed"), () => SetParametersAndInitialize(_myAmPlus, _confirmationPopup));

				API_AM_Info.PremiumStatus = API_AM_Info.PremiumSubscriptionStatus.AMPLUS;
				CrashlyticsCustomKeys.SetAMPlusKey(API_AM_Info.IsAMPlus);
				OnAmPlusStatusUpdated?.Invoke();

				// With no stored end date, today's date formatted in en-US becomes the starting
				// point.
				if (API_AM_Info.EndOfPremiumDate == null || API_AM_Info.EndOfPremiumDate == null || API_AM_Info.EndOfPremiumDate.date == null)
				{
					API_AM_Info.EndOfPremiumDate = new APIJSON.GLOBAL.DateTime
					{
						date = System.DateTime.Now.ToString(new System.Globalization.CultureInfo("en-US"))
					};
				}
				
				// Extends the end date by 30 days, e.g. an end date ten days out becomes forty
				// days out, stored in invariant culture.
				API_AM_Info.EndOfPremiumDate.date = API_AM_Info.EndOfPremiumDate.GetDateTime().AddDays(30).ToString(System.Globalization.CultureInfo.InvariantCulture);
				return;
			}
		}
	}

	private void OnAmPlusPurchaseFailed(int status, string message)
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		AM.API.Business.OnPaymentAMCSuccessful -= OnAmPlusPurchaseSuccessful;
		AM.API.Business.OnPaymentAMCFailed -= OnAmPlusPurchaseFailed;
		// Status 0 or 2 shows the standard error; otherwise a "notEnoughAmcoins" message opens the
		// shortfall overlay, and any other failure only ends the loader.
		if ((status == 2) || status == 0)
		{
			ErrorPopup.DisplayStandardError();
		}
		else if (message.Contains(NotEnoughAMCoins))
		{
			// The price is worked out as in BuyPurchasable, so the overlay shows the same
			// shortfall the confirmation used.
			bool discount = _myAmPlus.offers[0].amountDiscount > 0;
			int amount = discount ? (int)_myAmPlus.offers[0].amountDiscount : (int)_myAmPlus.offers[0].amount;
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, amount - ResourcesUpdater.amCoins);
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
		}
	}
}
