/*
 * Controls one flight block on an aircraft's weekly planning grid. It sizes and colours the block
 * and its four overflow sprites from a flight's duration, places the block by day row and time of
 * day, and keeps a FlightInfo in step with where the block sits. A block starts either from an
 * existing FlightInfo through InitFlightData or as a new flight from the last line through
 * InitPotentialFlightData. While the block is dragged, UpdatePotentialFlight turns the pointer
 * into a day and a 15-minute slot and flags clashes against the shared weekFlights. On drop,
 * AddFlightToPlanning saves a new flight or deletes and re-saves a moved one, and server replies
 * reach subscribed handlers that update weekFlights and each line's remaining demand and then
 * unsubscribe.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SimpleJSON;

public partial class PlanningFlight : MonoBehaviour {


    public UITooltip tooltipDelete;
    /// <summary>
    /// Working copy that dragging and scheduling mutate; savedInfo is the snapshot it is compared
    /// against and restored from.
    /// </summary>
    public FlightInfo info;
    public UISprite newFlightSprite;
    /// <summary>
    /// The four overflow sprites are sized and coloured like the main block, and ComputeNextObjects
    /// shows or hides them when a flight runs past midnight or past the end of the week.
    /// </summary>
    private Transform nextDay;
    private Transform nextWeek;
    private Transform nextWeekDay;
    private Transform nextDayDay;

    /// <summary>
    /// Snapshot of the flight as last committed. Null means the flight has no server entry yet,
    /// which makes AddFlightToPlanning save instead of delete-then-move, and makes the failure
    /// handlers remove the flight instead of restoring it.
    /// </summary>
    private FlightInfo savedInfo;
    /// <summary>
    /// While true, AddFlightToPlanning does nothing, so a drop cannot resend a flight that is being
    /// deleted.
    /// </summary>
    public bool RemoveInProgress = false;
    public TweenScale autoAnimation;

    /// <summary>
    /// Clone passed with each server request. Callbacks act only when the flight they receive
    /// Equals this copy, so replies meant for other flight blocks are ignored.
    /// </summary>
    private FlightInfo sentInfo;
    /// <summary>
    /// Set while a save or move request is pending. It blocks SelectFlight and
    /// UpdatePotentialFlight until the Saved callback or a delete failure clears it.
    /// </summary>
    private bool locked;

    /// <summary>
    /// Pixels per hour of flight time. In SD, 32 gives 768 px for a 24-hour row; Awake doubles it
    /// in HD.
    /// </summary>
    private float hourPixel = 32f;
    private int secondInHour = 3600;
    private float baseXHour = -332;
	/// <summary>
	/// Vertical step between day rows. It is negative, so each later day sits lower: day 3 is 3 ×
	/// -52 = -156 below the anchor.
	/// </summary>
	private float yOffset = -52;


    /// <summary>
    /// InitFlightData and InitPotentialFlightData dereference the four child transforms found here,
    /// so each path must exist under Background. In HD the row offset, pixel scale and base are
    /// doubled so positions match the larger layout.
    /// </summary>
    void Awake () {
        
        if (AMTools.isHD)
        {
            yOffset = -104;
            hourPixel = 64;
            baseXHour = -664;
        }

		PlanningTuto tuto = GameObject.FindObjectOfType<PlanningTuto> ();
		if (tuto != null) {
			tuto.Hide ();
		}
        // The first UIEventTrigger found among the children routes presses to SelectFlight.
        EventDelegate.Add(GetComponentInChildren<UIEventTrigger>().onPress, SelectFlight);


        nextDay = transform.Find("Background/NextDay");
        nextWeek = transform.Find("Background/NextWeek");
        nextWeekDay = transform.Find("Background/NextWeekDay");
        nextDayDay = transform.Find("Background/NextDayDay");
    }

    /// <summary>
    /// Each field receives its own clone, so editing info while dragging leaves both savedInfo and
    /// the caller's object untouched. Widths follow duration: 5400 s is 1.5 h, so 1.5 × 32 = 48 px
    /// in SD.
    /// </summary>
    public void InitFlightData (FlightInfo flightInfo, int dayInt) {
        savedInfo = flightInfo.Clone() as FlightInfo;
        info = savedInfo.Clone() as FlightInfo;
        newFlightSprite.width = (int)(hourPixel * (float) ( (float) info.duration / (float) secondInHour));
        newFlightSprite.color = info.color;

        UISprite nextDayBG = nextDay.GetComponent<UISprite>();
        nextDayBG.width = (int)(hourPixel * (float) ( (float) info.duration / (float) secondInHour));
        nextDayBG.color = info.color;

        UISprite nextWeekBG = nextWeek.GetComponent<UISprite>();
        nextWeekBG.width = (int)(hourPixel * (float) ( (float) info.duration / (float) secondInHour));
        nextWeekBG.color = info.color;

        UISprite nextWeekDayBG = nextWeekDay.GetComponent<UISprite>();
        nextWeekDayBG.width = (int)(hourPixel * (float) ( (float) info.duration / (float) secondInHour));
        nextWeekDayBG.color = info.color;

        UISprite nextDayDayBG = nextDayDay.GetComponent<UISprite>();
        nextDayDayBG.width = (int)(hourPixel * (float) ( (float) info.duration / (float) secondInHour));
        nextDayDayBG.color = info.color;

        name = info.flightID.ToString();

        SetFlightName(info.name);

        ComputeBasicDatas(dayInt);
    }

    /// <summary>
    /// Shows only the text after the first '/' on the main block and on every overflow sprite. A
    /// name without '/' makes Split return one element, and index 1 then throws.
    /// </summary>
    private void SetFlightName (string name) {
        transform.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
        nextDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
         nextWeek.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
         nextWeekDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
         nextDayDay.GetComponentInChildren<UILabel>().text = name.Split('/')[1];
    }

    /// <summary>
    /// Places the block from dailyTakeOffTime, not from the week-wide takeOffTime, on row dayInt.
    /// It then refreshes the overflow sprites and re-snapshots savedInfo. Example in SD:
    /// dailyTakeOffTime 36000 is 10 h, so x = anchor.x + 320, and dayInt 2 gives y = anchor.y -
    /// 104.
    /// </summary>
    private void ComputeBasicDatas (int dayInt) {
		transform.localPosition = new Vector3(AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + hourPixel * (float)((float)info.dailyTakeOffTime / (float)secondInHour), AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + dayInt * yOffset, transform.localPosition.z);
        ComputeNextObjects();
        savedInfo = info.Clone() as FlightInfo;
       
    }

    /// <summary>
    /// Sets up a flight not yet placed, using AircraftPlanningUpdater.GetLastLine(). savedInfo is
    /// not assigned here, so on a fresh object it stays null and the block is handled as new on
    /// drop.
    /// </summary>
    public void InitPotentialFlightData () {
		UISprite mainSprite = transform.GetChild(0).GetComponent<UISprite>();
		mainSprite.width = (int) (hourPixel * (float) ( (float) AircraftPlanningUpdater.GetLastLine().duration / (float) secondInHour));
		mainSprite.color = AircraftPlanningUpdater.GetLastLine().lineColor;

        UISprite nextDayBG = nextDay.GetComponent<UISprite>();
        nextDayBG.width = (int)(hourPixel * (float) ( (float) AircraftPlanningUpdater.GetLastLine().duration / (float) secondInHour));
        nextDayBG.color = AircraftPlanningUpdater.GetLastLine().lineColor;

        UISprite nextWeekBG = nextWeek.GetComponent<UISprite>();
        nextWeekBG.width = (int)(hourPixel * (float) ( (float) AircraftPlanningUpdater.GetLastLine().duration / (float) secondInHour));
        nextWeekBG.color = AircraftPlanningUpdater.GetLastLine().lineColor;

        UISprite nextWeekDayBG = nextWeekDay.GetComponent<UISprite>();
        nextWeekDayBG.width = (int)(hourPixel * (float) ( (float) AircraftPlanningUpdater.GetLastLine().duration / (float) secondInHour));
        nextWeekDayBG.color = AircraftPlanningUpdater.GetLastLine().lineColor;

        UISprite nextDayDayBG = nextDayDay.GetComponent<UISprite>();
        nextDayDayBG.width = (int)(hourPixel * (float) ( (float) AircraftPlanningUpdater.GetLastLine().duration / (float) secondInHour));
        nextDayDayBG.color = AircraftPlanningUpdater.GetLastLine().lineColor;

		SetFlightName (AircraftPlanningUpdater.GetLastLine().name);
		// UpdatePotentialFlight later overwrites takeOffTime, dailyTakeOffTime, flightDay and
		// takeOffHour from the pointer position.
		info = new FlightInfo(AircraftPlanningUpdater.GetLastLine().id, AircraftPlanningUpdater.GetLastLine().name, 0, 0, AircraftPlanningUpdater.GetLastLine().duration, AircraftPlanningUpdater.GetLastLine().lineColor, Random.Range(0, int.MaxValue), Planning.DAYS.Lundi);
        ComputeNextObjects();
	}

    /// <summary>
    /// Picks which overflow sprites show, based on where the flight ends in week seconds. The
    /// branches are tested in order, and each one toggles only the sprites it names, leaving the
    /// others as they were. Example: flightDay index 2 with takeOffTime 208800 and duration 10800
    /// ends at 219600. That is below 3 × 86400 = 259200, so the first branch hides all four
    /// sprites.
    /// </summary>
    private void ComputeNextObjects () {
      
        // The comparison is strict, so a flight that ends exactly at midnight still falls through
        // to the overflow branches.
        if (info.takeOffTime + info.duration < ((int) info.flightDay + 1) * (secondInHour * 24)) {
            if (nextDay.gameObject.activeInHierarchy) {
                nextDay.gameObject.SetActive(false);
            }

            if (nextWeek.gameObject.activeInHierarchy) {
                nextWeek.gameObject.SetActive(false);
            }

            if (nextWeekDay.gameObject.activeInHierarchy) {
                nextWeekDay.gameObject.SetActive(false);
            }

            if (nextDayDay.gameObject.activeInHierarchy) {
                nextDayDay.gameObject.SetActive(false);
            }

         
        }

        else if (info.takeOffTime + info.duration > 604800 && info.flightDay == Planning.DAYS.Dimanche) {
           
            // Reached when the flight ends past 604800 s (7 × 86400) and takes off on Dimanche.
            // nextWeek and nextWeekDay are shown and nextDay is hidden.
            if (!nextWeek.gameObject.activeInHierarchy) {
                nextWeek.gameObject.SetActive(true);
            }
            if (!nextWeekDay.gameObject.activeInHierarchy) {
                nextWeekDay.gameObject.SetActive(true);
            }

            if (nextDay.gameObject.activeInHierarchy) {
                nextDay.gameObject.SetActive(false);
            }

           
        } else if (info.takeOffTime + info.duration > 604800 && info.flightDay == Planning.DAYS.Samedi) {
            // Samedi case past 604800 s: nextDay and nextWeek are shown while nextDayDay is
            // hidden.
            if (!nextDay.gameObject.activeInHierarchy) {
                nextDay.gameObject.SetActive(true);
            }

            if (nextDayDay.gameObject.activeInHierarchy) {
                nextDayDay.gameObject.SetActive(false);
            }
            

            if (!nextWeek.gameObject.activeInHierarchy) {
                nextWeek.gameObject.SetActive(true);
            }
            
        } else {
            // Any other overflow, such as a flight crossing midnight midweek, shows the nextDay
            // and nextDayDay pair.
            if (!nextDay.gameObject.activeInHierarchy) {
                nextDay.gameObject.SetActive(true);
            }
            if (!nextDayDay.gameObject.activeInHierarchy) {
                nextDayDay.gameObject.SetActive(true);
            }
            

        }
    }

    /// <summary>
    /// Ignored while a request is pending. Otherwise it publishes this block as
    /// AircraftPlanningUpdater's current flight and current potential flight.
    /// </summary>
    private void SelectFlight () {
        if (!locked) {
            Debug.Log("Flight Selected:" + info.flightID);
            AircraftPlanningUpdater.CurrentFlightGO = gameObject;

            AircraftPlanningUpdater.CurrentPotentialFlight = this;
        }
    }

    /// <summary>
    /// Acts only while the pointer is over the bin. It offsets the block left by its own width and
    /// up by part of its height, both converted to world units with GetCumulatedScale, and hides
    /// the overflow sprites. Height is an int divided by an int, so 50 in SD gives 50 / 4 = 12, not
    /// 12.5. Outside the bin the position argument is not applied.
    /// </summary>
    public void SetFlightPosition (Vector3 position) {
        if (AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y)) {
			Vector3 pos = position;
			Vector3 camulatedScale = GetCumulatedScale();
			pos.x -= gameObject.GetComponent<UIWidget>().width * camulatedScale.x;
			pos.y += gameObject.GetComponent<UIWidget>().height / (AMTools.isHD ? 2 : 4) * camulatedScale.y;
			transform.position = pos;
            nextDay.gameObject.SetActive(false);
            nextWeek.gameObject.SetActive(false);
            nextWeekDay.gameObject.SetActive(false);
            nextDayDay.gameObject.SetActive(false);

            // A committed flight shows demand for its saved day; for a new flight the demand
            // tooltip is hidden if it is visible.
            if (savedInfo != null) {
              
                TooltipDemand.SetValues(savedInfo.lineID, (int) savedInfo.flightDay, true, false);
                AircraftPlanningUpdater.GetDemandTooltip().Show($"{I2.Loc.ScriptLocalization.Get("Popup/PopupPlanningAgenda/TooltipFlightDemand/Label")} ({savedInfo.flightDay}):", true, newFlightSprite.gameObject, true);
               
            } else {
                
                if (AircraftPlanningUpdater.GetDemandTooltip().isVisible) {
                    AircraftPlanningUpdater.GetDemandTooltip().Hide ();
                    
                }
               
            }
         
		}
    }

	/// <summary>
	/// Multiplies local scale component by component up the whole parent chain, for example 1 × 0.5
	/// × 2 = 1. The result converts widget pixel sizes to world units; rotation is not taken into
	/// account.
	/// </summary>
	private Vector3 GetCumulatedScale()
	{
		Vector3 cumulatedScale = transform.localScale;
		Transform parentTranform = this.transform;
		while (parentTranform.parent != null)
		{
			parentTranform = parentTranform.parent;
			cumulatedScale.x *= parentTranform.localScale.x;
			cumulatedScale.y *= parentTranform.localScale.y;
			cumulatedScale.z *= parentTranform.localScale.z;
		}
		return cumulatedScale;
	}

    /// <summary>
    /// The block starts flat at y scale 0 and DOTween grows it to 1 over 0.3 s; x and z stay at 1.
    /// </summary>
    public void PlayAutoAnimation () {
        this.transform.localScale = new Vector3 (1f, 0f, 1f);
        this.transform.DOScaleY(1f, 0.3f);
    }

    /// <summary>
    /// Maps the pointer to a day row and a 15-minute slot, moves the block there and rewrites
    /// info's timing. When locked it changes nothing and returns info as it is.
    /// </summary>
    public FlightInfo UpdatePotentialFlight () {
        
        if (!locked) {
            AgendaBin.SwitchMode (true);
            if (!AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y)) {
                if (tooltipDelete.isVisible) {
                    tooltipDelete.Hide();
                }
            }

            
            Vector2 finalPos = Vector2.zero;

            // Both axes shift the borders and the pointer by the absolute bottom-left coordinate,
            // giving the percentage of the way from the bottom-left border to the top-right
            // border. InverseLerp clamps, so yPos and xPos stay within 0..100.
            float yPos = (Mathf.InverseLerp(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y), AircraftPlanningUpdater.GetTopRightBorder().localPosition.y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y), AircraftPlanningUpdater.GetMousePos().y + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.y + AircraftPlanningUpdater.GetRoot().transform.localPosition.y)) * 100);
            float xPos = (Mathf.InverseLerp(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x), AircraftPlanningUpdater.GetTopRightBorder().localPosition.x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x), AircraftPlanningUpdater.GetMousePos().x + Mathf.Abs(AircraftPlanningUpdater.GetBottomLeftBorder().localPosition.x + AircraftPlanningUpdater.GetRoot().transform.localPosition.x)) * 100);

            // A day is 96 quarter-hour slots. xPos 50 gives realX 48, and 48 × 15 × 60 = 43200 s,
            // which is 12 h, so x = anchor.x + 12 × 32 = anchor.x + 384 in SD. totalAmountOfHours
            // holds seconds since the start of the day.
            int realX = (int) (xPos * 96f / 100);
            int totalAmountOfHours = realX * 15 * 60; 
            float totalAmountOfHoursFloat = (float) totalAmountOfHours / (float) secondInHour;
            finalPos.x = (int) (AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + hourPixel * totalAmountOfHoursFloat);
        
            // Rows count downward from the top. The plot is cut into seven bands of 100/7 each and
            // the band order is reversed. So yPos 95 gives band 6 and day 0, yPos 50 gives band 3
            // and day 3, and yPos 5 gives band 0 and day 6.
            int day = (int) Mathf.Abs((int) (yPos / (100f / 7f)) - 6);
          

            if (AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y)) {
                AircraftPlanningUpdater.GetDemandTooltip().Hide ();
            } else {
                
                
                // The last argument tells TooltipDemand whether the hovered day is the flight's
                // own saved day.
                if (savedInfo != null) {
                    
                    TooltipDemand.SetValues(info.lineID, day, false, (int) savedInfo.flightDay == day);

                } else {
                    TooltipDemand.SetValues(info.lineID, day, false, false);
                }
                
                AircraftPlanningUpdater.GetDemandTooltip().Show($"{I2.Loc.ScriptLocalization.Get("Popup/PopupPlanningAgenda/TooltipFlightDemand/Label")} :", true, newFlightSprite.gameObject, !AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y));
            
            }
      

            // Vérification de la collision avec un autre vol
           
            HandleCollisionWithAnotherFlight(transform);

            

            finalPos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + day * yOffset;
            transform.localPosition = (Vector2) finalPos;
            // Week-relative takeoff: day 3 at 43200 s gives 43200 + 3 × 86400 = 302400.
            // takeOffHour truncates to whole hours, so 43200 s becomes 12.
            info.takeOffTime = totalAmountOfHours + day * (24 * secondInHour) ;
            info.dailyTakeOffTime = totalAmountOfHours;
            info.flightDay = (Planning.DAYS) day;
            info.takeOffHour = (int) totalAmountOfHoursFloat;

            ComputeNextObjects();
        }

        return info;
    }

    /// <summary>
    /// Compares info with every flight in the shared weekFlights, skipping entries with the same
    /// flightID, and stops at the first overlap. validPlace and the widget alpha change only on a
    /// transition: half transparent when a clash appears, opaque again once none remains.
    /// AddFlightToPlanning reads validPlace to accept or undo a drop.
    /// </summary>
    private void HandleCollisionWithAnotherFlight (Transform target) {
        foreach(KeyValuePair<Planning.DAYS, List<FlightInfo>> day in AircraftPlanningUpdater.GetPlanning().weekFlights) {
            foreach (FlightInfo fi in day.Value) {
                if (fi.flightID != info.flightID && FlightCollide(info, fi)) {
                    if (info != null && info.validPlace && target == transform) {
                        info.validPlace = false;
                        target.GetComponent<UIWidget>().alpha = 0.5f;
                    }
                    return;
                } 
            }
        }
        if (info != null && !info.validPlace && target == transform) {
            Debug.Log("ValidPlace");
            info.validPlace = true;
            target.GetComponent<UIWidget>().alpha = 1f;
        }
        
        return ;
    }


    /// <summary>
    /// Unlike HandleCollisionWithAnotherFlight, this skips entries by IsACopyOf rather than by
    /// flightID and leaves validPlace alone. It returns the first clashing flight, or null when
    /// nothing overlaps.
    /// </summary>
    public FlightInfo GetFlightWhichCollide(){
        foreach(KeyValuePair<Planning.DAYS, List<FlightInfo>> day in AircraftPlanningUpdater.GetPlanning().weekFlights) {
            foreach (FlightInfo fi in day.Value) {
                if (!info.IsACopyOf(fi) && FlightCollide(info, fi)) {
                   return fi;
                } 
            }
        }

        return null;
    }

    /// <summary>
    /// Treats each flight as a half-open span from takeoff to takeoff plus duration, so
    /// back-to-back flights do not clash: 0..3600 and 3600..7200 pass every test. flight1Time and
    /// flight1EndTime hold flight2's span. The first five tests cover equal starts, one flight's
    /// end or start falling inside the other span, and either span containing the other.
    /// </summary>
    private bool FlightCollide (FlightInfo flight1, FlightInfo flight2) {
        int takeOffTime = flight1.takeOffTime;
        int endTakeOffTime = flight1.takeOffTime + flight1.duration;

        int flight1Time = flight2.takeOffTime;
        int flight1EndTime = flight2.takeOffTime + flight2.duration;

        if (takeOffTime == flight1Time) {
            return true;
        }

        if (endTakeOffTime > flight1Time && endTakeOffTime <= flight1EndTime) {
            
            return true;
        }

        if (takeOffTime >= flight1Time && takeOffTime < flight1EndTime) {
            
            return true;
        }

        if (takeOffTime <= flight1Time && endTakeOffTime >= flight1EndTime) {
            
            return true;
        }

        if (takeOffTime >= flight1Time && endTakeOffTime <= flight1EndTime) {
            
            return true;
        }

        // Weeks Overlaps (Cross time of 24:00:00)

        int flightWeek1TakeOff = flight1.takeOffTime - 604800;
        // Repeats the tests with flight1 moved back by 604800 s, so a flight running past the end
        // of the week is compared against early-week flights. Example: flight1 at 600000 with
        // duration 10000 shifts to -4800..5200, which contains flight2 at 0..3600.
        int flightWeek1TakeOffFull = flight1.takeOffTime + flight1.duration - 604800;

        if (flightWeek1TakeOffFull > flight1Time && flightWeek1TakeOffFull <= flight1EndTime) {
            
            return true;
        }


        if (flightWeek1TakeOff >= flight1Time && flightWeek1TakeOff < flight1EndTime) {
           
            return true;
        }

        if (flightWeek1TakeOff <= flight1Time && flightWeek1TakeOffFull >= flight1EndTime) {
           
            return true;
        }

        if (flightWeek1TakeOff >= flight1Time && flightWeek1TakeOffFull <= flight1EndTime) {

            return true;
        }

        // Applies the same shift to flight2 instead, which catches the case where flight2 is the
        // flight that runs past the week end.
        int flightWeek2TakeOff = flight2.takeOffTime - 604800;
        int flightWeek2TakeOffFull = flight2.takeOffTime + flight2.duration - 604800;

        if (endTakeOffTime > flightWeek2TakeOff && endTakeOffTime <= flightWeek2TakeOffFull) {
          
            return true;
        }

        if (takeOffTime >= flightWeek2TakeOff && takeOffTime < flightWeek2TakeOffFull) {
          
            return true;
        }

        if (takeOffTime <= flightWeek2TakeOff && endTakeOffTime >= flightWeek2TakeOffFull) {
          
            return true;
        }

        if (takeOffTime >= flightWeek2TakeOff && endTakeOffTime <= flightWeek2TakeOffFull) {
            return true;
        }
      
        return false;
    }

    /// <summary>
    /// Positions the block from a day and the seconds since that day's start; for example, day 2 at
    /// 36000 s gives takeOffTime 208800. With addToFlightList, the snapshot is added to that day's
    /// list in weekFlights, which must already hold the key or the indexer throws. With
    /// sendToServer, the method goes on to AddFlightToPlanning.
    /// </summary>
    public void ScheduleFlightAt (Planning.DAYS day, int dailyTakeOffTime, bool sendToServer, bool addToFlightList = false) {
		Vector3 finalPos = Vector3.zero;

		finalPos.x = (int) (AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + hourPixel * (((float) dailyTakeOffTime / (float) secondInHour)));
		finalPos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + (int) day * yOffset;
		transform.localPosition = finalPos;

        info.flightDay = day;
        info.dailyTakeOffTime = dailyTakeOffTime;
        info.takeOffTime = 86400 * (int) day + dailyTakeOffTime; 

        if (addToFlightList) {
            savedInfo = info.Clone() as FlightInfo;
            AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Add(savedInfo);
        }
        
        if (sendToServer) 
            AddFlightToPlanning (); 
    }

    /// <summary>
    /// Splits a week-wide takeoff into a day and a time of day. For example, 200000 / 86400 = 2.31
    /// floors to day 2, leaving 200000 - 172800 = 27200 s. Unlike ScheduleFlightAt, it also
    /// refreshes the overflow sprites.
    /// </summary>
    public void ScheduleFlightAtWeekTime (int takeOffTime, bool sendToServer, bool addToFlightList = false) {
		Vector3 finalPos = Vector3.zero;
        Planning.DAYS day = ((Planning.DAYS) Mathf.FloorToInt(takeOffTime / 86400f));

        int timeToday = takeOffTime - ((int) day * 24 * 3600);
      
		finalPos.x = (int) (AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.x + hourPixel * (((float) timeToday / (float) secondInHour)));
		finalPos.y = AircraftPlanningUpdater.GetRootFlightAnchorTopLeft().transform.localPosition.y + (int) day * yOffset;
		transform.localPosition = finalPos;

        info.flightDay = day;
        info.dailyTakeOffTime = timeToday;
        info.takeOffTime = takeOffTime;
        ComputeNextObjects();
        if (addToFlightList) {
            savedInfo = info.Clone() as FlightInfo;
            AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Add(savedInfo);
        }
        
        if (sendToServer) 
            AddFlightToPlanning (); 
    }

    /// <summary>
    /// Hides the block at once by setting alpha to zero. A committed flight is deleted on the
    /// server and the block waits for one of the delete callbacks. A flight with no savedInfo has
    /// nothing to delete, so it is destroyed right away.
    /// </summary>
    public void RemoveFlightOnServer () {
        Debug.Log("REmove flight");
        RemoveInProgress = true;
        GetComponent<UIWidget>().alpha = 0f;
        if (savedInfo != null) {
            
            AM.API.Planning.OnAircraftPlanningDeleteSingle += AM_API_Planning_OnAircraftPlanningDeleteSingle;
            AM.API.Planning.OnAircraftPlanningDeleteSingleFailed += AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
            sentInfo = savedInfo.Clone() as FlightInfo;
            AM.API.Planning.DeleteAircraftPlanningSingle(API_AM_Info.currentPlaneDisplayedInPlanning, savedInfo.flightID, sentInfo);

        } else {
            RemoveInProgress = false;
            AircraftPlanningUpdater.StopLoading();
            DestroyImmediate(gameObject);
            
        }

        
    }

    /// <summary>
    /// Does nothing during a removal. A valid committed flight is moved by a delete followed by a
    /// save, and a valid new flight is saved directly. An invalid drop restores a committed flight
    /// to its saved slot or destroys a new one.
    /// </summary>
    public void AddFlightToPlanning () {
        AgendaBin.SwitchMode(false);
        if (!RemoveInProgress) {
            if (info.validPlace) {
                // Dernière vérification
                // Envoyer le vol au serveur

                if (savedInfo != null) {
                    Debug.Log("Déplacement du vol");
                    GetComponent<TweenAlpha>().PlayForward();

                    // The move continues in the ThenMove handler once deletion of the old entry is
                    // confirmed; locked stops further dragging until then.
                    AM.API.Planning.OnAircraftPlanningDeleteSingle += AM_API_Planning_OnAircraftPlanningDeleteSingleThenMove;
                    AM.API.Planning.OnAircraftPlanningDeleteSingleFailed += AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
                    sentInfo = savedInfo.Clone() as FlightInfo;
                    locked = true;

                    AM.API.Planning.DeleteAircraftPlanningSingle(API_AM_Info.currentPlaneDisplayedInPlanning, savedInfo.flightID, sentInfo);  
                    
                } else {
                    Debug.Log("Ajout du vol");
                    AircraftPlanningUpdater.GetLinesList().Add (gameObject);
                    GetComponent<TweenAlpha>().PlayForward();
                    AM.API.Planning.OnAircraftPlanningSaved += AM_API_Planning_OnAircraftPlanningSaved;
                    AM.API.Planning.OnAircraftPlanningSaveFailed += AM_API_Planning_OnAircraftPlanningSaveFailed;
                    sentInfo = info.Clone() as FlightInfo;
                  
                    // The new flight enters the shared weekFlights before the server replies, so
                    // collision checks already see it. The Saved handler later replaces it by
                    // matching takeOffTime, and the SaveFailed handler removes it.
                    if (!AircraftPlanningUpdater.GetPlanning().weekFlights.ContainsKey(info.flightDay)) {
                        AircraftPlanningUpdater.GetPlanning().weekFlights.Add(info.flightDay, new List<FlightInfo>());
                        AircraftPlanningUpdater.GetPlanning().weekFlights[info.flightDay].Add(info);
                    } else {
                        AircraftPlanningUpdater.GetPlanning().weekFlights[info.flightDay].Add(info);
                    }

                    locked = true;
                    AM.API.Planning.SaveAircraftPlanning (API_AM_Info.currentPlaneDisplayedInPlanning, info.takeOffTime, info.lineID, sentInfo);               
                }
                
            } else {
                if (savedInfo != null) {
                    Debug.Log("Mauvaise position");
                    ResetPosition();
                } else {
                    Debug.Log("Destruction");
                    DestroyImmediate(gameObject);
                }
                

            }
        }
        
    }

    /// <summary>
    /// Success reply to RemoveFlightOnServer. It gives the deleted flight's seats back to its
    /// line's remaining demand for that day (plane PAX × 2, so 150 PAX adds 300) and drops the
    /// entry from weekFlights. It unsubscribes before DestroyImmediate so no later event reaches
    /// the destroyed object.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningDeleteSingle (JSONNode json, FlightInfo flight) {
        if (flight.Equals(sentInfo)) {
            try { 
                AircraftPlanningUpdater.PlanningUpdated = true;
                RemoveInProgress = false;
                FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].FirstOrDefault(i => i.flightID == savedInfo.flightID);
                if (originalInfo != null) {
                    
                    LineInfoAgenda line = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);
                    if (line != null) {
                        line.remainingDemand[(int) originalInfo.flightDay] = line.remainingDemand[(int) originalInfo.flightDay] + (AircraftPlanningUpdater.GetCurrentPlanePAX() * 2);
                    }
                    AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Remove(originalInfo);
                }
               
                AircraftPlanningUpdater.StopLoading();
                GameObject.FindObjectOfType<PlanningNotificationHandler>().NotifySuccess();
                AgendaBin.SwitchMode(false);
                AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
                AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
                DestroyImmediate(gameObject);
               

            } catch (System.NullReferenceException) {
                // A null reference anywhere above, such as no notification handler in the scene,
                // still ends loading, unsubscribes and destroys the block, but no success notice
                // is shown.
                Debug.Log("Flight was not on planning at destroy");
                AircraftPlanningUpdater.StopLoading();
                AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
                AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
                DestroyImmediate(gameObject);
            }
        
        }
    }

    /// <summary>
    /// Snaps the TweenAlpha back to its start and disables it, reactivates the object, and copies
    /// savedInfo back into info. It then repositions the block without contacting the server. With
    /// no savedInfo, the block is destroyed instead.
    /// </summary>
    public void ResetPosition () {
         if (savedInfo != null) {
            Debug.Log("Restoring position");

            GetComponent<TweenAlpha>().Sample(0f, true);
            GetComponent<TweenAlpha>().enabled = false;
            gameObject.SetActive(true);
            
            Debug.Log("Infos:" +savedInfo.ToString());
            info = savedInfo.Clone() as FlightInfo;
            ScheduleFlightAt(savedInfo.flightDay, savedInfo.dailyTakeOffTime, false);
        } else {
            Debug.Log("Destroy");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Shared failure handler for both delete paths. It restores visibility and the saved position,
    /// clears locked and RemoveInProgress, and removes both possible success subscriptions, since
    /// either the remove path or the move path may have added one.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningDeleteSingleFailed (JSONNode json, FlightInfo flight) {
        if (flight.Equals(sentInfo)) {
            AircraftPlanningUpdater.StopLoading();
            GetComponent<UIWidget>().alpha = 1f;
            ScheduleFlightAt(savedInfo.flightDay, savedInfo.dailyTakeOffTime, false);
            
            RemoveInProgress = false;
            locked = false;
            GameObject.FindObjectOfType<PlanningNotificationHandler>().NotifyFailed();
            AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingle;
            AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingleThenMove;
            AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
            
        }
    }

    /// <summary>
    /// Second step of a move: the old entry is gone on the server, so its demand is returned and it
    /// leaves weekFlights, and then the current info is saved. The save handlers are attached
    /// before the request, and sentInfo is replaced by a fresh clone so the save reply matches.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningDeleteSingleThenMove (JSONNode json, FlightInfo flight) {
        if (flight.Equals(sentInfo)) { 
            AM.API.Planning.OnAircraftPlanningSaved += AM_API_Planning_OnAircraftPlanningSaved;
            AM.API.Planning.OnAircraftPlanningSaveFailed += AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;

            FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].FirstOrDefault(i => i.flightID == savedInfo.flightID);
            if (originalInfo != null) {
                
                LineInfoAgenda line = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);
                if (line != null) {
                    line.remainingDemand[(int) originalInfo.flightDay] = line.remainingDemand[(int) originalInfo.flightDay] + (AircraftPlanningUpdater.GetCurrentPlanePAX() * 2);
                }
                AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Remove(originalInfo);
            }
            Debug.Log(info.ToString());
            sentInfo = info.Clone() as FlightInfo;
            AM.API.Planning.SaveAircraftPlanning (API_AM_Info.currentPlaneDisplayedInPlanning, info.takeOffTime, info.lineID, sentInfo);  
            AircraftPlanningUpdater.PlanningUpdated = true;
            
            AM.API.Planning.OnAircraftPlanningDeleteSingle -= AM_API_Planning_OnAircraftPlanningDeleteSingleThenMove;
            AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= AM_API_Planning_OnAircraftPlanningDeleteSingleFailed;
        }
        
    }

    /// <summary>
    /// The old slot was deleted but the new one failed to save. savedInfo is cleared so the flight
    /// counts as new, info reverts to the old slot, and ScheduleFlightAt with sendToServer re-saves
    /// it through AddFlightToPlanning. That call adds another Saved subscription, so the
    /// unsubscribe below leaves the one it just added. If the object was destroyed, GetComponent
    /// throws MissingReferenceException and the handler stops.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete (APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight) {
        if (flight.Equals(sentInfo)) {
            try {
                GetComponent<TweenAlpha>().Sample(0f, true);
                GetComponent<TweenAlpha>().enabled = false;
                FlightInfo fi = savedInfo.Clone() as FlightInfo;
                savedInfo = null;
                info = fi;
                info.validPlace = true;
                Debug.Log(fi.ToString());
                ScheduleFlightAt(fi.flightDay, fi.dailyTakeOffTime, true);
                GameObject.FindObjectOfType<PlanningNotificationHandler>().NotifyFailed();
                AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
                AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
                
            } catch (MissingReferenceException) {
                Debug.Log("Flight has been destroyed");
            }
            
        }

    }
    
    /// <summary>
    /// Failure reply to a save. this != null uses Unity's destroyed-object check, so a destroyed
    /// block that is still subscribed ignores the call. A new flight's early entry is removed from
    /// weekFlights; for a committed flight, the saved entry's demand is returned and the entry
    /// leaves weekFlights. The block is destroyed either way, and the method keeps running to
    /// unsubscribe.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningSaveFailed (APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight) {
        Debug.LogError("Error when registering flight taking off at :" + flight + "\nTrying to send event to flight taking off at :" + sentInfo);
        if (flight.Equals(sentInfo) && this != null) {
            if (savedInfo == null) {
                AircraftPlanningUpdater.GetPlanning().weekFlights[info.flightDay].Remove(info);
            }
            
            GameObject.FindObjectOfType<PlanningNotificationHandler>().NotifyFailed();
       
            if (savedInfo != null) {
              
                FlightInfo originalInfo = AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].FirstOrDefault(i => i.flightID == savedInfo.flightID);
                if (originalInfo != null) {
                    
                    LineInfoAgenda line = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == originalInfo.lineID);
                    if (line != null) {
                        line.remainingDemand[(int) originalInfo.flightDay] = line.remainingDemand[(int) originalInfo.flightDay] + (AircraftPlanningUpdater.GetCurrentPlanePAX() * 2);
                    }
                    AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Remove(originalInfo);
                }
            
                 
            }
            DestroyImmediate(gameObject);
            
            AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
            AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
            AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailed;
        }
        
    }

    /// <summary>
    /// Success reply to a save. It takes the server's planning id as flightID, snapshots info into
    /// savedInfo, and subtracts plane PAX × 2 from the line's remaining demand for that day. Any
    /// entry in that day's list with the same takeOffTime, such as the one AddFlightToPlanning
    /// added before the request, is swapped for the snapshot. The method then clears locked and
    /// unsubscribes from both failure handlers, since either may be attached.
    /// </summary>
    private void AM_API_Planning_OnAircraftPlanningSaved (APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight) {
        Debug.LogWarning("Success when registering light taking off at :" + flight);
        // Unity's overloaded == makes a destroyed block compare equal to null, so a late event
        // reaching a destroyed block stops here.
        if (this == null) {
            return;
        }
        Debug.LogWarning("Trying to send event to flight taking off at :" + sentInfo);
        Debug.LogWarning("------------------");
        if (flight.Equals(sentInfo)) {
            AircraftPlanningUpdater.PlanningUpdated = true;
            GetComponent<TweenAlpha>().Sample(0f, true);
            GetComponent<TweenAlpha>().enabled = false;
            info.flightID = planningAdd.planning.id;
            SaveInfos();
            GameObject.FindObjectOfType<PlanningNotificationHandler>().NotifySuccess();

            LineInfoAgenda line = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == info.lineID);
            if (line != null) {
                line.remainingDemand[(int) info.flightDay] = line.remainingDemand[(int) info.flightDay] - (AircraftPlanningUpdater.GetCurrentPlanePAX() * 2);
            }

            if (!AircraftPlanningUpdater.GetPlanning().weekFlights.ContainsKey(savedInfo.flightDay)) {
                AircraftPlanningUpdater.GetPlanning().weekFlights.Add(savedInfo.flightDay, new List<FlightInfo>());
            }

            FlightInfo alreadyInMemory = AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].FirstOrDefault(i => i.takeOffTime == savedInfo.takeOffTime);
            if (alreadyInMemory != null) {
                AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Remove(alreadyInMemory);
            }

            AircraftPlanningUpdater.GetPlanning().weekFlights[savedInfo.flightDay].Add(savedInfo);
            locked = false;
            AM.API.Planning.OnAircraftPlanningSaved -= AM_API_Planning_OnAircraftPlanningSaved;
            AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailed;
            AM.API.Planning.OnAircraftPlanningSaveFailed -= AM_API_Planning_OnAircraftPlanningSaveFailedAfterDelete;
        }
        
    }

    /// <summary>
    /// Copies info into a separate object, so later drags cannot change the committed snapshot.
    /// </summary>
    public void SaveInfos () {
        savedInfo = info.Clone() as FlightInfo;
    }

    /// <summary>
    /// Requires savedInfo to be set; on a new flight with no snapshot, the second assignment
    /// throws.
    /// </summary>
    public void SaveFlightID (int flightID) {
        info.flightID = flightID;
        savedInfo.flightID = flightID;
    }

    /// <summary>
    /// Returns the committed snapshot rather than the working info, and null for a flight that was
    /// never committed.
    /// </summary>
    public FlightInfo OpenInfos () {
        return savedInfo;
    }
	    
}
