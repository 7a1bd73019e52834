/*
 * Moves one flight's marker along its line from departure to arrival on a planisphere texture.
 * Init must run first: it records the start time, places the marker from startPercentage and sets
 * a first heading. ManualUpdate then recomputes progress at a randomized interval and derives the
 * position and a smoothed heading. It also sets the particle colour and size that callers read.
 * run turns false once progress reaches 1.
 */
using UnityEngine;
using APIJSON.USER;

[System.Serializable]
public class FlightHandler
{	
	public Line line;
	public Flight flight;
	
	public WorldCoordinate actualCoord;
	private float startTime;
	private WorldCoordinate nextCoord;
	private float angle;
	
	public FlyPath flyPath;
	public float startPercentage;
	private float previousAngle;
	
	public bool selected;
	
	private float timer;
	
	public float fracComplete;
	private float fracCompleteCor;
	
	public int direction;

	public int idDetail;
	public bool isPlanningId;

	public float particleAngle;
	public float particleSize;
	
	public bool run = true;
	
	public bool available = true;
	
	public Vector2 particlePosition = Vector2.zero;
	public Color particleColor = Color.white;
	private float currentSize = 0.1f;	
	private Vector3 tempAngle = Vector3.zero;
	
	public Color currentColor = Color.white;
	
	public bool planesEnabled
	{
		get { return m_planesEnabled; }
		// Size goes to 0.1 when enabled and 0 when disabled; ManualUpdate copies it into
		// particleSize.
		set { 
			m_planesEnabled = value; 
			if(value)
				currentSize = 0.1f; 
			else
				currentSize = 0f;
		}
	}
	
	private bool m_planesEnabled;
	
	private float updateInterval = 1f;
	private bool CalculatedFirstTime = false;
	
	public void Init()
	{	
		// A random interval between 0 and 1.5 seconds spreads the handlers' updates over different
		// frames.
		updateInterval = UnityEngine.Random.Range(0f, 1.5f);
		
		timer = Time.time;
		this.startTime = AMTime.Instance.realtimeSinceStartup;
		
		// At exactly 1, the current and next points would both sit on the arrival, so the heading
		// is taken from 0.9 to 1.0 instead.
		if(startPercentage != 1)
		{
			actualCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, startPercentage);
			nextCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, startPercentage + ((Time.time + 1 - startTime) / flight.timeTravel) * (1-startPercentage));
		}
		else
		{
			actualCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, 0.9f);
			nextCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, 1.0f);
		}
		
		// Vector3.Angle is unsigned, from 0 to 180, so the sign is chosen below from the east-west
		// order of the endpoints and whether the path has two steps.
		this.angle = Vector3.Angle(Vector3.up, (Vector3)(nextCoord.GetTextureCoordinates(PlanisphereProperties.PLANISPHERE_WIDTH, PlanisphereProperties.PLANISPHERE_HEIGHT)) - (Vector3)particlePosition);

		if(line.departure.coord.east > line.arrival.coord.east)
		{
			if(flyPath.twoStepFlyPath)
			{
				this.angle = -this.angle;
			}
		}
		else
		{
			if(!flyPath.twoStepFlyPath)
			{
				this.angle = -this.angle;
			}
		}	
		
		this.previousAngle = this.angle;
	}
	
	public void ManualUpdate(bool update)
	{		 	 
		if(Time.time - timer > updateInterval && update)
		{			
			timer = Time.time;
			
			// Remaining progress is scaled by elapsed time; e.g. startPercentage 0.2, 300 s
			// elapsed, timeTravel 3000 gives 0.2 + 0.1 × 0.8 = 0.28.
			fracComplete = startPercentage + ((AMTime.Instance.realtimeSinceStartup - startTime) / flight.timeTravel ) * (1-startPercentage);
			fracComplete = Mathf.Clamp(fracComplete, 0f, 1f);
			
			actualCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, fracComplete);			
			
			// The look-ahead point is multiplier seconds further on, and the heading is aimed at
			// it.
			nextCoord = WorldCoordinate.Interpolate(line.departure.coord, line.arrival.coord, startPercentage + (((AMTime.Instance.realtimeSinceStartup + AuthenticatedUser.Instance.multiplier) - startTime) / flight.timeTravel) * (1-startPercentage));
			
			this.angle = -Vector3.Angle(Vector3.up, (Vector3)(nextCoord.GetTextureCoordinates(PlanisphereProperties.PLANISPHERE_WIDTH, PlanisphereProperties.PLANISPHERE_HEIGHT)) - (Vector3)particlePosition);
			
			if(line.departure.coord.east > line.arrival.coord.east)
			{
				if(flyPath.twoStepFlyPath)
				{
					this.angle = -this.angle;
				}
			}
			else
			{
				if(!flyPath.twoStepFlyPath)
				{
					this.angle = -this.angle;
				}
			}
			
			// Halving the change smooths the turn: a previous 10 and a new 30 give 20.
			this.angle = Mathf.Lerp(this.previousAngle, this.angle, 0.5f);
			
			if(AMTools.CloseEnoughForMe(this.angle, this.previousAngle, 5))
			{
			}
			tempAngle.z = this.angle;	
			particleAngle = this.angle;
			
			this.previousAngle = this.angle;
			
			particlePosition = actualCoord.GetTextureCoordinates(PlanisphereProperties.PLANISPHERE_WIDTH, PlanisphereProperties.PLANISPHERE_HEIGHT);
		
			particleColor = currentColor;
			particleSize = currentSize;
			
			if(fracComplete < 1f)
				run = true;
			else
				run = false;
		}
		else if(!update)
		{				
			// With updates off, only the size refreshes, so toggling planesEnabled still shows or
			// hides a frozen marker.
			particleSize = currentSize;
		}
	}
}
