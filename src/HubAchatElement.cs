/*
 * A list row for one hub offered for purchase. Initialize fills it from a HubToBuyHub: the name
 * label, demand pips for economy, business and first class, the category badge, the price, the
 * activity and the tax. HideAuditResult and DisplayAuditResult switch the row between an audit
 * button carrying the audit price and the audit details. SetValue writes an audit's demand, tax
 * and activity into the row and then shows them. SetValue reuses the Carac object cached by Init,
 * so Initialize must run before SetValue.
 */
using System;
using APIJSON;
using APIJSON.HUBS;
using APIJSON.AUDIT;

using UnityEngine;

public class HubAchatElement : MonoBehaviour
{
	public UIWidget myObject;
	public GameObject parent;
	public UILabel _durration;

	private GameObject _caracs;

	public int category;
	public string iata;
	public double price;

	public GameObject auditButton;

	public UILabel taxe;

	public bool isInSearch = true,
				isInCat = true;

	private void Init(APIJSON.HUBS.HubToBuyHub hub)
	{
		// Both flags go back to true each time the row is refilled.
		isInSearch = true;
		isInCat = true;
		

		// With an empty city the label reads "IATA - name"; otherwise it reads "IATA - city -
		// name".
		if (hub.city.Equals(String.Empty))
		{
			transform.Find("Parent/Name").GetComponent<UILabel>().text = AMTools.UnEscapeCharacters(hub.iata + " - " + hub.name);
		}
		else
		{
			transform.Find("Parent/Name").GetComponent<UILabel>().text = AMTools.UnEscapeCharacters(hub.iata + " - " + hub.city + " - " + hub.name);
		}

		iata = hub.iata;
		price = hub.priceToPay;

		// Cached here because SetValue later lights pips through this reference without looking it
		// up again.
		_caracs = transform.Find("Parent/Carac").gameObject;
		// The pip children are named by index, so a demand of 3 turns children 0, 1 and 2 white.
		// Pips are only ever set to white, never reset, so pips lit earlier stay lit.
		for (int i = 0; i < hub.auditEcoPassenger; i++)
		{
			_caracs.transform.Find("Eco/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}
		for (int i = 0; i < hub.auditBusPassenger; i++)
		{
			_caracs.transform.Find("Aff/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}
		for (int i = 0; i < hub.auditFirstPassenger; i++)
		{
			_caracs.transform.Find("First/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}

		category = hub.category;
		// Category 1 hides the badge; any other value picks a sprite by name, so category 3 uses
		// "cat3".
		if(hub.category == 1)
			transform.Find("Parent/Cat").gameObject.SetActive(false);
		else
			transform.Find("Parent/Cat").GetComponent<UISprite>().spriteName = "cat" + hub.category;

		// A zero or negative price shows a localized text instead of a dollar amount.
		if (hub.priceToPay > 0)
		{
			transform.Find("Parent/Price/Label").GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(hub.priceToPay) + " $";
		}
		else
		{
			transform.Find("Parent/Price/Label").GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/BuyingHubPrefab/Price/Label");
		}



		transform.Find("Parent/Activite").GetComponent<UILabel>().text = hub.activity.ToString();

		// During the tutorial the tax label is left as it is.
		if (!API_AM_Info._isInTuto)
		{
			string s = I2.Loc.ScriptLocalization.Get("Prefab/BuyHubPrefab/Tax");
			s = s.Replace("#PRICE", hub.tax.ToString());
			taxe.text = s;
		}
	}

	public void Initialize(APIJSON.HUBS.HubToBuyHub hub)
	{
		Init(hub);
	}

	/// <summary>
	/// Hide all audit result, Activity, price ...
	/// </summary>
	public void HideAuditResult(Double price)
	{
		// Each part is toggled only when its state differs from the target. The audit price is put
		// in place of the "#PRICE" marker of the localized button text.
		GameObject carac = transform.Find("Parent/Carac").gameObject;
		if (carac.activeSelf)
			carac.SetActive(false);

		GameObject activite = transform.Find("Parent/Activite").gameObject;
		if (activite.activeSelf)
			activite.SetActive(false);

		string s = I2.Loc.ScriptLocalization.Get("Prefab/BuyHubPrefab/AuditButton/Label");
		s = s.Replace("#PRICE", AMTools.FormatNumberWithSpace(price));
		this.auditButton.GetComponentInChildren<UILabel>().text = s;

		if (!auditButton.activeSelf)
			auditButton.SetActive(true);
		
		if (taxe.gameObject.activeSelf)
			taxe.gameObject.SetActive(false);
	}

	/// <summary>
	/// Display all audit result, Activity, price ...
	/// </summary>
	public void DisplayAuditResult()
	{
		GameObject carac = transform.Find("Parent/Carac").gameObject;
		if (!carac.activeSelf)
			carac.SetActive(true);
		
		GameObject activite = transform.Find("Parent/Activite").gameObject;
		if (!activite.activeSelf)
			activite.SetActive(true);

		if (this.auditButton.activeSelf)
			this.auditButton.SetActive(false);

		// The tax label is null-checked here, but not in HideAuditResult or SetValue.
		if (taxe && !taxe.gameObject.activeSelf)
			taxe.gameObject.SetActive(true);
	}

	/// <summary>
	/// Adds the audited demand to the pips lit by Init, fills the tax and activity labels, then
	/// shows the details and hides the audit button. This does the same as DisplayAuditResult but
	/// without its state checks.
	/// </summary>
	public void SetValue(AuditWithString audit)
	{
		Debug.Log("AUDIT DEMAND:" + audit.demand);
		for (int i = 0; i < audit.demand.eco; i++)
		{
			_caracs.transform.Find("Eco/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}
		for (int i = 0; i < audit.demand.bus; i++)
		{
			_caracs.transform.Find("Aff/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}
		for (int i = 0; i < audit.demand.first; i++)
		{
			_caracs.transform.Find("First/Demande/" + i).GetComponent<UISprite>().color = Color.white;
		}

		string s = I2.Loc.ScriptLocalization.Get("Prefab/BuyHubPrefab/Tax");
		s = s.Replace("#PRICE", audit.tax.ToString());
		taxe.text = s;

		transform.Find("Parent/Activite").GetComponent<UILabel>().text = audit.activity.ToString();
		transform.Find("Parent/Carac").gameObject.SetActive(true);
		transform.Find("Parent/Activite").gameObject.SetActive(true);

		taxe.gameObject.SetActive(true);
		auditButton.SetActive(false);
	}
}
