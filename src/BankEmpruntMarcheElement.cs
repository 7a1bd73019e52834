/*
 * Fills one row of the stock-market loan list. Initialisation activates the row and starts the
 * Init coroutine, which waits one frame and then writes the start date, the amount, the estimated
 * and reached structural profit and the end date into child labels. It then shows a child sprite
 * whose arrow is chosen by comparing the reached profit with the estimated profit.
 */
using UnityEngine;
using System.Collections;

public class BankEmpruntMarcheElement : MonoBehaviour {
	
	private APIJSON.FINANCES.StockMarketLoan	_save 		= null;
	private string 									 		itemName;
	private bool											_isAct;
	System.TimeSpan											_time;

	void Start () {
	
	}
	IEnumerator Init(APIJSON.FINANCES.StockMarketLoan stockMarketLoan, System.DateTime now)
	{
		_save 			= stockMarketLoan;
		yield return null;
		transform.Find("DateStart").GetComponent<UILabel>().text 		= AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.createdAt.date));
		transform.Find("Montant").GetComponent<UILabel>().text 			= AMTools.FormatNumberWithSpace(_save.amount, false, false) + " $";
		transform.Find("TsEst").GetComponent<UILabel>().text 			= AMTools.FormatNumberWithSpace(_save.estimatedStructuralProfit, false, false) + " $";
		transform.Find("Date").GetComponent<UILabel>().text 			= AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.endDate.date));
		transform.Find("TsAct").GetComponent<UILabel>().text 	   		= AMTools.FormatNumberWithSpace(_save.reachedStructuralProfit, false, false) + " $";
		transform.Find("Sprite").gameObject.SetActive(true);
		// Example: a reached profit of 1200 against an estimate of 1000 shows the green arrow, and
		// 800 shows the red one; only an exact tie falls through to orange.
		if (_save.reachedStructuralProfit > _save.estimatedStructuralProfit)
			transform.Find("Sprite").GetComponent<UISprite>().spriteName = "fleche_verte_BIG";
		else if (_save.reachedStructuralProfit < _save.estimatedStructuralProfit)
			transform.Find("Sprite").GetComponent<UISprite>().spriteName = "fleche_rouge_BIG";
		else
			transform.Find("Sprite").GetComponent<UISprite>().spriteName = "fleche_orange_big";
	}
	public void Initialisation(APIJSON.FINANCES.StockMarketLoan stockMarketLoan, string now)
	{
		gameObject.SetActive(true);
		// The now string is parsed here, before the coroutine starts.
		StartCoroutine(Init(stockMarketLoan, AMTools.GetDateTime(now)));
	}
}
