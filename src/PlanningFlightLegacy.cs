using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.GLOBAL;
using APIJSON.PLANNING;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 	This <see cref="MonoBehaviour"/> is used to give the <see cref="GameObject"/> a life.
/// </summary>
[Obsolete]
public class PlanningFlightLegacy : MonoBehaviour
{
	// - Public Fields

	public UITooltip tooltipDelete;
	/// <summary>
	/// Set while a delete request is pending. AddFlightToPlanning returns at once while it is true,
	/// so a drop made during deletion sends no save or move.
	/// </summary>
	public bool RemoveInProgress;
	/// <summary>
	/// Working copy, rewritten by every drag update and schedule call. NonSerialized keeps Unity
	/// from serializing it.
	/// </summary>
	[NonSerialized]
	public FlightInfo info; // infos transitory
	/// <summary>
	/// Main block sprite. Its width in pixels is hourPixel times the duration in hours.
	/// </summary>
	public UISprite newFlightSprite;

	public TweenScale autoAnimation;

	// - Private Fields

	private Transform	nextDay;
	/// <summary>
	/// These and nextDay are the continuation sprites under Background that show the part of a
	/// flight running past midnight or past the week end. ComputeNextObjects only switches them on
	/// or off.
	/// </summary>
	private Transform	nextWeek;
	private Transform	nextWeekDay;
	private Transform	nextDayDay;

	/// <summary>
	/// Last accepted state, or the state set at init. Null marks a block that was never saved:
	/// AddFlightToPlanning then takes the save branch, and reset or delete destroys the block
	/// instead of restoring it.
	/// </summary>
	private FlightInfo	savedInfo; // info "sauvegarde"
	/// <summary>
	/// Clone sent along with each request. Every response handler acts only when the returned
	/// flight equals this copy, so answers to other blocks' requests are ignored.
	/// </summary>
	private FlightInfo	sentInfo;

	/// <summary>
	/// Horizontal pixels per hour on the grid, doubled on HD. Example: a 5400 s flight is 1.5 h, so
	/// 48 px wide, or 96 px on HD.
	/// </summary>
	private float		hourPixel		= 32f;
	private int			secondInHour	= 3600;
	private float		baseXHour		= -332f;
	/// <summary>
	/// Vertical step per day row. It is negative, so later days sit lower: day index 3 puts the
	/// block 156 px below the anchor (312 px on HD).
	/// </summary>
	private float		yOffset			= -52f;
	/// <summary>
	/// True from sending a save or move until a success or move-failure handler clears it. While
	/// true, drag updates and selection are ignored.
	/// </summary>
	private bool		locked;

	// - Life cycle methods

	private void Awake()
	{
		// HD layouts double the per-hour width and the per-day height before this block is
		// positioned.
		if (AMTools.IsHd)
		{
			yOffset = -104;
			hourPixel = 64;
			baseXHour = -332f * 2f;
		}
		// on récupère le trigger du click et on y rattache la méthode de sélection du vol en cours
		EventDelegate.Add(GetComponentInChildren<UIEventTrigger>().onPress, SelectFlight);
		// Transform.Find returns null when a path is missing, and the sizing, naming and
		// visibility code below dereferences these four transforms without a null check.
		this.nextDay = this.transform.Find("Background/NextDay");
		this.nextWeek = this.transform.Find("Background/NextWeek");
		this.nextWeekDay = this.transform.Find("Background/NextWeekDay");
		this.nextDayDay = this.transform.Find("Background/NextDayDay");
	}

	// - Public methods

	/// <summary>
	///		Toutes les données de vol d'une ligne dans la colonne de gauche
	/// </summary>
	/// <param name="flightInfo">Les infos du vol</param>
	/// <param name="dayInt">Le jour de la semaine</param>
	public void InitFlightData(FlightInfo flightInfo, int dayInt)
	{
		// Two separate clones, so editing info while dragging changes neither the caller's object
		// nor savedInfo.
		this.savedInfo = flightInfo.Clone() as FlightInfo;
		this.info = this.savedInfo.Clone() as FlightInfo;


		// On charge la bonne taille de flight block
		this.newFlightSprite.width = (int)(this.hourPixel * ((float)this.info.duration / (float)this.secondInHour));
		this.newFlightSprite.color = new Color(this.info.color.r, this.info.color.g, this.info.color.b, this.info.color.a);

		// On charge la bonne taille de flight block
		UISprite nextDaySprite = this.nextDay.GetComponent<UISprite>();
		nextDaySprite.width = (int)(this.hourPixel * ((float)this.info.duration / (float)this.secondInHour));
		nextDaySprite.color = new Color(this.info.color.r, this.info.color.g, this.info.color.b, this.info.color.a);

		// On charge la bonne taille de flight block
		UISprite nextWeekSprite = this.nextWeek.GetComponent<UISprite>();
		nextWeekSprite.width = (int)(this.hourPixel * ((float)this.info.duration / (float)this.secondInHour));
		nextWeekSprite.color = new Color(this.info.color.r, this.info.color.g, this.info.color.b, this.info.color.a);

		// On charge la bonne taille de flight block
		UISprite nextWeekDaySprite = this.nextWeekDay.GetComponent<UISprite>();
		nextWeekDaySprite.width = (int)(this.hourPixel * ((float)this.info.duration / (float)this.secondInHour));
		nextWeekDaySprite.color = new Color(this.info.color.r, this.info.color.g, this.info.color.b, this.info.color.a);

		// On charge la bonne taille de flight block
		UISprite nextDayDaySprite = this.nextDayDay.GetComponent<UISprite>();
		nextDayDaySprite.width = (int)(this.hourPixel * ((float)this.info.duration / (float)this.secondInHour));
		nextDayDaySprite.color = new Color(this.info.color.r, this.info.color.g, this.info.color.b, this.info.color.a);


		// The GameObject is renamed to the flight id.
		this.name = this.info.flightID.ToString();

		// On affiche le nom du vol
		this.SetFlightName(this.info.name);

		// Positions the block, sets the continuation visibility and refreshes savedInfo from info.
		this.ComputeBasicDatas(dayInt);
	}

