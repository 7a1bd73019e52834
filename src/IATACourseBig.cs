/*
 * Displays one training course as a large card: its name, worker count with level label, tint
 * colors, and a row per characteristic with name, icon and a string of plus signs.
 */
using I2.Loc;
using System;
using UnityEngine;

public class IATACourseBig : MonoBehaviour
{

    [SerializeField] public UILabel trainingNameLabel;
    [SerializeField] public UILabel employeeCountLabel;
    [SerializeField] public UITexture texture;

    [SerializeField] public UIEventTrigger retireButton;
    [SerializeField] public UIEventTrigger trainMoreButton;

    [SerializeField] public UISprite[] outlineBackgroundSprite;
    [SerializeField] public UISprite backgroundSprite;
    [SerializeField] public UISprite bandeSprite;

    /// <summary>
    /// Label pair for one characteristic's name and value, used by the confirmation panels.
    /// </summary>
    [Serializable]
    public class CharacData
    {
        public UILabel characName;
        public UILabel characValue;
    }

    [Serializable]
    public class BonusesData
    {
        public Course.CourseCaracData[] characs;
    }

    public BonusesData bonusesData;
    private APIJSON.IATA.IATACourses course;
    private int workerThreshold;

    /// <summary>
    /// course.caracArray must not be longer than bonusesData.characs, which is indexed by the same
    /// i.
    /// </summary>
    public void Initialize(APIJSON.IATA.IATACourses course, string levelLabel, int workerThreshold, Color outlineColor, Color backgroundColor, Color bandeColor)
    {
        this.course = course;
        this.workerThreshold = workerThreshold;

        trainingNameLabel.text = course.label;
        employeeCountLabel.text = AMTools.FormatNumberWithSeparator(course.workers, false, false) + " " + levelLabel;

        for (int i = 0; i < this.outlineBackgroundSprite.Length; i++)
            this.outlineBackgroundSprite[i].color = outlineColor;

        this.backgroundSprite.color = backgroundColor;
        this.bandeSprite.color = bandeColor;

        for (int i = 0; i < course.caracArray.Length; i++)
        {
            APIJSON.IATA.IATACarac carac = course.caracArray[i];
            this.bonusesData.characs[i].name.text = carac.label;

            // Icons load only for a non-empty image path; otherwise the row keeps its previous
            // texture.
            if ( carac.image != null && carac.image != string.Empty )
                AMTools.LoadTexture(carac.image, this.bonusesData.characs[i].texture);

            this.bonusesData.characs[ i ].value.text = "";

            // The value is drawn as one plus sign per loop step: a value of 3 gives "+++".
            for (int j = 0; j < carac.value; j++)
                this.bonusesData.characs[ i ].value.text += "+";
        }
    }

    /// <summary>
    /// Turning off the collider stops clicks; the Disabled state changes only the look.
    /// </summary>
    public void DisableButton(UIButton button)
    {
        button.GetComponent<BoxCollider>().enabled = false;
        button.SetState(UIButtonColor.State.Disabled, false);
    }
}
