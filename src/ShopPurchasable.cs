/*
 * Base for shop items: holds shared UI references, reloads the web texture whenever the object is
 * enabled, and wires the buy button to the subclass's BuyPurchasable when Initialize runs.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public abstract class ShopPurchasable : MonoBehaviour
{
	[SerializeField] protected UITexture _purchasableTexture;
	[SerializeField] protected UIButton _buyButton;
	[SerializeField] protected UILabel _buyPrice;
	[SerializeField] protected UILabel _title;
	[SerializeField] protected UILabel _countdownLabel;
	
	protected Helper.WebTextureHelper _webTextureHelper;
	protected ConfirmationPopup _confirmationPopup;
	protected IEnumerator _updateCountdownRoutine;
	protected ShopPopup _shopPopup; 
	protected static readonly WaitForSeconds WaitFor1Sec = new WaitForSeconds(1f);
	
	protected virtual void OnEnable() => _webTextureHelper?.Load();
	
	protected virtual void Initialize()
	{
		// During the guided tour, existing click handlers stay and BuyPurchasable is added beside
		// them; otherwise they are cleared first, leaving the purchase handler alone.
		if (!GuidedTourManager.Instance.InProgress)
		{
			_buyButton.onClick.Clear();
		}
		EventDelegate.Add(_buyButton.onClick, BuyPurchasable);	
	}
	
	public void EnablePurchasable(bool enable) => gameObject.SetActive(enable);

	protected abstract void BuyPurchasable();
}
