/*
 * Displays one course as a small card whose slider chooses how many of its workers to train or
 * retire, and tracks the resulting characteristic bonuses. Initialize sets up the card and a
 * baseline of bonuses. UpdateDataTrain, UpdateDataRetire and Reset recompute the selected count
 * from the slider and refresh the current bonuses. GetBonusesDiff returns current minus baseline
 * for each characteristic. The bonus arrays created here have three entries, so a non-null
 * caracArray needs at least three items.
 */
using I2.Loc;
using UnityEngine;

[System.Obsolete]
public class IATACourseSmall : MonoBehaviour
{
    private float[] lastBonusesValue = new float[3];

    [SerializeField]
    public GameObject noBonuses;

    [SerializeField]
    public UILabel trainingNameLabel;
    
    [SerializeField]
    public UILabel employeeSelectedCountLabel;

    [SerializeField]
    public UISprite[] outlineBackgroundSprite;

    [SerializeField]
    public UISprite backgroundSprite;

    [SerializeField]
    public UISprite bandeSprite;

    [SerializeField]
    public UILabel warningManager;
    
    [SerializeField]
    public UISlider slider;

    /// <summary>
    /// Rows for the three characteristics; bonusesData.characs needs at least three entries.
    /// </summary>
    public IATACourseBig.BonusesData bonusesData;
    
    public APIJSON.IATA.IATACourses course;
    /// <summary>
    /// Set only by the two-course Initialize; when present, the slider's range and the label
    /// denominator come from its worker count instead of course's.
    /// </summary>
    public APIJSON.IATA.IATACourses baseCourse;

    [SerializeField]
    public UIEventTrigger leftArrow;

    [SerializeField]
    public UIEventTrigger rightArrow;

    /// <summary>
    /// Workers picked on the slider, recomputed by UpdateSlider.
    /// </summary>
    public long workerSelectedCount;
    private string levelLabel = string.Empty;
    private string previousLabel = string.Empty;

    private int workerThreshold;

    /// <summary>
    /// Baseline bonuses that GetBonusesDiff subtracts.
    /// </summary>
    [HideInInspector]
    public float[] baseBonusesValue;

    [HideInInspector]
    public float[] actualBonusesValue;

    /// <summary>
    /// Single-course setup: both the baseline and current bonuses start as the bonus from the
    /// course's full staff.
    /// </summary>
    public void Initialize( APIJSON.IATA.IATACourses course, string levelLabel, int workerThreshold, Color outlineColor, Color backgroundColor, Color bandeColor )
    {
        this.course = course;
        this.baseCourse = null;
        this.workerThreshold = workerThreshold;

        // Only the exact label "Recruits" shows the no-bonuses marker.
        if ( levelLabel == "Recruits" )
            this.noBonuses.SetActive(true);
        else
            this.noBonuses.SetActive(false);

        this.trainingNameLabel.text = course.label;

        for ( int i = 0; i < this.outlineBackgroundSprite.Length; i++ )
            this.outlineBackgroundSprite[ i ].color = outlineColor;

        this.backgroundSprite.color = backgroundColor;
        this.bandeSprite.color = bandeColor;

        this.actualBonusesValue = new float[ 3 ];
        this.baseBonusesValue = new float[ 3 ];

        for ( int i = 0; i < 3; i++ )
        {
            if ( this.course.caracArray != null )
            {
                this.bonusesData.characs[ i ].name.text = this.course.caracArray[ i ].label;
                this.bonusesData.characs[ i ].value.text = "";
                if ( this.course.caracArray[ i ].image != null && this.course.caracArray[ i ].image != string.Empty )
                    AMTools.LoadTexture(this.course.caracArray[i].image, this.bonusesData.characs[i].texture);

                for ( int j = 0; j < this.course.caracArray[ i ].value; j++ )
                    this.bonusesData.characs[ i ].value.text += "+";

                // Bonus is points times workers divided by the threshold: 2 points, 150 workers
                // and a threshold of 100 give 3.0.
                float value = ( this.course.caracArray[ i ].points * this.course.workers ) / (float) this.workerThreshold;

                this.baseBonusesValue[ i ] = value;
                this.actualBonusesValue[ i ] = value;
            }
            else
            {
                this.bonusesData.characs[ i ].name.text = "";
                this.bonusesData.characs[ i ].value.text = "";
            }
        }

        this.slider.Set( 0f, false );
        this.employeeSelectedCountLabel.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/Slider/Label").Replace("#VALUE", "0 / " + AMTools.FormatNumberWithSeparator(this.course.workers, false, false)).Replace("#LEVEL", levelLabel);
    }

