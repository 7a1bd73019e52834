// Puts a renderer (map lines, particles) in front of or behind an NGUI widget; written from its callers. Nothing is
// drawn here, so it holds the wanted order.
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
	public enum RenderQueueMode
	{
		Behind,
		InFront
	}

	public RenderQueueMode mode = RenderQueueMode.Behind;
	public UIWidget widget;
}
