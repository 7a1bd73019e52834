using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The planisphere's zoom: the map (this object) is scaled by the zoom level, changed with the scroll wheel or set
/// by the screens that need the whole map; zoomed in, the map keeps a selected plane at its centre.
/// </summary>
public class Zoom : MonoBehaviour
{
	public static float currentZoom = 1f;

	private static Zoom instance;

	public float minZoom = 1f;
	public float maxZoom = 4f;
	public float wheelSpeed = 1f;

	private List<FlightHandler> _planes = new List<FlightHandler>();

	private void Awake()
	{
		instance = this;
	}

	public static void SetZoom(float zoom)
	{
		if (instance == null)
		{
			currentZoom = Mathf.Max(zoom, 1f);
			return;
		}
		currentZoom = Mathf.Clamp(zoom, instance.minZoom, instance.maxZoom);
		instance.transform.localScale = Vector3.one * currentZoom;
		if (Mathf.Approximately(currentZoom, instance.minZoom))
			instance.transform.localPosition = Vector3.zero;
	}

	// The planes now on the map.
	public void AssignPlanes(List<FlightHandler> planes)
	{
		_planes = planes ?? new List<FlightHandler>();
	}

	private void Update()
	{
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0f)
			SetZoom(currentZoom + wheel * wheelSpeed);
	}

	private void LateUpdate()
	{
		if (currentZoom <= minZoom)
			return;
		foreach (FlightHandler plane in _planes)
		{
			if (plane != null && plane.selected)
			{
				transform.localPosition = -(Vector3)plane.particlePosition * currentZoom;
				return;
			}
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
