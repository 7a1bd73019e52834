/*
 * Shows the total service bonuses on the home page of the services popup. Display takes the carac
 * array from the "totalBonus" entry of its parameters and fills the labels before handing over to
 * the base Display. UpdatePanel looks up each carac's label set by its server name and writes the
 * value with a sign, coloured by ServicesPopup's shared rule. Names with no matching label set are
 * skipped.
 */
using System.Collections;
using System;
using UnityEngine;

public class ServicesHomeCat : AMPopupCat
{
    /// <summary>
    /// One row of serialized labels per carac; on this page only valueLabel carries data.
    /// </summary>
    [Serializable]
    private class ServiceDataUI
    {
        public UILabel maxLabel;

        public UILabel valueLabel;

        public UILabel maxValueLabel;
    }

    #region Service Stats
        [Header("Service Bonus")]

        [SerializeField] private ServiceDataUI _entertainementUI = null;

        [SerializeField] private ServiceDataUI _priceAttrUI = null;

        [SerializeField] private ServiceDataUI _punctualityUI = null;

        [SerializeField] private ServiceDataUI _safetyUI = null;

        [SerializeField] private ServiceDataUI _comfortUI = null;
        
		[SerializeField] private ServiceDataUI _ancRevenueUI = null;
        
		[SerializeField] private ServiceDataUI _expensesUI = null;

        [SerializeField] private ServiceDataUI _passagerDemandUI = null;

        [SerializeField] private ServiceDataUI _cargoDeliveryUI = null;
        
		[SerializeField] private ServiceDataUI _cargoOfferUI = null;

		/// <summary>
		/// Set on each Display; null until the first call, in which case UpdatePanel does nothing.
		/// </summary>
		private APIJSON.SERVICES.Carac[] _serviceCaracs;

    #endregion

    private UnityEngine.Color _caractBaseColor
    {
        get
        {
            return AMColors.BaseColor;
        }
    }
    private UnityEngine.Color _caractPositiveColor
    {
        get
        {
            return AMColors.PositiveNumberColor;
        }
    }
    private UnityEngine.Color _caractNegColor
    {
        get
        {
            return AMColors.NegativeNumberColor;
        }
    }

    #region Public methods

    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
		// The "totalBonus" entry must be a TotalBonuses, which ServicesPopup.GoToSubMenu supplies
		// for the home page. Any other type makes the as cast yield null, and reading caracList
		// then throws.
		_serviceCaracs = (catParams["totalBonus"] as APIJSON.SERVICES.TotalBonuses).caracList;
        UpdatePanel();
        return base.Display(parent, catParams, withLoading);
    }

	private void UpdatePanel()
	{

        if (_serviceCaracs == null)
            return;

        // Order follows the server array; a name sent twice is written twice into the same row,
        // and the last value wins.
        foreach (var serviceCarac in _serviceCaracs)
        {
            var serviceDataUI = GetCaractDataUIByName(serviceCarac.name);
            if (serviceDataUI != null)
                UpdateCaractDataUI(serviceDataUI, serviceCarac);
                
        }


	}

    private void UpdateCaractDataUI(ServiceDataUI serviceDataUI, APIJSON.SERVICES.Carac serviceCarac)
    {

        // Clears the max text and hides the max label, so the row shows only the total.
        serviceDataUI.maxValueLabel.text = "";
        serviceDataUI.maxLabel.gameObject.SetActive(false);
        // The plus sign is added only for strictly positive values: 5 gives "+5", -3 gives "-3", 0
        // gives "0".
        serviceDataUI.valueLabel.text = (serviceCarac.value > 0 ? "+" : "") + serviceCarac.value;
        ServicesPopup.ApplyColorOnCaractValueLabel(serviceDataUI.valueLabel, serviceCarac.value, serviceCarac.name);
    }

    private ServiceDataUI GetCaractDataUIByName(string caractName)
    {
        // Maps server carac names to serialized rows, keeping the names exactly as the server
        // sends them. An unknown name returns null, so UpdatePanel skips that carac instead of
        // failing.
        switch (caractName)
        {
            case "long":
                return _entertainementUI;
            case "short":
                return _priceAttrUI;
            case "eco":
                return _punctualityUI;
            case "first":
                return _safetyUI;
            case "luxe":
                return _comfortUI;
            case "rvnAux":
                return _ancRevenueUI;
            case "frais":
                return _expensesUI;
            case "deliverySpeed":
                return _cargoDeliveryUI;
            case "attractivity":
                return _cargoOfferUI;
            case "paxDemand":
                return _passagerDemandUI;
            default:
                return null;

        }
    }

    #endregion

    public override void RemoveListeners()
    {
    }

    public override void AddListeners()
    {
    }
}
