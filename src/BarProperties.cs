using UnityEngine;

public class BarProperties : MonoBehaviour {
    /// <summary>
    /// The target.
    /// </summary>
    public UIProgressBar target;

    /// <summary>
    /// The minimum bar value.
    /// </summary>
    public float minBar;

    /// <summary>
    /// The save minimum bar.
    /// </summary>
    float saveMinBar;

    /// <summary>
    /// The maximum bar value.
    /// </summary>
    public float maxBar;

    /// <summary>
    /// The save max bar.
    /// </summary>
    float saveMaxBar;

    /// <summary>
    /// The percentage.
    /// </summary>
    float percentage;

    /// <summary>
    /// The label.
    /// </summary>
    public UILabel label;

    private void Start()
    {
        saveMinBar = minBar;
        saveMaxBar = maxBar;
    }

    /// <summary>
    /// Processes the bar.
    /// </summary>
    /// <param name="value">Value.</param>
    public void ProcessBar(float value)
    {
        label.text = value.ToString("00");

        minBar = saveMinBar;
        maxBar = saveMaxBar;

        if (minBar >= 0)
        {
            percentage = value / maxBar;
        }
        else
        {
            maxBar -= minBar;
            value -= minBar;
            minBar = 0;

            percentage = value / maxBar;
        }

        target.value = percentage;

        if(value == 0)
        {
            label.transform.parent.gameObject.SetActive(false);
        }
    }
}
