using System.Collections;
using UnityEngine;

/// <summary>
/// Tuto banque.
/// </summary>
public class TutoBanque : Tuto
{
    /// <summary>
    /// The tween scale.
    /// </summary>
    public TweenScale tweenScale;

    /// <summary>
    /// The start tweens.
    /// </summary>
    public UITweener[] startTweens;

    #region implemented abstract members of Tuto
    public override void Display()
    {
        gameObject.SetActive(true);

        tweenScale.PlayForward();
        StartCoroutine(StartTutoAnimations());
    }
    #endregion

    /// <summary>
    /// Starts the tuto animations.
    /// </summary>
    /// <returns>The tuto animations.</returns>
    IEnumerator StartTutoAnimations()
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < startTweens.Length; i++)
        {
            startTweens[i].PlayForward();
        }
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        tweenScale.PlayReverse();
        StartCoroutine(ResetTweens());
    }

    /// <summary>
    /// Resets the tweens.
    /// </summary>
    /// <returns>The tweens.</returns>
    IEnumerator ResetTweens()
    {
        yield return new WaitForSeconds(tweenScale.duration);

        var tweens = GetComponentsInChildren<UITweener>();

        foreach (var tweener in tweens)
        {
            if (tweener != tweenScale)
            {
                tweener.enabled = false;
                tweener.ResetToBeginning();
            }
        }

        gameObject.SetActive(false);
    }
}