	/// <summary>
	/// Builds a new, unsaved block for the line returned by GetLastLine. savedInfo stays null, so
	/// the first drop takes the save path.
	/// </summary>
	public void InitPotentialFlightData()
	{
		LineInfoAgenda line = AircraftPlanningUpdater.GetLastLine();

		// On charge la bonne taille de flight block
		UISprite sprite = (UISprite)this.transform.GetChild(0).GetComponent<UISprite>();
		sprite.width = (int)(this.hourPixel * ((float)AircraftPlanningUpdater.GetLastLine().duration / (float)this.secondInHour));
		sprite.color = new Color(line.lineColor.r, line.lineColor.g, line.lineColor.b, line.lineColor.a);

		// On charge la bonne taille de flight block
		UISprite nextDaySprite = this.nextDay.GetComponent<UISprite>();
		nextDaySprite.width = (int)(this.hourPixel * ((float)AircraftPlanningUpdater.GetLastLine().duration / (float)this.secondInHour));
		nextDaySprite.color = new Color(line.lineColor.r, line.lineColor.g, line.lineColor.b, line.lineColor.a);

		// On charge la bonne taille de flight block
		UISprite nextWeekSprite = this.nextWeek.GetComponent<UISprite>();
		nextWeekSprite.width = (int)(this.hourPixel * ((float)AircraftPlanningUpdater.GetLastLine().duration / (float)this.secondInHour));
		nextWeekSprite.color = new Color(line.lineColor.r, line.lineColor.g, line.lineColor.b, line.lineColor.a);

		// On charge la bonne taille de flight block
		UISprite nextWeekDaySprite = this.nextWeekDay.GetComponent<UISprite>();
		nextWeekDaySprite.width = (int)(this.hourPixel * ((float)AircraftPlanningUpdater.GetLastLine().duration / (float)this.secondInHour));
		nextWeekDaySprite.color = new Color(line.lineColor.r, line.lineColor.g, line.lineColor.b, line.lineColor.a);

		// On charge la bonne taille de flight block
		UISprite nextDayDaySprite = this.nextDayDay.GetComponent<UISprite>();
		nextDayDaySprite.width = (int)(this.hourPixel * ((float)AircraftPlanningUpdater.GetLastLine().duration / (float)this.secondInHour));
		nextDayDaySprite.color = new Color(line.lineColor.r, line.lineColor.g, line.lineColor.b, line.lineColor.a);

		// On affiche le nom du vol
		this.SetFlightName(AircraftPlanningUpdater.GetLastLine().name);

		//On enregistre localement pour avoir accès directement à l'info en local
		this.info = new FlightInfo(AircraftPlanningUpdater.GetLastLine().id, (AircraftPlanningUpdater.GetLastLine()).name, 0,0 , (AircraftPlanningUpdater.GetLastLine()).duration, (AircraftPlanningUpdater.GetLastLine()).lineColor, UnityEngine.Random.Range(0, int.MaxValue), Planning.DAYS.Monday, (AircraftPlanningUpdater.GetLastLine()).distance);


		this.ComputeNextObjects();
	}

