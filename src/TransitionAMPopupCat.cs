/// <summary>
/// Base for category panels inside a transition popup. SetParams subscribes to localization events
/// and to position changes of the parent popup's animation, removing each handler before adding it
/// so repeated calls keep one handler, then fades in the header illustration. OnEnable and
/// OnDisable attach and detach the position handler. On each position change, if a GuidedTourScreen
/// is on the same object, reaching Middle starts its guided tour when needed and Forward
/// unregisters its button action.
/// </summary>
public class TransitionAMPopupCat : AMPopupCat
{
	private GuidedTourScreen _guidedTourScreen;
	private void Start() {
		_guidedTourScreen = GetComponent<GuidedTourScreen>();
	}
	public override void SetParams()
	{
		base.SetParams();
		I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
		I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;

		parent._popupAnimation.OnPositionChanged -= OnPositionChanged;
		parent._popupAnimation.OnPositionChanged += OnPositionChanged;

		PopupBackgroundHandler.instance.FadeIn(HeaderMenuInfo.IllustrationURL);
	}

	private void OnDisable()
	{
		if (parent._popupAnimation != null)
			parent._popupAnimation.OnPositionChanged -= OnPositionChanged;
	}

	private void OnEnable()
	{
		if (parent._popupAnimation != null)
			parent._popupAnimation.OnPositionChanged += OnPositionChanged;
	}

	protected virtual void OnPositionChanged(AMPopup.Position position)
	{
		GuidedTourManagement(position);
	}

	/// <summary>
	/// Placé ici pour simplifier la façon dont les classes des chats ont besoin de faire quand elles doivent démarrer un guidedtour. 
	/// </summary>
	private void GuidedTourManagement(AMPopup.Position position) {
		if (!_guidedTourScreen) {
			return;
		}
		switch (position) {
			case AMPopup.Position.Middle:
				_guidedTourScreen.StartGuidedTourIfNeeded();
				break;
			case AMPopup.Position.Forward:
				_guidedTourScreen.UnregisterGuidedTourButtonAction();
				break;
		}
	}

	protected virtual void OnLocalize()
	{
	}

	protected void UpdateButtonAnchor(UIButton button)
	{
	}
}
