/*
 * Switches homepage elements between tutorial and normal modes by fading widgets through alpha and
 * toggling colliders, without deactivating any objects. SetTutoLayout sets the baseline for every
 * listed widget and collider and resets the dimming layer. SetBackground, SetProfile and
 * SetResources then adjust single pieces.
 */
using UnityEngine;

public class TutoHomepageLayout : MonoBehaviour
{
	[SerializeField] private UIWidget[] _widgetsToHide;
	[SerializeField] private UIWidget _profileWidget;
	[SerializeField] private ProfilePicture _profilePicture;
	[SerializeField] private UIPanel _resources;
	[SerializeField] private UIWidget _tutoBackground;
	[SerializeField] private UIWidget _transparentBackground;
	[SerializeField] private BoxCollider[] _collidersToHide;

	public Transform AgendaTransform;
	/// <summary>
	/// 178 of 255, about 70 percent opacity for the dimming layer.
	/// </summary>
	private const float _transparentBackgroundAlpha = 178f / 255f;

	public void SetTutoLayout(bool isTuto)
	{
		foreach (UIWidget widget in _widgetsToHide) {
			widget.alpha = isTuto ? 0 : 1;
		}

		foreach (BoxCollider col in _collidersToHide) {
			col.enabled = !isTuto;
		}

		_tutoBackground.alpha = isTuto ? 1 : 0;
		// The dimming layer starts hidden at the world origin and is sized to twice the original
		// resolution plus 10 on each axis, so a width of 1080 gives 2170.
		_transparentBackground.alpha = 0;
		_transparentBackground.transform.position = Vector3.zero;
		_transparentBackground.height = PerformanceManager.OriginalResolution.ResolutionValue.height * 2 + 10;
		_transparentBackground.width = PerformanceManager.OriginalResolution.ResolutionValue.width * 2 + 10;
	}

	public void SetBackground(bool display, bool transparentBackground)
	{
		_tutoBackground.alpha = display ? 1 : 0;
		_transparentBackground.alpha = transparentBackground ? _transparentBackgroundAlpha : 0;
	}

	public void SetProfile(bool display, int stars)
	{
		_profileWidget.alpha = display ? 1 : 0;

		// The picture is rebuilt only when shown, and hiding leaves it unchanged.
		if (display) {
			_profilePicture.Initialize(stars, AirlineInfo.ProfilePicture);
		}
	}

	public void SetResources(bool display)
	{
		_resources.alpha = display ? 1 : 0;
	}
}