    /// <summary>
    /// Two-course setup for moving workers from baseCourse into course; bonuses start at zero and
    /// the label counts against baseCourse's workers.
    /// </summary>
    public void Initialize(APIJSON.IATA.IATACourses baseCourse, APIJSON.IATA.IATACourses course, string levelLabel, string previousLabel, int workerThreshold, Color outlineColor, Color backgroundColor, Color bandeColor)
    {
        this.course = course;
        this.workerThreshold = workerThreshold;
        this.levelLabel = levelLabel;
        this.previousLabel = previousLabel;
        this.baseCourse = baseCourse;

        if (levelLabel == "Recruits")
            this.noBonuses.SetActive(true);
        else
            this.noBonuses.SetActive(false);

        this.trainingNameLabel.text = course.label;

        for (int i = 0; i < this.outlineBackgroundSprite.Length; i++)
            this.outlineBackgroundSprite[i].color = outlineColor;

        this.backgroundSprite.color = backgroundColor;
        this.bandeSprite.color = bandeColor;

        this.actualBonusesValue = new float[3];
        this.baseBonusesValue = null;

        for (int i = 0; i < 3; i++)
        {
            if (this.course.caracArray != null)
            {
                this.bonusesData.characs[i].name.text = this.course.caracArray[i].label;
                if ( this.course.caracArray[ i ].image != null && this.course.caracArray[ i ].image != string.Empty )
                    AMTools.LoadTexture(this.course.caracArray[ i ].image, this.bonusesData.characs[ i ].texture);

                this.bonusesData.characs[i].value.text = "";

                for (int j = 0; j < this.course.caracArray[i].value; j++)
                    this.bonusesData.characs[i].value.text += "+";
            }
            else
            {
                this.bonusesData.characs[i].name.text = "";
                this.bonusesData.characs[i].value.text = "";
            }
        }

        // actualBonusesValue is still all zeros here, so the baseline is zero and GetBonusesDiff
        // returns the current values unchanged.
        this.baseBonusesValue = new float[] { actualBonusesValue[0], actualBonusesValue[1], actualBonusesValue[2] };

        this.slider.Set( 0f, false );

        // A non-empty previousLabel names the level; an empty one falls back to levelLabel.
        if ( previousLabel != string.Empty )
            employeeSelectedCountLabel.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/Slider/Label").Replace("#VALUE", "0 / " + AMTools.FormatNumberWithSeparator(this.baseCourse.workers, false, false)).Replace("#LEVEL", this.previousLabel);
        else
            employeeSelectedCountLabel.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/Slider/Label").Replace("#VALUE", "0 / " + AMTools.FormatNumberWithSeparator(this.baseCourse.workers, false, false)).Replace("#LEVEL", levelLabel);
    }
    
    /// <summary>
    /// Recomputes the selected count, then sets every current bonus to zero.
    /// </summary>
    public void Reset( IATAFinalCourseUpdater.ImpactBonusesData.Mode mode )
    {
        this.UpdateSlider();

        for (int i = 0; i < 3; i++)
            this.actualBonusesValue[i] = 0f;
    }

    public void UpdateDataTrain()
    {
        this.UpdateSlider();

        // Current bonus from the selected workers alone, using float math to avoid integer
        // division: 2 points times 50 selected divided by 100 gives 1.0.
        for ( int i = 0; i < 3; i++ )
        {
            if ( this.course.caracArray != null )
                this.actualBonusesValue[ i ] = ( this.course.caracArray[ i ].points * 1f ) * ( this.workerSelectedCount * 1f ) / ( this.workerThreshold * 1f );
            else
                this.actualBonusesValue[ i ] = 0f;
        }
    }

    public void UpdateDataRetire()
    {
        this.UpdateSlider();

        // Current bonus from the workers left after retiring the selection: 2 points times (150 -
        // 50) divided by 100 gives 2.0, a diff of -1.0 against a 3.0 baseline.
        for ( int i = 0; i < 3; i++ )
        {
            if ( this.course.caracArray != null )
                this.actualBonusesValue[ i ] = ( this.course.caracArray[ i ].points * 1f ) * (( this.course.workers * 1f ) - ( this.workerSelectedCount * 1f )) / ( this.workerThreshold * 1f );
            else
                this.actualBonusesValue[ i ] = 0f;
        }
    }

    /// <summary>
    /// The count is the slider share of the relevant course's workers, rounded to nearest: 0.333
    /// times 150 is 49.95, giving 50 and the label "50 / 150" with the level name.
    /// </summary>
    private void UpdateSlider()
    {
        string workers = string.Empty;
        if (this.baseCourse == null)
        {
            this.workerSelectedCount = Mathf.RoundToInt(this.slider.value * this.course.workers);
            workers = AMTools.FormatNumberWithSeparator(this.course.workers, false, false);
        }
        else
        {
            this.workerSelectedCount = Mathf.RoundToInt(this.slider.value * this.baseCourse.workers);
            workers = AMTools.FormatNumberWithSeparator(this.baseCourse.workers, false, false);
        }

        if (this.previousLabel != string.Empty)
            employeeSelectedCountLabel.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/Slider/Label").Replace("#VALUE", AMTools.FormatNumberWithSeparator(this.workerSelectedCount, false, false) + " / " + workers).Replace("#LEVEL", this.previousLabel);
        else
            employeeSelectedCountLabel.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/Slider/Label").Replace("#VALUE", AMTools.FormatNumberWithSeparator(this.workerSelectedCount, false, false) + " / " + workers).Replace("#LEVEL", this.levelLabel);
    }

    /// <summary>
    /// Current minus baseline for each characteristic; Initialize must have run first so both
    /// arrays exist.
    /// </summary>
    public float[] GetBonusesDiff()
    {
        float[] bonusesDiff = new float[ 3 ]
        {
            this.actualBonusesValue[ 0 ] - this.baseBonusesValue[ 0 ],
            this.actualBonusesValue[ 1 ] - this.baseBonusesValue[ 1 ],
            this.actualBonusesValue[ 2 ] - this.baseBonusesValue[ 2 ]
        };

        return bonusesDiff;
    }

    /// <summary>
    /// Fills #VALUE with the given count and shows the warning label; HideWarningManagers hides it
    /// again.
    /// </summary>
    public void ShowWarningManagers( long count )
    {
        this.warningManager.text = LocalizationManager.GetTermTranslation("Prefab/CourseSmallPrefab/WarningManager").Replace("#VALUE", AMTools.FormatNumberWithSeparator(count, false, false));
        this.warningManager.gameObject.SetActive( true );
    }

    public void HideWarningManagers()
    {
        this.warningManager.gameObject.SetActive( false );
    }
}
