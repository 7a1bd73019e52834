/*
 * In HD mode, doubles from and to on every TweenPosition of this object, skipping those whose
 * tweenGroup is listed in excludeGroups.
 */
using System.Linq;
using UnityEngine;

public class TweenPositionHD : MonoBehaviour
{
    private TweenPosition tween;

    [Tooltip("Split groups with ;")]
    public string excludeGroups = string.Empty;

    void Awake()
    {
        if (AMTools.isHD)
        {
            int[] exclude = new int[0];
            if (!string.IsNullOrEmpty(excludeGroups))
            {
                // "999;998" excludes both groups; int.Parse throws on any non-numeric entry,
                // including the empty one a trailing ';' leaves.
                string[] split = excludeGroups.Split(';');
                exclude = new int[split.Length];
                for (int i = 0; i < exclude.Length; i++)
                {
                    exclude[i] = int.Parse(split[i]);
                }
            }

            TweenPosition[] tweens = GetComponents<TweenPosition>();
            for (int j = 0; j < tweens.Length; j++)
            {
                tween = tweens[j];
                if (!exclude.Contains(tween.tweenGroup))
                {
                    tween.from = tween.from * 2.0f;
                    tween.to = tween.to * 2.0f;
                }
            }
        }
    }
}
