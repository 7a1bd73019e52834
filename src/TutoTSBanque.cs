using UnityEngine;
using System.Collections;

public class TutoTSBanque : MonoBehaviour
{
    /// <summary>
    /// The tween to start.
    /// </summary>
    public UITweener[] tweenToStart;

    /// <summary>
    /// The main tweener.
    /// </summary>
    private TweenScale mainTweener;

    /// <summary>
    /// Open this instance.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);

        mainTweener = GetComponent<TweenScale>();
        mainTweener.PlayForward();

        foreach (UITweener uwt in GetComponentsInChildren<UITweener>())
        {
            if (uwt != mainTweener)
            {
                uwt.ResetToBeginning();
            }
        }

        StartCoroutine(StartAnimation());
    }

    /// <summary>
    /// Starts the animation.
    /// </summary>
    /// <returns>The animation.</returns>
    IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(mainTweener.duration);

        for (int i = 0; i < tweenToStart.Length; i++)
        {
            tweenToStart[i].PlayForward();
        }
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        mainTweener.PlayReverse();
    }
}
