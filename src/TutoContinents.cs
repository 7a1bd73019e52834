/*
 * Continent picker step. Its collider buttons are enabled whenever the step is set up or
 * restarted. SetContinent disables all of them, stores the chosen slug on the manager and calls
 * Advance, which by default moves to the next slide.
 */
using UnityEngine;

public class TutoContinents : ATutoElement
{

    public BoxCollider[] buttons;

    public override void SetParameters()
    {
        base.SetParameters();
        foreach (var button in buttons)
        {
            button.enabled = true;
        }
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        foreach (var button in buttons)
        {
            button.enabled = true;
        }
    }

    public void SetContinent(string slug)
    {
        foreach (var button in buttons)
        {
            button.enabled = false;
        }
        _myManager._selectedSlug = slug;
        Advance();
    }

    public override void Advance()
    {
        _myManager.GoToNextSlide(true, false);
    }

    public override void SetSophia()
    {

    }
}
