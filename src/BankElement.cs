/*
 * One bank row that shows the rate and the express and stock-market loan ceilings, loads the logo
 * from the cache or downloads it, and passes its saved bank on tap. Initialisation activates the
 * row and starts Init, which waits a frame so that Start has found the child objects.
 */
using UnityEngine;
using System.Collections;
using APIJSON.FINANCES;

public class BankElement : MonoBehaviour
{
	private GameObject _title, _carac, _texture;

	public int _id;
	private APIJSON.FINANCES.Bank _save;

	private string itemName;

	void Start()
	{
		_title = transform.FindChild ("Title").gameObject;
		_carac = transform.FindChild ("Carac").gameObject;
		_texture = transform.FindChild ("Texture").gameObject;
	}

	/// <summary>
	/// A locked bank gets the alternate bar text, the Nop marker and no click handlers.
	/// </summary>
	IEnumerator Init(APIJSON.FINANCES.Bank bank)
	{
		_id = bank.id;
		_save = bank;
		yield return null;
		_carac.transform.Find ("Taux").GetChild (0).GetComponentInChildren<UILabel> ().text = bank.currentRate.ToString() + "%";
		_carac.transform.Find ("Express").GetChild (0).GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (bank.expressLoanMaxAmountAvailable, false) + " $";
		_carac.transform.Find ("Marches").GetChild (0).GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (bank.maxStockMarketLoan, false) + " $";
		_title.GetComponentInChildren<UILabel> ().text = bank.name.ToUpper ();
		if (!bank.isUnlocked)
		{
			transform.Find ("BlueBar/Label").GetComponent<UILabel> ().text = I2.Loc.ScriptLocalization.Get("Prefab/BankPrefab/BlueBar/Label2");
			transform.Find ("Nop").gameObject.SetActive (true);
			GetComponent<UIEventTrigger> ().onClick.Clear ();
		}
		LoadTexture (bank.logoPath);
	}

	/// <summary>
	/// The cache key comes from the last two path segments without the query, with ".png" added
	/// when missing. Example: "a/logos/bank7?v=2" becomes "logos-bank7.png". The URL needs at least
	/// one '/'.
	/// </summary>
	public void LoadTexture(string url)
	{
		string imageName = url;

		imageName = WWW.UnEscapeURL (imageName);
		string[] split = imageName.Split('/');
		imageName = split [split.Length - 2] + "-" + split [split.Length - 1];
		string[] split2 = imageName.Split ('?');

		if (split2[0].Contains ("png"))
			imageName = split2 [0];
		else
			imageName = split2 [0] + ".png";

		itemName = imageName;

		Texture2D tex;
		if (CacheHandler.IsItemExisting(imageName, out tex))
		{
			_texture.GetComponent<UITexture>().mainTexture = tex;
		}
		else
		{
			// When the texture is not cached, this row waits on the shared cached event. It leaves
			// that event when its own key arrives or the row is destroyed.
			CacheHandler.OnTextureCached += CheckForBankLogo;
			CacheHandler.AddToCache(url, imageName, false, true);
		}
	}

	public void CheckForBankLogo(string name, Texture2D texture)
	{
		if (name == itemName)
		{
			_texture.GetComponent<UITexture> ().mainTexture = texture;
			CacheHandler.OnTextureCached -= CheckForBankLogo;
		}
	}

	void OnDestroy()
	{
		CacheHandler.OnTextureCached -= CheckForBankLogo;
	}

	/// <summary>
	/// Refreshes the three figures and the saved bank; the title, logo and lock state stay as Init
	/// set them.
	/// </summary>
	public void UpdateInfos(APIJSON.FINANCES.Bank bank)
	{
		_carac.transform.Find ("Taux").GetChild (0).GetComponentInChildren<UILabel> ().text = bank.currentRate.ToString() + "%";
		_carac.transform.Find ("Express").GetChild (0).GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (bank.expressLoanMaxAmountAvailable, false) + " $";
		_carac.transform.Find ("Marches").GetChild (0).GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (bank.maxStockMarketLoan, false)  + " $";
		_save = bank;
	}

	public void Initialisation(APIJSON.FINANCES.Bank bank)
	{
		gameObject.SetActive (true);
		StartCoroutine (Init (bank));
	}

	public void OpenBankDetail()
	{
		BankUpdater.Hide (_save);
	}
}
