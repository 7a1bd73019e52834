// A sprite style (gradient, border and widgets colours) that UISpriteStyleApplier puts on a sprite, written from its callers.
using UnityEngine;

public class UISpriteStyleData : MonoBehaviour
{
	public Color gradTop = Color.white;
	public Color gradBottom = Color.white;
	public Color borderColor = Color.white;
	public Color widgetsColor = Color.white;
}