	/// <summary>
	/// Called while dragging. It maps the pointer to a day row and a quarter-hour slot, snaps the
	/// block there, flags overlaps and writes the new times into info. While locked, nothing moves
	/// and the current info is returned.
	/// </summary>
	public FlightInfo UpdatePotentialFlight()
	{
		if (!locked)
		{
			AgendaBin.SwitchMode(true);
			AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y);
			Vector2 pos = Vector2.zero;

			// On récupère la valeur absolue pour la hauteur des jours
			float perYAbs = Mathf.InverseLerp(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y), AircraftPlanningUpdater.GetTopRightBorder().localPosition.y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y), (AircraftPlanningUpdater.GetMousePos().y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y + AircraftPlanningUpdater.GetRoot().transform.localPosition.y))) * 100;

			// The horizontal fraction t becomes floor(t × 96) quarter-hour slots of 900 s each.
			// Example: t = 0.5 gives slot 48, so 43200 s, which is 12:00.
			int timePerX = (int)(Mathf.InverseLerp(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x), AircraftPlanningUpdater.GetTopRightBorder().localPosition.x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x), (AircraftPlanningUpdater.GetMousePos().x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x + AircraftPlanningUpdater.GetRoot().transform.localPosition.x))) * 100 * 96 / 100) * 3600 / 4;
			// Fractional hour used for the pixel position. 43200 s gives 12.0, so the block sits
			// 384 px right of the anchor on non-HD.
			float exactHour = (float)timePerX / this.secondInHour;
			pos.x = (int)(AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + this.hourPixel * exactHour);

			// Splits the height into seven bands of 100/7 percent, reversed so the top band is
			// index 0 and the bottom band is 6. Example: 50 % gives 3.5, truncated to 3, and |3 −
			// 6| = 3.
			int posDayOffset = Mathf.Abs((int)(perYAbs / 14.285714f) - 6);

			if (!AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y))
			{
				if (this.savedInfo != null)
				{
					// The last argument tells the tooltip whether the hovered day is the flight's
					// saved day.
					TooltipDemand.SetValues(this.info.lineID, posDayOffset, false, (int)this.savedInfo.flightDay == posDayOffset);
				}
				else
				{
					TooltipDemand.SetValues(this.info.lineID, posDayOffset, false, false);
				}
			}
			// This runs before info's times are updated below, so the overlap test uses the times
			// from the previous update.
			this.HandleCollisionWithAnotherFlight(this.transform);

			pos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + posDayOffset * this.yOffset;
			this.transform.localPosition = pos;

			//On enregistre localement pour avoir accès directement à l'info en local
			this.info.takeOffTime = timePerX + posDayOffset * (24 * this.secondInHour);
			this.info.dailyTakeOffTime = timePerX;
			this.info.flightDay = (Planning.DAYS)posDayOffset;
			this.info.takeOffHour = (int)exactHour;

			// On calcule les emplacements suivant du block
			this.ComputeNextObjects();
		}

		return this.info;
	}

	/// <summary>
	/// Flattens the block on Y, then grows it back to full height over 0.3 s with DOTween.
	/// </summary>
	public void PlayAutoAnimation()
	{
		this.transform.localScale = new Vector3(1, 0, 1);
		this.transform.DOScaleY(1, 0.3f);
	}

	/// <summary>
	/// Returns the first planned flight that overlaps info, skipping entries that IsACopyOf reports
	/// as copies of it. Returns null when nothing overlaps.
	/// </summary>
	public FlightInfo GetFlightWhichCollide()
	{
		foreach (DayFlights dayFlight in AircraftPlanningUpdater.GetPlanning().WeekFlights.dayFlights)
		{
			foreach (FlightInfo flightInfo in dayFlight.flights)
			{
				if (!this.info.IsACopyOf(flightInfo) && FlightCollide(this.info, flightInfo))
				{
					return flightInfo;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Acts only while the pointer is over the bin. It places the block left of and above the given
	/// world position and hides the continuation sprites.
	/// </summary>
	public void SetFlightPosition(Vector3 position)
	{
		if (AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y))
		{
			Vector3 pos = position;
			// Widget sizes are in local units, so they are multiplied by the product of all parent
			// scales to get world-space offsets.
			Vector3 cumulatedScale = GetCumulatedScale();
			pos.x -= this.GetComponent<UIWidget>().width * cumulatedScale.x;
			// The widget height is divided as an int, by 2 on HD and by 4 otherwise, before
			// scaling.
			pos.y += this.GetComponent<UIWidget>().height / (AMTools.IsHd ? 2 : 4) * cumulatedScale.y;
			this.transform.position = pos;
			this.nextDay.gameObject.SetActive(false);
			this.nextWeek.gameObject.SetActive(false);
			this.nextWeekDay.gameObject.SetActive(false);
			this.nextDayDay.gameObject.SetActive(false);

			if (this.savedInfo != null)
			{
				TooltipDemand.SetValues(this.savedInfo.lineID, (int)this.savedInfo.flightDay, true, false);
			}
		}
	}

	/// <summary>
	/// Snaps the block to a day row and time of day and stores both in info. Unlike
	/// ScheduleFlightAtWeekTime, it does not call ComputeNextObjects, so continuation visibility
	/// stays as it was.
	/// </summary>
	public void ScheduleFlightAt(Planning.DAYS day, int dailyTakeOffTime, bool sendToServer, bool addToFlightList = false)
	{
		Vector3 newPos = Vector3.zero;
		newPos.x = (int)((int)(AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + this.hourPixel * (dailyTakeOffTime / 3600f)));
		newPos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + (int)day * this.yOffset;
		this.transform.localPosition = newPos;

		//On enregistre localement pour avoir accès directement à l'info en local
		this.info.flightDay = day;
		this.info.dailyTakeOffTime = dailyTakeOffTime;
		// Example: day 2 at 27200 s gives 172800 + 27200 = 200000.
		this.info.takeOffTime = (24 * 3600) * (int)day + dailyTakeOffTime;

		// Optional add: a fresh clone becomes savedInfo and is appended to that day's list in the
		// week planning.
		if (addToFlightList)
		{
			this.savedInfo = this.info.Clone() as FlightInfo;
		    AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Add(this.savedInfo);
		}

		// Sending goes through AddFlightToPlanning, which checks info.validPlace and savedInfo to
		// choose between save, move, reset and destroy.
		if (sendToServer)
		{
			AddFlightToPlanning();
		}
	}

	public void ScheduleFlightAtWeekTime(int takeOffTime, bool sendToServer, bool addToFlightList = false)
	{
		Vector3 newPos = Vector3.zero;
		// Day is the whole number of 86400 s days in the week time. Example: 200000 / 86400 =
		// 2.31, so day 2, and dailyTakeOffTime is 200000 − 172800 = 27200.
		Planning.DAYS day = (Planning.DAYS)Mathf.FloorToInt(takeOffTime / (24f * 3600));
		int dailyTakeOffTime = takeOffTime - (int)day * 24 * 3600;

		newPos.x = (int)((int)(AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + this.hourPixel * (dailyTakeOffTime / 3600f)));
		newPos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + (int)day * this.yOffset;
		this.transform.localPosition = newPos;

		//On enregistre localement pour avoir accès directement à l'info en local
		this.info.flightDay = day;
		this.info.dailyTakeOffTime = dailyTakeOffTime;
		this.info.takeOffTime = takeOffTime;

		// On calcule les emplacements suivant du block
		this.ComputeNextObjects();

		if (addToFlightList)
		{
			this.savedInfo = this.info.Clone() as FlightInfo;
			AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Add(this.savedInfo);
		}

		if (sendToServer)
		{
			AddFlightToPlanning();
		}
	}

	/// <summary>
	/// Hides the block at once (alpha 0) and sends a delete for the saved flight. A block that was
	/// never saved is destroyed straight away.
	/// </summary>
	public void RemoveFlightOnServer()
	{
		this.RemoveInProgress = true;
		this.GetComponent<UIWidget>().alpha = 0f;

		if (this.savedInfo != null)
		{
			AM.API.Planning.OnAircraftPlanningDeleteSingle += AM_API_Planning_OnAircraftPlanningDeleteSingle;
			AM.API.Planning.OnAircraftPlanningDeleteSingleFailed += AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;

			// sentInfo is set before the request so the response handlers can match it.
			this.sentInfo = this.savedInfo.Clone() as FlightInfo;
			AM.API.Planning.DeleteAircraftPlanningSingle(API_AM_Info.currentPlaneDisplayedInPlanning, this.savedInfo.flightID, this.sentInfo);
		}
		else
		{
			this.RemoveInProgress = false;
			AircraftPlanningUpdater.StopLoading();
			DestroyImmediate(this.gameObject);
		}
	}

	public void AddFlightToPlanning()
	{
		// The bin is switched off first, then a pending delete stops everything else.
		AgendaBin.SwitchMode(false);
		if (this.RemoveInProgress)
		{
			return;
		}

		// HandleCollisionWithAnotherFlight clears validPlace while the block overlaps a planned
		// flight.
		if (this.info.validPlace)
		{
			// Already saved: request a move of the existing flight id to the new take-off time.
			if (this.savedInfo != null)
			{
				this.GetComponent<TweenAlpha>().PlayForward();
				AM.API.Planning.OnAircraftPlanningMoved += Planning_OnAircraftPlanningMoved;
				AM.API.Planning.OnAircraftPlanningMoveFailed += Planning_OnAircraftPlanningMoveFailed;

				this.sentInfo = this.savedInfo.Clone() as FlightInfo;

				// Locked before the request so further drags and clicks cannot change info until a
				// handler answers.
				this.locked = true;
				AM.API.Planning.MoveAircraftPlanning(API_AM_Info.currentPlaneDisplayedInPlanning, this.info.takeOffTime, this.info.flightID, this.sentInfo);
			}
			else
			{
				// New flight: the block joins the lines list, and a save is requested with the
				// line id.
				AircraftPlanningUpdater.GetLinesList().Add(this.gameObject);
				this.GetComponent<TweenAlpha>().PlayForward();
				AM.API.Planning.OnAircraftPlanningSaved += AM_API_Planning_OnAircraftPlanningSaved;
				AM.API.Planning.OnAircraftPlanningSaveFailed += AM_API_Planning_OnAircraftPlanningSaveFailed;

				this.sentInfo = this.info.Clone() as FlightInfo;

				this.locked = true;
				AM.API.Planning.SaveAircraftPlanning(API_AM_Info.currentPlaneDisplayedInPlanning, this.info.takeOffTime, this.info.lineID, this.sentInfo);
			}
		}
		else if (this.savedInfo != null)
		{
			// Invalid drop: a saved flight snaps back to savedInfo, and an unsaved one is removed.
			ResetPosition();
		}
		else
		{
			DestroyImmediate(this.gameObject);
		}
	}

	/// <summary>
	/// Delete accepted: the flight's passengers go back to its line's remaining demand for that
	/// day, the flight leaves the week list and the block is destroyed.
	/// </summary>
	private void AM_API_Planning_OnAircraftPlanningDeleteSingle(BaseMessage json, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			try
			{
				AircraftPlanningUpdater.PlanningUpdated = true;
				this.RemoveInProgress = false;

				FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].FirstOrDefault(i => i.flightID == this.savedInfo.flightID);

				if (originalInfo != null)
				{
					LineInfoAgenda lineFound = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);

					if (lineFound != null)
					{
						// Demand rises by twice the current plane's PAX; for example, PAX 150 adds
						// 300. The save and move handlers subtract the same amount.
						lineFound.remainingDemand[(int)originalInfo.flightDay] = lineFound.remainingDemand[(int)originalInfo.flightDay] + AircraftPlanningUpdater.GetCurrentPlanePAX() * 2;
						AircraftPlanningUpdater.UpdatePax(lineFound);
					}
					AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Remove(originalInfo);
				}

				AircraftPlanningUpdater.StopLoading();
				AgendaBin.SwitchMode(false);

                AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
                AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;

				// Handlers are removed before DestroyImmediate so the events stop referencing this
				// block.
				DestroyImmediate(this.gameObject);
            }
			catch (NullReferenceException)
			{
				// A null reference while updating demand or lists still leads to removing the
				// handlers and destroying the block.
				AircraftPlanningUpdater.StopLoading();
				AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
				AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
				DestroyImmediate(this.gameObject);
            }
		}
	}

	/// <summary>
	/// Move refused: the block is shown again and snapped back to savedInfo's day and time, which
	/// ScheduleFlightAt also writes into info.
	/// </summary>
	private void Planning_OnAircraftPlanningMoveFailed(APIJSON.PLANNING.PlanningMoveResult planningMove, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			AircraftPlanningUpdater.StopLoading();
			this.GetComponent<UIWidget>().alpha = 1f;
			this.ScheduleFlightAt(this.savedInfo.flightDay, this.savedInfo.dailyTakeOffTime, false);

			this.locked = false;

			AM.API.Planning.OnAircraftPlanningMoved -= Planning_OnAircraftPlanningMoved;
			AM.API.Planning.OnAircraftPlanningMoveFailed -= Planning_OnAircraftPlanningMoveFailed;
		}
	}

	/// <summary>
	/// Restores info from a clone of savedInfo and snaps the block back. An unsaved block is
	/// removed with Destroy, which takes effect after the current frame rather than immediately.
	/// </summary>
	public void ResetPosition()
	{
		if (this.savedInfo != null)
		{
			// The alpha tween is sampled at its start and disabled so it cannot keep fading the
			// block.
			this.GetComponent<TweenAlpha>().Sample(0f, true);
			this.GetComponent<TweenAlpha>().enabled = false;
			this.gameObject.SetActive(true);

			this.info = this.savedInfo.Clone() as FlightInfo;
			this.ScheduleFlightAt(this.savedInfo.flightDay, this.savedInfo.dailyTakeOffTime, false);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Delete refused: visibility and position are restored, and both RemoveInProgress and locked
	/// are cleared.
	/// </summary>
	private void AM_API_Planning_OnAircraftPlanningDeleteSingleFailed(BaseMessage json, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			AircraftPlanningUpdater.StopLoading();
			this.GetComponent<UIWidget>().alpha = 1f;

			this.ScheduleFlightAt(this.savedInfo.flightDay, this.savedInfo.dailyTakeOffTime, false);

			this.RemoveInProgress = false;
			this.locked = false;

			AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
			AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
		}
	}

	private void AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete(PlanningAdd planningAdd, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			try
			{
				this.GetComponent<TweenAlpha>().Sample(0f, true);
				this.GetComponent<TweenAlpha>().enabled = false;

				FlightInfo originalSavedInfo = this.savedInfo.Clone() as FlightInfo;

				this.savedInfo = null;
				this.info = originalSavedInfo;
				this.info.validPlace = true;
				this.ScheduleFlightAt(originalSavedInfo.flightDay, originalSavedInfo.dailyTakeOffTime, true, false);

				AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
				AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
			}
			catch (MissingReferenceException)
			{
				// ignored
			}
		}
	}

	/// <summary>
	/// Save refused: the block is destroyed. If it had a savedInfo, that entry's demand is given
	/// back and the entry is removed from the week list.
	/// </summary>
	private void AM_API_Planning_OnAircraftPlanningSaveFailed(PlanningAdd planningAdd, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			// Unity's == reports a destroyed component as null, so a late response for a block
			// that is already gone is ignored.
			if (this == null) return;

			if (this.savedInfo != null)
			{
				FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].FirstOrDefault(i => i.flightID == this.savedInfo.flightID);

				if (originalInfo != null)
				{
					LineInfoAgenda lineFound = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);

					if (lineFound != null)
					{
						lineFound.remainingDemand[(int)originalInfo.flightDay] = lineFound.remainingDemand[(int)originalInfo.flightDay] + AircraftPlanningUpdater.GetCurrentPlanePAX() * 2;
					}
					AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Remove(originalInfo);
				}
			}

			// The method keeps running after DestroyImmediate, so the unsubscriptions below still
			// happen.
			DestroyImmediate(this.gameObject);
			AM.API.Planning.OnAircraftPlanningSaveFailed -= this.AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
			AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
			AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailed;
		}
	}

	/// <summary>
	/// Save accepted: the block takes the id returned by the server, and savedInfo is refreshed
	/// from info. The line's demand for that day drops by twice the plane's PAX, and the week list
	/// swaps the old-id entry for savedInfo.
	/// </summary>
	private void AM_API_Planning_OnAircraftPlanningSaved(PlanningAdd planningAdd, FlightInfo flight)
	{
		// This check comes before the match, so UpdatePax at the end runs for any save response
		// while the block exists.
		if (this == null) return;

		if (flight.Equals(this.sentInfo))
		{
			AircraftPlanningUpdater.PlanningUpdated = true;
			this.GetComponent<TweenAlpha>().Sample(0f, true);
			this.GetComponent<TweenAlpha>().enabled = false;

			int oldID = this.info.flightID;
			this.info.flightID = planningAdd.planning.id;
			// SaveInfos must follow the id change so savedInfo carries the server id that later
			// moves and deletes use.
			this.SaveInfos();

			LineInfoAgenda lineFound = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == this.info.lineID);

			if (lineFound != null)
			{
				lineFound.remainingDemand[(int)this.info.flightDay] = lineFound.remainingDemand[(int)this.info.flightDay] - AircraftPlanningUpdater.GetCurrentPlanePAX() * 2;
			}

			// Creates the day's list when it is missing, so the Add below has a key to index.
			if (!AircraftPlanningUpdater.GetPlanning().WeekFlights.ContainsKey(this.savedInfo.flightDay))
				AircraftPlanningUpdater.GetPlanning().WeekFlights.Add(this.savedInfo.flightDay, new List<FlightInfo>());

			// Removing by the old id first keeps an entry added under the pre-save id from staying
			// next to the new one.
			AircraftPlanningUpdater.GetPlanning().WeekFlights.RemoveFlight(oldID);
			AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Add(this.savedInfo);

			this.locked = false;

			AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
			AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailed;
			AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
		}

		AircraftPlanningUpdater.UpdatePax();
	}

	/// <summary>
	/// Move accepted: demand is given back on the old entry's day and taken on the new day. A move
	/// between days therefore shifts 2 × PAX: with PAX 150, moving from day 1 to day 4 adds 300 to
	/// day 1 and removes 300 from day 4.
	/// </summary>
	private void Planning_OnAircraftPlanningMoved(APIJSON.PLANNING.PlanningMoveResult planningMoved, FlightInfo flight)
	{
		if (flight.Equals(this.sentInfo))
		{
			// Looked up before SaveInfos, while savedInfo still holds the old day and id.
			FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].FirstOrDefault(i => i.flightID == this.savedInfo.flightID);

			if (originalInfo != null)
			{
				LineInfoAgenda lineFound = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);

				if (lineFound != null)
				{
					lineFound.remainingDemand[(int)originalInfo.flightDay] = lineFound.remainingDemand[(int)originalInfo.flightDay] + AircraftPlanningUpdater.GetCurrentPlanePAX() * 2;
					AircraftPlanningUpdater.UpdatePax(lineFound);
				}
			}

			// sentInfo is replaced before the handlers are removed, so any later response must
			// match the moved flight.
			this.sentInfo = this.info.Clone() as FlightInfo;
			AircraftPlanningUpdater.PlanningUpdated = true;

			if (this.GetComponent<TweenAlpha>() != null)
			{
				this.GetComponent<TweenAlpha>().Sample(0f, true);
				this.GetComponent<TweenAlpha>().enabled = false;
			}

			int oldID = this.info.flightID;
			// Adopts the id the server returned for the moved flight.
			this.info.flightID = planningMoved.planning.id;
			this.SaveInfos();

			LineInfoAgenda lineFoundenda = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == this.info.lineID);

			if (lineFoundenda != null)
			{
				lineFoundenda.remainingDemand[(int)this.info.flightDay] = lineFoundenda.remainingDemand[(int)this.info.flightDay] - AircraftPlanningUpdater.GetCurrentPlanePAX()*2;
			}

			if (!AircraftPlanningUpdater.GetPlanning().WeekFlights.ContainsKey(this.savedInfo.flightDay))
				AircraftPlanningUpdater.GetPlanning().WeekFlights.Add(this.savedInfo.flightDay, new List<FlightInfo>());

			// Same swap as after a save: the entry under the old id is dropped, and savedInfo is
			// added under its day.
			AircraftPlanningUpdater.GetPlanning().WeekFlights.RemoveFlight(oldID);
			AircraftPlanningUpdater.GetPlanning().WeekFlights[this.savedInfo.flightDay].Add(this.savedInfo);

			this.locked = false;

			AircraftPlanningUpdater.UpdatePax();
			AM.API.Planning.OnAircraftPlanningMoved -= Planning_OnAircraftPlanningMoved;
			AM.API.Planning.OnAircraftPlanningMoveFailed -= Planning_OnAircraftPlanningMoveFailed;
		}
	}

	private void OnDestroy()
	{
		// Only the move handlers are removed here; the delete and save paths unsubscribe inside
		// their own handlers.
		AM.API.Planning.OnAircraftPlanningMoved -= Planning_OnAircraftPlanningMoved;
		AM.API.Planning.OnAircraftPlanningMoveFailed -= Planning_OnAircraftPlanningMoveFailed;
	}

	public void SaveInfos()
	{
		this.savedInfo = this.info.Clone() as FlightInfo;
	}

	public void SaveFlightID(int flightID)
	{
		// savedInfo is dereferenced without a check, so calling this on an unsaved block throws.
		this.info.flightID = flightID;
		this.savedInfo.flightID = flightID;
	}

	public FlightInfo OpenInfos()
	{
		// Returns the savedInfo reference itself, so changes made by the caller alter the block's
		// saved state. Returns null for an unsaved block.
		return this.savedInfo;
	}

	/// <summary>
	/// Calcule toutes les positions des vol suivants (3 au total, en +1jr, +1semaine, +1semaine+1jour)
	/// </summary>
	private void ComputeNextObjects()
	{
		///////////////////////
		// On gère le reste
		if (this.info.takeOffTime + this.info.duration < ((int)this.info.flightDay + 1) * (this.secondInHour * 24))
		{
			// The flight ends before midnight of its own day, end < (day + 1) × 86400, so no
			// continuation is shown. Example: day 2 at 244800 for 7200 s ends at 252000, below
			// 259200.
			if (this.nextDay.gameObject.activeInHierarchy ) this.nextDay.gameObject.SetActive(false);
			if (this.nextWeek.gameObject.activeInHierarchy) this.nextWeek.gameObject.SetActive(false);
			if (this.nextWeekDay.gameObject.activeInHierarchy) this.nextWeekDay.gameObject.SetActive(false);
			if (this.nextDayDay.gameObject.activeInHierarchy) this.nextDayDay.gameObject.SetActive(false);
		}

		else if (this.info.takeOffTime + this.info.duration > 7 * (this.secondInHour * 24) && this.info.flightDay == Planning.DAYS.Sunday)
		{
			// A Sunday flight running past 604800 s (seven days) shows the next-week pieces and
			// hides nextDay. nextDayDay keeps its state.
			if (!this.nextWeek.gameObject.activeInHierarchy) this.nextWeek.gameObject.SetActive(true);
			if (!this.nextWeekDay.gameObject.activeInHierarchy) this.nextWeekDay.gameObject.SetActive(true);
			if (this.nextDay.gameObject.activeInHierarchy) this.nextDay.gameObject.SetActive(false);
		}
		else
		{
			if (this.info.takeOffTime + this.info.duration > 7 * (this.secondInHour * 24) && this.info.flightDay == Planning.DAYS.Saturday)
			{
				// A Saturday flight past the week end shows nextDay and nextWeek and hides
				// nextDayDay. nextWeekDay keeps its state.
				if (!this.nextDay.gameObject.activeInHierarchy)
				{
					this.nextDay.gameObject.SetActive(true);
				}
				if (this.nextDayDay.gameObject.activeInHierarchy) this.nextDayDay.gameObject.SetActive(false);
				if (!this.nextWeek.gameObject.activeInHierarchy)
				{
					this.nextWeek.gameObject.SetActive(true);
				}
			}
			else
			{
				// Any other flight crossing midnight shows nextDay and nextDayDay, and the
				// next-week pieces keep their state. Example: day 2 at 252000 for 10800 s ends at
				// 262800, past 259200.
				if (!this.nextDay.gameObject.activeInHierarchy) this.nextDay.gameObject.SetActive(true);
				if (!this.nextDayDay.gameObject.activeInHierarchy) this.nextDayDay.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Passer en revue la liste des flights de la même line pour repositionner correctement ce vol
	/// </summary>
	private void ComputeBasicDatas(int dayInt)
	{
		// x comes from dailyTakeOffTime in hours times hourPixel, and y from the dayInt row rather
		// than info.flightDay. z is kept.
		this.transform.localPosition = new Vector3(AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + this.hourPixel * ((float)this.info.dailyTakeOffTime / this.secondInHour), AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + dayInt * this.yOffset, this.transform.localPosition.z);

		// On calcule les emplacements suivant du block
		this.ComputeNextObjects();

		// savedInfo is refreshed after positioning, so InitFlightData ends with the two copies
		// equal.
		this.savedInfo = this.info.Clone() as FlightInfo;
	}

	private void SetFlightName(string name)
	{
		// Shows the part after the first '/' on the block and on each continuation. Example:
		// "AAA/BBB" shows "BBB"; a name with no '/' throws IndexOutOfRangeException.
		this.transform.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
		this.nextDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
		this.nextWeek.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
		this.nextWeekDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
		this.nextDayDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
	}

	/// <summary>
	/// Method called when clicking on a flight block in the planning
	/// </summary>
	private void SelectFlight()
	{
		// only if it's not modifying and not moving
		if (!this.locked)
		{
			// The block becomes the current flight only when no request is pending.
			AircraftPlanningUpdater.CurrentFlightGO = this.gameObject;
			AircraftPlanningUpdater.CurrentPotentialFlight = this;
		}
	}

	// - Calculation methods

	private void HandleCollisionWithAnotherFlight(Transform target)
	{
		// On check les collisions
		// On récupère tous les vols planifié dans la flotte
		foreach (DayFlights dayFlight in AircraftPlanningUpdater.GetPlanning().WeekFlights.dayFlights)
		{
			// Stops at the first overlap with a flight of another id, marking the block invalid
			// and half transparent. With no overlap, the block is marked valid and opaque again.
			// The target check limits both changes to this block.
			foreach (FlightInfo flightInfo in dayFlight.flights)
			{
				if (flightInfo.flightID != this.info.flightID && FlightCollide(this.info, flightInfo))
				{
					if (this.info != null && this.info.validPlace && target == this.transform)
					{
						this.info.validPlace = false;
						target.GetComponent<UIWidget>().alpha = 0.5f;
					}
					return;
				}
			}
		}

		//On le repasse à sa couleur normal
		if (this.info != null && !this.info.validPlace && target == this.transform)
		{
			this.info.validPlace = true;
			target.GetComponent<UIWidget>().alpha = 1;
		}
	}

	/// <summary>
	/// Intervals are half-open, from takeOff to takeOff + duration in week seconds, so back-to-back
	/// flights do not collide: an end of 3600 against a start of 3600 fails every test. The first
	/// group of tests compares the flights as given. The next groups shift flight1, then flight2,
	/// back one week (604800 s = 7 × 86400), so a flight running past the week end is tested
	/// against flights at the week start.
	/// </summary>
	private bool FlightCollide(FlightInfo flight1, FlightInfo flight2)
	{
		int Flight1End = flight1.takeOffTime + flight1.duration;
		int Flight2End = flight2.takeOffTime + flight2.duration;

		// Cas 1: Le vol actient un ordre de mission avant le vol passé en param
		if (flight1.takeOffTime == flight2.takeOffTime)
		{
			return true;
		}

		// Cas 2: Le vol actient un ordre de mission après le vol passé en param
		if (Flight1End > flight2.takeOffTime && Flight1End <= Flight2End)
		{
			return true;
		}

		// Cas 3: Le vol actient est dans le vol passé en param
		if (flight1.takeOffTime >= flight2.takeOffTime && flight1.takeOffTime < Flight2End)
		{
			return true;
		}

		// Cas 4: Le vol passé en param est dans le vol actient
		if (flight1.takeOffTime <= flight2.takeOffTime && Flight1End >= Flight2End)
		{
			return true;
		}

		// Cas 5: Le vol passé en param est dans le vol actient
		if (flight1.takeOffTime >= flight2.takeOffTime && Flight1End <= Flight2End)
		{
			return true;
		}

		// On teste les collisions cycliques
		//Cas 6 le vol 1 commence avant d'un autre et fini pendant un jour de la semaine d'après
		int Flight1Start = flight1.takeOffTime - 604800;
		int Flight1ShiftedEnd = flight1.takeOffTime + flight1.duration - 604800;

		if (Flight1ShiftedEnd > flight2.takeOffTime && Flight1ShiftedEnd <= Flight2End)
		{
			return true;
		}

		// Cas 7: Le vol actient est dans le vol passé en param
		if (Flight1Start >= flight2.takeOffTime && Flight1Start < Flight2End)
		{
			return true;
		}

		// Cas 8: Le vol passé en param est dans le vol actient
		if (Flight1Start <= flight2.takeOffTime && Flight1ShiftedEnd >= Flight2End)
		{
			return true;
		}

		// Cas 9: Le vol passé en param est dans le vol actient
		if (Flight1Start >= flight2.takeOffTime && Flight1ShiftedEnd <= Flight2End)
		{
			return true;
		}

		// On teste les collisions cycliques
		int Flight2Start = flight2.takeOffTime - 604800;
		int Flight2ShiftedEnd = flight2.takeOffTime + flight2.duration - 604800;

		// Cas 10: Le vol actient un ordre de mission après le vol passé en param
		if (Flight1End > Flight2Start && Flight1End <= Flight2ShiftedEnd)
		{
			return true;
		}

		// Cas 11: Le vol actient est dans le vol passé en param
		if (flight1.takeOffTime >= Flight2Start && flight1.takeOffTime < Flight2ShiftedEnd)
		{
			return true;
		}

		// Cas 12: Le vol passé en param est dans le vol actient
		if (flight1.takeOffTime <= Flight2Start && Flight1End >= Flight2ShiftedEnd)
		{
			return true;
		}

		// Cas 13: Le vol passé en param est dans le vol actient
		if (flight1.takeOffTime >= Flight2Start && Flight1End <= Flight2ShiftedEnd)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Multiplies local scales component-wise from this transform up to the root. Rotation is not
	/// taken into account.
	/// </summary>
	private Vector3 GetCumulatedScale()
	{
		Vector3 cumulatedScale = this.transform.localScale;

		Transform currentTransform = this.transform;
		while (currentTransform.parent != null)
		{
			currentTransform = currentTransform.parent;
			cumulatedScale.x *= currentTransform.localScale.x;
			cumulatedScale.y *= currentTransform.localScale.y;
			cumulatedScale.z *= currentTransform.localScale.z;
		}

		return cumulatedScale;
	}
}
