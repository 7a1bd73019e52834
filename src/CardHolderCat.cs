/*
 * Shows the shop's card holder category: Display subscribes to bad-connection errors, marks the
 * category as loading and asks the server for the card holders. The answer arrives in
 * OnCardHolderRequestFinished (hooked up in AddListeners), which wires up the three card slots,
 * removes the loading indicator, hands any current bonuses to the "CurrentBonuses" category, then
 * unsubscribes and clears isLoading. Any card slot click opens the detail panel for that slot's
 * card holder.
 */
using I2.Loc;
using UnityEngine;
using System.Collections;
using static AM; // AM is the API root class

public class CardHolderCat : AMPopupCat
{
	public GameObject cardHolderPanel;

	/// <summary>
	/// Static handle to the last displayed instance, assigned in Display.
	/// </summary>
	public static CardHolderCat instance;

	public GameObject currentEffectButton;
	
	/// <summary>
	/// Passed as "cardHolderId" in the buy error parameters.
	/// </summary>
	int cardHolderId;

	// The card holders are being asked of the server (the card holder guided tour waits for them).
	public bool isLoading;

	public override void SetParams()
	{
		base.SetParams();
	}
	
	public override void Display(AMPopup parent, Hashtable catParams)
	{
		instance = this;
		
		base.Display (parent, catParams);
		
		((BoutiqueUpdater)this.parent).PopupTitle.text = ScriptLocalization.Get("Popup/PopupBoutique/Sprite/Title4");
		
		// Removing before adding keeps the handler from being subscribed twice when Display runs
		// again before a response.
		AM.API.User.OnBadConnection -= HandleOnBadCardHolderConnection;
		AM.API.User.OnBadConnection += HandleOnBadCardHolderConnection;
		// Stays true from the request until OnCardHolderRequestFinished finishes.
		isLoading = true;
		API.Shop.SendCardHolderRequest();

	}
	
	void OnCardHolderRequestFinished(APIJSON.SHOP.CARDHOLDER.CardHolderList cardHolderJSON)
	{

		cardHolderPanel.transform.Find("Cards").gameObject.SetActive(true);
		
		// Only the first three children of "Cards" are set up, so the panel needs at least three.
		for(int i = 0; i < 3; i++)
		{
			CardHolderElement elem = cardHolderPanel.transform.Find("Cards").GetChild(i).GetComponent<CardHolderElement>();
			elem.Initialize(i);
			
			// elem is declared inside the loop, so each delegate captures its own slot, and
			// elem.cardHolder is read at click time, after Initialize.
			EventDelegate.Add(cardHolderPanel.transform.Find("Cards").GetChild(i).Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick, delegate{OpenCardDetail(elem.cardHolder);});
			EventDelegate.Add(cardHolderPanel.transform.Find("Cards").GetChild(i).Find("NoClip/TitleSpr/InfoButton").GetComponent<UIEventTrigger>().onClick, delegate{OpenCardDetail(elem.cardHolder);});
			EventDelegate.Add(cardHolderPanel.transform.Find("Cards").GetChild(i).GetComponent<UIEventTrigger>().onClick, delegate{OpenCardDetail(elem.cardHolder);});
		}
		
		if (parent._indicator != null)
		{
			// The indicator's parent object is destroyed, not the indicator alone.
			AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
		}

		// An empty bonus list leaves the "CurrentBonuses" category untouched.
		if(cardHolderJSON.currentBonuses.Length > 0)
		{
			for( int i = 0; i < parent.popupCategories.Length; i++)
			{
				if( parent.popupCategories[i].categoryName == "CurrentBonuses")
				{
					if(!parent.popupCategories[i].gameObject.activeInHierarchy)
					{
						parent.popupCategories[i].gameObject.SetActive(true);
					}
										
					// The server's in-game date goes with the bonuses.
					StartCoroutine(((CurrentBonusCat)parent.popupCategories[i]).CreateCurrentBonuses(cardHolderJSON.currentBonuses, AMTools.GetDateTime(cardHolderJSON.inGameDateTime.date)));
				}
			}
		}
		

		
		// Unsubscribed once the data has arrived, so later connection errors no longer open the
		// card holder error.
		AM.API.User.OnBadConnection -= HandleOnBadCardHolderConnection;
		isLoading = false;
	}

	void OpenCardDetail(APIJSON.SHOP.CARDHOLDER.CardHolder cardHolder)
	{

		// Slot index is id minus one, so ids are 1-based in slot order: id 1 opens with child 0's
		// texture.
		cardHolderPanel.transform.Find("DetailPanel").GetComponent<CardHolderDetail>().OpenPopup(cardHolderPanel.transform.Find("Cards").GetChild(cardHolder.id - 1).GetComponent<CardHolderElement>().GetTexture(),cardHolder);
	}

	void OnBuyCardHolderRequestFinished(APIJSON.SHOP.CARDHOLDER.CardHolderBuy cardHolderBuy)
	{
		
		if (parent._indicator != null)
		{
			AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
		}
	}
	
	public override void CloseCategory()
	{
		base.CloseCategory();
		// Unsubscribed on close so a request that fails afterwards opens no error.
		AM.API.User.OnBadConnection -= HandleOnBadCardHolderConnection;

	}
	
	void HandleOnBadCardHolderConnection()
	{

		ErrorHandler errorHandler = MainRouter.ErrorHandler;

		Hashtable errorParams = new Hashtable();
		// The "Request" key tells ErrorHandler which request failed.
		errorParams.Add("Request", "CardHolder");
		
		errorHandler.OpenError(errorParams);
	}
	
	void HandleOnBadCardHolderBuyConnection()
	{
		
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		
		Hashtable errorParams = new Hashtable();
		errorParams.Add("Request", "CardHolderBuy");
		errorParams.Add("cardHolderId", cardHolderId);

		errorHandler.OpenError(errorParams);
	}
	
	public override void AddListeners()
	{
		base.AddListeners();
		
		API.Shop.OnCardHolderRequestFinished += OnCardHolderRequestFinished;
		API.Shop.OnCardHolderBuyRequestFinished += OnBuyCardHolderRequestFinished;
	}
	
	public override void RemoveListeners()
	{
		base.RemoveListeners();

		API.Shop.OnCardHolderRequestFinished -= OnCardHolderRequestFinished;
		API.Shop.OnCardHolderBuyRequestFinished -= OnBuyCardHolderRequestFinished;

	}
}
