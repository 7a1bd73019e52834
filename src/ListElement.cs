// Base of the list entries (hub, line, livery, ranking ... entries), written from its subclasses: an entry shows a
// loader until its content is there.
using UnityEngine;

public abstract class ListElement : MonoBehaviour
{
	public GameObject LoadingObject;

	public void EndLoading()
	{
		if (LoadingObject != null)
		{
			LoadingObject.SetActive(false);
		}
	}
}
