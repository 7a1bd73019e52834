/*
 * Closes every popup when the object is held down for more than 1.5 seconds, with a feedback
 * effect starting after 0.2 seconds. OnPress starts or resets the timer, and Update adds to it
 * each frame. The static PreventSimpleClose is set while feedback shows and cleared on a new press
 * or when the hold completes.
 */
using UnityEngine;

public class LongPressExitPopup : MonoBehaviour
{
    bool m_isPressed = false;
    float m_totalPressTime = 0;
    bool m_isFeedbackDisplayed = false;

    public static bool PreventSimpleClose = false;

    void OnClick()
    {
        m_totalPressTime = 0;
        LongPressFeedback.instance.StopFeedback();
        m_isFeedbackDisplayed = false;
        // Disabling the component stops Update, so after a click no hold is tracked until the
        // component is re-enabled.
        this.enabled = false;
    }

    void OnPress(bool isPressed)
    {
        m_isPressed = isPressed;
        if (isPressed == false)
        {
            m_totalPressTime = 0;
            LongPressFeedback.instance.StopFeedback();
        }
        else
        {
            PreventSimpleClose = false;
        }
        m_isFeedbackDisplayed = false;
    }

    void Update()
    {
        if (m_isPressed)
        {
            m_totalPressTime += Time.deltaTime;
            // For example, at 0.25 seconds held the feedback starts once, guarded by
            // m_isFeedbackDisplayed, and at 1.6 seconds the popups close.
            if (m_totalPressTime > 0.2f && !m_isFeedbackDisplayed)
            {
                m_isFeedbackDisplayed = true;
                LongPressFeedback.instance.StartFeedback();

                PreventSimpleClose = true;

            }

            if (m_totalPressTime > 1.5f)
            {
                PreventSimpleClose = false;

                AMPopupManager.CloseAllPopupWithoutAnimation(true);
                LongPressFeedback.instance.StopFeedback();
                // Clearing m_isPressed makes the close fire only once per hold, even if the press
                // continues.
                m_isPressed = false;
                m_totalPressTime = 0;
                if (GuidedTourManagerLegacy.instance.currentGuidedTourLegacy != null)
                    GuidedTourManagerLegacy.instance.Stop();
            }
        }

    }
}
