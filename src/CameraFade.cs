using UnityEngine;

// The screen overlay that screens fade to and from (API_AM_Info.camFade): holds its colour and moves it to the target
// colour over the given time.
public class CameraFade : MonoBehaviour
{
	public Color overlayColor = new Color(0f, 0f, 0f, 0f);
	private Color _from;
	private Color _to;
	private float _duration;
	private float _elapsed;

	// The scene's overlay is the one the screens fade (API_AM_Info.camFade)
	void Awake()
	{
		API_AM_Info.camFade = this;
	}

	public void SetScreenOverlayColor(Color color)
	{
		overlayColor = _to = color;
		_duration = 0f;
	}

	public void StartFade(Color target, float duration)
	{
		_from = overlayColor;
		_to = target;
		_duration = duration;
		_elapsed = 0f;
		if (duration <= 0f)
			overlayColor = target;
	}

	void Update()
	{
		if (_duration <= 0f || _elapsed >= _duration)
			return;
		_elapsed += Time.deltaTime;
		overlayColor = Color.Lerp(_from, _to, Mathf.Clamp01(_elapsed / _duration));
	}
}
