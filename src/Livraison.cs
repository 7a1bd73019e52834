/*
 * Displays one timed waiting-list event as a row with an icon, a label, a countdown and a progress
 * bar, and keeps a local notification in step with it. SetInfos must run first: it divides the
 * event's durations by the user's multiplier, picks the icon, and either marks the row ended or
 * schedules a notification for the finish. Update then counts the scaled remaining time down one
 * second per real second. On reaching zero it refreshes the waiting list and removes the event's
 * amount from the total price. Click hands the event to WaitingListMover to be finished.
 */
using APIJSON.EVENT;
using APIJSON.USER;
using I2.Loc;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class Livraison : MonoBehaviour
{
    /// <summary>
    /// Interval, in real seconds, between countdown refreshes in Update.
    /// </summary>
    private const float seconds = 1f;

    public UILabel title;
    public UILabel remainingTime;
    public UISprite typeSprite;
    private DateTime endTime;
    private DateTime currentTime;
    private float lastTime;
    /// <summary>
    /// Remaining time, already divided by the multiplier; Update lowers it by one second per tick
    /// rather than rereading a clock.
    /// </summary>
    private TimeSpan tSpan;
    /// <summary>
    /// Scaled length from creation to finish, used as the denominator of the progress fill.
    /// </summary>
    private TimeSpan totalDuration;

    private StringBuilder timeString;
    public int idEvent;
    private int amount;

    /// <summary>
    /// Set once the countdown is over; it stops Update and makes Click pass 0 instead of amount.
    /// </summary>
    private bool ended;

    public GameObject progressBar;
    string type;

    public void SetInfos(APIJSON.EVENT.Event eventObject, string serverTime)
    {
        // Cancels the notification of the event this row showed before, since idEvent is only
        // replaced on the next line.
        AMLocalNotification.CancelNotification(idEvent);
        idEvent = eventObject.id;
        type = eventObject.type;
        TimeSpan notificationTime = DateTime.Parse(eventObject.finishAt.date, new System.Globalization.CultureInfo("en-US")) - DateTime.Parse(serverTime, new System.Globalization.CultureInfo("en-US"));
        // Divides the real wait by the multiplier: a finish two hours after server time with a
        // multiplier of 4 gives a 30-minute notification.
        notificationTime = new TimeSpan(notificationTime.Ticks / AuthenticatedUser.Instance.multiplier);
        this.totalDuration = DateTime.Parse(eventObject.finishAt.date, new System.Globalization.CultureInfo("en-US")) - DateTime.Parse(eventObject.createdAt.date, new System.Globalization.CultureInfo("en-US"));
        this.totalDuration = new TimeSpan(totalDuration.Ticks / AuthenticatedUser.Instance.multiplier);

        // Only these four types change the sprite; the mafia icon gets a fixed size, doubled on
        // HD, instead of MakePixelPerfect.
        switch (type)
        {
			case "aircraft":
				typeSprite.spriteName = "picto_avion";
				typeSprite.MakePixelPerfect();
				break;

            case "loan":
                typeSprite.spriteName = "picto_emprunt";
                typeSprite.MakePixelPerfect();
                break;

            case "research":
                typeSprite.spriteName = "R_D";
                typeSprite.MakePixelPerfect();
                break;

            case "mafia":
                typeSprite.spriteName = "picto-Conv-R&D-Dollar2";
                typeSprite.width = AMTools.isHD ? 78 : 39;
                typeSprite.height = AMTools.isHD ? 66 : 33;
                break;
        }
        title.text = eventObject.label;
        currentTime = AMTools.GetDateTime(serverTime);
        endTime = AMTools.GetDateTime(eventObject.finishAt.date);
        timeString = new StringBuilder();
        // A finish at or before server time shows the row as finished at once with a full bar, and
        // its notification is cancelled two frames later.
        if ((endTime - currentTime).TotalSeconds <= 0)
        {
            StartCoroutine(CancelNotification());
            ended = true;
            if (LocalizationManager.CurrentLanguage == "French")
                timeString.Append("Terminé");
            else
                timeString.Append("Ended");


            progressBar.GetComponent<UISprite>().fillAmount = 1;
            remainingTime.text = timeString.ToString();
        }
        else
        {
            // Mafia events get no notification.
            switch (type)
            {
                case "aircraft":
                    StartCoroutine(ScheduleNotification(ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/Aircraft/Content"), notificationTime, idEvent, ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/Aircraft/Title")));
                    break;

                case "loan":
                    StartCoroutine(ScheduleNotification(ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/Emprunt/Content"), notificationTime, idEvent, ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/Emprunt/Title")));
                    break;

                case "research":
                    StartCoroutine(ScheduleNotification(ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/R_D/Content"), notificationTime, idEvent, ScriptLocalization.Get("MenuRoot/AnchorDrawerWaitingList/Notification/R_D/Title")));
                    break;
            }
        }
        amount = eventObject.amount;
        lastTime = Time.realtimeSinceStartup;
        tSpan = new TimeSpan((endTime - currentTime).Ticks / AuthenticatedUser.Instance.multiplier);
    }

    /// <summary>
    /// Schedules the notification two frames after the call, not at once.
    /// </summary>
    IEnumerator ScheduleNotification(string body, TimeSpan duration, int id, string title)
    {
        yield return null;
        yield return null;
        AMLocalNotification.ScheduleLocalNotification(body, duration, id, title);
    }

    /// <summary>
    /// Calls OnDestroy only for its notification cancel; the row itself is not destroyed.
    /// </summary>
    IEnumerator CancelNotification()
    {
        yield return null;
        yield return null;
        OnDestroy();
    }

    void OnDestroy()
    {
        AMLocalNotification.CancelNotification(idEvent);
    }

    void Update()
    {
        // Runs at most once per real second until ended; timeString, created in SetInfos, must
        // exist by then.
        if (Time.realtimeSinceStartup - lastTime >= seconds && !ended)
        {
            timeString.Remove(0, timeString.Length);

            if (tSpan.TotalSeconds > 0)
            {
                // Days appear only when at least one is left, and Hours excludes them: 1 day 2 h 3
                // min 4 s reads "1j 02h 03m 04s".
                if (tSpan.TotalDays >= 1)
                {
                    timeString.Append(Mathf.FloorToInt((float)tSpan.TotalDays) + "j ");
                }
                timeString.Append(tSpan.Hours.ToString("00") + "h ");
                timeString.Append(tSpan.Minutes.ToString("00") + "m ");
                timeString.Append(tSpan.Seconds.ToString("00") + "s");
            }
            else if (timeString.ToString() != "Terminé" && timeString.ToString() != "Ended")
            {
                // Reached when the count hits zero; setting ended stops further ticks, so the
                // refresh and the price change of minus amount happen once.
                AM.API.WaitingList.RefreshWaitingList();
                ended = true;
                WaitingListMover.UpdateTotalPrice(-amount);
                if (LocalizationManager.CurrentLanguage == "French")
                    timeString.Append("Terminé");
                else
                    timeString.Append("Ended");
            }
            remainingTime.text = timeString.ToString();
            // Fill is the elapsed share, 1 - remaining/total: 15 minutes left of 60 gives 0.75.
            double fillBar = (100 - tSpan.TotalMilliseconds * 100 / this.totalDuration.TotalMilliseconds) / 100;
            progressBar.GetComponent<UISprite>().fillAmount = (float)fillBar;
            // Counts down by exactly one second per tick, regardless of how much real time passed
            // between ticks.
            tSpan = TimeSpan.FromSeconds(tSpan.TotalSeconds - 1);
            lastTime = Time.realtimeSinceStartup;
        }
    }

    public void Click()
    {
        // Unfinished events are sped up with their amount; finished ones are claimed with 0 and a
        // sound chosen by type.
        WaitingListMover.validationState = WaitingListMover.StateValidation.Single;
        if (!ended)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/waitTime_accel");
            WaitingListMover.SpeedFinishTask(idEvent, this.amount);
        }
        else
        {
            switch (this.type)
            {
                case "research":
                    AudioManager.Instance.PlayOneShot("event:/Feedbacks/Research_complete");
                    break;
                case "loan":
                    AudioManager.Instance.PlayOneShot("event:/Feedbacks/pret_confirme");
                    break;
                default:
                    AudioManager.Instance.PlayOneShot("event:/Feedbacks/waitTime_accel");
                    break;
            }
            WaitingListMover.SpeedFinishTask(idEvent, 0);
        }
       
    }
}
