/*
 * Shows the maintenance book: a 30-day incident line graph with its average and labelled high
 * points, the cost of the last repair, and two gauges that count aircraft by wear and by mark.
 * Init and InitWithParams both subscribe to the book-loaded event, request the data behind a
 * full-screen loader, and set the graph titles and axis layout. The handler then fills each part,
 * starts coroutines for the high-point labels and the area shading, and asks the agenda API for
 * ended objectives. Buttons open related popups, and Clean removes the subscription.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using APIJSON.MAINTENANCE;
using UnityEngine;
public class MaintenanceBookPopup : AMPopupStandard 
{
	#region Graph
	
	[Header("Graph")]
	[SerializeField]
	private WMG_Axis_Graph _last30DaysGraph;

	[SerializeField]
	private WMG_Series _last30DaysIncidents;
	
	[SerializeField]
	private WMG_Series _last30DaysIncidentsMoy;

	[SerializeField]
	private GameObject _picValuePrefab;

	[SerializeField]
	private GameObject xAxis;

	[SerializeField]
	private UISprite xAxisLine;

	[SerializeField]
	private UISprite xAxisArrow;

	[SerializeField]
	private GameObject yAxis;

	[SerializeField]
	private UISprite yAxisLine;

	[SerializeField]
	private UISprite yAxisArrow;

	[SerializeField]
	private GameObject yAxisMarks;

	[SerializeField]
	private GameObject yAxisLabels;

	#endregion
	
	#region History & repair
	[Header("History & repair")]
	[SerializeField]
	private UILabel _costOfLastRepairLabel;

	[SerializeField]
	private UILabel _historyTitleLabel;
	#endregion

	#region Bottom left
	[Header("Bottom left part")]
	[SerializeField]
	private GaugeDiagram _wearGauge;
	#endregion

	#region Bottom right
	[Header("Bottom right part")]
	[SerializeField]
	private GaugeDiagram _ageRelatedGauge;
	#endregion

	public override void Init()
	{
		base.Init();
		InitMaintenanceBook();
	}

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		InitMaintenanceBook();

		// Passing OpenHistory in the parameters opens the incident history right after the book
		// request starts.
		if (hash.ContainsKey("OpenHistory"))
		{
			DisplayIncidentHistory();
		}
	}

	private void InitMaintenanceBook()
	{
		_loading = true;
		AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_maintenance");
		
		
		// Subscribed before the request so the response is caught; the retry action repeats only
		// the request.
		AM.API.Maintenance.OnMaintenanceBookLoaded += OnMaintenanceBookLoaded;
		SetRetryAction(RequestMaintenanceBook);
		RequestMaintenanceBook();

		UpdateLegends();
		FixAxis();
	}

	private static void RequestMaintenanceBook()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();

		AM.API.Maintenance.GetMaintenanceBook();
	}

	private void FixAxis()
	{
		yAxis.transform.localPosition = new Vector3(-407.77f, -72.9f);
		yAxisLine.transform.localPosition = new Vector3(0f, 115.1f);
		yAxisLine.width = 6;
		yAxisLine.height = 300;
		yAxisArrow.transform.localPosition = new Vector3(0f, 258.8f);
		yAxisMarks.transform.localPosition = new Vector3(0f, -13f);
		yAxisLabels.transform.localPosition = new Vector3(0f, -13f);
		
		xAxis.transform.localPosition = new Vector3(-386f, -90f);
		xAxisLine.transform.localPosition = new Vector3(476.5f, 0f);
		xAxisLine.width = 1048;
		xAxisLine.height = 6;
		xAxisArrow.transform.localPosition = new Vector3(1005.2f, 2.6f);
	}

	private void UpdateLegends()
	{
		_last30DaysGraph.graphTitleString = I2.Loc.LocalizationManager.GetTermTranslation("Popup/MaintenanceBookPopup/Top/LineGraph/Title");
		_last30DaysGraph.xAxisTitleString = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Date");
		
		_last30DaysIncidents.seriesName = I2.Loc.LocalizationManager.GetTermTranslation("Popup/MaintenanceBookPopup/Top/last30DaysIncidents");
		_last30DaysIncidentsMoy.seriesName = I2.Loc.LocalizationManager.GetTermTranslation("Popup/MaintenanceBookPopup/Top/last30DaysIncidentsMoy");
	}

	private void OnMaintenanceBookLoaded(MaintenanceBookResult maintenanceBookResult)
	{
		AM.API.Maintenance.OnMaintenanceBookLoaded -= OnMaintenanceBookLoaded;
		
		// Status 0 means the server failed: the loader is hidden, the error is shown, and closing
		// the error closes this popup too.
		if (maintenanceBookResult.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(maintenanceBookResult);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			return;
		}

		// Top
		//  Graph last30DaysGraph
		 _last30DaysIncidents.pointValues = Array.ConvertAll(maintenanceBookResult.maintenanceBook.incidentsLast30Days, s => new Vector2(0, s)).ToList();
		 // Each daily value becomes a point whose y is the value and whose x is 0.
		 _last30DaysIncidentsMoy.pointValues = Array.ConvertAll(maintenanceBookResult.maintenanceBook.avgIncidentsLast30Days , s => new Vector2(0, s)).ToList();
		 // Labels are built in a coroutine because they are attached to graph points that are
		 // looked up a frame later.
		 StartCoroutine(CreatePics(maintenanceBookResult.maintenanceBook.incidentsHighPoints));

		//  History & repair
		 _costOfLastRepairLabel.text = AMTools.FormatNumberWithSeparator(maintenanceBookResult.maintenanceBook.costOfLastRepair) + " :dollars:";

		StartCoroutine(InitGraphGradient());

		SetWearValues(maintenanceBookResult);
		SetAgeRelatedValues(maintenanceBookResult);

		AM.API.Agenda.RequestAgendaEndedObjectives();
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	private IEnumerator InitGraphGradient()
	{
		// The shading value for both series is applied one second after the data arrives, not in
		// the handler itself.
		yield return new WaitForSeconds(1f);
		_last30DaysIncidents.areaShadingAxisValue=0.3f;
		_last30DaysIncidentsMoy.areaShadingAxisValue = 0.3f;
	}

	private void SetWearValues(MaintenanceBookResult maintenanceBookResult)
	{
		// Needs at least four entries; each one becomes a gauge value paired with its
		// separator-formatted text, so 1200 keeps 1200 as the value and uses the formatted string
		// as the label.
		int[] values = maintenanceBookResult.maintenanceBook.aircraftNumberByWear;
		
		List<KeyValuePair<float, string>> newValues = new List<KeyValuePair<float, string>>
		{
			new KeyValuePair<float, string>(values[0], AMTools.FormatNumberWithSeparator(values[0])),
			new KeyValuePair<float, string>(values[1], AMTools.FormatNumberWithSeparator(values[1])),
			new KeyValuePair<float, string>(values[2], AMTools.FormatNumberWithSeparator(values[2])),
			new KeyValuePair<float, string>(values[3], AMTools.FormatNumberWithSeparator(values[3])),
		};
		
		_wearGauge.SetGaugeValues(newValues);
	}

	private void SetAgeRelatedValues(MaintenanceBookResult maintenanceBookResult)
	{
		// Like the wear gauge but with five entries, so aircraftNumberByMark must hold at least
		// five values.
		int[] values = maintenanceBookResult.maintenanceBook.aircraftNumberByMark;
		
		List<KeyValuePair<float, string>> newValues = new List<KeyValuePair<float, string>>
		{
			new KeyValuePair<float, string>(values[0], AMTools.FormatNumberWithSeparator(values[0])),
			new KeyValuePair<float, string>(values[1], AMTools.FormatNumberWithSeparator(values[1])),
			new KeyValuePair<float, string>(values[2], AMTools.FormatNumberWithSeparator(values[2])),
			new KeyValuePair<float, string>(values[3], AMTools.FormatNumberWithSeparator(values[3])),
			new KeyValuePair<float, string>(values[4], AMTools.FormatNumberWithSeparator(values[4])),
		};
		
		_ageRelatedGauge.SetGaugeValues(newValues);
	}

	private IEnumerator CreatePics(IncidentsHighPoints[] incidentsHighPoints)
	{
		// A null list leaves the graph without labels; otherwise one frame passes before the
		// labels are created, so the points from the newly set values can be fetched.
		if(incidentsHighPoints==null) yield break;
		yield return null;
		foreach (IncidentsHighPoints incidentsHighPoint in incidentsHighPoints)
			CreatePic(incidentsHighPoint);
	}

	private void CreatePic(IncidentsHighPoints incidentsHighPoint)
	{
		// Parented to the graph point at index key, so key must be a valid point index.
		GameObject picValue = NGUITools.AddChild(_last30DaysIncidents.getPoints()[incidentsHighPoint.key], _picValuePrefab); 
		UILabel pvLabel=picValue.GetComponent<UILabel>();
		pvLabel.text = AMTools.FormatNumberWithSeparator(incidentsHighPoint.amount) + " :dollars:";
		
		// Initialisation
		picValue.transform.localPosition=new Vector3(0,50,0);
		// The first child is the connecting line, 2 wide and as tall as the distance from the line
		// to the point, measured in the label's local space.
		Transform pvLine=picValue.transform.GetChild(0);
		picValue.GetComponentInChildren<UISprite>().width = 2;
		picValue.GetComponentInChildren<UISprite>().height = (int)Vector3.Distance(pvLine.localPosition,picValue.transform.InverseTransformPoint(_last30DaysIncidents.getPoints()[incidentsHighPoint.key].transform.position));
		// Unsigned angle between straight down and the direction back to the point, made negative
		// on the next line when the cross product's z is below 0; at (0,50,0) both vectors are
		// (0,-1,0), so the angle is 0 and the line hangs straight down.
		float angle=Vector3.Angle(-(new Vector3(0,pvLabel.height/2,0)).normalized,-picValue.transform.localPosition.normalized);
		
		// Rotation vers le point
		if(Vector3.Cross(-(new Vector3(0,pvLabel.height/2,0)).normalized,-picValue.transform.localPosition.normalized).z<0)angle=-angle;
		pvLine.localEulerAngles=new Vector3(pvLine.localEulerAngles.x, pvLine.localEulerAngles.y, angle);
	}
	
	private static Vector2 GetIntersectPointBetweenTwoLines(Vector2 A, Vector2 I, Vector2 C, Vector2 J)
	{
		float alpha = (J.x * A.y - J.x * C.y - J.y * A.x + J.y * C.x) / (I.x * J.y - I.y * J.x);
		return A + alpha * I;
	}
	
	public void OpenGlobalMaintenance()
	{
		// Ferme la popup sans passer par l'animation de fermeture
		PopupOpener.OpenMaintenanceMultiple(false);
	}
	
	public void DisplayIncidentHistory()
	{
		// Ferme la popup sans passer par l'animation de fermeture
		PopupOpener.OpenIncidentsHistory(false);
	}
	
	public void OpenAutomaticMaintenance()
	{
		// Only AM+ players reach the automatic maintenance popup; all others are sent to the AM+
		// shop.
		if (API_AM_Info.IsAMPlus)
		{
			// Ferme la popup sans passer par l'animation de fermeture
			PopupOpener.OpenAutomaticMaintenance(false);
		}
		else
		{
			PopupOpener.OpenShopAmPlus();
		}
	}

	protected override void Clean()
	{
		base.Clean();

		// Removing the handler here covers a popup that is closed before the book arrives.
		AM.API.Maintenance.OnMaintenanceBookLoaded -= OnMaintenanceBookLoaded;
	}

}
