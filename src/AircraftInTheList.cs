/*
 * A list row that shows one aircraft. LoadInfos copies an AircraftProfile into the row's labels,
 * builds a cache key for the hub flag, and wires the details click to SelectPlane. It then calls
 * ProcessRental, which sets the rental countdown bar, its label and the add-weeks button. A
 * leasing extension is sent through the shared AM.API.Aircrafts event; the reply handler updates
 * the end date, runs ProcessRental again and unsubscribes. SelectPlane asks the list to deselect
 * the other rows and publishes this row through the static current.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using DG.Tweening;
using APIJSON.AIRCRAFTS;
using System;
using I2.Loc;

public class AircraftInTheList : MonoBehaviour {

	private string url;
	private string _name;
	public UITexture texture;
	public UILabel hubName;
	public UILabel planeName;
	public UILabel chairFigure;
	public UILabel resultFigure;
	public UITexture fan;
	public UISprite category;
	public int idPlane;
	public UISprite selectedSprite;
	private bool selected;
	public UIEventTrigger eventButtonDetails;
	private string flagName;
	private int flagSize = 30;

	public AnimationCurve TimerCurve;
	public UISprite ForegroundTimer;
	public UILabel TimerLabel;
	public GameObject LoadingTimer;
	[FormerlySerializedAs("AddWeeks")]
	public UIButton AddWeeksButton;

	Sequence animSequence;

	public bool isRental { get; protected set; }

	public int sellPrice { get; protected set; }

	public static AircraftInTheList current { get; protected set; }

	private AircraftProfile aircraft;

	/// <summary>
	/// Doubles the flag size on HD (30 becomes 60); LoadInfos applies it to the flag's width and
	/// height.
	/// </summary>
	void Awake()
	{
		if (AMTools.isHD)
		{
			this.flagSize *= 2;
		}
	}
	
	public void LoadInfos(AircraftProfile aircraft)
	{
		this.aircraft = aircraft;

		this._name = aircraft.model.name;
		this.url = aircraft.skins.picturePath;
		this.idPlane = aircraft.id;
		string temphubname = aircraft.hub.name;
		// Keeps only the text before the first '-', so "Paris - CDG" shows as "Paris / ".
		this.hubName.text = temphubname.Split('-')[0] + "/ ";

		this.isRental = aircraft.isRental;
		if (this.isRental)
		{
			// For a rental, sellPrice holds the guarantee rather than a sale price.
			this.sellPrice = aircraft.guarantee;
		}
		else
		{
			this.sellPrice = aircraft.sellPrice;
		}

		string cutPlanename;
		// A name of exactly 11 characters also gets "...", so "Skylark1234" becomes
		// "Skylark1234...".
		if(aircraft.name.Length >= 11) // Need to truncate it if its too long
		{
			cutPlanename = aircraft.name.Substring(0, Mathf.Min(11, aircraft.name.Length)) + "...";
		}
		else
		{
			cutPlanename = aircraft.name;
		}

		this.planeName.text = aircraft.model.name + " / " + cutPlanename;

		if(!isRental)
		{
			// Non-rentals show the total before the breakdown, as "180(150/20/10)"; rentals show
			// only "(150/20/10)".
			this.chairFigure.text = (aircraft.seats.eco + aircraft.seats.business + aircraft.seats.first).ToString();
		}
		else
		{
			this.chairFigure.text = string.Empty;
		}

		this.chairFigure.text += "("+ aircraft.seats.eco + "/" + aircraft.seats.business + "/" + aircraft.seats.first + ")";

		this.resultFigure.text = AMTools.FormatNumberWithSpace(aircraft.benefits, true, false) + " $";

		this.category.spriteName = "cat" + aircraft.model.category;

		string newFlagName = aircraft.hub.flagPath;
		newFlagName = WWW.UnEscapeURL(newFlagName);
		// The unescaped flag path needs at least one '/', because the last two segments are read.
		string[] urlFlagSplit = newFlagName.Split('/');
		// The folder and file are joined into the cache key, so ".../flags/fr.png?v=2" gives
		// "flags-fr.png?v=2". Splitting on '?' then drops the query, leaving "flags-fr.png".
		newFlagName = urlFlagSplit[urlFlagSplit.Length - 2] + "-" + urlFlagSplit[urlFlagSplit.Length - 1];

		string[] urlFlagSplit2 = newFlagName.Split('?');
		if(urlFlagSplit2[0].Contains("png"))
		{
			newFlagName = urlFlagSplit2[0];
		}
		else
		{
			newFlagName = urlFlagSplit2[0] + ".png";
		}

		this.fan.width = flagSize;
		this.fan.height = flagSize;

		this.flagName = newFlagName;
        Texture2D fanTexture;
		if (CacheHandler.IsItemExisting(newFlagName, out fanTexture))
		{
			this.fan.mainTexture = fanTexture;
		}
		else
		{
			// Subscribes before AddToCache, so the callback is already in place if caching
			// finishes at once; CheckForTexture picks out this row's key.
			CacheHandler.OnTextureCached += CheckForTexture;
			CacheHandler.AddToCache(aircraft.hub.flagPath, newFlagName, false, true);
		}
		
		EventDelegate.Add(eventButtonDetails.onClick, new EventDelegate.Callback(this.SelectPlane));

		ProcessRental();
	}

	private void ProcessRental()
	{

		if (isRental)
		{
			DateTime timeend = AMTools.GetDateTime(aircraft.rentalEndDate.date);

			// The time left is measured from the list's last request time, not from the current
			// clock.
			TimeSpan timeRemaining = timeend - AircraftsListUpdater.lastRequestTime;

			if (timeRemaining.TotalDays > 7)
			{
				ForegroundTimer.fillAmount = 1f;
				ForegroundTimer.color = new Color(0.027450980f, 0.83137256f, 0f);

			}
			else if (timeRemaining.TotalDays > 1)
			{
				// Between 1 and 7 days, the bar fills in proportion to a week: 3.5 days gives 0.5.
				ForegroundTimer.fillAmount = (float)timeRemaining.TotalDays / 7f;
				ForegroundTimer.color = new Color(1f, 0.23137255f, 0f);
			}
			else
			{
				ForegroundTimer.fillAmount = (float)timeRemaining.TotalDays / 7f;
				ForegroundTimer.color = new Color(0.74117649f, 0, 0);
			}

			// Above 3.5 days the label shows rounded days ("j" in French, "d" otherwise); at or
			// below it shows hours, so 2 days reads "48h".
			if (timeRemaining.TotalDays > 3.5)
			{
				if (LocalizationManager.CurrentLanguage == "French")
				{
					TimerLabel.text = Mathf.RoundToInt((float)timeRemaining.TotalDays) + "j";
				}
				else
				{
					TimerLabel.text = Mathf.RoundToInt((float)timeRemaining.TotalDays) + "d";
				}
			}
			else
			{
				TimerLabel.text = Mathf.RoundToInt((float)timeRemaining.TotalHours) + "h";
			}

			if (aircraft.rentalIsPermanent)
			{
				TimerLabel.text += "*";
			}

			// ProcessRental runs again after every extension reply, so the old handler is cleared
			// first to keep a single one.
			AddWeeksButton.onClick.Clear();
			EventDelegate.Add(AddWeeksButton.onClick, () =>
			{
				// indiceRentalSteps is read when the button is clicked, so it picks up any step
				// advanced by an earlier success.
				AddTimeToLeasing(aircraft.rentalSteps[indiceRentalSteps]);
			});

			// The button stays enabled only while at least two weeks of the maximum contract
			// remain unused: a maximum of 8 weeks (56 days) with 40 days left gives 16, so it is
			// enabled.
			if (aircraft.contractDurationMax * 7 - timeRemaining.TotalDays >= 14)
			{
				AddWeeksButton.SetState(UIButtonColor.State.Normal, false);
				AddWeeksButton.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				AddWeeksButton.SetState(UIButtonColor.State.Disabled, false);
				AddWeeksButton.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Index into aircraft.rentalSteps; it starts at 2 and each successful extension moves it on by
	/// 2.
	/// </summary>
	int indiceRentalSteps = 2;

	public void AddTimeToLeasing(int days)
	{
		// Shows the loader and disables the button so that no second request is sent while one is
		// pending.
		LoadingTimer.SetActive(true);
		TimerLabel.gameObject.SetActive(false);
		AddWeeksButton.SetState(UIButtonColor.State.Disabled, false);
		AddWeeksButton.GetComponent<BoxCollider>().enabled = false;

		// Subscribes to the shared API event before sending; the handler removes itself once the
		// reply arrives.
		AM.API.Aircrafts.OnLeasingExtended += AM_API_Aircrafts_OnLeasingExtended;
		AM.API.Aircrafts.ExtendLeasing(idPlane.ToString(), days, true);
	}

	void AM_API_Aircrafts_OnLeasingExtended(ExtendRental extendRental)
	{
		if (extendRental.status == 1)
		{ // Success
			aircraft.rentalEndDate = extendRental.rentalEndDate;
			// Only a success changes the end date and the step index; a failure just restores the
			// UI.
			indiceRentalSteps += 2;
			FindObjectOfType<LeasingNotificationHandler>().NotifySuccess();
		}
		else
		{   //failure
			FindObjectOfType<LeasingNotificationHandler>().NotifyFailed();
		}

		LoadingTimer.SetActive(false);
		TimerLabel.gameObject.SetActive(true);

		// Re-runs ProcessRental so the bar, the label and the button's enabled state reflect the
		// new end date.
		ProcessRental();

		AM.API.Aircrafts.OnLeasingExtended -= AM_API_Aircrafts_OnLeasingExtended;
	}

	private void RunRentSequence()
	{

		animSequence = DOTween.Sequence();

		animSequence.OnComplete(() => { this.RunRentSequence(); });
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.2f, 1f)
				.SetEase(this.TimerCurve)
				.OnStart(() => {
					this.ForegroundTimer.invert = true;
				})
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.4f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.6f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.8f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 1f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.8f, 1f)
				.SetEase(this.TimerCurve)
				.OnStart(() => {
					this.ForegroundTimer.invert = false;
				})
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.6f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.4f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0.2f, 1f)
				.SetEase(this.TimerCurve)
			);
		animSequence.Append(
			DOTween.To(() => this.ForegroundTimer.fillAmount, x => this.ForegroundTimer.fillAmount = x, 0f, 1f)
				.SetEase(this.TimerCurve)
			);
	}
	
	public void SelectPlane()
	{
		// The list updater sits three levels above this row; it deselects the other rows before
		// this one is marked.
		transform.parent.parent.parent.GetComponent<AircraftsListUpdater>().UnSelectOtherPlanes(gameObject);
		selectedSprite.gameObject.SetActive(true);
		selected = true;
		foreach (var label in transform.GetComponentsInChildren<UILabel>())
		{
			label.color = Color.white;
		}

		// The details popup gets the aircraft id under the key "intid".
		System.Collections.Hashtable table = new System.Collections.Hashtable();
		table.Add("intid", idPlane);
		AMPopupManager.instance.OpenPopupWithParams("Aircraft Details", table, false);

		current = this;
	}
	
	public void UnSelectThisPlane()
	{
		selectedSprite.gameObject.SetActive(false);
		selected = false;
		foreach (var label in transform.GetComponentsInChildren<UILabel>())
		{
			// The grey used for labels on rows that are not selected, replacing the white set by
			// SelectPlane.
			label.color = new Color(0.341176480f, 0.364705890f, 0.40784314f);
		}
	}

	void OnDestroy()
	{
		// Unsubscribes in case the flag texture never arrived, so the cache event does not call
		// into a destroyed row.
		CacheHandler.OnTextureCached -= CheckForTexture;
		animSequence.Kill();
	}

	private void CheckForTexture(string itemName, Texture2D texture)
	{
		// The cache event fires for every cached item, so only the texture matching this row's key
		// is applied, after which the handler detaches.
		if (flagName == itemName)
		{
			this.fan.mainTexture = texture;
			CacheHandler.OnTextureCached -= CheckForTexture;
		}
	}
}
