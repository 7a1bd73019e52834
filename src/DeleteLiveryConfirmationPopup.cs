/*
 * Confirmation popup for deleting a skin. Init stores the skin, loads its picture and labels it
 * "model / skin name", taking the model name from LoadingHandler's model list. Button 1 is then
 * given the delete callback plus Close, and button 2 only Close.
 */
using System.Linq;
using Helper;

public class DeleteLiveryConfirmationPopup : ConfirmationPopup
{
	[UnityEngine.Header("Delete Livery Popup")] [UnityEngine.SerializeField] private UILabel _skinNameLabel;
	[UnityEngine.SerializeField] private UITexture _skinTexture;
	APIJSON.SKINSSHOP.Skin _skin;

	public void Init(APIJSON.SKINSSHOP.Skin skin, EventDelegate.Callback deleteCallback)
	{
		_skin = skin;
		WebTextureHelper.Instantiate(skin.picture.GetDefaultResolution(), _skinTexture, null).Load(1.0f, true, this);
		string modelName = LoadingHandler.Models.modelList.FirstOrDefault((APIJSON.BFA_MODEL.Model x) => x.id == skin.aircraftListId).name;
		_skinNameLabel.text = modelName + " / " + skin.name;
		InitCallbacks(deleteCallback);
	}

	private void InitCallbacks(EventDelegate.Callback deleteCallback)
	{
		// Both click lists are cleared first so that callbacks from an earlier Init don't stay
		// attached.
		Action1Button.onClick.Clear();
		Action2Button.onClick.Clear();
		SetAction1(deleteCallback);
		SetAction1(Close);
		SetAction2(Close);
	}
}
