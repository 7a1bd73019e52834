/*
 * Draws the player's flights on a world map with an aircraft on each, and handles taps that select
 * aircraft. InitFlights sizes the planisphere and requests flight data. OnFlightsRequestFinished
 * turns each route into a Line, a FlyPath and points for one or two Vectrosity lines, then resets
 * nbFrame so that Update launches RetardedStart on its second call. RetardedStart builds one
 * FlightHandler per aircraft into the static Flights array and allocates particles; from then on
 * every Update copies each handler's position, angle, colour and size into the matching particle,
 * so Flights and particles must stay the same length. RefreshFlights re-requests data on a timer
 * and swaps the success callback to OnRefreshFlights, which rebuilds everything in one pass. A tap
 * on the map selects the aircraft near it and opens either a tooltip list or a detail panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
// using UITools; (no such namespace in this version)
using APIJSON.FLIGHT;
using System;
using System.Linq;
using Vectrosity;
// using TutoSteps; (no such namespace in this version)

public partial class FlightsInit : MonoBehaviour
{	
	/// <summary>
	/// One Line per route in the last flight response, in the same order as currentFlight.flights;
	/// the aircraft loops index it by route position, as they do listLineRenderer.
	/// </summary>
	public List<Line> lines;
	Line tempLine;
	Flight tempFlight;
	public Transform flyPathesObject;
	bool started;
	public UITexture planisphere;
	/// <summary>
	/// One FlyPath per route, parallel to lines; each FlightHandler takes the entry at its route
	/// index.
	/// </summary>
	List<FlyPath> listLineRenderer;
	public List<GameObject> otherUIs;
	public GameObject loader;
	CurrentFlight currentFlight;
	public UIScrollView scrollView;

	public GameCreator gameCreator;
	public ResumeCompagnie resumeCompagnie;
	public GameObject loadingIndicator;

	private HiResScreenShots screenShotScript;
	/// <summary>
	/// Every FlightHandler built from the latest response, handed to Zoom.AssignPlanes; it holds
	/// the same handlers as Flights.
	/// </summary>
	public List<FlightHandler> planesPool;

	/// <summary>
	/// Line drawing all route trajectories; when there are 30000 points or more, a second line is
	/// parented under its object, so destroying this object removes both.
	/// </summary>
	private VectorLine vectorLine;
	public Material _mat;

	public GameObject root;

    /// <summary>
    /// One handler per aircraft across every route, sized by CalculateNBFlights; index i matches
    /// particle i. It is null until the first build, and PlanisphereClicked and CloseTooltip check
    /// for that before using it.
    /// </summary>
    public static FlightHandler[] Flights = null;

	/// <summary>
	/// Reads through instance, so it only works after Start has set it.
	/// </summary>
	public static UITexture planisphereStatic
	{
		get{ return instance.planisphere; }
	}

    public GameObject prefabFlightTooltip;
    public GameObject panelFlightsToolitp;
    /// <summary>
    /// True while the multi-aircraft tooltip is scaled open; a tap on the map while it is true only
    /// closes the tooltip.
    /// </summary>
    bool tooltipOpened = false;
    public TweenScale tweenScaleTooltip;

    public static FlightsInit instance;

    GameObject lastPlaneSelected;

	public UIWidget widgetBureau;

	/// <summary>
	/// Applied once to the width and squared for the height: with a 2048 by 1024 planisphere and a
	/// value of 0.5, widgetBureau becomes 1024 by 256.
	/// </summary>
	public float percentWidgetBureau;

	public ParticleSystem planesSystem;
	/// <summary>
	/// Stays null until a flight build finishes; Update animates planes only while it is non-null,
	/// and each build sizes it to Flights.Length.
	/// </summary>
	ParticleSystem.Particle[] particles;

	/// <summary>
	/// Subscribes to the flight request events, which OnDestroy removes. Setting the cluster
	/// percent to 1 puts the tap radius in PlanisphereClicked at its maximum.
	/// </summary>
	private void Start()
    {
		API_AM_Info.currentPercentDistanceClusterMap = 1;
        instance = this;
        AM.API.Flights.OnFlightsRequestFinished += OnFlightsRequestFinished;
        AM.API.Flights.OnFlightsRequestFailed += AM_API_Flights_OnFlightsRequestFailed;
    }

    /// <summary>
    /// A failed flight request goes through the login failure path with the low-network message.
    /// </summary>
    private void AM_API_Flights_OnFlightsRequestFailed()
    {
        FindObjectOfType<API_AM_Init>().HandleOnLoginFailed(0, I2.Loc.ScriptLocalization.Get("Start/LowNetwork"));
    }

    /// <summary>
    /// Does nothing while logging out. Otherwise it resets the map and the drawing state and sends
    /// the request whose answer arrives in OnFlightsRequestFinished.
    /// </summary>
    public void InitFlights()
    {
		Debug.Log("LOGGING OUT:" + API_AM_Info.loggingOut);
		if (!API_AM_Info.loggingOut)
		{
			// The value 999 keeps Update from counting toward RetardedStart until the response
			// resets nbFrame to 0.
			nbFrame = 999;
			started = false;
			QualitySettings.antiAliasing = 0;
			planisphere.width = PlanisphereProperties.PLANISPHERE_WIDTH;
			planisphere.height = PlanisphereProperties.PLANISPHERE_HEIGHT;
			this.transform.root.GetComponent<UIRoot>().manualHeight = PlanisphereProperties.PLANISPHERE_HEIGHT;
			Debug.Log("Resetting planisphere");
			// Screen.height / 4 is integer division: at a screen height of 1080 the view moves by
			// -270.
			scrollView.MoveRelative(new Vector3(0, -Screen.height / 4, 0));
			widgetBureau.width = (int)(PlanisphereProperties.PLANISPHERE_WIDTH * percentWidgetBureau);
			widgetBureau.height = (int)(PlanisphereProperties.PLANISPHERE_HEIGHT * percentWidgetBureau* percentWidgetBureau);
			if (listLineRenderer != null && listLineRenderer.Count > 0)
			{
				listLineRenderer.Clear();
			}
			
			AM.API.Flights.RequestFlights();

			started = true;
			secondFrame = true;

			// Clearing the system and nulling the array stops Update from touching Flights until a
			// new build allocates particles again.
			planesSystem.Clear();

			particles = null;
			
			// Removes the old route drawing, along with any second line parented under it.
			if (vectorLine != null)
			{
				Destroy(vectorLine.vectorObject);
				vectorLine = null;
			}
		}
	}
	
	/// <summary>
	/// Frame counter that delays RetardedStart; see Update.
	/// </summary>
	private int nbFrame = 999;
    /// <summary>
    /// Allows Update to launch RetardedStart; RetardedStart and OnRefreshFlights clear it so the
    /// full build runs only once per InitFlights.
    /// </summary>
    private bool secondFrame = true;

    void OnDestroy()
    {
        AM.API.Flights.OnFlightsRequestFailed -= AM_API_Flights_OnFlightsRequestFailed;
        AM.API.Flights.OnFlightsRequestFinished -= OnFlightsRequestFinished;
    }

	/// <summary>
	/// First response after InitFlights: builds the routes and their drawing but no aircraft.
	/// RetardedStart adds the aircraft later from the stored currentFlight, lines and
	/// listLineRenderer.
	/// </summary>
	void OnFlightsRequestFinished(CurrentFlight currentFlight)
	{
		this.currentFlight = null;
		this.currentFlight = currentFlight;
        
		lines = new List<Line>();
		
		listLineRenderer = new List<FlyPath>();

		// Set to Constrained here; RetardedStart sets Flexible again.
		this.transform.root.GetComponent<UIRoot>().scalingStyle = UIRoot.Scaling.Constrained;

		List<Vector3> vectorPoints = new List<Vector3>();

		int smoothness = 20;

        foreach (APIJSON.FLIGHT.Flights flight in currentFlight.flights)
        {
			float sLat = flight.airports.start.latitude;
			float sLong = flight.airports.start.longitude;
			float eLat = flight.airports.end.latitude;
			float eLong = flight.airports.end.longitude;

            string codeStart = flight.airports.start.iata;
            string codeEnd = flight.airports.end.iata;

			Airport tempAirport1 = new Airport(flight.airports.start.id, new WorldCoordinate(sLat, sLong));
            tempAirport1.IATA = codeStart;
			Airport tempAirport2 = new Airport(flight.airports.end.id, new WorldCoordinate(eLat, eLong));
            tempAirport2.IATA = codeEnd;
			FlyPath tempFlyPath = new FlyPath();

			
			// vectorPoints is passed in and replaced by the result, so the list carried to the
			// next route is whatever this call returned.
			vectorPoints = tempFlyPath.CalculateTrajectory(tempAirport1.coord, tempAirport2.coord, smoothness, vectorPoints);

			lines.Add(new Line(tempAirport1, tempAirport2));
			listLineRenderer.Add(tempFlyPath);
		    
		}

		// With zero points nothing is drawn and vectorLine stays null.
		if (vectorPoints.Count > 0 && vectorPoints.Count < 30000)
		{
			// LineType.Discrete draws each pair of points as a separate segment; the width
			// argument doubles on HD devices.
			vectorLine = new VectorLine("Flight", vectorPoints.ToArray(), Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
			vectorLine.Draw3D();
			// Takes the render-queue widget from planesSystem and sets mode InFront relative to
			// it.
			var vecMod = vectorLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
			vecMod.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
			vecMod.mode = RenderQueueModifier.RenderQueueMode.InFront;
			vectorLine.vectorObject.transform.parent = transform;
			vectorLine.vectorObject.gameObject.layer = gameObject.layer;
			// Parented to this object at local z -1 and unit scale, so the drawing moves with the
			// map.
			vectorLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
			vectorLine.vectorObject.transform.localScale = Vector3.one;

			Debug.Log("Finished loading flights");
		}
		else if (vectorPoints.Count >= 30000)
		{
			Vector3[] points = vectorPoints.ToArray();

            // One line gets at most 30000 points here, so the first and the last 30000 are drawn
            // as two lines: with 45000 points, the first covers points 0 to 29999 and the second
            // covers points 15000 to 44999.
            Vector3[] points1 = points.Take(30000).ToArray();
			Vector3[] points2 = points.Skip(points.Length - 30000).ToArray();


			vectorLine = new VectorLine("Flight", points1, Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
			vectorLine.Draw3D();
			var vecMod = vectorLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
			vecMod.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
			vecMod.mode = RenderQueueModifier.RenderQueueMode.InFront;
			vectorLine.vectorObject.transform.parent = transform;
			vectorLine.vectorObject.gameObject.layer = gameObject.layer;
			vectorLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
			vectorLine.vectorObject.transform.localScale = Vector3.one;

            VectorLine vectorLine1 = new VectorLine("Flight2", points2, Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
			vectorLine1.Draw3D();
			var vecMod1 = vectorLine1.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
			vecMod1.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
			vecMod1.mode = RenderQueueModifier.RenderQueueMode.InFront;
			// The second line is parented to the first line rather than to this object, so it
			// follows the first line and is destroyed with it.
			vectorLine1.vectorObject.transform.parent = vectorLine.vectorObject.transform;
			vectorLine1.vectorObject.gameObject.layer = gameObject.layer;
			vectorLine1.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
			vectorLine1.vectorObject.transform.localScale = Vector3.one;

			Debug.Log("Finished loading flights");
		}

        // Starts the countdown in Update toward RetardedStart and schedules the first periodic
        // refresh.
        nbFrame = 0;
        StartCoroutine(RefreshFlights());
	}

    /// <summary>
    /// Waits, then re-requests flights with OnRefreshFlights in place of OnFlightsRequestFinished
    /// as the success handler.
    /// </summary>
    IEnumerator RefreshFlights()
    {
        // The delay is 600 seconds divided by the user's multiplier: a multiplier of 2 refreshes
        // every 300 seconds.
        yield return new WaitForSeconds(600.0f / APIJSON.USER.AuthenticatedUser.Instance.multiplier);
        AM.API.Flights.OnFlightsRequestFinished -= OnFlightsRequestFinished;
        AM.API.Flights.OnFlightsRequestFinished += OnRefreshFlights;
        // Removing the failure handler before adding it keeps a single subscription, whether or
        // not OnRefreshFlights removed it earlier.
        AM.API.Flights.OnFlightsRequestFailed -= AM_API_Flights_OnFlightsRequestFailed;
        AM.API.Flights.OnFlightsRequestFailed += AM_API_Flights_OnFlightsRequestFailed;
        AM.API.Flights.RequestFlights();
    }

    /// <summary>
    /// Periodic refresh: rebuilds routes, drawing and aircraft in one pass. Clearing started and
    /// secondFrame keeps Update from running RetardedStart; at the end the method unsubscribes
    /// itself and schedules the next refresh.
    /// </summary>
    void OnRefreshFlights(CurrentFlight currentFlight)
    {
        Debug.Log("START REFRESH");

        lines.Clear();
        listLineRenderer.Clear();
        planesPool.Clear();
        secondFrame = false;
        started = false;
        FlightHandler tempFlightHandler = null;
        this.currentFlight = null;
        this.currentFlight = currentFlight;

        lines = new List<Line>();

        listLineRenderer = new List<FlyPath>();

        planesPool = new List<FlightHandler>();

        List<Vector3> vectorPoints = new List<Vector3>();

        int smoothness = 20;


        APIJSON.FLIGHT.Flights[] flights = currentFlight.flights;
        foreach (APIJSON.FLIGHT.Flights flight in flights)
        {
            float sLat = flight.airports.start.latitude;
            float sLong = flight.airports.start.longitude;
            float eLat = flight.airports.end.latitude;
            float eLong = flight.airports.end.longitude;

            string codeStart = flight.airports.start.iata;
            string codeEnd = flight.airports.end.iata;

            Airport tempAirport1 = new Airport(flight.airports.start.id, new WorldCoordinate(sLat, sLong));
            tempAirport1.IATA = codeStart;
            Airport tempAirport2 = new Airport(flight.airports.end.id, new WorldCoordinate(eLat, eLong));
            tempAirport2.IATA = codeEnd;
            FlyPath tempFlyPath = new FlyPath();


            vectorPoints = tempFlyPath.CalculateTrajectory(tempAirport1.coord, tempAirport2.coord, smoothness, vectorPoints);

            lines.Add(new Line(tempAirport1, tempAirport2));
            listLineRenderer.Add(tempFlyPath);

        }

        // The old drawing is destroyed only after the new points are computed, just before the new
        // lines are created.
        if (vectorLine != null)
        {
            Destroy(vectorLine.vectorObject);
            vectorLine = null;
        }

        if (vectorPoints.Count > 0 && vectorPoints.Count < 30000)
        {
            vectorLine = new VectorLine("Flight", vectorPoints.ToArray(), Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
            vectorLine.Draw3D();
            var vecMod = vectorLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
            vecMod.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
            vecMod.mode = RenderQueueModifier.RenderQueueMode.InFront;
            vectorLine.vectorObject.transform.parent = transform;
            vectorLine.vectorObject.gameObject.layer = gameObject.layer;
            vectorLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
            vectorLine.vectorObject.transform.localScale = Vector3.one;

            Debug.Log("Finished loading flights");
        }
        else if (vectorPoints.Count >= 30000)
        {
            Vector3[] points = vectorPoints.ToArray();

            Vector3[] points1 = points.Take(30000).ToArray();
            Vector3[] points2 = points.Skip(points.Length - 30000).ToArray();


            vectorLine = new VectorLine("Flight", points1, Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
            vectorLine.Draw3D();
            var vecMod = vectorLine.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
            vecMod.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
            vecMod.mode = RenderQueueModifier.RenderQueueMode.InFront;
            vectorLine.vectorObject.transform.parent = transform;
            vectorLine.vectorObject.gameObject.layer = gameObject.layer;
            vectorLine.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
            vectorLine.vectorObject.transform.localScale = Vector3.one;

            VectorLine vectorLine1 = new VectorLine("Flight2", points2, Color.white, _mat, AMTools.isHD ? 1600 : 800, LineType.Discrete);
            vectorLine1.Draw3D();
            var vecMod1 = vectorLine1.vectorObject.gameObject.AddComponent<RenderQueueModifier>();
            vecMod1.widget = planesSystem.GetComponent<RenderQueueModifier>().widget;
            vecMod1.mode = RenderQueueModifier.RenderQueueMode.InFront;
            vectorLine1.vectorObject.transform.parent = vectorLine.vectorObject.transform;
            vectorLine1.vectorObject.gameObject.layer = gameObject.layer;
            vectorLine1.vectorObject.transform.localPosition = new Vector3(0, 0, -1);
            vectorLine1.vectorObject.transform.localScale = Vector3.one;

            Debug.Log("Finished loading flights");
        }

        // nbTotal is the sum of aircraft over all routes, so nb reaches exactly the array length.
        int nbTotal = CalculateNBFlights(currentFlight);
        Flights = new FlightHandler[nbTotal];
        int nb = 0;
        for (int i = 0; i < flights.Length; i++)
        {
            tempLine = lines[i];
            WorldCoordinate departure = tempLine.departure.coord;
            WorldCoordinate arrival = tempLine.arrival.coord;

            foreach (Aircraft aircraft in flights[i].aircrafts)
            {
                tempFlightHandler = new FlightHandler();

                float percent = aircraft.flight.percentage;

                // Direction 0 shares the route's Line; any other value gets a new Line with
                // departure and arrival swapped.
                if (aircraft.flight.direction == 0)
                {
                    tempFlightHandler.line = tempLine;
                }
                else
                {
                    departure = tempLine.arrival.coord;
                    arrival = tempLine.departure.coord;

                    tempFlightHandler.line = new Line(tempLine.arrival, tempLine.departure);
                }

                tempFlightHandler.direction = aircraft.flight.direction;

                DateTime takeOff = AMTools.GetDateTimeExact(aircraft.flight.takeOffTime);
                tempFlight = new Flight(takeOff, aircraft.flight.duration, aircraft.model, aircraft.name.ToString(), aircraft.id.ToString());

                tempFlightHandler.available = false;
                tempFlightHandler.flight = tempFlight;
                tempFlightHandler.flyPath = listLineRenderer[i];
                tempFlightHandler.startPercentage = percent;
                // A flight id of 0 means the detail id comes from planningId, which isPlanningId
                // flags.
                if (aircraft.flight.id == 0)
                {
                    tempFlightHandler.idDetail = aircraft.flight.planningId;
                    tempFlightHandler.isPlanningId = true;
                }
                else
                {
                    tempFlightHandler.idDetail = aircraft.flight.id;
                    tempFlightHandler.isPlanningId = false;
                }

                planesPool.Add(tempFlightHandler);



                // A percentage below 1, such as 0.4, marks the aircraft as running; at 1 or above
                // it stops and takes the inactive colour.
                if (percent < 1)
                {
                    tempFlightHandler.run = true;
                }
                else
                {
                    tempFlightHandler.run = false;
                    tempFlightHandler.currentColor = API_AM_Info._inactivePlane;

                }

                tempFlightHandler.Init();


                // nb counts across routes, so the handlers of route 0 come first, then those of
                // route 1, and so on.
                Flights[nb] = tempFlightHandler;
                nb++;
            }
        }

        FindObjectOfType<Zoom>().AssignPlanes(planesPool);

        Debug.Log("DEVICE ID : " + API_AM_Info._deviceId);

        // Allocating particles last turns on the per-frame particle updates in Update.
        particles = new ParticleSystem.Particle[Flights.Length];
        Debug.Log(particles.Length);

        // Unsubscribing here leaves RefreshFlights to subscribe OnRefreshFlights again for the
        // next cycle, so each refresh response is handled once.
        AM.API.Flights.OnFlightsRequestFinished -= OnRefreshFlights;
        AM.API.Flights.OnFlightsRequestFailed -= AM_API_Flights_OnFlightsRequestFailed;

        Debug.Log("END REFRESH");


        StartCoroutine(RefreshFlights());
    }
	
	/// <summary>
	/// Resamples source into a new mipmapped texture of the target size by bilinear sampling at
	/// normalized coordinates.
	/// </summary>
	Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
		Color[] rpixels = result.GetPixels(0);
		float incX = (1.0f / (float)targetWidth);
		float incY = (1.0f / (float)targetHeight);
		for(int px = 0; px < rpixels.Length; px++) {
			// Index px maps to column px % targetWidth and row px / targetWidth: with a 4 by 4
			// target, px 6 samples at (0.5, 0.25).
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px%targetWidth), incY * Mathf.Floor(px/targetWidth));
		}
		result.SetPixels(rpixels,0);
		result.Apply();
		return result;
	}
	
	/// <summary>
	/// Total aircraft across all routes; the backward order does not change the sum. An empty
	/// flights array gives 0, and then an empty Flights array.
	/// </summary>
	int CalculateNBFlights (CurrentFlight currentFlight)
	{
		int nb = 0;
		
		APIJSON.FLIGHT.Flights[] flights = currentFlight.flights;
		for (int i = flights.Length - 1; i >= 0;i--)
		{
			nb += ProcessFlight(flights[i]);
		}
		
		return nb;
	}

	/// <summary>
	/// Number of aircraft on one route.
	/// </summary>
	int ProcessFlight (APIJSON.FLIGHT.Flights flight)
	{
		return flight.aircrafts.Length;
	}

	/// <summary>
	/// Second stage of the first build, launched from Update. It adjusts the planisphere texture,
	/// restores flexible scaling and creates one FlightHandler per aircraft from the currentFlight,
	/// lines and listLineRenderer that OnFlightsRequestFinished filled.
	/// </summary>
	IEnumerator RetardedStart()
	{
		// Waits one more frame before touching the texture and the UI.
		yield return null;



		// Runs only when the target width differs from the texture width and is at most 2048.
		if(PlanisphereProperties.PLANISPHERE_WIDTH != planisphere.mainTexture.width && PlanisphereProperties.PLANISPHERE_WIDTH <= 2048)
		{
            // Copies the pixels into a new RGBA32 texture without mipmaps, assigns that copy to
            // the planisphere and passes it to TextureScale.Bilinear with the target size.
            Color32[] color = ((Texture2D)planisphere.mainTexture).GetPixels32();
            Texture2D test = new Texture2D(planisphere.mainTexture.width, planisphere.mainTexture.height, TextureFormat.RGBA32, false);
            test.SetPixels32(color);
            test.Apply();
            planisphere.mainTexture = test;
			TextureScale.Bilinear(test, PlanisphereProperties.PLANISPHERE_WIDTH, PlanisphereProperties.PLANISPHERE_HEIGHT);
		}


		// Disables every LineRenderer on flyPathesObject, calling GetComponents again on each
		// pass.
		for(int i=0; i<flyPathesObject.GetComponents<LineRenderer>().Length; i++)
			flyPathesObject.GetComponents<LineRenderer>()[i].enabled=false;

		// RequireReceiver makes Unity log an error if no component on this object has an
		// AdaptSurface method.
		SendMessage("AdaptSurface", SendMessageOptions.RequireReceiver);

        // Cleared so that Update does not launch this coroutine again.
        secondFrame = false;

		this.transform.root.GetComponent<UIRoot>().scalingStyle = UIRoot.Scaling.Flexible;
		planisphere.width = PlanisphereProperties.PLANISPHERE_WIDTH;
		planisphere.height = PlanisphereProperties.PLANISPHERE_HEIGHT;

		planesPool = new List<FlightHandler>();


        FlightHandler tempFlightHandler = null;

        // currentFlight is the response stored by OnFlightsRequestFinished, whose routes line up
        // with lines and listLineRenderer.
        int nbTotal = CalculateNBFlights(currentFlight);
		Flights = new FlightHandler[nbTotal];

        Debug.Log("NB TOTAL:" + nbTotal);

        int nb = 0;
        APIJSON.FLIGHT.Flights[] flights = currentFlight.flights;
		for (int i = 0; i < flights.Length ;i++)
		{
			// line coordinates
			tempLine = lines[i];
			WorldCoordinate departure = tempLine.departure.coord;
			WorldCoordinate arrival = tempLine.arrival.coord;
			
			foreach (Aircraft aircraft in flights[i].aircrafts)
			{
				tempFlightHandler = new FlightHandler();
				
				float percent = aircraft.flight.percentage;
				
				if (aircraft.flight.direction == 0)
				{
					tempFlightHandler.line = tempLine;
				}
				else
				{
					departure = tempLine.arrival.coord;
					arrival = tempLine.departure.coord;
					
					tempFlightHandler.line = new Line(tempLine.arrival, tempLine.departure);
				}

				tempFlightHandler.direction = aircraft.flight.direction;
				
				DateTime takeOff = AMTools.GetDateTimeExact(aircraft.flight.takeOffTime);
				tempFlight = new Flight(takeOff,aircraft.flight.duration,aircraft.model, aircraft.name.ToString(), aircraft.id.ToString());
				
				tempFlightHandler.available = false;
				tempFlightHandler.flight = tempFlight;
				tempFlightHandler.flyPath = listLineRenderer[i];
				tempFlightHandler.startPercentage = percent;

                if (aircraft.flight.id == 0)
                {
                    tempFlightHandler.idDetail = aircraft.flight.planningId;
                    tempFlightHandler.isPlanningId = true;
                }
                else
                {
                    tempFlightHandler.idDetail = aircraft.flight.id;
                    tempFlightHandler.isPlanningId = false;
                }

				planesPool.Add(tempFlightHandler);

				
				
				if (percent < 1)
				{
					tempFlightHandler.run = true;
				}
				else
				{
					tempFlightHandler.run = false;
					tempFlightHandler.currentColor = API_AM_Info._inactivePlane;
						
				}

				tempFlightHandler.Init();


                Flights[nb] = tempFlightHandler;
				nb++;
			}
		}

		// Zoom receives the same handlers that fill Flights.
		FindObjectOfType<Zoom>().AssignPlanes(planesPool);
        
        for (int i = 0; i < otherUIs.Count; i++)
        {
            otherUIs[i].SetActive(true);
        }

        // Wait runs the rest of the intro: clouds, loader, plane display and menus.
        StartCoroutine(Wait());
		
		Debug.Log("DEVICE ID : " + API_AM_Info._deviceId);

        particles = new ParticleSystem.Particle[Flights.Length];
		Debug.Log(particles.Length);
	}

    /// <summary>
    /// Holds the running DisabelCor coroutine; because it is public and static, it can be reached
    /// from outside this instance.
    /// </summary>
    public static System.Collections.IEnumerator DisableCorObject;

	/// <summary>
	/// Copies each handler's state into the matching particle and writes the array back to
	/// planesSystem; it relies on particles and Flights having the same length.
	/// </summary>
	void SetPlanesParticles()
	{
		// GetParticles fills the array from the system's live particles; the count it returns is
		// not used, and SetParticles below writes the full array length.
		planesSystem.GetParticles (particles);
		if (particles != null)
		{
            for (int i = 0; i < particles.Length; i++)
			{
				ParticleSystem.Particle p = particles[i];
				Vector3 pos = Flights[i].particlePosition;
                pos += transform.localPosition;
                // The handler's local position plus this object's local position is scaled per
                // axis by the root scale and then by the zoom: (10, 5, 0) plus (2, 0, 0), with
                // root scale (0.5, 0.5, 1) and zoom 2, gives (12, 5, 0).
                pos = Vector3.Scale(pos, transform.root.localScale) * Zoom.currentZoom;
				p.position = pos;
				p.rotation = Flights[i].particleAngle;
				// Selected planes show red; the others show white while running, otherwise the
				// inactive colour. currentColor is set before particleColor is read.
				if (!Flights[i].selected)
				{
                    if (Flights[i].run)
                    {
					    Flights[i].currentColor = Color.white;
                    }
                    else
                    {
                        Flights[i].currentColor = API_AM_Info._inactivePlane;
                    }
				}
				else
				{
					Flights[i].currentColor = Color.red;
				}
				p.color = Flights[i].particleColor;
				p.size = Flights[i].particleSize;
				particles[i] = p;
			}
		}
		
		planesSystem.SetParticles (particles, particles.Length);
	}

    /// <summary>
    /// Planes selected by the last tap.
    /// </summary>
    List<FlightHandler> planes;

    public GameObject prefabDetails;
    bool isDetailFlightOpen = false;
    GameObject detailFlightObject;


	/// <summary>
	/// Animates the planes once particles exists, and counts frames toward RetardedStart after a
	/// response.
	/// </summary>
	void Update()
	{
        if (particles != null)
		{
			SetPlanesParticles();
			for(int i=0; i < Flights.Length; i++)
				Flights[i].ManualUpdate(PlaneDisplay.activated);
		}
        if (started)
        {
            // nbFrame goes from 0 to 1 on one update and RetardedStart starts on the next; after
            // that nbFrame is 2 and neither branch runs.
            if (secondFrame && nbFrame == 1)
            {
                StartCoroutine(RetardedStart());
                nbFrame++;
            }
            else if (nbFrame < 1)
            {
                nbFrame++;
            }
        }
	}
	
	/// <summary>
	/// Finishes the intro after the first build. It starts the cloud moves, hides the loading
	/// indicator, applies the plane display setting and waits on the loading flags. It then either
	/// handles the return from the suitcase game or generates a game, enables the GUI and menu
	/// entries, and finally starts the main theme.
	/// </summary>
	IEnumerator Wait()
	{
        // Outside the tutorial, clouds play both moves unless the scene was loaded from Valises;
        // in the tutorial only the first move plays.
        if (!API_AM_Info._isInTuto)
        {
            if (SceneLoader.LoadingParameters["from"] == null || (string)SceneLoader.LoadingParameters["from"] != "Valises")
            {
                NuageManager.instance.StartFirstThenSecond();
            }
        }
        if (API_AM_Info._isInTuto)
        {
            NuageManager.instance.StartFirstMove();

        }
		yield return new WaitForSeconds(0.2f);
		loadingIndicator.GetComponent<TweenScale>().PlayReverse();
		
		// The stored value is inverted: 0 turns plane display on, while any other value, or no
		// key, turns it off.
		if (!PlayerPrefs.HasKey("EnablePlane"))
		{
			PlaneDisplay.activated = false;
		}
		else
		{
			if (PlayerPrefs.GetInt("EnablePlane") == 0)
			{
				PlaneDisplay.activated = true;
			}
			else
			{
				PlaneDisplay.activated = false;
			}
		}
		
		FindObjectOfType<PlaneDisplay>().EnablePlane();


        // Yields only while the atlases report loaded and the company summary does not; if
        // isAllAtlasLoaded is false, the loop ends at once.
        while (!ResumeCompagnie.loaded && RefAtlasTool.isAllAtlasLoaded)
		{
            yield return null;
		}



        // Returning from Valises fades the camera to a transparent colour and counts another
        // suitcase game only if that key already exists. It shows the rating and no-ads popups
        // instead of generating a game.
        if (SceneLoader.LoadingParameters["from"] != null && (string)SceneLoader.LoadingParameters["from"] == "Valises")
        {
            API_AM_Info.camFade.StartFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), API_AM_Info.loadDuration);
            if (PlayerPrefs.HasKey("NbSuitcaseGame"))
            {
                PlayerPrefs.SetInt("NbSuitcaseGame", PlayerPrefs.GetInt("NbSuitcaseGame") + 1);
            }
            RatingHandler.DisplayRatingPopup();
            NoAdsHandler.DisplayPopup();
            
            DisableCorObject = DisabelCor();
            StartCoroutine(DisableCorObject);
        }
        else
        {
            gameCreator.GenerateGame();
            loader.GetComponent<UITweener>().PlayForward();
            if (API_AM_Info._isInTuto)
            {
                otherUIs[0].GetComponent<TutoManager>().StartTuto();
            }
            DisableCorObject = DisabelCor();
            Debug.Log("STARTING DISABLE COROUTINE");
            StartCoroutine(DisableCorObject);
        }
        
        // Shown only now, although Update has animated the particles since RetardedStart.
        planesSystem.gameObject.SetActive(true);
        
        NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI")).RenderDontRestore();
        
        NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI")).enabled = true;

		BugHandler.instance.deconnexion.SetActive (true);
        // The disconnect entry is always shown; the other menu entries are shown only outside the
        // tutorial.
        if (!API_AM_Info._isInTuto)
        {
            BugHandler.instance.resetCompany.SetActive(true);
            BugHandler.instance.profil.SetActive (true);
            BugHandler.instance.gestionDuCompte.SetActive (true);
            BugHandler.instance.planeDisabler.SetActive (true);
    


            BugHandler.instance.videoWeb.SetActive (true);
        }

		// The main theme starts two seconds after the menus appear.
		yield return new WaitForSeconds(2f);

		AudioManager.Instance.StartMainTheme();
	}
    /// <summary>
    /// Waits for the length of the loader tween, then deactivates the loader's root object.
    /// </summary>
    IEnumerator DisabelCor()
    {
        yield return new WaitForSeconds(loader.GetComponent<UITweener>().duration);
        Debug.Log("DISABLING ROOT START");
        loader.transform.root.gameObject.SetActive(false);
    }

    public void LoadAds()
    {
    }

    /// <summary>
    /// Handles a tap on the map. It clears the current selection and closes the tooltip if it is
    /// open; otherwise it selects every aircraft within the cluster radius of the tap and shows
    /// them.
    /// </summary>
    public void PlanisphereClicked()
    {
		// Have to click on the planisphere texture and not a widget
        if(UICamera.lastHit.transform != null && UICamera.lastHit.transform.gameObject != this.gameObject) { return; }
		// If infoPopup is openned we don't execute logic
        if (StartupNotif.isOpened) { return; }
        // Every accepted tap first deselects all planes and destroys the tooltip entries.
        if (Flights != null)
        {
            for (int i = 0; i < Flights.Length; i++)
            {
                Flights[i].selected = false;
            }
            foreach (Transform t in instance.panelFlightsToolitp.transform)
            {
                Destroy(t.gameObject);
            }
        }

        if (instance == null)
        {
            return;
        }

        // A tap while the tooltip is open only closes it; no new selection is made.
        if (instance.tooltipOpened)
        {
            instance.tooltipOpened = false;
            instance.tweenScaleTooltip.PlayReverse();
            return;
        }

        // Selecting needs an authenticated user and no open popup or continent choice.
        if (APIJSON.USER.AuthenticatedUser.Instance != null && !AMPopupManager.isPopupOpen && !AMPopupManager.isChosingContinent)
        {
            if (Flights != null)
            {
                planes = new List<FlightHandler>();

                for (int i = 0; i < Flights.Length; i++)
                {
                    // The tap point is taken into this object's local space to compare with
                    // particlePosition. The radius interpolates between the min and max cluster
                    // distances by the current percent and doubles on HD: with min 10, max 50 and
                    // percent 1 it is 50, or 100 on HD.
                    if (Vector3.Distance(transform.InverseTransformPoint(UICamera.lastHit.point), Flights[i].particlePosition) < (API_AM_Info.currentPercentDistanceClusterMap * ((API_AM_Info.maxDistanceClusterMap - API_AM_Info.minDistanceClusterMap)) + API_AM_Info.minDistanceClusterMap) * (AMTools.isHD?2:1))
                    {
                        Flights[i].selected = true;
                        Flights[i].currentColor = Color.red;
                        planes.Add(Flights[i]);
                    }
                    else
                    {
                        Flights[i].selected = false;
                        if (Flights[i].run)
                        {
                            Flights[i].currentColor = Color.white;
                        }
                        else
                        {
                            Flights[i].currentColor = API_AM_Info._inactivePlane;
                        }
                    }
                }

                // Pushes the particle array at once; the new colours reach the particles on the
                // next SetPlanesParticles.
                planesSystem.SetParticles(particles, particles.Length);

                if (planes.Count > 0)
                {
                    StartCoroutine(FillPanelTooltip(planes));
                    // The tooltip scales open only for more than one plane; a single plane goes
                    // straight to its detail panel in FillPanelTooltip.
                    if (!tooltipOpened && planes.Count > 1)
                    {
                        tooltipOpened = true;
                        tweenScaleTooltip.PlayForward();
                        
                    }
                }
            }
        }

    }

    /// <summary>
    /// Static form of the deselect and close steps in PlanisphereClicked; OpenDetailFlight calls it
    /// before showing details.
    /// </summary>
    public static void CloseTooltip()
    {
        if (Flights != null)
        {
            for (int i = 0; i < Flights.Length; i++)
            {
                Flights[i].selected = false;
            }
            foreach (Transform t in instance.panelFlightsToolitp.transform)
            {
                Destroy(t.gameObject);
            }
        }

        if (instance.tooltipOpened)
        {
            instance.tooltipOpened = false;
            instance.tweenScaleTooltip.PlayReverse();
            return;
        }
    }

	/// <summary>
	/// SwitchModelName flips this flag on each call.
	/// </summary>
	public static bool displayFlightName;
	public static void SwitchModelName()
	{
		if (!displayFlightName)
		{
			displayFlightName = true;
		}
		else
		{
			displayFlightName = false;
		}
	}

    /// <summary>
    /// With several planes, adds one tooltip entry per selected handler, each of which opens
    /// OpenDetailFlight on click; with one plane, opens its detail directly.
    /// </summary>
    IEnumerator FillPanelTooltip(List<FlightHandler> planes)
    {
        if (planes.Count > 1)
        {
            for (int i = 0; i < Flights.Length; i++)
            {
                FlightHandler fh = Flights[i];
                if (fh.selected)
                {
                    GameObject entry = NGUITools.AddChild(panelFlightsToolitp, prefabFlightTooltip);
                    entry.GetComponent<FlightDetail>().MakeImportant(fh);
                    // The delegate names OpenDetailFlight by string, with its single parameter set
                    // to this handler.
                    EventDelegate del = new EventDelegate(this, "OpenDetailFlight");
                    del.parameters[0].value = fh;
                    EventDelegate.Add(entry.GetComponent<UIEventTrigger>().onClick, del);
                }
                else
                {
                    // Unselected planes are looked up as a child named by their index in Flights;
                    // when no child has that name, the plane is skipped.
                    Transform t = panelFlightsToolitp.transform.Find(i.ToString());
                    if (t != null)
                    {
                        t.GetComponent<FlightDetail>().MakeNormal();
                    }
                }
            }

            // Destroy takes effect at the end of the frame, so waiting a frame lets the grid
            // reposition without the old entries; a second frame passes before the scroll position
            // is reset.
            yield return null;

            panelFlightsToolitp.GetComponent<UIGrid>().Reposition();
            yield return null;
            panelFlightsToolitp.GetComponent<UIScrollView>().ResetPosition();

        }
        else
        {
            for (int i = 0; i < Flights.Length; i++)
            {
                FlightHandler fh = Flights[i];
                if (fh.selected)
                {
                    OpenDetailFlight(fh);
                }
                else
                {
                    Transform t = panelFlightsToolitp.transform.Find(i.ToString());
                    if (t != null)
                    {
                        t.GetComponent<FlightDetail>().MakeNormal();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the detail panel once under the first child of MenuRoot, reusing an existing one. It
    /// closes the tooltip if open and fills the panel for the given handler.
    /// </summary>
    public void OpenDetailFlight(FlightHandler flightHandler)
    {
        if (!isDetailFlightOpen && detailFlightObject == null)
        {
            detailFlightObject = NGUITools.AddChild(GameObject.Find("MenuRoot").transform.GetChild(0).gameObject, prefabDetails);
            EventDelegate.Add(detailFlightObject.transform.Find("PanelClose/Sprite").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseDetailFlight));
        }
        if (tooltipOpened)
        {
            CloseTooltip();
        }
        isDetailFlightOpen = true;
        detailFlightObject.GetComponent<DetailsAircraftFlight>().Init(flightHandler);
    }

    public static void CloseDetailFlightStatic()
    {
        instance.CloseDetailFlight();
    }

    /// <summary>
    /// Acts only while the panel is open: closes it, resets the music, clears the flag, then
    /// animates the panel out and destroys it.
    /// </summary>
    public void CloseDetailFlight()
    {
        if (isDetailFlightOpen && detailFlightObject != null)
        {
            detailFlightObject.GetComponent<DetailsAircraftFlight>().Close();
            AudioManager.Instance.SetCurrentThemeParamValue("transition", 0f);
            AudioManager.Instance.SetLobbyMusicMode(false);
            isDetailFlightOpen = false;
            StartCoroutine(CloseDetailFlightRoutine());
        }
    }

    IEnumerator CloseDetailFlightRoutine()
    {
        GameObject gotemp = detailFlightObject;
        // Clearing the field before the animation makes a new OpenDetailFlight call create a fresh
        // panel instead of reusing the one being destroyed.
        detailFlightObject = null;
        gotemp.GetComponent<TweenScale>().PlayReverse();
        // The panel is destroyed once the reverse scale tween has run for its full duration.
        yield return new WaitForSeconds(gotemp.GetComponent<TweenScale>().duration);
        Destroy(gotemp);
    }

	public UITexture[] textures;
}
