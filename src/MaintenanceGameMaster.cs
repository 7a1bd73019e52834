/*
 * Keeps a single scene-wide scoreboard for launches. It records each launch result (x1, x2 or x4)
 * and the tickets, decor hits and piston hit collected during that launch. Trigger scripts reach
 * the single instance through static methods. AddValue closes a launch: it counts the result,
 * refreshes the percentage labels and appends the current ticket and decor counters to running
 * averages. ResetInfos zeroes those counters and ResetGame restores the camera and launch body for
 * the next throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaintenanceGameMaster : MonoBehaviour {
    [SerializeField]
    private UILabel x1Label, x2Label, x4Label, ticketLabel, ObjectTouched;
    [SerializeField]
    private FollowStartingPoint ecrouStartingPoint;
    [SerializeField]
    private Transform myCamera;
    [SerializeField]
    private TweenPosition bobTweenPos;
    [SerializeField]
    private Rigidbody2D ecrouRb;

    /// <summary>
    /// Assigned in Awake. Every static method dereferences it, so none can be called before Awake
    /// has run.
    /// </summary>
    public static MaintenanceGameMaster instance = null;
    public int maxLance = 80;
    private int totalLance = 0;
    private int x1Lance = 0;
    private int x2Lance = 0;
    private int x4Lance = 0;
    private Vector3[] positions;

    [SerializeField]
    private GameObject[] ticketObjects;
    private int m_ticket;
    public int ticketValue = 1;
    /// <summary>
    /// Each assignment rewrites the legend as "X" plus the value, including the zeroing in
    /// ResetInfos.
    /// </summary>
    private int ticket {
        get { return m_ticket; }
        set {
            legendTicket.text = "X" + value;
            m_ticket = value;
        }
    }
    public UILabel legendTicket;
    List<int> tickets;

    private int m_objectsTouched;
    public int decorValue = 1;
    public int objectsTouched {
        get { return m_objectsTouched; }
        set {
            ObjectsTouchedLegend.text = "X" + value;
            m_objectsTouched = value;
        }
    }
    public UILabel ObjectsTouchedLegend;
    List<int> decors;

    private bool m_pistonTouched;
    /// <summary>
    /// The legend is fully opaque when true and half transparent when false.
    /// </summary>
    private bool pistonTouched {
        get { return m_pistonTouched; }
        set {
            m_pistonTouched = value;
            if (value) {
                PistonLegend.alpha = 1;
            } else {
                PistonLegend.alpha = 0.5f;
            }
        }
    }
    public UIWidget PistonLegend;
    public Camera maintenanceCamera;

    private void Awake()
    {
        // Only this component is destroyed, not its GameObject, and the first registered instance
        // stays in place.
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }

    string baselabel = "#VALUE :\n#FOIS fois\n#PERCENT %";
    string baseticketLabel = "Moyenne Tickets :\n#VALUEMOY\n\n0 : #VALUE0% / 1 : #VALUE1%\n2 : #VALUE2% / 3 : #VALUE3%\n4 : #VALUE4% / 5 : #VALUE5%\n6 : #VALUE6% / 7 : #VALUE7%\n8 : #VALUE8%";
    string baseDecorLabel = "Moyenne Decors :\n#VALUEMOY\n";
    void Start()
    {
        tickets = new List<int>();
        decors = new List<int>();
        // Samples the tween curve at i/maxLance. With maxLance 80, i = 40 samples it at 0.5. The
        // last sample is at 79/80, so the curve end value 1 is never reached.
        float percent = 1 / (float)maxLance;
        Vector3 subPos = (bobTweenPos.to - bobTweenPos.from) / (float)maxLance;
        positions = new Vector3[maxLance];
        for (int i = 0; i < maxLance; i++)
        {
            float a = bobTweenPos.animationCurve.Evaluate(i * percent);

            Vector3 diff = bobTweenPos.to - bobTweenPos.from;
            positions[i] = bobTweenPos.from + (diff * a);
        }

        // Wider screens get the higher camera position (226.4), others get 115.3. ResetGame
        // applies the same rule.
        if (maintenanceCamera.aspect > 1.7777778f)
        {
            myCamera.localPosition = new Vector3(0, 226.4f, 0);
        }
        else
        {
            myCamera.localPosition = new Vector3(0, 115.3f, 0);
        }
        SetValueInLabel(x1Label, "x1", 0, 0);
        SetValueInLabel(x2Label, "x2", 0, 0);
        SetValueInLabel(x4Label, "x4", 0, 0);

        bobTweenPos.transform.localPosition = positions[0];
    }

    IEnumerator TestGame()
    {
        yield return new WaitForSeconds(3);
        myCamera.GetComponent<FollowEcrou>().enabled = true;
    }

    /// <summary>
    /// Histogram of how many tickets were held when each launch ended, indexed 0 to 8. A count
    /// above 8 matches no case and is not tallied.
    /// </summary>
    int[] t = new int[9];

    /// <summary>
    /// Any other string still counts toward the total with multiplier 1 but increments no
    /// per-result counter.
    /// </summary>
    public static void AddValue(string value, int amCoins)
    {
        int multi = 1;
        if (string.Equals("x1", value))
        {
            instance.x1Lance++;

        }
        else if (string.Equals("x2", value))
        {
            instance.x2Lance++;
            multi = 2;
        }
        else if (string.Equals("x4", value))
        {
            instance.x4Lance++;
            multi = 4;
        }

        // Incremented before ComputeValues so the percentages include this launch in their
        // denominator.
        instance.totalLance++;
        MaintenanceScoreManager.AddToAmCoins(amCoins);
        instance.ComputeValues();
        instance.GetComponent<GainMaintenanceAnimationHandler>().StartAnimation(multi);
    }
    public static void AddTicket()
    {
        instance.ticket += 1;
        MaintenanceScoreManager.AddToScore(instance.ticketValue);
    }
    public static void AddDecor()
    {
        instance.objectsTouched++;
        MaintenanceScoreManager.AddToScoreObjects(instance.decorValue);
    }

    public static void AddPiston()
    {
        instance.pistonTouched = true;
        MaintenanceScoreManager.AddPiston();
    }

    /// <summary>
    /// Assigning through the properties also refreshes the legend labels and the piston alpha.
    /// </summary>
    public static void ResetInfos()
    {
        instance.ticket = 0;
        instance.objectsTouched = 0;
        instance.pistonTouched = false;
    }

    private void ComputeValues()
    {
        // For example, with x1 = 1, x2 = 2 and total = 3, x1 is 33.33, which the int cast
        // truncates to 33 and the label shows as 33.00.
        float x1Percent = ((float)x1Lance * 1) / totalLance * 100.0f;
        float x2Percent = ((float)x2Lance * 1) / totalLance * 100.0f;
        float x4Percent = ((float)x4Lance * 1) / totalLance * 100.0f;

        SetValueInLabel(x1Label, "x1", x1Lance, (int)x1Percent);
        SetValueInLabel(x2Label, "x2", x2Lance, (int)x2Percent);
        SetValueInLabel(x4Label, "x4", x4Lance, (int)x4Percent);

        ComputeTicket();
        ComputeDecor();
    }

    private void ComputeTicket()
    {
        // Stores this launch's final ticket count. The average below therefore spans every launch
        // so far, including this one.
        tickets.Add(ticket);
        for(int i = 0; i < ticketObjects.Length; i++)
        {
            ticketObjects[i].SetActive(true);
        }

        float[] percents = new float[9];
        switch (ticket)
        {
            case 0:
                t[0] += 1;
                break;
            case 1:
                t[1] += 1;
                break;
            case 2:
                t[2] += 1;
                break;
            case 3:
                t[3] += 1;
                break;
            case 4:
                t[4] += 1;
                break;
            case 5:
                t[5] += 1;
                break;
            case 6:
                t[6] += 1;
                break;
            case 7:
                t[7] += 1;
                break;
            case 8:
                t[8] += 1;
                break;
        }

        
        for(int i = 0; i < t.Length; i++)
        {
            // Share of all launches that ended with i tickets. For example, t[2] = 3 over 12
            // launches gives 25.00.
            percents[i] = ((float)t[i] * 1) / totalLance * 100.0f;
        }

        float value = 0;
        for(int i = 0; i < tickets.Count; i++)
        {
            value += tickets[i];
        }
        // For example, stored counts [1, 3, 2] give an average of 2.00.
        value /= tickets.Count;

        // Every figure is formatted with "n2", which gives two decimals and culture-specific
        // separators.
        ticketLabel.text = baseticketLabel.Replace("#VALUEMOY", value.ToString("n2")).Replace("#VALUE0", percents[0].ToString("n2")).Replace("#VALUE1", percents[1].ToString("n2")).Replace("#VALUE2", percents[2].ToString("n2")).Replace("#VALUE3", percents[3].ToString("n2")).Replace("#VALUE4", percents[4].ToString("n2")).Replace("#VALUE5", percents[5].ToString("n2")).Replace("#VALUE6", percents[6].ToString("n2")).Replace("#VALUE7", percents[7].ToString("n2")).Replace("#VALUE8", percents[8].ToString("n2"));
    }

    private void ComputeDecor()
    {
        // The decor count is recorded before ResetAll is called on the decor items.
        decors.Add(objectsTouched);
        MaintenanceGameDecorItem.ResetAll();

        float value = 0;
        for (int i = 0; i < decors.Count; i++)
        {
            value += decors[i];
        }
        value /= decors.Count;
        ObjectTouched.text = baseDecorLabel.Replace("#VALUEMOY", value.ToString("n2"));
    }

    public static void ResetGameStatic()
    {
        instance.ResetGame();
    }

    /// <summary>
    /// Re-enables every ticket object, re-runs the starting point's update, re-applies the
    /// aspect-based camera height, and stops the launch body and removes it from physics
    /// simulation. It then turns camera following back on and resets the starting point, values and
    /// score manager.
    /// </summary>
    public void ResetGame()
    {
        for (int i = 0; i < ticketObjects.Length; i++)
        {
            ticketObjects[i].SetActive(true);
        }

        ecrouStartingPoint.Update();

        if (myCamera.GetComponent<Camera>().aspect > 1.7777778f)
        {
            myCamera.localPosition = new Vector3(0, 226.4f, 0);
        }
        else
        {
            myCamera.localPosition = new Vector3(0, 115.3f, 0);
        }

        ecrouRb.velocity = Vector2.zero;
        ecrouRb.simulated = false;
        myCamera.GetComponent<FollowEcrou>().enabled = true;
        ecrouStartingPoint.Reset();
        EcrouValue.ResetAll();
        MaintenanceScoreManager.Reset();
    }

    IEnumerator StartAgain()
    {
        yield return null;
    }

    private void SetValueInLabel(UILabel label, string value, int nbrFois, float percent)
    {
        // For example, "x2" with 5 launches and 25 gives "x2 :", then "5 fois", then "25.00 %" on
        // separate lines.
        label.text = baselabel.Replace("#VALUE", value).Replace("#FOIS", nbrFois.ToString()).Replace("#PERCENT", percent.ToString("n2"));
    }
}
