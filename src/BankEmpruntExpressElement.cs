/*
 * Fills one row of the express loan list from a loan record. Initialisation activates the row and
 * starts the Init coroutine, which stores the loan, bank id and loan id, waits one frame, and then
 * writes the issue date, the amount to repay, the rate and the id into child labels.
 * OpenBankLoanDetail later hands the stored bank id and loan to the detail popup, so it depends on
 * Init having run.
 */
using UnityEngine;
using System.Collections;

public class BankEmpruntExpressElement : MonoBehaviour {
	
	private APIJSON.FINANCES.Loan	    _save 	    = null;
	private System.DateTime 			_now;
	public  int 						_id;
	private string 						itemName;
    private string                      _bankId;

	void Start () {
	
	}
	IEnumerator Init(APIJSON.FINANCES.Loan loan, string now, string bankId)
	{
        Debug.Log(loan);
        _save       = loan;
		_bankId		= bankId;
		// _id is public so BankList can find this row by loan id when a repayment or deletion
		// arrives.
		_id 		= loan.id;
		yield return null;
		_now 		= AMTools.GetDateTime(now);
        Debug.Log(_save.nbRemainingWeeks);
        Debug.Log(_save.weeklyAmount);
        // Only repayable loans swap in the second localized caption.
        if (loan.canBeRepaid == true)
        {
            transform.Find("Btn/Label").GetComponent<UILabel>().text  = I2.Loc.ScriptLocalization.Get("Prefab/EmpruntExpressElement/Btn/Label2");
        }       
		transform.Find("Date").GetComponent<UILabel>().text 	  = AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.issuedDate.date));
		transform.Find("Montant").GetComponent<UILabel>().text    = AMTools.FormatNumberWithSpace(_save.toRepayAmount, false, false)+ " $";
		transform.Find("Taux").GetComponent<UILabel>().text 	  = _save.rate + " %";
		transform.Find("Nbr").GetComponent<UILabel>().text 		  = _save.id.ToString();
	}
	public void Initialisation(APIJSON.FINANCES.Loan loan, string now, string id)
	{
		gameObject.SetActive(true);
		StartCoroutine(Init(loan, now, id));	
	}

    public void OpenBankLoanDetail()
    {
        Hashtable hash = new Hashtable();
        hash.Add("bankId", _bankId);
        hash.Add("loan", _save);
        AMPopupManager.instance.OpenPopupWithParams("Bank Loan Detail", hash, false);
    }
}
