/*
 * Shows a character overlay that writes text into one of several serialized dialog slots picked by
 * DialogType and blanks every other slot. One instance is kept in a static field and exposed
 * through Instance, and Start destroys any later duplicate. On HD devices Start swaps the
 * full-body and head textures for ones loaded by name from an asset bundle. Display and Hide only
 * change the panel alpha, fading the overlay in or out without deactivating it.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;

public class SophiaHelp : MonoBehaviour
{
	private static SophiaHelp _instance;

	[SerializeField] private SophiaDialog[] possibleDialogues;
	private SophiaDialog currentDialog;

	[SerializeField] private UIPanel panel;
	[SerializeField] private UIButton closeGuidedTourButton;

	[SerializeField] private UITexture sophiaFull;
	[SerializeField] private UITexture sophiaHead;
	[SerializeField] private UIWidget guidedTourAnchor;

	public static SophiaHelp Instance {
		get { return _instance; }
	}

	private void Start()
	{
		// A second copy destroys its own GameObject and returns before it can claim the instance
		// or hook the close button.
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;

		if (AMTools.IsHd) {
			StartCoroutine(LoadTextures());
		}

		// The close button is wired once here, so it ends the guided tour through the confirmation
		// path whenever it is shown.
		EventDelegate.Add(closeGuidedTourButton.onClick, GuidedTourManager.EndGuidedTourConfirmation);
	}

	private IEnumerator LoadTextures()
	{
		var assetBundleName = "texturehd";

		// Each texture is looked up by the name of the texture already assigned in the scene, so
		// the HD asset must carry that same name; the two loads run one after the other.
		AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync(assetBundleName,
			new AssetData(sophiaFull.mainTexture.name, "Texture"));
		yield return operation;
		sophiaFull.mainTexture = operation.GetAsset<Texture>() as Texture2D;

		operation = AssetBundleManager.LoadAssetAsync(assetBundleName,
			new AssetData(sophiaHead.mainTexture.name, "Texture"));
		yield return operation;
		sophiaHead.mainTexture = operation.GetAsset<Texture>() as Texture2D;
	}

	public void Display(DialogType type, string text = "", EventDelegate action = null, float effectDuration = 0f,
		bool cutSophia = false, bool displayClose = true)
	{
		panel.alpha = 1;

		// cutSophia shows exactly one portrait: the head when true, the full body when false.
		sophiaFull.gameObject.SetActive(!cutSophia);
		sophiaHead.gameObject.SetActive(cutSophia);

		// Outside a guided tour, the head anchor and the close button keep whatever state they
		// last had.
		if (GuidedTourManager.Instance.InProgress) {
			sophiaHead.SetAnchor(guidedTourAnchor.gameObject, 0, 0, 0, 0);
			closeGuidedTourButton.gameObject.SetActive(displayClose);
		}

		// With the default empty text, even the matching slot hides itself. If several slots share
		// the type, the last one becomes currentDialog. If none matches, all are hidden and
		// currentDialog keeps its old value.
		foreach (SophiaDialog dialog in possibleDialogues) {
			if (dialog.type == type) {
				dialog.SetText(text, effectDuration);
				dialog.SetAction(action);

				currentDialog = dialog;
			}
			else {
				dialog.SetText("", 0f);
			}
		}
	}

	public void Hide()
	{
		panel.alpha = 0;
	}

	public enum DialogType
	{
		Top,
		BottomBig,
		BottomSmall,
		GuidedTour,
		TopBig
	}

	[System.Serializable]
	private class SophiaDialog
	{
		public DialogType type;

		[SerializeField] private GameObject root;
		
		[SerializeField] private UILabel label;
		[SerializeField] private TypewriterEffect typewriterEffect;
		[SerializeField] private UIButton button;

		/// <summary>
		/// Null or empty text hides the slot. Otherwise the typewriter is reset and the text set.
		/// An effectDuration of zero shows the text at once, and any other value is floored into
		/// charsPerSecond, so 12.7 gives 12.
		/// </summary>
		public void SetText(string text, float effectDuration)
		{
			if (AMTools.IsNullEmpty(text)) {
				root.SetActive(false);
			}
			else {
				typewriterEffect.Clean();
				root.SetActive(true);
				label.text = text;
				if (effectDuration == 0) {
					typewriterEffect.Finish();
				}
				else {
					typewriterEffect.charsPerSecond = Mathf.FloorToInt(effectDuration);
					typewriterEffect.StartEffect(text);
				}
			}
		}

		/// <summary>
		/// Slots without a button ignore the action. Old listeners are always cleared so only the
		/// newest action runs, and a null action hides the button.
		/// </summary>
		public void SetAction(EventDelegate action)
		{
			if (button == null) {
				return;
			}

			button.onClick.Clear();

			if (action == null) {
				button.gameObject.SetActive(false);
			}
			else {
				button.gameObject.SetActive(true);
				button.onClick.Add(action);
			}
		}
	}
}
