// Keeps an object at an offset (in pixels) from a container, written from its callers.
using UnityEngine;

public class BasicAnchor : MonoBehaviour
{
	public GameObject container;
	public Vector2 offset;

	private void LateUpdate()
	{
		if (container == null)
		{
			return;
		}
		if (transform.parent == container.transform)
		{
			transform.localPosition = new Vector3(offset.x, offset.y, transform.localPosition.z);
		}
		else
		{
			Vector3 position = container.transform.localPosition;
			transform.localPosition = new Vector3(position.x + offset.x, position.y + offset.y, transform.localPosition.z);
		}
	}
}
