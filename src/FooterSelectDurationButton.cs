/*
 * Offers duration buckets as a filter: a prompt entry with id 0, and entries whose ids map to
 * _durations at id minus one. Selecting an entry raises OnDurationChanged with the matching
 * Duration, or null for the prompt. The event fires only when the id differs from the last one
 * reported.
 */
using System.Collections.Generic;
using Helper;
using UnityEngine;
using static FooterSelectDurationButton;

public class FooterSelectDurationButton : FooterDynamicList
{
    private const int PromptItemId = 0;

    public delegate void OnDurationChangedHandler(Duration duration);

    public static event OnDurationChangedHandler OnDurationChanged;

    int lastDurationId = -1;
    List<Duration> _durations;

    void DurationChanged(int durationId)
    {
        if (OnDurationChanged != null && (lastDurationId != durationId))
        {
            lastDurationId = durationId;
            if (durationId == PromptItemId || _durations == null)
            {
                OnDurationChanged(null);
            }
            else
            {
                // Ids are one-based, so id 3 gives _durations[2], the 4–6 h bucket of 14400–21600
                // s. An id outside 1 to 8 throws ArgumentOutOfRangeException.
                OnDurationChanged(_durations[durationId - 1]);
            }
        }
    }

    protected override void ElementSelected()
    {
        DurationChanged(GetCurrentDataId());
        base.ElementSelected();
    }

    #region Durations

    protected override void Awake()
    {
        base.Awake();
        InitDurations();
    }

    void InitDurations()
    {
        // There are eight two-hour buckets from 0 to 14 h, and a last bucket from 14 h up to
        // MaxDuration (100 h).
        _durations = new List<Duration>()
        {
            new Duration(0,2),
            new Duration(2,4),
            new Duration(4,6),
            new Duration(6,8),
            new Duration(8,10),
            new Duration(10,12),
            new Duration(12,14),
            new Duration(14,FooterSelectDurationButton.Duration.MaxDuration)
        };
    }

    #region Duration class

    public class Duration
    {
        public const int MaxDuration = 100;
        public int MinimumDuration { get; private set; }
        public int MaximumDuration { get; private set; }

        public Duration(int min, int max)
        {
            // The constructor takes hours and stores seconds, so Duration(2,4) holds 7200 and
            // 14400.
            MinimumDuration = min * 3600;
            MaximumDuration = max * 3600;
        }
    }

    #endregion

    #endregion
}
