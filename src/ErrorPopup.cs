/*
 * A lazily created singleton popup that shows a localized error message with a title, an icon and
 * one button. The public static entry points work out the message text, fill the content, title
 * and sprite through PrepareContents, set the button label, then play the error sound and open the
 * popup. When a connection error comes with a retry callback, the button runs Retry and closing is
 * disabled until the retry's closing animation has finished. Enabling or disabling close clears
 * the background click handlers and sets a flag, so the next Close puts the background close
 * action back.
 */
using System.Collections;
using UnityEngine;

public class ErrorPopup : MicroPopup
{
	//Constant
	private const string GenericErrorMessageKey = "BaseTranslation/GenericErrorMessage";
	private const string LostConnectionKey = "BaseTranslation/LostConnection";
	private const string AdErrorKey = "MenuRoot/ErrorPopup/AdError";

	//Singleton
	private static ErrorPopup instance;
	public static ErrorPopup Instance
	{
		get
		{
			// The instance is fetched from HomePopupManager on first access, and its background
			// and close buttons are set up once.
			if (instance == null) InitIfNeeded();
			return instance;
		}
	}

	[Header("Error Popup")]
	[SerializeField]
	private UISprite errorSprite;
	[SerializeField]
	private UIButton errorButton;
	[SerializeField]
	private UILabel errorButtonLabel;

	private bool _needToReassignCloseActionToBackground = false;

	//Init
	private static void InitIfNeeded()
	{
		if (instance != null) return;
		instance = HomePopupManager.ErrorPopup();
		instance.InitBackgroundAndCloseButtons();
	}

	//Content Functions
	private static void PrepareContents(string content, string title = "", string spriteName = "")
	{
		if (title == "") title = "BaseTranslation/Problem";
		if (content == "" || content == GenericErrorMessageKey) content = GenericErrorMessageKey;
		// If the content is not a known translation key, such as raw server text, it is shown
		// exactly as given.
		if (I2.Loc.LocalizationManager.TryGetTranslation(content, out string translatedContent)) content = translatedContent;
		if (spriteName == "") spriteName = "Picto_Erreur";

		InitIfNeeded();

		instance.SetContent(content);
		instance.HeaderInfo.HeaderTitleTranslationKey = title;
		instance.errorSprite.spriteName = spriteName;
	}

	private static void DisplayError()
	{
		AudioManager.Instance.PlayErrorSound();
		instance.Open(string.Empty);
	}

	//Error Popups
	public static void DisplayStandardError()
	{
		DisplayErrorWithContent(GenericErrorMessageKey);
	}

	public static void DisplayErrorFromServer(APIJSON.GLOBAL.BaseMessage serverMessage)
	{
		AudioManager.Instance.PlayErrorSound();

		string message;
		// Falls back to the short message when the full message is empty or only repeats the code,
		// for example fullErrorMessage "404" with errorCode 404.
		if (AMTools.IsNullEmpty(serverMessage.fullErrorMessage) || serverMessage.fullErrorMessage == serverMessage.errorCode.ToString())
		{
			message = serverMessage.message;
		}
		else
		{
			message = serverMessage.fullErrorMessage;
		}

		DisplayErrorWithContent(message);
	}

	public static void DisplayErrorWithContent(string content)
	{
		InitIfNeeded();

		PrepareContents(content);
		SetButtonLabel("BaseTranslation/Ok");

		DisplayError();
	}

	public static void DisplayConnectionError(EventDelegate.Callback retryCallback)
	{
		InitIfNeeded();

		PrepareContents(LostConnectionKey);

		if (retryCallback == null)
		{
			SetButtonLabel("BaseTranslation/Ok");
		}
		else
		{
			// Retry removes the button's handlers before it invokes the callback, so this handler
			// only lives until the first retry.
			EventDelegate.Add(instance.errorButton.onClick, new EventDelegate.Callback(() =>
			{
				instance.Retry(retryCallback);
			}));

			SetButtonLabel("BaseTranslation/Retry");
			// While a retry is pending, the close button is hidden and the background no longer
			// closes the popup, so the player has to press the button.
			instance.DisableClose();
		}

		DisplayError();
	}

	public static void DisplayAdError(string errorCode)
	{
		// The "#VALUE" placeholder in the translated text is replaced by the ad error code.
		DisplayErrorWithContent(I2.Loc.LocalizationManager.GetTranslation(AdErrorKey).Replace("#VALUE", errorCode));
	}

	//Button Setup
	private void Retry(EventDelegate.Callback retryCallback)
	{
		EventDelegate.Remove(errorButton.onClick);
		retryCallback.Invoke();

		StartCoroutine(EnableCloseAfterClosing());
	}

	private IEnumerator EnableCloseAfterClosing()
	{
		// Waiting ScaleOutDuration lets the close controls come back only after the popup's
		// closing animation.
		yield return new WaitForSeconds(ScaleOutDuration);
		EnableClose();
	}

	private static void SetButtonLabel(string translationKey)
	{
		instance.errorButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(translationKey);
	}

	private void DisableClose()
	{
		EnableOrDisableClose(false);
	}

	private void EnableClose()
	{
		EnableOrDisableClose(true);
	}

	private void EnableOrDisableClose(bool enable)
	{
		CloseWidgetButton.GetComponent<Collider>().enabled = enable;
		CloseWidgetButton.gameObject.SetActive(enable);
		BackgroundWidgetButton.onClick.Clear();
		_needToReassignCloseActionToBackground = true;
	}

	public override void Close()
	{
		base.Close();

		// Closing again later does not add a duplicate background handler, because the flag is
		// reset here.
		if (_needToReassignCloseActionToBackground)
		{
			EventDelegate.Add(BackgroundWidgetButton.onClick, new EventDelegate.Callback(Close));
			_needToReassignCloseActionToBackground = false;
		}
	}

	public void AddActionOnClose(EventDelegate.Callback callback)
	{
		AddCloseAction(callback);
	}
}
