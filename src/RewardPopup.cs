/*
 * Reward popup that fills its description, sprite, button label and callback, prepares currency
 * particles at the sprite's position, then opens with its animator. Closing clears the manager's
 * popups, requests ended agenda objectives, emits the prepared particles and then runs the base
 * close, so the particles fly only when the popup is dismissed.
 */
using UnityEngine;
using I2.Loc;

public class RewardPopup : MicroPopup
{
	[Header("Reward popup")]
	
	/// <summary>
	/// Sprite
	/// </summary>
	public UISprite sprite;

	/// <summary>
	/// Button
	/// </summary>
	public UIButton button;
	public UISprite buttonArrow;
	public UILabel buttonLabel;

	/// <summary>
	/// Reward popup Animator
	/// </summary>
	public Animator SmallRewardPopupAnimator;

	/// <summary>
	/// AnimationStates
	/// </summary>
	private const string AnimationOpening = "Small&DeliveryRewardOpen";
	private const string AnimationClose = "Small&DeliveryRewardClose";

	public RewardPopupManager manager;
	
	public void Init(string title, string description, string spritePath, string buttonText, bool buttonArrowVisible, EventDelegate.Callback callback, CurrenciesParticlesManagement.CurrencyType currencyType, int particleCount, string footerButtonText = "", EventDelegate.Callback footerButtonCallback = null)
	{
		SetContent(description);

		// An empty spritePath keeps whatever sprite is already set.
		if (spritePath != "")
		{
			AMTools.ApplySprite(sprite, spritePath);
		}

		buttonLabel.text = buttonText;

		// Bind button event
		button.onClick.Clear();
		// Clearing first stops handlers from earlier Init calls piling up; with no callback, the
		// button just closes the popup.
		button.onClick.Add(callback != null ? new EventDelegate(callback) : new EventDelegate(Close));

		Vector3 startSpritePosition = sprite.transform.position;

		// Particles are only prepared here; Close emits them from this start position.
		CurrenciesParticlesManagement.Instance.Init(currencyType, startSpritePosition, particleCount);

		if (buttonArrow)
		{
			buttonArrow.gameObject.SetActive(buttonArrowVisible);
		}

		if (footerButtonCallback != null)
		{
			manager.ShowLowerButton(footerButtonText, footerButtonCallback);
		}
		
		Open(title);
	}
	
	public override void Close()
	{
		manager.CleanPopups();
		
		AM.API.Agenda.RequestAgendaEndedObjectives();

		CurrenciesParticlesManagement.Instance.Emit();

		base.Close();
	}

	protected override void BackAction()
	{
		// The back action is ignored while the tutorial is running.
		if (API_AM_Info.IsInTuto)
		{
			return;
		}

		base.BackAction();
	}

	#region Animation

	protected override void AnimatePopupOpening()
	{
		SmallRewardPopupAnimator.Play(AnimationOpening);

		if (CloseWidget)
		{
			CloseWidget.gameObject.SetActive(true);
		}
	}

	protected override object WaitBeforeShowGuidedTour()
	{		
		// The guided tour waits for the full length of the opening animation.
		return new WaitForSeconds(AMTools.GetAnimationDuration(SmallRewardPopupAnimator, AnimationOpening));
	}

	protected override void AnimatePopupClosing()
	{
		SmallRewardPopupAnimator.Play(AnimationClose);
			
		if (CloseWidget)
		{
			CloseWidget.gameObject.SetActive(false);
		}

		// Mark as closed 
		_currentPopups.RemoveAll(x => x.microPopup == this);
	}

	#endregion

	public void DisableDeliveryPopup()
	{
		gameObject.SetActive(false);
	}

	public void ActivateCloseButton()
	{
		if (!CloseWidget)
		{
			return;
		}
		
		// Turning the widget off and on again re-triggers its activation even when it was already
		// active.
		CloseWidget.gameObject.SetActive(false);
		CloseWidget.gameObject.SetActive(true);
	}
}
