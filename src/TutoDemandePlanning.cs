/*
 * Plays a scripted NGUI tutorial in which two aircraft bars fill toward 150 while an airport bar
 * drains and finally goes negative, then shows a text page before closing. Display makes the panel
 * visible and starts animateAircraft, which at its end wires BtnValider to affTxt. affTxt shows
 * the text and, one second later, rewires the same button to Hide. Hide reverses the panel tween,
 * and ResetTweens then restores every bar, label and button handler before deactivating the
 * object. Replay resets the same elements and reruns the animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class TutoDemandePlanning : Tuto {
    public Transform explanation;

    public override void Display() {
        // The object must be active before the StartCoroutine below, because Unity cannot start a
        // coroutine on an inactive GameObject.
        gameObject.SetActive(true);
        transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
        transform.Find("Explain").GetComponent<TweenScale>().PlayForward();
        GetComponent<TweenScale>().PlayForward();

        StartCoroutine(animateAircraft(2.6f));

        // The bracketed hex prefix is an NGUI color tag placed in front of the localized text.
        transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[1d8ed5ff]" +
            I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Conseil/Label1");
    }

    /// <summary>
    /// time is the delay before anything moves: Display passes 2.6 s and Replay passes 3 s. Bar
    /// widths are in pixels, and HD doubles both the target width and the per-tick drain.
    /// </summary>
    IEnumerator animateAircraft(float time) {
        yield return new WaitForSeconds(time);

        UISprite      width = explanation.Find("Avion1/Sprite/Sprite").GetComponent<UISprite>();
        UILabel       lab = explanation.Find("Avion1/Label").GetComponent<UILabel>();
        lab.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";

        UISprite      AeroWidth = explanation.Find("Aeroport/Sprite").GetComponent<UISprite>();
        UILabel       AeroLab = explanation.Find("Aeroport/Label2").GetComponent<UILabel>();
        AeroLab.text = "200";

        // val is how far a plane bar grows each tick, so the first bar fills in about 150 ticks;
        // for example, non-HD gives (200-2)/1.32 = 150 ticks.
        float val = AMTools.isHD ? 2.67f : 1.32f;
        float tmp = 2.0f;

        while (width.width < (AMTools.isHD ? 400 : 200)) {
            tmp += val;
            width.width = (int)tmp;
            // Integer arithmetic maps the bar width onto 0..150; a full non-HD bar of 200 shows
            // 200*150/200 = 150.
            lab.text = (I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n" + (int)tmp*150/(AMTools.isHD ? 400 : 200)) + "/150";

            // The airport bar loses one pixel per tick, or two in HD, and its label divides by 2
            // in HD so both modes count alike. Starting from 200, it reads 50 after 150 ticks.
            AeroWidth.width--;
            if (AMTools.isHD) AeroWidth.width -= 1;

            AeroLab.text = (AeroWidth.width / (AMTools.isHD ? 2 : 1)).ToString();

            yield return new WaitForSeconds(0.01f);
        }

        explanation.Find("Avion1/LabelSiege").GetComponent<TweenScale>().PlayForward();

        // The width is clamped because the last increment can overshoot the target; HD ends near
        // 2+150*2.67 = 402.
        width.width = AMTools.isHD ? 400 : 200;

        yield return new WaitForSeconds(1.0f);

        explanation.Find("Avion2").gameObject.SetActive(true);

        width = explanation.Find("Avion2/Sprite/Sprite").GetComponent<UISprite>();
        lab = explanation.Find("Avion2/Label").GetComponent<UILabel>();
        UILabel labelSiege = explanation.Find("Avion2/LabelSiege").GetComponent<UILabel>();

        lab.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
        tmp = 2;

        yield return new WaitForSeconds(1.0f);

        // The second plane keeps filling until the airport bar is nearly empty, about 48 ticks
        // from the 50 left in non-HD.
        while (AeroWidth.width > 2) {
            tmp += val;
            width.width = (int)tmp;
            lab.text = (I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n" + (int)tmp*150/(AMTools.isHD ? 400 : 200)) + "/150";

            AeroWidth.width--;
            if (AMTools.isHD) AeroWidth.width -= 1;

            AeroLab.text = (AeroWidth.width / (AMTools.isHD ? 2 : 1)).ToString();

            yield return new WaitForSeconds(0.01f);
        }

        AeroWidth.enabled = false;
        AeroLab.text = "0";
        // The second plane's count is then fixed at 50/150, the amount the airport label showed
        // after the first plane.
        lab.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n50/150";
        // This inner sprite is the bar that keeps growing in the final loop, continuing from the
        // value tmp reached above.
        explanation.Find("Avion2/Sprite/Sprite/Sprite").gameObject.SetActive(true);
        width = explanation.Find("Avion2/Sprite/Sprite/Sprite").GetComponent<UISprite>();

        yield return new WaitForSeconds(2.0f);

        int ctr = 0;
        AeroLab.color = API_AM_Info._negativeFigureColor;
        labelSiege.alpha = 1;

        // Over 101 ticks the airport label counts below zero in the negative color, down to -100,
        // or -200 in HD.
        for (int i = 0; i <= 100 ; i++) {
            AeroLab.text = (i*(AMTools.isHD ? -2 : -1)).ToString();

            tmp += val;
            width.width = (int)tmp;

            yield return new WaitForSeconds(0.01f);

            ctr++;
            if( ctr == 10 ) labelSiege.alpha = 1;
        }

        width.width = AMTools.isHD ? 400 : 200;

        yield return new WaitForSeconds(2.0f);

        // The validate button is wired to the text step, and both buttons are scaled into view.
        EventDelegate.Add(transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(affTxt));
        transform.Find("BtnReplay").GetComponent<TweenScale>().PlayForward();
        transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Puts every element back to its pre-animation values, with plane bars at 2, the airport full
    /// at 200 in neutral color and the second plane hidden. It also hides both buttons and reruns
    /// the animation after 3 s.
    /// </summary>
    public void Replay() {
        explanation.Find("Avion1/Sprite/Sprite").GetComponent<UISprite>().width = 2;
        explanation.Find("Avion1/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";
        explanation.Find("Avion1/LabelSiege").GetComponent<TweenScale>().PlayReverse();

        explanation.Find("Aeroport/Sprite").GetComponent<UISprite>().width = AMTools.isHD ? 400 : 200;
        explanation.Find("Aeroport/Label2").GetComponent<UILabel>().text = "200";
        explanation.Find("Aeroport/Label2").GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
        explanation.Find("Aeroport/Sprite").GetComponent<UISprite>().enabled = true;
        explanation.Find("Avion2/Sprite/Sprite").GetComponent<UISprite>().width = 2;
        explanation.Find("Avion2/Sprite/Sprite/Sprite").GetComponent<UISprite>().width = 2;
        explanation.Find("Avion2/LabelSiege").GetComponent<UILabel>().alpha = 0;

        explanation.Find("Avion2/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
        explanation.Find("Avion2").gameObject.SetActive(false);
        explanation.Find("Avion2/Sprite/Sprite/Sprite").gameObject.SetActive(false);
        transform.Find("BtnValider").GetComponent<TweenScale>().PlayReverse();
        transform.Find("BtnReplay").GetComponent<TweenScale>().PlayReverse();

        StartCoroutine(animateAircraft(3.0f));
    }

    /// <summary>
    /// On the first validation this swaps the animation for the text page. It then clears the
    /// handler, so clicks do nothing until SetBtn wires the button to Hide one second later.
    /// </summary>
    private void affTxt() {
        explanation.gameObject.SetActive(false);
        transform.Find("Txt").GetComponent<TweenScale>().PlayForward();

        transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick.Clear();
        StartCoroutine(SetBtn());
    }

    IEnumerator SetBtn() {
        yield return new WaitForSeconds(1.0f);

        EventDelegate.Add(transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(Hide));
    }

    public void Hide() {
        GetComponent<TweenScale>().PlayReverse();
        // The reset runs only after the reverse tween's duration, so the panel has finished
        // shrinking before its contents change.
        StartCoroutine(ResetTweens());
    }

    IEnumerator ResetTweens() {
        TweenScale tween = this.GetComponent<TweenScale>();
        yield return new WaitForSeconds(tween.duration);

        UISprite      width = explanation.Find("Avion1/Sprite/Sprite").GetComponent<UISprite>();
        UILabel       lab = explanation.Find("Avion1/Label").GetComponent<UILabel>();
        lab.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";

        UISprite      AeroWidth = explanation.Find("Aeroport/Sprite").GetComponent<UISprite>();
        UILabel       AeroLab = explanation.Find("Aeroport/Label2").GetComponent<UILabel>();
        AeroLab.text = "200";

        width.width = 0;
        AeroWidth.width = AMTools.isHD ? 400 : 200;

        width = explanation.Find("Avion2/Sprite/Sprite").GetComponent<UISprite>();
        lab = explanation.Find("Avion2/Label").GetComponent<UILabel>();
        UILabel labelSiege = explanation.Find("Avion2/LabelSiege").GetComponent<UILabel>();

        width.width = 0;
        lab.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
        AeroWidth.enabled = true;
        width = explanation.Find("Avion2/Sprite/Sprite/Sprite").GetComponent<UISprite>();
        labelSiege.alpha = 0;
        width.width = 0;

        // The handler list is cleared before the Add, so the button goes back to calling affTxt
        // instead of Hide.
        transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick.Clear();
        EventDelegate.Add(transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(affTxt));

        transform.Find("BtnValider").GetComponent<TweenScale>().ResetToBeginning();

        // The inner sprite is reactivated here, but its parent Avion2 is hidden, so it stays
        // invisible until Avion2 is shown again.
        explanation.Find("Avion2/Sprite/Sprite/Sprite").gameObject.SetActive(true);
        explanation.Find("Avion2").gameObject.SetActive(false);
        explanation.gameObject.SetActive(true);

        transform.Find("Conseil/Sprite").GetComponent<TweenScale>().ResetToBeginning();
        transform.Find("Explain").GetComponent<TweenScale>().ResetToBeginning();
        transform.Find("Txt").GetComponent<TweenScale>().ResetToBeginning();
        // Deactivation comes last because it also stops this coroutine.
        gameObject.SetActive(false);
    }
}
